// Stands in for the CAD host's GIS module (ZwGeoManaged): where the module keeps its configuration files.
using System;
using System.IO;

namespace ZwGeoManaged
{
    public static class ZwGeoConfigFileManaged
    {
        /// <summary>
        /// The folder named by the environment variable ZWGEO_CONFIG_DIR when it is set, else the folder
        /// of this assembly (beside the plug-in). Read at each call; always ends with a directory separator.
        /// </summary>
        public static string GetConfigFileDir()
        {
            string dir = Environment.GetEnvironmentVariable("ZWGEO_CONFIG_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.GetDirectoryName(typeof(ZwGeoConfigFileManaged).Assembly.Location);
            }
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                dir += Path.DirectorySeparatorChar;
            }
            return dir;
        }
    }
}
