/*
 * Groups coordinate system entries into projected, geographic and custom lists; none is created
 * here, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace BelbeRio.Model
{
    public class CoordinateSystem
    {
        // 投影坐标系统
        public List<ZcadManagedCSInfo> ProjectedCoordinateSystems { get; set; }
        
        // 地理坐标系统
        public List<ZcadManagedCSInfo> GeographicCoordinateSystems  { get; set; }

        //自定义坐标系统
        public List<ZcadManagedCSInfo> CustomCoordinateSystems { get; set; }
    }
}
