// Stand-in for AutoCAD's geometry API (Autodesk.AutoCAD.Geometry): plain value types and curves
// that compute real results. Matrix3d is row-major: m[row, col], translation in column 3, and
// ToArray gives the 16 values row by row. Angles are in radians, counter-clockwise from +X.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d p) => (p - this).Length;
        /// <summary>
        /// This stub takes a Matrix3d, transforms the point with Z set to 0, and then drops the
        /// resulting Z. AutoCAD's Point2d.TransformBy takes a Matrix2d instead.
        /// </summary>
        public Point2d TransformBy(Matrix3d m) { var p = new Point3d(X, Y, 0).TransformBy(m); return new Point2d(p.X, p.Y); }
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.X + v.X, a.Y + v.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
        public bool Equals(Point2d o) => X == o.X && Y == o.Y;
        public override bool Equals(object o) => o is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        /// <summary>Direction from +X, in [0, 2π).</summary>
        public double Angle => Geo.Norm(Math.Atan2(Y, X));
        public Vector2d GetNormal() { var l = Length; return l == 0 ? this : new Vector2d(X / l, Y / l); }
        public static Vector2d operator *(Vector2d a, double s) => new Vector2d(a.X * s, a.Y * s);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        internal Point3d(double[] xyz) { X = xyz[0]; Y = xyz[1]; Z = xyz.Length > 2 ? xyz[2] : 0; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public double[] ToArray() => new[] { X, Y, Z };
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d TransformBy(Matrix3d m)
        {
            var a = m.Values;
            double w = a[12] * X + a[13] * Y + a[14] * Z + a[15];
            if (w == 0) w = 1;
            return new Point3d((a[0] * X + a[1] * Y + a[2] * Z + a[3]) / w,
                               (a[4] * X + a[5] * Y + a[6] * Z + a[7]) / w,
                               (a[8] * X + a[9] * Y + a[10] * Z + a[11]) / w);
        }
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public bool Equals(Point3d o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object o) => o is Point3d p && Equals(p);
        public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => Length < 1e-12;
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : this / l; }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        /// <summary>
        /// A unit vector at right angles to this one, by the rule DXF uses for an entity's
        /// X axis: Z × this, or Y × this when this lies within 1/64 of the Z axis.
        /// </summary>
        public Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            var a = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis.CrossProduct(n) : ZAxis.CrossProduct(n);
            return a.GetNormal();
        }
        /// <summary>Unsigned angle between the two vectors, in [0, π].</summary>
        public double GetAngleTo(Vector3d v)
        {
            double d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
        }
        /// <summary>Angle from this vector to v, counter-clockwise about reference, in [0, 2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? Geo.Norm(2 * Math.PI - a) : a;
        }
        public Vector3d TransformBy(Matrix3d m)
        {
            var a = m.Values;
            return new Vector3d(a[0] * X + a[1] * Y + a[2] * Z, a[4] * X + a[5] * Y + a[6] * Z, a[8] * X + a[9] * Y + a[10] * Z);
        }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a) => a * -1;
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public bool Equals(Vector3d o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object o) => o is Vector3d v && Equals(v);
        public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Scale3d
    {
        public Scale3d(double s) : this(s, s, s) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double[] ToArray() => new[] { X, Y, Z };
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>A 4×4 transform. The default value is the identity.</summary>
    public struct Matrix3d
    {
        private readonly double[] m;
        public Matrix3d(double[] values)
        {
            if (values == null || values.Length != 16) throw new ArgumentException("16 values expected");
            m = (double[])values.Clone();
        }
        internal double[] Values => m ?? Identity16;
        private static readonly double[] Identity16 = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public static Matrix3d Identity => new Matrix3d(Identity16);
        public double[] ToArray() => (double[])Values.Clone();

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var x = a.Values; var y = b.Values; var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>Determinant of the upper 3×3 part; negative for a mirroring transform.</summary>
        internal double Determinant
        {
            get
            {
                var a = Values;
                return a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
            }
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination with partial pivoting.
            var a = ToArray(); var inv = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new InvalidOperationException("Matrix is singular");
                for (int k = 0; k < 4; k++)
                {
                    double t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                    t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                }
                double d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        /// <summary>Right-handed rotation by angle about axis through center (Rodrigues).</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal(); double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[] {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1 });
            return Displacement(center.GetAsVector()) * r * Displacement(-center.GetAsVector());
        }

        /// <summary>
        /// The transform that takes the first coordinate system onto the second: a point with
        /// coordinates (a,b,c) in the first system goes to the point with the same coordinates in
        /// the second.
        /// </summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            return CoordSys(toOrigin, toXAxis, toYAxis, toZAxis) * CoordSys(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();
        }

        private static Matrix3d CoordSys(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        /// <summary>Maps a plane's own coordinates (origin at 0, Z along normal) to world space.</summary>
        internal static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var z = normal.GetNormal();
            var x = z.GetPerpendicularVector();
            return CoordSys(Point3d.Origin, x, z.CrossProduct(x), z);
        }
        internal static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public override string ToString() => "(" + string.Join(",", Values.Select(v => v.ToString(CultureInfo.InvariantCulture))) + ")";
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(IEnumerable<Point2d> points) : base(points) { }
    }

    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(IEnumerable<Point3d> points) : base(points) { }
    }

    public class DoubleCollection : List<double>
    {
        public DoubleCollection() { }
        public DoubleCollection(IEnumerable<double> values) : base(values) { }
    }

    public class IntegerCollection : List<int>
    {
        public IntegerCollection() { }
    }

    public class Curve2dCollection : List<Curve2d>
    {
        public Curve2dCollection() { }
        public Curve2dCollection(IEnumerable<Curve2d> curves) : base(curves) { }
    }

    /// <summary>
    /// A 2D curve, parametrised over [ParamStart, ParamEnd]. GetSamplePoints gives n points evenly
    /// spaced in the parameter, both ends included.
    /// </summary>
    public abstract class Curve2d
    {
        internal abstract double ParamStart { get; }
        internal abstract double ParamEnd { get; }
        internal abstract Point2d PointAt(double t);
        public virtual Point2d StartPoint => PointAt(ParamStart);
        public virtual Point2d EndPoint => PointAt(ParamEnd);
        public Point2d[] GetSamplePoints(int numSample)
        {
            int n = Math.Max(2, numSample);
            var r = new Point2d[n];
            for (int i = 0; i < n; i++) r[i] = PointAt(ParamStart + (ParamEnd - ParamStart) * i / (n - 1));
            return r;
        }
        internal Curve2d GetTransformedCopy(Matrix3d m) => new TransformedCurve2d(this, m);
    }

    internal class TransformedCurve2d : Curve2d
    {
        private readonly Curve2d c; private readonly Matrix3d m;
        public TransformedCurve2d(Curve2d c, Matrix3d m) { this.c = c; this.m = m; }
        internal override double ParamStart => c.ParamStart;
        internal override double ParamEnd => c.ParamEnd;
        internal override Point2d PointAt(double t) => c.PointAt(t).TransformBy(m);
    }

    public class LineSegment2d : Curve2d
    {
        private readonly Point2d s, e;
        public LineSegment2d(Point2d startPoint, Point2d endPoint) { s = startPoint; e = endPoint; }
        public override Point2d StartPoint => s;
        public override Point2d EndPoint => e;
        internal override double ParamStart => 0;
        internal override double ParamEnd => 1;
        internal override Point2d PointAt(double t) => s + (e - s) * t;
    }

    /// <summary>
    /// A circular arc from StartAngle to EndAngle, counter-clockwise unless IsClockWise (then it
    /// runs clockwise from StartAngle down to EndAngle).
    /// </summary>
    public class CircularArc2d : Curve2d
    {
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, bool isClockWise)
        {
            Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; IsClockWise = isClockWise;
        }
        public Point2d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public bool IsClockWise { get; }
        private double Sweep => IsClockWise ? -Geo.Sweep(EndAngle, StartAngle) : Geo.Sweep(StartAngle, EndAngle);
        internal override double ParamStart => 0;
        internal override double ParamEnd => 1;
        internal override Point2d PointAt(double t)
        {
            double a = StartAngle + Sweep * t;
            return new Point2d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a));
        }
    }

    /// <summary>
    /// An elliptical arc. MajorAxis is the semi-major axis vector (its length is MajorRadius);
    /// StartAngle and EndAngle are angles from the major axis, counter-clockwise.
    /// </summary>
    public class EllipticalArc2d : Curve2d
    {
        public EllipticalArc2d(Point2d center, Vector2d majorAxis, double minorRadius, double startAngle, double endAngle)
        {
            Center = center; MajorAxis = majorAxis; MinorRadius = minorRadius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point2d Center { get; }
        /// <summary>
        /// This holds the whole semi-major vector, so MajorRadius is derived from its length. In
        /// AutoCAD's EllipticalArc2d, MajorAxis is a unit direction and MajorRadius is given
        /// separately.
        /// </summary>
        public Vector2d MajorAxis { get; }
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius { get; }
        internal Vector2d MinorAxis => new Vector2d(-MajorAxis.Y, MajorAxis.X).GetNormal() * MinorRadius;
        public double StartAngle { get; }
        public double EndAngle { get; }
        internal override double ParamStart => Geo.AngleToParam(StartAngle, MinorRadius / MajorRadius);
        internal override double ParamEnd
        {
            get
            {
                double s = ParamStart, e = Geo.AngleToParam(EndAngle, MinorRadius / MajorRadius);
                return s + Geo.Sweep(s, e, Math.Abs(EndAngle - StartAngle) >= 2 * Math.PI - 1e-12);
            }
        }
        internal override Point2d PointAt(double t) => Center + MajorAxis * Math.Cos(t) + MinorAxis * Math.Sin(t);
    }

    /// <summary>Base of the spline curves; its parameter is the knot range.</summary>
    public abstract class SplineEntity2d : Curve2d
    {
        public abstract int NumControlPoints { get; }
        public abstract Point2d GetControlPointAt(int index);
        public double StartParameter => ParamStart;
        public double EndParameter => ParamEnd;
        public Point2d EvaluatePoint(double param) => PointAt(param);
    }

    public class NurbCurve2d : SplineEntity2d
    {
        private readonly int degree; private readonly Point2d[] ctrl; private readonly double[] knots, weights;
        /// <summary>weights may be null (all 1). knots has NumControlPoints + degree + 1 values.</summary>
        public NurbCurve2d(int degree, Point2dCollection controlPoints, DoubleCollection knots, DoubleCollection weights = null)
        {
            this.degree = degree; ctrl = controlPoints.ToArray(); this.knots = knots.ToArray(); this.weights = weights?.ToArray();
            Nurbs.Check(degree, ctrl.Length, this.knots, this.weights);
        }
        public override int NumControlPoints => ctrl.Length;
        public override Point2d GetControlPointAt(int index) => ctrl[index];
        internal override double ParamStart => knots[degree];
        internal override double ParamEnd => knots[knots.Length - degree - 1];
        internal override Point2d PointAt(double t)
        {
            var p = Nurbs.Eval(degree, knots, weights, ctrl.Select(c => new[] { c.X, c.Y }).ToArray(), t);
            return new Point2d(p[0], p[1]);
        }
    }

    /// <summary>Curves joined end to end; the parameter runs 0..1 across each piece in turn.</summary>
    public class CompositeCurve2d : Curve2d
    {
        private readonly Curve2d[] curves;
        public CompositeCurve2d(Curve2d[] curves) { this.curves = curves; }
        internal override double ParamStart => 0;
        internal override double ParamEnd => curves.Length;
        internal override Point2d PointAt(double t)
        {
            int i = Math.Max(0, Math.Min(curves.Length - 1, (int)Math.Floor(t)));
            var c = curves[i];
            return c.PointAt(c.ParamStart + (c.ParamEnd - c.ParamStart) * (t - i));
        }
    }

    /// <summary>A curve held for another system; here it wraps a native curve.</summary>
    public class ExternalCurve2d : Curve2d
    {
        private readonly Curve2d c;
        public ExternalCurve2d(Curve2d nativeCurve) { c = nativeCurve; }
        internal override double ParamStart => c.ParamStart;
        internal override double ParamEnd => c.ParamEnd;
        internal override Point2d PointAt(double t) => c.PointAt(t);
    }

    /// <summary>The base curve moved sideways by offsetDistance (positive to the right of its direction).</summary>
    public class OffsetCurve2d : Curve2d
    {
        private readonly Curve2d c; private readonly double d;
        public OffsetCurve2d(Curve2d baseCurve, double offsetDistance) { c = baseCurve; d = offsetDistance; }
        internal override double ParamStart => c.ParamStart;
        internal override double ParamEnd => c.ParamEnd;
        internal override Point2d PointAt(double t)
        {
            double h = (c.ParamEnd - c.ParamStart) * 1e-6;
            var tan = (c.PointAt(Math.Min(c.ParamEnd, t + h)) - c.PointAt(Math.Max(c.ParamStart, t - h))).GetNormal();
            return c.PointAt(t) + new Vector2d(tan.Y, -tan.X) * d;
        }
    }

    public class LineSegment3d
    {
        public LineSegment3d(Point3d startPoint, Point3d endPoint) { StartPoint = startPoint; EndPoint = endPoint; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
    }

    /// <summary>
    /// A circular arc in the plane through Center with the given Normal, running counter-clockwise
    /// about Normal from StartAngle to EndAngle; angles are measured from ReferenceVector.
    /// </summary>
    public class CircularArc3d
    {
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); ReferenceVector = referenceVector.GetNormal(); Radius = radius;
            StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public Point3d StartPoint => PointAt(StartAngle);
        public Point3d EndPoint => PointAt(EndAngle);
        internal Point3d PointAt(double angle)
        {
            var y = Normal.CrossProduct(ReferenceVector);
            return Center + ReferenceVector * (Radius * Math.Cos(angle)) + y * (Radius * Math.Sin(angle));
        }
    }

    /// <summary>Helpers shared by the stand-in: angle wrapping and NURBS evaluation.</summary>
    internal static class Geo
    {
        public static double Norm(double a)
        {
            a %= 2 * Math.PI;
            if (a < 0) a += 2 * Math.PI;
            return a >= 2 * Math.PI ? 0 : a;
        }
        /// <summary>Counter-clockwise sweep from a to b in (0, 2π]; full when equal or when full is set.</summary>
        public static double Sweep(double a, double b, bool full = false)
        {
            double s = Norm(b - a);
            return s < 1e-12 || full ? 2 * Math.PI : s;
        }
        /// <summary>The ellipse parameter of the point at the given angle from the major axis.</summary>
        public static double AngleToParam(double angle, double ratio) =>
            Math.Atan2(Math.Sin(angle), ratio * Math.Cos(angle)) + 2 * Math.PI * Math.Floor((angle + Math.PI) / (2 * Math.PI));
    }

    internal static class Nurbs
    {
        public static void Check(int degree, int nCtrl, double[] knots, double[] weights)
        {
            if (degree < 1 || nCtrl < degree + 1 || knots.Length != nCtrl + degree + 1 || (weights != null && weights.Length != nCtrl))
                throw new ArgumentException("Inconsistent NURBS data");
        }

        /// <summary>de Boor's algorithm in homogeneous coordinates.</summary>
        public static double[] Eval(int p, double[] U, double[] w, double[][] P, double t)
        {
            int n = P.Length, dim = P[0].Length;
            t = Math.Max(U[p], Math.Min(U[n], t));
            int k = p;
            while (k < n - 1 && t >= U[k + 1]) k++;
            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++)
            {
                var q = P[j + k - p]; double wj = w == null ? 1 : w[j + k - p];
                d[j] = new double[dim + 1];
                for (int c = 0; c < dim; c++) d[j][c] = q[c] * wj;
                d[j][dim] = wj;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double den = U[j + 1 + k - r] - U[j + k - p];
                    double a = den == 0 ? 0 : (t - U[j + k - p]) / den;
                    for (int c = 0; c <= dim; c++) d[j][c] = (1 - a) * d[j - 1][c] + a * d[j][c];
                }
            var res = new double[dim];
            for (int c = 0; c < dim; c++) res[c] = d[p][c] / d[p][dim];
            return res;
        }

        /// <summary>B-spline basis functions N(i,p) at t (all n of them).</summary>
        public static double[] Basis(int p, double[] U, int n, double t)
        {
            var N = new double[n];
            for (int i = 0; i < n; i++)
            {
                var e = new double[n]; e[i] = 1;
                N[i] = Eval(p, U, null, e.Select(v => new[] { v }).ToArray(), t)[0];
            }
            return N;
        }

        /// <summary>
        /// Global interpolation through the fit points: chord-length parameters, clamped knots by
        /// averaging, and a dense linear solve for the control points.
        /// </summary>
        public static void Interpolate(IList<double[]> Q, int p, out double[][] ctrl, out double[] knots)
        {
            int n = Q.Count, dim = Q[0].Length;
            p = Math.Max(1, Math.Min(p, n - 1));
            var u = new double[n];
            double total = 0;
            for (int i = 1; i < n; i++) total += Dist(Q[i], Q[i - 1]);
            for (int i = 1; i < n; i++) u[i] = total == 0 ? (double)i / (n - 1) : u[i - 1] + Dist(Q[i], Q[i - 1]) / total;
            u[n - 1] = 1;
            knots = new double[n + p + 1];
            for (int i = 0; i <= p; i++) { knots[i] = 0; knots[n + i] = 1; }
            for (int j = 1; j < n - p; j++) { double s = 0; for (int i = j; i < j + p; i++) s += u[i]; knots[j + p] = s / p; }
            var A = new double[n, n];
            for (int i = 0; i < n; i++) { var b = Basis(p, knots, n, u[i]); for (int j = 0; j < n; j++) A[i, j] = b[j]; }
            ctrl = Solve(A, Q.Select(q => (double[])q.Clone()).ToArray(), dim);
        }

        private static double Dist(double[] a, double[] b) => Math.Sqrt(a.Zip(b, (x, y) => (x - y) * (x - y)).Sum());

        private static double[][] Solve(double[,] A, double[][] B, int dim)
        {
            int n = B.Length;
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(A[r, c]) > Math.Abs(A[p, c])) p = r;
                for (int k = 0; k < n; k++) { double t = A[c, k]; A[c, k] = A[p, k]; A[p, k] = t; }
                var tb = B[c]; B[c] = B[p]; B[p] = tb;
                double d = A[c, c];
                if (Math.Abs(d) < 1e-300) throw new InvalidOperationException("Singular interpolation system");
                for (int r = 0; r < n; r++)
                {
                    if (r == c || A[r, c] == 0) continue;
                    double f = A[r, c] / d;
                    for (int k = 0; k < n; k++) A[r, k] -= f * A[c, k];
                    for (int k = 0; k < dim; k++) B[r][k] -= f * B[c][k];
                }
            }
            for (int r = 0; r < n; r++) for (int k = 0; k < dim; k++) B[r][k] /= A[r, r];
            return B;
        }
    }
}
