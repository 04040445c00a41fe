/*
 * Holds a projected coordinate system record with the same fields as CSAttributeModel plus a list
 * of named numeric parameters.
 */
using System.Collections.Generic;

namespace BelbeRio.Model
{
    public class ProjectionModel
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
              
        /// <summary>
        /// Starts as an empty list, so callers can add parameters without a null check.
        /// </summary>
        public List<ProjectionParaModel> Parameters { get; set; } = new List<ProjectionParaModel>();
    }

    /// <summary>
    /// One named numeric parameter; the properties use plain backing fields with no checks or
    /// change notification, so any name or value is accepted.
    /// </summary>
    public class ProjectionParaModel
    {
        public int Wkid { get; set; }
        private string paraName;
        public string ParaName 
        {
            get { return paraName; } 
            set 
            {
                paraName = value;
            }
        }

        private double paraValue;

        public double ParaValue 
        {
            get { return paraValue; }
            set
            {
                paraValue = value;
            }
        }
    }
}
