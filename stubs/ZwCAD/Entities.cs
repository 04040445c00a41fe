// Stands in for the CAD host's .NET API: drawing entities (ZwSoft.ZwCAD.DatabaseServices).
// Points and lines have real extents and transforms; the other entity types keep plain state,
// for the drawing conversion that only the WPF dialogs run.
using System;
using System.Collections;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Entity types that mostly just hold their properties. Setting Layer leaves LayerId unchanged,
    /// although the host keeps the two in step. Arc, Circle, polylines and the other types without
    /// their own extents report a zero box at the origin, where the host gives their real box.
    /// </summary>
    public class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        public ObjectId LayerId { get; set; }
        public Color Color { get; set; }
        public string Linetype { get; set; } = "ByLayer";
        public double LinetypeScale { get; set; } = 1;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public Transparency Transparency { get; set; }

        /// <summary>The entity's bounding box; a new Extents3d for entities with none.</summary>
        public virtual Extents3d GeometricExtents => new Extents3d();

        public virtual void TransformBy(Matrix3d transform) { }
    }

    public class DBPoint : Entity
    {
        public Point3d Position { get; set; }
        public override Extents3d GeometricExtents => new Extents3d(Position, Position);
        public override void TransformBy(Matrix3d transform) { Position = Position.TransformBy(transform); }
    }

    public class Curve : Entity
    {
        protected bool closed;
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        /// <summary>
        /// StartParam and EndParam stay 0 for every curve but Line, whatever its shape.
        /// </summary>
        public virtual double StartParam => 0;
        public virtual double EndParam => 0;
        public virtual bool Closed => closed;
        public virtual Curve3d GetGeCurve() => null;
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public override double EndParam => (EndPoint - StartPoint).Length;
        public override Extents3d GeometricExtents
        {
            get
            {
                var e = new Extents3d(StartPoint, StartPoint);
                e.AddExtents(new Extents3d(EndPoint, EndPoint));
                return e;
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }
        public override Curve3d GetGeCurve()
        {
            Point3d s = StartPoint;
            Vector3d d = EndPoint - StartPoint;
            double len = d.Length;
            return new Curve3d(t => len == 0 ? s : s + new Vector3d(d.X * t / len, d.Y * t / len, d.Z * t / len), 0, len);
        }
    }

    public class Arc : Curve { public double Thickness { get; set; } }
    public class Circle : Curve { public double Thickness { get; set; } }
    public class Ellipse : Curve { }
    public class Spline : Curve { }

    public class Polyline : Curve
    {
        private readonly List<Point2d> _vertices = new List<Point2d>();
        public double ConstantWidth { get; set; }
        public double Thickness { get; set; }
        public new bool Closed { get => closed; set => closed = value; }
        public int NumberOfVertices => _vertices.Count;
        public Point3d GetPoint3dAt(int index) => new Point3d(_vertices[index].X, _vertices[index].Y, 0);
        public void SetPointAt(int index, Point2d point) { _vertices[index] = point; }
        /// <summary>
        /// Bulge and both widths are dropped, so arc segments and widths are not kept.
        /// </summary>
        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth) { _vertices.Insert(index, point); }
    }

    public class Polyline2d : Curve, IEnumerable
    {
        internal readonly List<ObjectId> Vertices = new List<ObjectId>();
        public double ConstantWidth { get; set; }
        public IEnumerator GetEnumerator() => Vertices.GetEnumerator();
    }

    public class Polyline3d : Curve, IEnumerable
    {
        internal readonly List<ObjectId> Vertices = new List<ObjectId>();
        public IEnumerator GetEnumerator() => Vertices.GetEnumerator();
    }

    public class Vertex : Entity { }
    public class Vertex2d : Vertex { public Point3d Position { get; set; } }
    public class PolylineVertex3d : Vertex { public Point3d Position { get; set; } }

    public class Leader : Curve
    {
        private readonly List<Point3d> _vertices = new List<Point3d>();
        public int NumVertices => _vertices.Count;
        public Point3d VertexAt(int index) => _vertices[index];
        public void SetVertexAt(int index, Point3d point) { _vertices[index] = point; }
    }

    public class Ray : Curve
    {
        public Point3d BasePoint { get; set; }
        public Point3d SecondPoint { get; set; }
    }

    public class Xline : Curve
    {
        public Point3d BasePoint { get; set; }
        public Point3d SecondPoint { get; set; }
    }

    public class DBText : Entity { public double Height { get; set; } }
    public class AttributeDefinition : DBText { }
    public class MText : Entity { }

    public class Mline : Entity
    {
        private readonly List<Point3d> _vertices = new List<Point3d>();
        public double Scale { get; set; } = 1;
        public int NumberOfVertices => _vertices.Count;
        public Point3d VertexAt(int index) => _vertices[index];
        public void MoveVertexAt(int index, Point3d newPosition) { _vertices[index] = newPosition; }
    }

    public class Solid : Entity
    {
        private readonly Point3d[] _points = new Point3d[4];
        public Point3d GetPointAt(short index) => _points[index];
        public void SetPointAt(short index, Point3d value) { _points[index] = value; }
    }

    public class Trace : Entity
    {
        private readonly Point3d[] _points = new Point3d[4];
        public Point3d GetPointAt(short index) => _points[index];
        public void SetPointAt(short index, Point3d value) { _points[index] = value; }
    }

    public class BlockReference : Entity
    {
        public ObjectId BlockTableRecord { get; set; }
        public string Name { get; set; }
    }

    public class Table : BlockReference { }
    public class Face : Entity { }
    public class Hatch : Entity { }
    public class Ole2Frame : Entity { }
    public class Image : Entity { }
    public class MLeader : Entity { }
    public class Shape : Entity { }
    public class PolyFaceMesh : Entity { }
    public class PolygonMesh : Entity { }
    public class Region : Entity { }
    public class Solid3d : Entity { }
    public class BlockBegin : Entity { }
    public class BlockEnd : Entity { }
    public class Body : Entity { }
    public class FeatureControlFrame : Entity { }
    public class ProxyEntity : Entity { }
    public class Section : Entity { }
    public class Dimension : Entity { }
    public class SequenceEnd : Entity { }
    public class Surface : Entity { }
    public class UnderlayReference : Entity { }
    public class Viewport : Entity { }
}
