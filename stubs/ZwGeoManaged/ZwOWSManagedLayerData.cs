// Stands in for the CAD host's GIS module (ZwGeoManaged): one map layer as imported into a drawing.
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZwGeoManaged
{
    public class ZwOWSManagedLayerData
    {
        private string _title;

        internal ZwOWSManagedLayerData(string title, Extents3d extents)
        {
            _title = title;
            Extents = extents;
            IsShown = true;
        }

        /// <summary>The layer's bounding box, where ZwOWSMapManager.ZoomToLayer goes.</summary>
        internal Extents3d Extents { get; }

        internal bool IsShown { get; set; }

        internal bool IsDynamic { get; set; }

        public string GetLayerTitle()
        {
            return _title;
        }

        public void SetLayerTitle(string title)
        {
            _title = title;
        }

        public bool GetLayerShowStatus()
        {
            return IsShown;
        }

        public bool GetLayerDynamicStatus()
        {
            return IsDynamic;
        }
    }
}
