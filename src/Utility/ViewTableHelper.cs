using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace BelbeRio.Utility
{
    public class ViewTableHelper
    {
        /// <summary>
        /// 对象高亮显示
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="objectIdList"></param>
        public static void ObjectsHighlight(Editor editor, List<ObjectId> objectIdList)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                editor.SetImpliedSelection(objectIdList.ToArray());
                trans.Commit();
            }
        }

        /// <summary>
        /// 缩放对象
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="objectIdList"></param>
        public static void ZoomToObjects(Editor editor, List<ObjectId> objectIdList)
        {
            Database db = editor.Document.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The view's center and size are in display coordinates: eye coordinates about its
                // target, looking down its view direction and turned by its twist.
                Matrix3d worldToDisplay;
                using (ViewTableRecord current = editor.GetCurrentView())
                {
                    worldToDisplay = (Matrix3d.Rotation(-current.ViewTwist, current.ViewDirection, current.Target) *
                        Matrix3d.Displacement(current.Target - Point3d.Origin) * Matrix3d.PlaneToWorld(current.ViewDirection)).Inverse();
                }
                Extents3d extents = new Extents3d();
                bool hasExtents = false;
                foreach (ObjectId objectId in objectIdList)
                {
                    Entity entity = trans.GetObject(objectId, OpenMode.ForRead) as Entity;
                    if (entity != null)
                    {
                        Extents3d geometricExtents = entity.GeometricExtents;
                        // Moves the WCS extents into display coordinates, so the view box lines up
                        // with what the user sees.
                        geometricExtents.TransformBy(worldToDisplay);
                        if (hasExtents)
                        {
                            extents.AddExtents(geometricExtents);
                        }
                        else
                        {
                            extents = geometricExtents;
                            hasExtents = true;
                        }
                    }
                }

                // With no entity there is nothing to zoom to, and the view stays as it is.
                if (!hasExtents)
                {
                    return;
                }
                Point3d min = extents.MinPoint;
                Point3d max = extents.MaxPoint;
                using (ViewTableRecord view = editor.GetCurrentView())
                {
                    // A single point or a flat object gives a height or width of zero.
                    view.Height = Math.Abs(max.Y - min.Y);
                    view.Width = Math.Abs(max.X - min.X);
                    view.CenterPoint = new Point2d((max.X + min.X) / 2.0, (max.Y + min.Y) / 2.0);
                    editor.SetCurrentView(view);
                }
                trans.Commit();
            }
        }

    }
}
