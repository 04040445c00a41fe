// Stands in for the CAD host's .NET API: geometry (ZwSoft.ZwCAD.Geometry).
using System;

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// Imitates the host's geometry types as plain arithmetic: points, vectors, 4x4 affine matrices
    /// and a curve defined by a function of its parameter. One difference matters for callers:
    /// Point3d.Convert2d ignores its plane and just drops Z. The host's version gives the point in
    /// that plane's own coordinates.
    /// </summary>
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        /// <summary>Angle from the X axis, 0 to 2π.</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(Y, X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator /(Point3d p, double s) => new Point3d(p.X / s, p.Y / s, p.Z / s);
        /// <summary>
        /// Coordinates are compared exactly here. The host's operator compares within the global
        /// tolerance, so two points that differ only by rounding are unequal in this stub but equal
        /// in the host.
        /// </summary>
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();

        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        /// <summary>Projects the point onto the plane (the default plane is XY through the origin).</summary>
        public Point2d Convert2d(Plane plane) => new Point2d(X, Y);
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        /// <summary>Unsigned angle between the vectors, 0 to π.</summary>
        public double GetAngleTo(Vector3d v)
        {
            double d = Length * v.Length;
            if (d == 0) return 0;
            double c = (X * v.X + Y * v.Y + Z * v.Z) / d;
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }

        /// <summary>Angle from this vector to v, 0 to 2π, counter-clockwise about referenceVector.</summary>
        public double GetAngleTo(Vector3d v, Vector3d referenceVector)
        {
            double a = GetAngleTo(v);
            double turn = (Y * v.Z - Z * v.Y) * referenceVector.X + (Z * v.X - X * v.Z) * referenceVector.Y + (X * v.Y - Y * v.X) * referenceVector.Z;
            return turn < 0 ? 2 * Math.PI - a : a;
        }
    }

    /// <summary>A plane; the default one is the XY plane through the origin.</summary>
    public class Plane
    {
        public Plane() { }
    }

    /// <summary>A 4x4 affine transform, row-major, acting on column vectors.</summary>
    public struct Matrix3d
    {
        private readonly double[] _m;

        private Matrix3d(double[] m) { _m = m; }

        private double[] M => _m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        /// <summary>
        /// This is internal in this stub, whereas the host's Matrix3d.Identity is public.
        /// </summary>
        internal static Matrix3d Identity => new Matrix3d(null);

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double s, Point3d center) =>
            new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });

        /// <summary>Rotation by angle (radians, counter-clockwise) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            double len = axis.Length;
            double x = axis.X / len, y = axis.Y / len, z = axis.Z / len;
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double[] r =
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,
            };
            double[] m = new double[16];
            for (int i = 0; i < 3; i++)
            {
                m[i * 4] = r[i * 3]; m[i * 4 + 1] = r[i * 3 + 1]; m[i * 4 + 2] = r[i * 3 + 2];
                m[i * 4 + 3] = (i == 0 ? center.X : i == 1 ? center.Y : center.Z)
                    - (r[i * 3] * center.X + r[i * 3 + 1] * center.Y + r[i * 3 + 2] * center.Z);
            }
            m[15] = 1;
            return new Matrix3d(m);
        }

        /// <summary>
        /// From a plane's own coordinates to the world: its X axis by the arbitrary axis rule, its Z
        /// axis the normal.
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            double len = normal.Length;
            double nx = normal.X / len, ny = normal.Y / len, nz = normal.Z / len;
            // X = (world Y or world Z) x N, then Y = N x X.
            double ax, ay, az;
            if (Math.Abs(nx) < 1.0 / 64 && Math.Abs(ny) < 1.0 / 64) { ax = nz; ay = 0; az = -nx; }
            else { ax = -ny; ay = nx; az = 0; }
            double alen = Math.Sqrt(ax * ax + ay * ay + az * az);
            ax /= alen; ay /= alen; az /= alen;
            double bx = ny * az - nz * ay, by = nz * ax - nx * az, bz = nx * ay - ny * ax;
            return new Matrix3d(new double[] { ax, bx, nx, 0, ay, by, ny, 0, az, bz, nz, 0, 0, 0, 0, 1 });
        }

        /// <summary>a after b: (a * b) applied to p is a applied to b applied to p.</summary>
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.M, y = b.M, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>Inverse of the affine transform (linear part inverted by cofactors).</summary>
        public Matrix3d Inverse()
        {
            double[] m = M;
            double a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], h = m[9], i = m[10];
            double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            double[] r =
            {
                (e * i - f * h) / det, (c * h - b * i) / det, (b * f - c * e) / det,
                (f * g - d * i) / det, (a * i - c * g) / det, (c * d - a * f) / det,
                (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det,
            };
            double[] inv = new double[16];
            for (int row = 0; row < 3; row++)
            {
                inv[row * 4] = r[row * 3]; inv[row * 4 + 1] = r[row * 3 + 1]; inv[row * 4 + 2] = r[row * 3 + 2];
                inv[row * 4 + 3] = -(r[row * 3] * m[3] + r[row * 3 + 1] * m[7] + r[row * 3 + 2] * m[11]);
            }
            inv[15] = 1;
            return new Matrix3d(inv);
        }

        internal Point3d Apply(Point3d p)
        {
            double[] m = M;
            return new Point3d(
                m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }
    }

    public class PointOnCurve3d
    {
        public PointOnCurve3d(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    /// <summary>A curve as a function of its parameter.</summary>
    public class Curve3d
    {
        private readonly Func<double, Point3d> _eval;
        private readonly double _start, _end;

        /// <summary>
        /// The host's Curve3d is abstract and is built through its derived curve classes. This stub
        /// instead takes any parameter function together with its start and end parameters.
        /// </summary>
        public Curve3d(Func<double, Point3d> eval, double startParam, double endParam)
        {
            _eval = eval; _start = startParam; _end = endParam;
        }

        /// <summary>numSample points evenly spaced in parameter, both ends included.</summary>
        public PointOnCurve3d[] GetSamplePoints(int numSample)
        {
            var pts = new PointOnCurve3d[numSample];
            for (int i = 0; i < numSample; i++)
                pts[i] = new PointOnCurve3d(_eval(_start + (_end - _start) * i / (numSample - 1)));
            return pts;
        }
    }
}
