// Stands in for the CAD host's GIS module (ZwGeoManaged): the checks the palettes make on the drawing, and the palettes' states.
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZwGeoManaged
{
    public static class ZwGeoCmdsUtilManaged
    {
        /// <summary>The map catalogue palette's state as last reported (0 closed, 1 shown).</summary>
        public static int MCTState { get; private set; }

        /// <summary>The map contents palette's state as last reported (0 closed, 1 shown).</summary>
        public static int MCTTState { get; private set; }

        public static void SetMCTState(int state)
        {
            MCTState = state;
        }

        public static void SetMCTTState(int state)
        {
            MCTTState = state;
        }

        /// <summary>True while TILEMODE is 1 (model space).</summary>
        public static bool IsInModelSpace()
        {
            return Convert.ToInt32(Application.GetSystemVariable("TILEMODE")) == 1;
        }

        /// <summary>True when the active view looks along the Z axis.</summary>
        public static bool IsTopDownView()
        {
            using (ViewTableRecord view = Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView())
            {
                Vector3d dir = view.ViewDirection;
                double tolerance = 1e-10 * Math.Abs(dir.Z);
                return dir.Z != 0 && Math.Abs(dir.X) <= tolerance && Math.Abs(dir.Y) <= tolerance;
            }
        }
    }
}
