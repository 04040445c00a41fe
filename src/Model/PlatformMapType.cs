/*
 * Names a platform map type together with its key and key URL.
 */
namespace BelbeRio.Model
{
    public class PlatformMapType
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string KeyUrl { get; set; }
    }
}
