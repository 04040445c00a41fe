/*
 * Plain property bag for one coordinate system record: numeric ids, name, two WKT texts and
 * metadata, with the deprecation flag held as a string rather than a bool.
 */
namespace BelbeRio.Model
{
    public class CSAttributeModel
    {
        public int wkid { get; set; }
        public int latestWkid { get; set; }
        public string macro { get; set; }
        public string name { get; set; }
        public string wkt { get; set; }
        public string wkt2 { get; set; }
        public string description { get; set; }
        public string authority { get; set; }
        public string version { get; set; }
        public string deprecated { get; set; }
    }
}
