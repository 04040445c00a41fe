/*
 * Describes one selectable platform map: display and cover names, service URL, summary text, two
 * labels and whether a key is needed.
 */
namespace BelbeRio.Model
{
    public class PlatformMapInfo
    {
        public string Name        { get; set; }
        public string CoverName   { get; set; }
        public string Url         { get; set; }
        public string Abstract    { get; set; }

        public string StyleLabel  { get; set; }
        public string SourceLabel { get; set; }

        public bool NeedKey       { get; set; }
    }
}
