// Stands in for the CAD host's GIS module (ZwGeoManaged): the map layers imported into each drawing, kept as plain state.
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZwGeoManaged
{
    public static class ZwOWSManagedMapData
    {
        private static readonly Dictionary<Database, List<ZwOWSManagedLayerData>> _layersByDrawing =
            new Dictionary<Database, List<ZwOWSManagedLayerData>>();

        private static List<ZwOWSManagedLayerData> ActiveDrawingLayers()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            if (!_layersByDrawing.TryGetValue(db, out List<ZwOWSManagedLayerData> layers))
            {
                layers = new List<ZwOWSManagedLayerData>();
                _layersByDrawing.Add(db, layers);
            }
            return layers;
        }

        /// <summary>The active drawing's imported layers, in the order they were added.</summary>
        public static List<ZwOWSManagedLayerData> GetLayerList()
        {
            return new List<ZwOWSManagedLayerData>(ActiveDrawingLayers());
        }

        public static void AddLayer(ZwOWSManagedLayerData layer)
        {
            ActiveDrawingLayers().Add(layer);
        }

        public static void RemoveLayer(ZwOWSManagedLayerData layer)
        {
            ActiveDrawingLayers().Remove(layer);
        }

        public static void SetLayerShowStatus(ZwOWSManagedLayerData layer, bool show)
        {
            layer.IsShown = show;
        }

        public static void SetLayerDynamicStatus(ZwOWSManagedLayerData layer, bool dynamic)
        {
            layer.IsDynamic = dynamic;
        }
    }

    public static class ZwOWSMapManager
    {
        /// <summary>Sets the active document's view to the layer's extents.</summary>
        public static void ZoomToLayer(ZwOWSManagedLayerData layer)
        {
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ViewTableRecord view = editor.GetCurrentView())
            {
                var min = layer.Extents.MinPoint;
                var max = layer.Extents.MaxPoint;
                view.CenterPoint = new ZwSoft.ZwCAD.Geometry.Point2d((min.X + max.X) / 2.0, (min.Y + max.Y) / 2.0);
                view.Width = max.X - min.X;
                view.Height = max.Y - min.Y;
                editor.SetCurrentView(view);
            }
        }
    }
}
