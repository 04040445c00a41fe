/*
 * Holds one coordinate system entry as listed by the ZwCAD library: its WKID, WKT, names, category
 * data and deprecation flag, plus two bounding boxes, one in longitude and latitude and one in
 * projected coordinates.
 */
namespace BelbeRio.Model
{
    public class ZcadManagedCSInfo
    {
        public long WKID { get; set; }
        public string WKT { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Units { get; set; }
        public string Area { get; set; }
        public string AreaName { get; set; }
        public string CatMajor { get; set; }
        public string CoordinateSystemType { get; set; }
        public string AssociatedVCS { get; set; }
        public string Category { get; set; }
        public bool Deprecated { get; set; }
        /// <summary>
        /// Both extents stay null until assigned, and nothing here checks that one edge lies beyond
        /// its opposite.
        /// </summary>
        public LonLatExtent Extent { get; set; }
        public ProjectedExtent Projected_extent { get; set; }
    }

    public class LonLatExtent
    {
        public double llon { get; set; }
        public double slat { get; set; }
        public double rlon { get; set; }
        public double nlat { get; set; }
    }

    public class ProjectedExtent
    {
        public double xmax { get; set; }
        public double xmin { get; set; }
        public double ymax { get; set; }
        public double ymin { get; set; }
    }
}
