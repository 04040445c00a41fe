/*
 * Holds one row's worth of coordinate system fields as text, except Type, which keeps the ZwCAD
 * GeoCSType value as it is.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.Model
{
    public class CSDataGridModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public GeoCSType Type { get; set; }
        public string Category { get; set; }
        public string AuthName { get; set; }
        public string Code { get; set; }
        public string Unit { get; set; }
        public string Datum { get; set; }
    }
}
