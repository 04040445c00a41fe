/*
 * Gives the configuration directory from the geo library; callers append file names directly, so
 * the directory must end with a separator.
 */
using System.Windows;
using ZwGeoManaged;

namespace BelbeRio.Model
{
    public class ResourceFilePath
    {
        public static string GetResourceFilePath()
        {
            return ZwGeoConfigFileManaged.GetConfigFileDir();
        }
    }
}
