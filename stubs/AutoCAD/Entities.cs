// Stand-in for AutoCAD's drawing entities (Autodesk.AutoCAD.DatabaseServices). Each entity is a
// property bag with real geometry: GeometricExtents, Ecs, TransformBy and, where the converter
// needs it, Explode. Planar entities keep their own coordinates in the plane of Normal; Ecs maps
// that plane to world space with the X axis chosen by the DXF arbitrary-axis rule.
// Plain rules where AutoCAD would measure fonts: a character is 0.6 × height wide (1.0 for
// East-Asian characters) times the width factor, and MText lines are 5/3 × TextHeight ×
// LineSpacingFactor apart. Dimensions explode into lines (and an arc) plus one DBText.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Entity holds the shared display properties and leaves geometry to the overrides of
    /// ExtentPoints, Ecs, TransformBy and Explode; GeometricExtents is the box around ExtentPoints,
    /// and GetTransformedCopy is Clone followed by TransformBy. Clone detaches the copy from its
    /// database, and CloneParts then gives it its own vertex, face, loop or attribute lists, so
    /// transforming the copy leaves the original alone. Several entities reuse simpler ones:
    /// Polyline2d works through a converted Polyline, MText and dimensions build DBText pieces for
    /// their extents and explosion, and BlockReference maps its block's entities through
    /// BlockTransform.
    /// </summary>
    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        public ObjectId LayerId
        {
            get => Lookup(Database?.LayerTableId, Layer);
            set => Layer = ((SymbolTableRecord)value.GetObject(OpenMode.ForRead)).Name;
        }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex
        {
            get => Color.ColorIndex;
            set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
        }
        public string Linetype { get; set; } = "ByLayer";
        public double LinetypeScale { get; set; } = 1;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;

        internal static ObjectId Lookup(ObjectId? tableId, string name)
        {
            if (tableId == null || string.IsNullOrEmpty(name)) return ObjectId.Null;
            var t = (SymbolTable)tableId.Value.Target;
            return t.Has(name) ? t[name] : ObjectId.Null;
        }

        /// <summary>Takes colour, layer, linetype and line weight from the working database's current values.</summary>
        public void SetDatabaseDefaults()
        {
            var db = Database ?? HostApplicationServices.WorkingDatabase;
            if (db == null) return;
            Color = db.Cecolor;
            if (!db.Clayer.IsNull) Layer = ((SymbolTableRecord)db.Clayer.Target).Name;
            if (!db.Celtype.IsNull) Linetype = ((SymbolTableRecord)db.Celtype.Target).Name;
            LineWeight = db.Celweight;
            LinetypeScale = db.Celtscale;
        }

        /// <summary>Points whose box is the entity's extents.</summary>
        internal virtual IEnumerable<Point3d> ExtentPoints() => throw new Runtime.Exception(ErrorStatus.InvalidExtents);
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        /// <summary>Maps the entity's plane coordinates to world space.</summary>
        public virtual Matrix3d Ecs => Matrix3d.Identity;

        public virtual void TransformBy(Matrix3d transform) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name);
        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var c = (Entity)Clone();
            c.TransformBy(transform);
            return c;
        }
        /// <summary>Adds the simpler entities this one is made of to entitySet; the entity itself is unchanged.</summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name);

        /// <summary>A copy outside any database.</summary>
        public object Clone()
        {
            var c = (Entity)MemberwiseClone();
            c.Database = null; c.Handle = default(Handle); c.OwnerId = ObjectId.Null;
            c.ClearExtensionDictionary();
            c.CloneParts();
            return c;
        }
        /// <summary>Replaces the clone's mutable parts by copies.</summary>
        internal virtual void CloneParts() { }
        internal T CopyProps<T>(T e) where T : Entity
        {
            e.Layer = Layer; e.Color = Color; e.Linetype = Linetype; e.LinetypeScale = LinetypeScale;
            e.LineWeight = LineWeight; e.Visible = Visible;
            return e;
        }

        internal static Vector3d Transformed(Vector3d n, Matrix3d m)
        {
            var t = n.TransformBy(m);
            return t.IsZeroLength() ? n : t.GetNormal();
        }
        internal static Point3d ToPlane(Point3d world, Vector3d normal) => world.TransformBy(Matrix3d.WorldToPlane(normal));
        internal static double PlaneAngle(Vector3d worldDir, Vector3d normal)
        {
            var d = worldDir.TransformBy(Matrix3d.WorldToPlane(normal));
            return Geo.Norm(Math.Atan2(d.Y, d.X));
        }
        internal static IEnumerable<Point3d> Sample(Func<double, Point3d> f, double a, double b, int n = 64)
        {
            for (int i = 0; i <= n; i++) yield return f(a + (b - a) * i / n);
        }
    }

    public abstract class Curve : Entity
    {
        public virtual double StartParam => 0;
        public abstract double EndParam { get; }
        public abstract Point3d GetPointAtParameter(double value);
        public virtual Point3d StartPoint
        {
            get => GetPointAtParameter(StartParam);
            set => throw new Runtime.Exception(ErrorStatus.NotApplicable, "StartPoint is derived");
        }
        public virtual Point3d EndPoint
        {
            get => GetPointAtParameter(EndParam);
            set => throw new Runtime.Exception(ErrorStatus.NotApplicable, "EndPoint is derived");
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Sample(GetPointAtParameter, StartParam, EndParam, 128);
    }

    public class Line : Curve
    {
        private Point3d s, e;
        public Line(Point3d pointer1, Point3d pointer2) { s = pointer1; e = pointer2; }
        public override Point3d StartPoint { get => s; set => s = value; }
        public override Point3d EndPoint { get => e; set => e = value; }
        public bool Closed => false;
        private double Length => s.DistanceTo(e);
        public override double EndParam => Length;
        public override Point3d GetPointAtParameter(double value) => Length == 0 ? s : s + (e - s) * (value / Length);
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { s, e };
        public override void TransformBy(Matrix3d m) { s = s.TransformBy(m); e = e.TransformBy(m); }
    }

    /// <summary>Centre, radius and plane normal; angles are measured in the plane (see Ecs).</summary>
    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal.GetNormal(); Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        public override double EndParam => 2 * Math.PI;
        public override Point3d GetPointAtParameter(double value) =>
            Center + new Vector3d(Radius * Math.Cos(value), Radius * Math.Sin(value), 0).TransformBy(Ecs);
        public override void TransformBy(Matrix3d m)
        {
            var r = GetPointAtParameter(0).TransformBy(m);
            Center = Center.TransformBy(m); Normal = Transformed(Normal, m); Radius = r.DistanceTo(Center);
        }
    }

    public class Arc : Curve
    {
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        /// <summary>Angles in [0, 2π) in the arc's plane; the arc runs counter-clockwise about Normal.</summary>
        public double StartAngle { get => start; set => start = Geo.Norm(value); }
        public double EndAngle { get => end; set => end = Geo.Norm(value); }
        private double start, end;
        public double TotalAngle => Geo.Sweep(start, end);
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        public override double StartParam => start;
        public override double EndParam => start + TotalAngle;
        public override Point3d GetPointAtParameter(double value) =>
            Center + new Vector3d(Radius * Math.Cos(value), Radius * Math.Sin(value), 0).TransformBy(Ecs);
        public override void TransformBy(Matrix3d m)
        {
            Point3d sp = StartPoint.TransformBy(m), ep = EndPoint.TransformBy(m);
            Center = Center.TransformBy(m); Normal = Transformed(Normal, m); Radius = sp.DistanceTo(Center);
            double a = PlaneAngle(sp - Center, Normal), b = PlaneAngle(ep - Center, Normal);
            if (m.Determinant < 0) { var t = a; a = b; b = t; }
            start = a; end = b;
        }
    }

    /// <summary>
    /// Centre, Normal, MajorAxis (the semi-major axis vector) and RadiusRatio; StartAngle and
    /// EndAngle are angles from the major axis, StartParam and EndParam the matching parameters
    /// of c + major·cos t + minor·sin t.
    /// </summary>
    public class Ellipse : Curve
    {
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Center = center; Normal = unitNormal.GetNormal(); MajorAxis = majorAxis; RadiusRatio = radiusRatio;
            StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; } = Vector3d.XAxis;
        public double RadiusRatio { get; set; } = 1;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis) * RadiusRatio;
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorAxis.Length * RadiusRatio;
        private bool Full => Math.Abs(EndAngle - StartAngle) >= 2 * Math.PI - 1e-12 || Geo.Norm(EndAngle - StartAngle) < 1e-12;
        public override double StartParam => Geo.AngleToParam(StartAngle, RadiusRatio);
        public override double EndParam => StartParam + Geo.Sweep(StartParam, Geo.AngleToParam(EndAngle, RadiusRatio), Full);
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        public override Point3d GetPointAtParameter(double value) => Center + MajorAxis * Math.Cos(value) + MinorAxis * Math.Sin(value);
        public override void TransformBy(Matrix3d m)
        {
            var major = MajorAxis.TransformBy(m); var minor = MinorAxis.TransformBy(m);
            Center = Center.TransformBy(m); Normal = Transformed(Normal, m); MajorAxis = major;
            RadiusRatio = major.Length == 0 ? 1 : minor.Length / major.Length;
            if (m.Determinant < 0) { var s = StartAngle; StartAngle = -EndAngle; EndAngle = -s; }
        }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    /// <summary>
    /// Lightweight polyline: 2D vertices in the plane of Normal at Elevation, each with a bulge
    /// (tan of a quarter of the segment's included angle, positive counter-clockwise) and widths.
    /// </summary>
    public class Polyline : Curve
    {
        internal struct V { public Point2d P; public double B, SW, EW; }
        private List<V> vs = new List<V>();
        public Polyline() { }
        public Polyline(int vertices) { vs.Capacity = Math.Max(0, vertices); }
        private bool closed;
        public bool Closed { get => closed; set => closed = value; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => vs.Count;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        internal override void CloneParts() => vs = new List<V>(vs);

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vs.Insert(index, new V { P = pt, B = bulge, SW = startWidth, EW = endWidth });
        private V At(int i)
        {
            if (i < 0 || i >= vs.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex, i.ToString());
            return vs[i];
        }
        public Point2d GetPoint2dAt(int index) => At(index).P;
        public Point3d GetPoint3dAt(int index) => new Point3d(At(index).P.X, At(index).P.Y, Elevation).TransformBy(Ecs);
        public double GetBulgeAt(int index) => At(index).B;
        public double GetStartWidthAt(int index) => At(index).SW;
        public double GetEndWidthAt(int index) => At(index).EW;
        private int Segments => vs.Count < 2 ? 0 : Closed ? vs.Count : vs.Count - 1;

        public SegmentType GetSegmentType(int index)
        {
            At(index);
            if (vs.Count == 1) return SegmentType.Point;
            if (index >= Segments) return SegmentType.Empty;
            if (vs[index].P == vs[(index + 1) % vs.Count].P) return SegmentType.Coincident;
            return vs[index].B == 0 ? SegmentType.Line : SegmentType.Arc;
        }
        /// <summary>The segment's chord (for an arc segment, the straight line between its ends).</summary>
        public LineSegment3d GetLineSegmentAt(int index)
        {
            if (index >= Segments) throw new Runtime.Exception(ErrorStatus.InvalidIndex, index.ToString());
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % vs.Count));
        }
        /// <summary>
        /// The arc of a bulged segment. Its normal is the polyline's for a positive bulge and the
        /// reverse for a negative one, so it always runs counter-clockwise about its own normal.
        /// Bulge 1 from (0,0) to (10,0) gives centre (5,0), radius 5.
        /// </summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.NotApplicable, "not an arc segment");
            Arc2d(vs[index].P, vs[(index + 1) % vs.Count].P, vs[index].B, out var c, out var r, out var sweep);
            var center = new Point3d(c.X, c.Y, Elevation).TransformBy(Ecs);
            var start = GetPoint3dAt(index);
            var normal = vs[index].B > 0 ? Normal.GetNormal() : -Normal.GetNormal();
            return new CircularArc3d(center, normal, start - center, r, 0, sweep);
        }

        /// <summary>Centre, radius and unsigned included angle of the bulge arc from a to b.</summary>
        internal static void Arc2d(Point2d a, Point2d b, double bulge, out Point2d center, out double radius, out double sweep)
        {
            double c = a.GetDistanceTo(b);
            radius = c * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
            double d = c * (1 - bulge * bulge) / (4 * bulge);
            var dir = (b - a).GetNormal();
            var mid = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            center = mid + new Vector2d(-dir.Y, dir.X) * d;
            sweep = 4 * Math.Atan(Math.Abs(bulge));
        }
        private Point2d Point2dAt(double t)
        {
            int i = Math.Max(0, Math.Min(Segments - 1, (int)Math.Floor(t)));
            double f = t - i;
            Point2d a = vs[i].P, b = vs[(i + 1) % vs.Count].P;
            if (vs[i].B == 0 || a == b) return a + (b - a) * f;
            Arc2d(a, b, vs[i].B, out var c, out var r, out var sweep);
            double ang = Math.Atan2(a.Y - c.Y, a.X - c.X) + Math.Sign(vs[i].B) * sweep * f;
            return new Point2d(c.X + r * Math.Cos(ang), c.Y + r * Math.Sin(ang));
        }
        public override double EndParam => Math.Max(0, Segments);
        public override Point3d GetPointAtParameter(double value)
        {
            if (vs.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "no vertices");
            var p = vs.Count == 1 ? vs[0].P : Point2dAt(value);
            return new Point3d(p.X, p.Y, Elevation).TransformBy(Ecs);
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var pts = vs.Select((v, i) => GetPoint3dAt(i)).ToList();
            for (int i = 0; i < Segments; i++)
                if (vs[i].B != 0) pts.AddRange(Sample(GetPointAtParameter, i, i + 1, 32));
            return pts;
        }
        public override void TransformBy(Matrix3d m)
        {
            var world = vs.Select((v, i) => GetPoint3dAt(i).TransformBy(m)).ToList();
            Normal = Transformed(Normal, m);
            bool flip = m.Determinant < 0;
            for (int i = 0; i < vs.Count; i++)
            {
                var p = ToPlane(world[i], Normal);
                var v = vs[i]; v.P = new Point2d(p.X, p.Y); if (flip) v.B = -v.B; vs[i] = v;
                Elevation = p.Z;
            }
        }
        /// <summary>Fills this polyline from a simple Polyline2d's vertices.</summary>
        public void ConvertFrom(Entity entity, bool transferId)
        {
            // transferId is ignored here, and the Polyline2d keeps its identity. In AutoCAD, true
            // makes this polyline take over the Polyline2d's ObjectId in its database.
            if (!(entity is Polyline2d p2)) throw new Runtime.Exception(ErrorStatus.NotApplicable, "only Polyline2d converts");
            entity.CopyProps(this);
            vs.Clear();
            foreach (var v in p2.Vertices) vs.Add(new V { P = new Point2d(v.Position.X, v.Position.Y), B = v.Bulge, SW = v.StartWidth, EW = v.EndWidth });
            Closed = p2.Closed; Elevation = p2.Elevation; Normal = p2.Normal;
        }
        /// <summary>One Line or Arc per non-empty segment.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i < Segments; i++)
            {
                var t = GetSegmentType(i);
                if (t == SegmentType.Line) { var s = GetLineSegmentAt(i); entitySet.Add(CopyProps(new Line(s.StartPoint, s.EndPoint))); }
                else if (t == SegmentType.Arc)
                {
                    Arc2d(vs[i].P, vs[(i + 1) % vs.Count].P, vs[i].B, out var c, out var r, out var sweep);
                    Point2d a = vs[i].P, b = vs[(i + 1) % vs.Count].P;
                    double sa = Math.Atan2(a.Y - c.Y, a.X - c.X), ea = Math.Atan2(b.Y - c.Y, b.X - c.X);
                    if (vs[i].B < 0) { var x = sa; sa = ea; ea = x; }
                    var arc = new Arc(new Point3d(c.X, c.Y, Elevation), Vector3d.ZAxis, r, sa, ea);
                    arc.TransformBy(Ecs);
                    entitySet.Add(CopyProps(arc));
                }
            }
        }
    }

    public enum Poly2dType { SimplePoly = 0 }
    public enum Poly3dType { SimplePoly = 0 }

    /// <summary>A vertex of a Polyline2d; Position is in the polyline's plane coordinates.</summary>
    public class Vertex2d : Entity
    {
        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth)
        {
            Position = position; Bulge = bulge; StartWidth = startWidth; EndWidth = endWidth;
        }
        public Point3d Position { get; set; }
        public double Bulge { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
    }

    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        public override void TransformBy(Matrix3d m) => Position = Position.TransformBy(m);
    }

    /// <summary>Base of the polylines whose vertices are objects of their own, enumerated as ObjectIds.</summary>
    public abstract class VertexPolyline<TVertex> : Curve, IEnumerable<ObjectId> where TVertex : Entity
    {
        internal List<TVertex> Vertices = new List<TVertex>();
        public IEnumerator<ObjectId> GetEnumerator() => Vertices.Select(v => v.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> OwnedObjects => Vertices;
        internal override void CloneParts() => Vertices = Vertices.Select(v => (TVertex)v.Clone()).ToList();
        internal abstract Point3d WorldAt(int i);
        private bool closed;
        public bool Closed { get => closed; set => closed = value; }
        internal int Segs => Vertices.Count < 2 ? 0 : Closed ? Vertices.Count : Vertices.Count - 1;
        public override double EndParam => Segs;
        public override Point3d GetPointAtParameter(double value)
        {
            if (Vertices.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "no vertices");
            int i = Math.Max(0, Math.Min(Math.Max(0, Segs - 1), (int)Math.Floor(value)));
            if (Segs == 0) return WorldAt(0);
            Point3d a = WorldAt(i), b = WorldAt((i + 1) % Vertices.Count);
            return a + (b - a) * (value - i);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, Vertices.Count).Select(WorldAt);
    }

    public class Polyline2d : VertexPolyline<Vertex2d>
    {
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            PolyType = type; Elevation = elevation; Closed = closed;
            for (int i = 0; i < vertices.Count; i++)
                Vertices.Add(new Vertex2d(vertices[i], bulges != null && i < bulges.Count ? bulges[i] : 0, startWidth, endWidth));
        }
        public Poly2dType PolyType { get; set; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        internal override Point3d WorldAt(int i) => new Point3d(Vertices[i].Position.X, Vertices[i].Position.Y, Elevation).TransformBy(Ecs);
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var p = new Polyline(); p.ConvertFrom(this, false);
            return p.ExtentPoints();
        }
        public override void TransformBy(Matrix3d m)
        {
            var p = new Polyline(); p.ConvertFrom(this, false); p.TransformBy(m);
            Normal = p.Normal; Elevation = p.Elevation;
            for (int i = 0; i < Vertices.Count; i++)
            {
                var q = p.GetPoint2dAt(i);
                Vertices[i].Position = new Point3d(q.X, q.Y, 0); Vertices[i].Bulge = p.GetBulgeAt(i);
            }
        }
        public override void Explode(DBObjectCollection entitySet)
        {
            var p = new Polyline(); p.ConvertFrom(this, false); p.Explode(entitySet);
        }
    }

    public class Polyline3d : VertexPolyline<PolylineVertex3d>
    {
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            PolyType = type; Closed = closed;
            foreach (var v in vertices) Vertices.Add(new PolylineVertex3d(v));
        }
        public Poly3dType PolyType { get; set; }
        internal override Point3d WorldAt(int i) => Vertices[i].Position;
        public override void TransformBy(Matrix3d m) { foreach (var v in Vertices) v.TransformBy(m); }
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i < Segs; i++) entitySet.Add(CopyProps(new Line(WorldAt(i), WorldAt((i + 1) % Vertices.Count))));
        }
    }

    public class NurbsData
    {
        private readonly DoubleCollection knots;
        internal NurbsData(double[] knots) { this.knots = new DoubleCollection(knots); }
        public DoubleCollection GetKnots() => new DoubleCollection(knots);
    }

    /// <summary>
    /// A NURBS curve, given by control points and knots, or by fit points, through which it is
    /// interpolated (chord-length parameters, clamped knots over [0, 1]).
    /// </summary>
    public class Spline : Curve
    {
        private int degree; private Point3d[] ctrl, fit; private double[] knots, weights;
        /// <summary>
        /// fitTolerance is ignored here, so the curve always passes exactly through the fit points.
        /// In AutoCAD, a non-zero tolerance only keeps the curve within that distance of them.
        /// </summary>
        public Spline(Point3dCollection fitPoints, int degree, double fitTolerance)
        {
            if (fitPoints.Count < 2) throw new Runtime.Exception(ErrorStatus.InvalidInput, "two fit points needed");
            fit = fitPoints.ToArray(); this.degree = degree;
            Refit();
        }
        /// <summary>weights may be null; knots has controlPoints.Count + degree + 1 values.</summary>
        public Spline(int degree, Point3dCollection controlPoints, DoubleCollection knots, DoubleCollection weights, bool closed)
        {
            var w = weights == null || weights.Count == 0 ? null : weights.ToArray();
            Nurbs.Check(degree, controlPoints.Count, knots.ToArray(), w);
            this.degree = degree; ctrl = controlPoints.ToArray(); this.knots = knots.ToArray(); this.weights = w; closedFlag = closed;
        }
        private bool closedFlag;
        private void Refit()
        {
            Nurbs.Interpolate(fit.Select(p => p.ToArray()).ToList(), degree, out var c, out knots);
            ctrl = c.Select(x => new Point3d(x)).ToArray(); weights = null;
            degree = knots.Length - ctrl.Length - 1;
        }
        public int Degree => degree;
        public bool Closed => closedFlag || (ctrl.Length > 0 && StartPoint == EndPoint);
        public bool HasFitData => fit != null;
        public int NumFitPoints => fit?.Length ?? 0;
        public Point3d GetFitPointAt(int index) => fit[index];
        public int NumControlPoints => ctrl.Length;
        public Point3d GetControlPointAt(int index) => ctrl[index];
        public NurbsData NurbsData => new NurbsData(knots);
        public override double StartParam => knots.Length == 0 ? 0 : knots[degree];
        public override double EndParam => knots.Length == 0 ? 0 : knots[knots.Length - degree - 1];
        public override Point3d GetPointAtParameter(double value)
        {
            if (ctrl.Length == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "empty spline");
            return new Point3d(Nurbs.Eval(degree, knots, weights, ctrl.Select(p => p.ToArray()).ToArray(), value));
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Sample(GetPointAtParameter, StartParam, EndParam, 200);
        public override void TransformBy(Matrix3d m)
        {
            ctrl = ctrl.Select(p => p.TransformBy(m)).ToArray();
            if (fit != null) fit = fit.Select(p => p.TransformBy(m)).ToArray();
        }
    }

    /// <summary>A 2D solid (filled triangle or quadrilateral); corners in the order 0,1,3,2 go round it.</summary>
    public class Solid : Entity
    {
        private Point3d[] pts = new Point3d[4];
        public Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4) { pts = new[] { pointer1, pointer2, pointer3, pointer4 }; }
        public Point3d GetPointAt(short index) => pts[index];
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        internal override void CloneParts() => pts = (Point3d[])pts.Clone();
        internal override IEnumerable<Point3d> ExtentPoints() => pts;
        public override void TransformBy(Matrix3d m) { pts = pts.Select(p => p.TransformBy(m)).ToArray(); Normal = Transformed(Normal, m); }
    }

    /// <summary>A 3D face; a triangle repeats its third corner as the fourth.</summary>
    public class Face : Entity
    {
        private Point3d[] pts = new Point3d[4];
        public Face(Point3d vertex0, Point3d vertex1, Point3d vertex2, Point3d vertex3) { pts = new[] { vertex0, vertex1, vertex2, vertex3 }; }
        public Point3d GetVertexAt(short vertexIndex) => pts[vertexIndex];
        internal override void CloneParts() => pts = (Point3d[])pts.Clone();
        internal override IEnumerable<Point3d> ExtentPoints() => pts;
        public override void TransformBy(Matrix3d m) => pts = pts.Select(p => p.TransformBy(m)).ToArray();
    }

    /// <summary>A 3D solid kept as its planar faces (each an outward, counter-clockwise polygon).</summary>
    public class Solid3d : Entity
    {
        internal List<Point3d[]> Faces = new List<Point3d[]>();
        /// <summary>Replaces the solid by a box of the given sizes centred on the origin, edges along the axes.</summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            if (xLen <= 0 || yLen <= 0 || zLen <= 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "box sizes must be positive");
            double x = xLen / 2, y = yLen / 2, z = zLen / 2;
            Point3d P(int i) => new Point3d((i & 1) == 0 ? -x : x, (i & 2) == 0 ? -y : y, (i & 4) == 0 ? -z : z);
            int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
            Faces = quads.Select(q => q.Select(P).ToArray()).ToList();
        }
        internal override void CloneParts() => Faces = new List<Point3d[]>(Faces);
        internal override IEnumerable<Point3d> ExtentPoints() => Faces.SelectMany(f => f);
        public override void TransformBy(Matrix3d m)
        {
            bool flip = m.Determinant < 0;
            Faces = Faces.Select(f => { var g = f.Select(p => p.TransformBy(m)); return (flip ? g.Reverse() : g).ToArray(); }).ToList();
        }
    }

    /// <summary>
    /// These five carry no geometry here, so GeometricExtents and TransformBy throw the base
    /// class's exceptions. In AutoCAD, such entities have extents and can be moved and transformed.
    /// </summary>
    public class Body : Entity { }
    public class Region : Entity { }
    public class Surface : Entity { }
    public class PolygonMesh : Entity { }
    public class PolyFaceMesh : Entity { }

    [Flags]
    public enum HatchLoopTypes
    {
        External = 1, Polyline = 2, Outermost = 16,
    }
    public enum HatchPatternType { PreDefined = 1 }
    public enum GradientPatternType { PreDefinedGradient = 0 }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }
        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }

    public class BulgeVertexCollection : List<BulgeVertex>
    {
        public BulgeVertexCollection() { }
        public BulgeVertexCollection(IEnumerable<BulgeVertex> vertices) : base(vertices) { }
    }

    /// <summary>A hatch boundary: either bulged vertices (IsPolyline) or 2D curves, in the hatch's plane.</summary>
    public class HatchLoop
    {
        internal HatchLoop(HatchLoopTypes type, BulgeVertexCollection polyline, Curve2dCollection curves)
        {
            LoopType = type; Polyline = polyline; Curves = curves ?? new Curve2dCollection();
        }
        public HatchLoopTypes LoopType { get; }
        public bool IsPolyline => Polyline != null;
        public BulgeVertexCollection Polyline { get; }
        public Curve2dCollection Curves { get; }
        internal IEnumerable<Point2d> Points()
        {
            if (!IsPolyline) return Curves.SelectMany(c => c.GetSamplePoints(33));
            var p = new Polyline { Closed = true };
            for (int i = 0; i < Polyline.Count; i++) p.AddVertexAt(i, Polyline[i].Vertex, Polyline[i].Bulge, 0, 0);
            return p.ExtentPoints().Select(q => new Point2d(q.X, q.Y));
        }
    }

    /// <summary>
    /// A hatch: loops in the plane of Normal at Elevation. "SOLID" is the solid fill; a gradient
    /// also counts as a solid fill; IsHatch is true for a pattern (neither). EvaluateHatch checks
    /// that there is a loop to fill.
    /// </summary>
    public class Hatch : Entity
    {
        private List<HatchLoop> loops = new List<HatchLoop>();
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Elevation { get; set; }
        public string PatternName { get; private set; } = "SOLID";
        public double PatternScale { get; set; } = 1;
        public bool IsGradient { get; private set; }
        public bool IsSolidFill => IsGradient || string.Equals(PatternName, "SOLID", StringComparison.OrdinalIgnoreCase);
        public bool IsHatch => !IsSolidFill;
        public int NumberOfLoops => loops.Count;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        internal override void CloneParts() => loops = new List<HatchLoop>(loops);

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            PatternName = patternName ?? ""; IsGradient = false;
        }
        public void SetGradient(GradientPatternType gradientType, string gradientName)
        {
            IsGradient = true; PatternName = "SOLID";
        }
        public HatchLoop GetLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= loops.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex, loopIndex.ToString());
            return loops[loopIndex];
        }
        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            var bv = new BulgeVertexCollection();
            for (int i = 0; i < vertices.Count; i++) bv.Add(new BulgeVertex(vertices[i], bulges != null && i < bulges.Count ? bulges[i] : 0));
            loops.Add(new HatchLoop(loopType | HatchLoopTypes.Polyline, bv, null));
        }
        /// <summary>edgeTypes (1 line, 2 circular arc, 3 elliptical arc, 4 spline) is not needed: each curve knows its kind.</summary>
        public void AppendLoop(HatchLoopTypes loopType, Curve2dCollection edgePtrs, IntegerCollection edgeTypes) =>
            loops.Add(new HatchLoop(loopType & ~HatchLoopTypes.Polyline, null, new Curve2dCollection(edgePtrs)));
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            // No pattern lines or fill are computed here. In AutoCAD, EvaluateHatch builds the
            // hatch's display geometry from its loops.
            if (loops.Count == 0 || loops.All(l => !l.Points().Any())) throw new Runtime.Exception(ErrorStatus.InvalidInput, "hatch has no boundary");
        }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            loops.SelectMany(l => l.Points()).Select(p => new Point3d(p.X, p.Y, Elevation).TransformBy(Ecs)).ToList();
        public override void TransformBy(Matrix3d m)
        {
            // The plane moves with the transform; loop coordinates are re-expressed in the new plane.
            var oldEcs = Ecs; var oldElev = Elevation;
            Normal = Transformed(Normal, m);
            var to2d = Matrix3d.WorldToPlane(Normal) * m * oldEcs * Matrix3d.Displacement(new Vector3d(0, 0, oldElev));
            Elevation = Point3d.Origin.TransformBy(to2d).Z;
            var planar = Matrix3d.Displacement(new Vector3d(0, 0, -Elevation)) * to2d;
            bool flip = m.Determinant < 0;
            loops = loops.Select(l => l.IsPolyline
                ? new HatchLoop(l.LoopType, new BulgeVertexCollection(l.Polyline.Select(v => new BulgeVertex(v.Vertex.TransformBy(planar), flip ? -v.Bulge : v.Bulge))), null)
                : new HatchLoop(l.LoopType, null, new Curve2dCollection(l.Curves.Select(c => c.GetTransformedCopy(planar))))).ToList();
        }
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AttachmentPoint
    {
        BaseLeft = 0,
        TopLeft = 1,
        BaseCenter = 10, BaseRight = 11, BaseAlign = 12, BaseMid = 13, BaseFit = 14,
    }

    /// <summary>Single-line text. Position is the left end of the baseline.</summary>
    public class DBText : Entity
    {
        public DBText() { }
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public double Thickness { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        /// <summary>HorizontalMode and VerticalMode as one value (Top/Middle/Bottom/Base × Left/Center/Right, or BaseAlign/BaseMid/BaseFit).</summary>
        public AttachmentPoint Justify
        {
            get
            {
                int h = (int)HorizontalMode;
                if (h >= 3) return h == 3 ? AttachmentPoint.BaseAlign : h == 4 ? AttachmentPoint.BaseMid : AttachmentPoint.BaseFit;
                if (VerticalMode == TextVerticalMode.TextBase) return h == 0 ? AttachmentPoint.BaseLeft : h == 1 ? AttachmentPoint.BaseCenter : AttachmentPoint.BaseRight;
                int row = VerticalMode == TextVerticalMode.TextTop ? 0 : VerticalMode == TextVerticalMode.TextVerticalMid ? 1 : 2;
                return (AttachmentPoint)(row * 3 + h + 1);
            }
            set
            {
                int v = (int)value;
                if (v >= 1 && v <= 9)
                {
                    HorizontalMode = (TextHorizontalMode)((v - 1) % 3);
                    VerticalMode = new[] { TextVerticalMode.TextTop, TextVerticalMode.TextVerticalMid, TextVerticalMode.TextBottom }[(v - 1) / 3];
                    return;
                }
                VerticalMode = TextVerticalMode.TextBase;
                HorizontalMode = value == AttachmentPoint.BaseCenter ? TextHorizontalMode.TextCenter : value == AttachmentPoint.BaseRight ? TextHorizontalMode.TextRight
                    : value == AttachmentPoint.BaseAlign ? TextHorizontalMode.TextAlign : value == AttachmentPoint.BaseMid ? TextHorizontalMode.TextMid
                    : value == AttachmentPoint.BaseFit ? TextHorizontalMode.TextFit : TextHorizontalMode.TextLeft;
            }
        }
        public bool IsMirroredInX { get; set; }
        public bool IsMirroredInY { get; set; }
        public string TextStyleName { get; set; } = "Standard";
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);

        internal static double TextWidth(string s, double height, double widthFactor) =>
            (s ?? "").Sum(c => c >= 0x2E80 ? 1.0 : 0.6) * height * widthFactor;
        /// <summary>Text direction (the rotated X axis) in world space.</summary>
        internal Vector3d Direction => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(Ecs);
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var x = Direction; var y = Normal.GetNormal().CrossProduct(x);
            double w = TextWidth(TextString, Height, WidthFactor);
            return new[] { Position, Position + x * w, Position + y * Height, Position + x * w + y * Height };
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = Direction.TransformBy(m);
            double scale = Direction.TransformBy(m).Length;
            Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m);
            Normal = Transformed(Normal, m); Height *= scale;
            Rotation = PlaneAngle(x, Normal);
            if (m.Determinant < 0) IsMirroredInX = !IsMirroredInX;
        }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        /// <summary>A constant attribute shows its text in every reference and gets no attribute reference.</summary>
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        /// <summary>Takes the definition's text, tag and properties, placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            var d = (AttributeDefinition)attributeDefinition.GetTransformedCopy(blockTransform);
            d.CopyProps(this);
            Tag = d.Tag; Invisible = d.Invisible; TextString = d.TextString; Position = d.Position; AlignmentPoint = d.AlignmentPoint;
            Height = d.Height; Rotation = d.Rotation; WidthFactor = d.WidthFactor; Thickness = d.Thickness; Normal = d.Normal;
            HorizontalMode = d.HorizontalMode; VerticalMode = d.VerticalMode; TextStyleName = d.TextStyleName;
            IsMirroredInX = d.IsMirroredInX; IsMirroredInY = d.IsMirroredInY;
        }
    }

    /// <summary>
    /// Multi-line text. Contents keeps the formatting codes; Text is the plain text with lines
    /// joined by "\r\n". Location is the attachment point of the text block.
    /// </summary>
    public class MText : Entity
    {
        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public double Width { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double LineSpacingFactor { get; set; } = 1;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public string TextStyleName { get; set; } = "Standard";
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        public Vector3d Direction => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(Ecs);
        public string Text => string.Join("\r\n", Lines());
        public double LineSpacingDistance => TextHeight * LineSpacingFactor * 5 / 3;
        public double ActualHeight => Lines().Length == 0 ? 0 : TextHeight + (Lines().Length - 1) * LineSpacingDistance;

        /// <summary>The plain lines: \P and line breaks split lines, formatting codes are dropped.</summary>
        internal string[] Lines()
        {
            var s = Contents ?? "";
            s = s.Replace("\\\\", "\u0001").Replace("\\{", "\u0002").Replace("\\}", "\u0003");
            s = Regex.Replace(s, @"\\S([^;]*?)[\^/#]([^;]*);", "$1/$2");
            s = Regex.Replace(s, @"\\[ACcFfHhQqTtWp][^;]*;", "");
            s = Regex.Replace(s, @"\\[LlOoKk]", "");
            s = s.Replace("\\~", " ").Replace("{", "").Replace("}", "");
            s = s.Replace("\u0001", "\\").Replace("\u0002", "{").Replace("\u0003", "}");
            return s.Split(new[] { "\\P", "\r\n", "\n" }, StringSplitOptions.None);
        }

        private IEnumerable<DBText> Pieces()
        {
            var lines = Lines();
            int a = (int)Attachment - 1, col = a % 3, row = a / 3;
            double total = ActualHeight;
            var x = Direction; var y = Normal.GetNormal().CrossProduct(x);
            for (int i = 0; i < lines.Length; i++)
            {
                double w = DBText.TextWidth(lines[i], TextHeight, 1);
                double top = row == 0 ? 0 : row == 1 ? total / 2 : total;
                double dy = top - TextHeight - i * LineSpacingDistance;
                double dx = col == 0 ? 0 : col == 1 ? -w / 2 : -w;
                yield return CopyProps(new DBText
                {
                    TextString = lines[i], Position = Location + x * dx + y * dy, Height = TextHeight, Rotation = Rotation,
                    Normal = Normal, TextStyleName = TextStyleName,
                });
            }
        }
        /// <summary>One DBText per line.</summary>
        public override void Explode(DBObjectCollection entitySet) { foreach (var t in Pieces()) entitySet.Add(t); }
        internal override IEnumerable<Point3d> ExtentPoints() => Pieces().SelectMany(t => t.ExtentPoints()).DefaultIfEmpty(Location);
        public override void TransformBy(Matrix3d m)
        {
            var x = Direction.TransformBy(m);
            Location = Location.TransformBy(m); Normal = Transformed(Normal, m);
            TextHeight *= x.Length; Width *= x.Length; Rotation = PlaneAngle(x, Normal);
        }
    }

    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;
        internal List<AttributeReference> Items = new List<AttributeReference>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count => Items.Count;
        public ObjectId AppendAttribute(AttributeReference attributeReference)
        {
            Items.Add(attributeReference);
            if (owner.Database != null) owner.Database.Register(attributeReference, owner);
            return attributeReference.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => Items.Select(a => a.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An insert of a block: BlockTransform = move to Position · plane of Normal ·
    /// rotate by Rotation · scale by ScaleFactors · move the block's Origin to 0.</summary>
    public class BlockReference : Entity
    {
        private AttributeCollection attributes;
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position; BlockTableRecord = blockTableRecord; attributes = new AttributeCollection(this);
        }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        public string Name => (BlockTableRecord.Target as BlockTableRecord)?.Name ?? "";
        public AttributeCollection AttributeCollection => attributes;
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(Normal);
        public Matrix3d BlockTransform
        {
            get
            {
                var origin = (BlockTableRecord.Target as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var s = new Matrix3d(new double[] { ScaleFactors.X, 0, 0, 0, 0, ScaleFactors.Y, 0, 0, 0, 0, ScaleFactors.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Ecs * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * s * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }
        internal override IEnumerable<DBObject> OwnedObjects => attributes.Items;
        internal override void CloneParts()
        {
            var items = attributes.Items;
            attributes = new AttributeCollection(this) { Items = items.Select(a => (AttributeReference)a.Clone()).ToList() };
        }
        private IEnumerable<Entity> BlockEntities() =>
            (BlockTableRecord.Target as BlockTableRecord)?.Entities.Where(e => !(e is AttributeDefinition d && !d.Constant)) ?? Enumerable.Empty<Entity>();
        /// <summary>Copies of the block's entities (non-constant attribute definitions left out) placed by BlockTransform.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in BlockEntities()) entitySet.Add(e.GetTransformedCopy(m));
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = new List<Point3d>();
            foreach (var e in BlockEntities())
            {
                try { pts.AddRange(e.GeometricExtents.Corners().Select(p => p.TransformBy(m))); }
                catch (Runtime.Exception) { }
            }
            foreach (var a in attributes.Items.Where(a => !a.Invisible)) pts.AddRange(a.ExtentPoints());
            return pts;
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = Direction(Vector3d.XAxis).TransformBy(m); var y = Direction(Vector3d.YAxis).TransformBy(m);
            var z = Direction(Vector3d.ZAxis).TransformBy(m);
            Position = Position.TransformBy(m); Normal = Transformed(Normal, m);
            Rotation = PlaneAngle(x, Normal);
            double sign = m.Determinant < 0 ? -1 : 1;
            ScaleFactors = new Scale3d(ScaleFactors.X * x.Length, sign * ScaleFactors.Y * y.Length, ScaleFactors.Z * z.Length);
            foreach (var a in attributes.Items) a.TransformBy(m);
        }
        private Vector3d Direction(Vector3d axis) => axis.TransformBy(Ecs * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin));
    }

    /// <summary>
    /// A dimension: its geometry in world space, Measurement computed from it, and the text
    /// DimensionText, where "" or "&lt;&gt;" stands for the measurement (two decimals; angles in degrees).
    /// </summary>
    public abstract class Dimension : Entity
    {
        public string DimensionText { get; set; } = "";
        public Point3d TextPosition { get; set; }
        public abstract double Measurement { get; }
        internal virtual string Prefix => "";
        internal virtual string Format(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        internal string FormattedMeasurement => Prefix + Format(Measurement);
        internal string ShownText =>
            string.IsNullOrEmpty(DimensionText) ? FormattedMeasurement : DimensionText.Replace("<>", FormattedMeasurement);
        internal double TextHeight => Database == null ? 2.5 : Database.Dimtxt * Database.Dimscale;
        /// <summary>Lines and arcs of the dimension, in world space.</summary>
        internal abstract IEnumerable<Entity> Graphics();
        /// <summary>Where the text sits and its direction, when TextPosition is not set.</summary>
        internal abstract void TextPlace(out Point3d mid, out double angle);
        private DBText TextPiece()
        {
            TextPlace(out var mid, out var angle);
            // A TextPosition exactly at the world origin counts as unset here, so the text goes to
            // TextPlace's spot instead. In AutoCAD, the origin is an ordinary text position.
            var at = TextPosition == Point3d.Origin ? mid : TextPosition;
            double w = DBText.TextWidth(ShownText, TextHeight, 1);
            var dir = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);
            return new DBText { TextString = ShownText, Height = TextHeight, Rotation = angle, Position = at - dir * (w / 2) + dir.CrossProduct(Vector3d.ZAxis) * -(TextHeight * 0.25) };
        }
        /// <summary>
        /// No arrowheads or extension-line offsets come out of this explosion. In AutoCAD,
        /// exploding a dimension also yields its arrowheads, and the text comes out as MText rather
        /// than DBText.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var e in Graphics()) entitySet.Add(CopyProps(e));
            entitySet.Add(CopyProps(TextPiece()));
        }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            Graphics().Concat(new[] { TextPiece() }).SelectMany(e => e.GeometricExtents.Corners());
        internal static Line L(Point3d a, Point3d b) => new Line(a, b);
        internal static Point3d Mid(Point3d a, Point3d b) => a + (b - a) * 0.5;
    }

    /// <summary>Linear dimension whose dimension line runs at Rotation and passes through DimLinePoint.</summary>
    public class RotatedDimension : Dimension
    {
        public RotatedDimension() { }
        public RotatedDimension(double rotation, Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText)
        {
            Rotation = rotation; XLine1Point = line1Point; XLine2Point = line2Point; DimLinePoint = dimensionLinePoint; DimensionText = dimensionText ?? "";
        }
        public double Rotation { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        internal virtual Vector3d Dir => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
        private Point3d Foot(Point3d p) => DimLinePoint + Dir * (p - DimLinePoint).DotProduct(Dir);
        public override double Measurement => Math.Abs((XLine2Point - XLine1Point).DotProduct(Dir));
        internal override IEnumerable<Entity> Graphics() => new Entity[]
        {
            L(Foot(XLine1Point), Foot(XLine2Point)), L(XLine1Point, Foot(XLine1Point)), L(XLine2Point, Foot(XLine2Point)),
        };
        internal override void TextPlace(out Point3d mid, out double angle)
        {
            mid = Mid(Foot(XLine1Point), Foot(XLine2Point));
            angle = Math.Atan2(Dir.Y, Dir.X);
            if (angle > Math.PI / 2 + 1e-9 || angle <= -Math.PI / 2 + 1e-9) angle += Math.PI;
            mid = mid + new Vector3d(-Math.Sin(angle), Math.Cos(angle), 0) * (TextHeight * 0.75);
        }
        public override void TransformBy(Matrix3d m)
        {
            var d = Dir.TransformBy(m);
            XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m); DimLinePoint = DimLinePoint.TransformBy(m);
            if (TextPosition != Point3d.Origin) TextPosition = TextPosition.TransformBy(m);
            Rotation = Math.Atan2(d.Y, d.X);
        }
    }

    /// <summary>Linear dimension parallel to the line from XLine1Point to XLine2Point.</summary>
    public class AlignedDimension : RotatedDimension
    {
        internal override Vector3d Dir => (XLine2Point - XLine1Point).IsZeroLength() ? Vector3d.XAxis : (XLine2Point - XLine1Point).GetNormal();
    }

    public class RadialDimension : Dimension
    {
        public Point3d Center { get; set; }
        public Point3d ChordPoint { get; set; }
        internal override string Prefix => "R";
        public override double Measurement => Center.DistanceTo(ChordPoint);
        internal override IEnumerable<Entity> Graphics() => new Entity[] { L(Center, ChordPoint) };
        internal override void TextPlace(out Point3d mid, out double angle) { mid = Mid(Center, ChordPoint); angle = 0; }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); ChordPoint = ChordPoint.TransformBy(m); }
    }

    public class DiametricDimension : Dimension
    {
        public Point3d ChordPoint { get; set; }
        public Point3d FarChordPoint { get; set; }
        internal override string Prefix => "Ø";
        public override double Measurement => ChordPoint.DistanceTo(FarChordPoint);
        internal override IEnumerable<Entity> Graphics() => new Entity[] { L(ChordPoint, FarChordPoint) };
        internal override void TextPlace(out Point3d mid, out double angle) { mid = Mid(ChordPoint, FarChordPoint); angle = 0; }
        public override void TransformBy(Matrix3d m) { ChordPoint = ChordPoint.TransformBy(m); FarChordPoint = FarChordPoint.TransformBy(m); }
    }

    /// <summary>Jogged radius: drawn from ChordPoint through JogPoint to OverrideCenter.</summary>
    public class RadialDimensionLarge : Dimension
    {
        public Point3d Center { get; set; }
        public Point3d ChordPoint { get; set; }
        public Point3d OverrideCenter { get; set; }
        public Point3d JogPoint { get; set; }
        internal override string Prefix => "R";
        public override double Measurement => Center.DistanceTo(ChordPoint);
        internal override IEnumerable<Entity> Graphics() => new Entity[] { L(ChordPoint, JogPoint), L(JogPoint, OverrideCenter) };
        internal override void TextPlace(out Point3d mid, out double angle) { mid = Mid(ChordPoint, JogPoint); angle = 0; }
        public override void TransformBy(Matrix3d m)
        {
            Center = Center.TransformBy(m); ChordPoint = ChordPoint.TransformBy(m); OverrideCenter = OverrideCenter.TransformBy(m); JogPoint = JogPoint.TransformBy(m);
        }
    }

    /// <summary>Arc length between the rays from Center through XLine1Point and XLine2Point, drawn through ArcPoint.</summary>
    public class ArcDimension : Dimension
    {
        public Point3d Center { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d ArcPoint { get; set; }
        private double A1 => Math.Atan2(XLine1Point.Y - Center.Y, XLine1Point.X - Center.X);
        private double A2 => Math.Atan2(XLine2Point.Y - Center.Y, XLine2Point.X - Center.X);
        public override double Measurement => Center.DistanceTo(XLine1Point) * Geo.Sweep(A1, A2);
        private Arc DimArc => new Arc(Center, Center.DistanceTo(ArcPoint), A1, A2);
        internal override IEnumerable<Entity> Graphics()
        {
            var a = DimArc;
            return new Entity[] { a, L(XLine1Point, a.StartPoint), L(XLine2Point, a.EndPoint) };
        }
        internal override void TextPlace(out Point3d mid, out double angle)
        {
            var a = DimArc; double t = (a.StartParam + a.EndParam) / 2;
            mid = a.GetPointAtParameter(t); angle = 0;
        }
        public override void TransformBy(Matrix3d m)
        {
            Center = Center.TransformBy(m); XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m); ArcPoint = ArcPoint.TransformBy(m);
        }
    }

    /// <summary>Angle between two lines, drawn as an arc through ArcPoint about their crossing.</summary>
    public class LineAngularDimension2 : Dimension
    {
        public Point3d XLine1Start { get; set; }
        public Point3d XLine1End { get; set; }
        public Point3d XLine2Start { get; set; }
        public Point3d XLine2End { get; set; }
        public Point3d ArcPoint { get; set; }
        internal Point3d Vertex
        {
            get
            {
                Vector3d d1 = XLine1End - XLine1Start, d2 = XLine2End - XLine2Start;
                double den = d1.X * d2.Y - d1.Y * d2.X;
                if (Math.Abs(den) < 1e-12) return XLine1Start;
                double t = ((XLine2Start.X - XLine1Start.X) * d2.Y - (XLine2Start.Y - XLine1Start.Y) * d2.X) / den;
                return XLine1Start + d1 * t;
            }
        }
        public override double Measurement => (XLine1End - XLine1Start).GetAngleTo(XLine2End - XLine2Start);
        internal override string Format(double v) => (v * 180 / Math.PI).ToString("0.##", CultureInfo.InvariantCulture) + "°";
        private Arc DimArc
        {
            get
            {
                var c = Vertex; double r = c.DistanceTo(ArcPoint);
                double a1 = Math.Atan2(XLine1End.Y - XLine1Start.Y, XLine1End.X - XLine1Start.X);
                double a2 = Math.Atan2(XLine2End.Y - XLine2Start.Y, XLine2End.X - XLine2Start.X);
                return Geo.Sweep(a1, a2) <= Math.PI ? new Arc(c, r, a1, a2) : new Arc(c, r, a2, a1);
            }
        }
        internal override IEnumerable<Entity> Graphics() => new Entity[] { DimArc };
        internal override void TextPlace(out Point3d mid, out double angle)
        {
            var a = DimArc; mid = a.GetPointAtParameter((a.StartParam + a.EndParam) / 2); angle = 0;
        }
        public override void TransformBy(Matrix3d m)
        {
            XLine1Start = XLine1Start.TransformBy(m); XLine1End = XLine1End.TransformBy(m);
            XLine2Start = XLine2Start.TransformBy(m); XLine2End = XLine2End.TransformBy(m); ArcPoint = ArcPoint.TransformBy(m);
        }
    }

    /// <summary>The X (UsingXAxis) or Y coordinate of DefiningPoint relative to Origin, led out to LeaderEndPoint.</summary>
    public class OrdinateDimension : Dimension
    {
        public bool UsingXAxis { get; set; }
        public Point3d Origin { get; set; }
        public Point3d DefiningPoint { get; set; }
        public Point3d LeaderEndPoint { get; set; }
        public override double Measurement => UsingXAxis ? DefiningPoint.X - Origin.X : DefiningPoint.Y - Origin.Y;
        internal override IEnumerable<Entity> Graphics() => new Entity[] { L(DefiningPoint, LeaderEndPoint) };
        internal override void TextPlace(out Point3d mid, out double angle) { mid = LeaderEndPoint; angle = UsingXAxis ? Math.PI / 2 : 0; }
        public override void TransformBy(Matrix3d m)
        {
            Origin = Origin.TransformBy(m); DefiningPoint = DefiningPoint.TransformBy(m); LeaderEndPoint = LeaderEndPoint.TransformBy(m);
        }
    }

    public class Leader : Curve
    {
        private List<Point3d> pts = new List<Point3d>();
        public bool AppendVertex(Point3d vertex) { pts.Add(vertex); return true; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        internal override void CloneParts() => pts = new List<Point3d>(pts);
        public override double EndParam => Math.Max(0, pts.Count - 1);
        public override Point3d GetPointAtParameter(double value)
        {
            if (pts.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "no vertices");
            int i = Math.Max(0, Math.Min(pts.Count - 2, (int)Math.Floor(value)));
            return pts.Count == 1 ? pts[0] : pts[i] + (pts[i + 1] - pts[i]) * (value - i);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => pts;
        public override void TransformBy(Matrix3d m) { pts = pts.Select(p => p.TransformBy(m)).ToList(); Normal = Transformed(Normal, m); }
        /// <summary>One Line per leader segment.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i + 1 < pts.Count; i++) entitySet.Add(CopyProps(new Line(pts[i], pts[i + 1])));
        }
    }

    /// <summary>A multileader: leader lines (each a list of points) and an MText content.</summary>
    public class MLeader : Entity
    {
        public List<Point3dCollection> LeaderLines { get; private set; } = new List<Point3dCollection>();
        public MText MText { get; set; }
        internal override void CloneParts()
        {
            LeaderLines = LeaderLines.Select(l => new Point3dCollection(l)).ToList();
            if (MText != null) MText = (MText)MText.Clone();
        }
        /// <summary>One Line per leader segment, then a copy of the MText.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var l in LeaderLines)
                for (int i = 0; i + 1 < l.Count; i++) entitySet.Add(CopyProps(new Line(l[i], l[i + 1])));
            if (MText != null) entitySet.Add(CopyProps((MText)MText.Clone()));
        }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            LeaderLines.SelectMany(l => l).Concat(MText == null ? Enumerable.Empty<Point3d>() : MText.ExtentPoints());
        public override void TransformBy(Matrix3d m)
        {
            LeaderLines = LeaderLines.Select(l => new Point3dCollection(l.Select(p => p.TransformBy(m)))).ToList();
            MText?.TransformBy(m);
        }
    }

    /// <summary>
    /// This enum has no Bottom member, unlike AutoCAD's MlineJustification, which lists Top, Zero
    /// and Bottom.
    /// </summary>
    public enum MlineJustification { Top = 0, Zero = 1 }

    /// <summary>
    /// A multiline of the plain two-line style: lines at +0.5 and -0.5 × Scale from the
    /// vertices' path for Zero justification, at 0 and -1 for Top, at +1 and 0 for any other value
    /// (positive to the left of the path).
    /// </summary>
    public class Mline : Entity
    {
        private List<Point3d> pts = new List<Point3d>();
        public MlineJustification Justification { get; set; } = MlineJustification.Top;
        public double Scale { get; set; } = 1;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public bool IsClosed { get; set; }
        public void AppendSegment(Point3d newVertex) => pts.Add(newVertex);
        internal override void CloneParts() => pts = new List<Point3d>(pts);
        private double[] Offsets => Justification == MlineJustification.Top ? new[] { 0.0, -1.0 }
            : Justification == MlineJustification.Zero ? new[] { 0.5, -0.5 } : new[] { 1.0, 0.0 };
        private Vector3d Left(int i, int j) => Normal.CrossProduct(pts[j] - pts[i]).GetNormal();
        /// <summary>The path moved sideways by d, mitred at the joints.</summary>
        private List<Point3d> OffsetPath(double d)
        {
            int n = pts.Count; var r = new List<Point3d>();
            for (int i = 0; i < n; i++)
            {
                bool hasPrev = i > 0 || IsClosed, hasNext = i < n - 1 || IsClosed;
                Vector3d a = hasPrev ? Left((i - 1 + n) % n, i) : Left(i, i + 1), b = hasNext ? Left(i, (i + 1) % n) : a;
                var bis = (a + b).GetNormal(); double c = bis.DotProduct(a);
                r.Add(pts[i] + bis * (d / (Math.Abs(c) < 1e-9 ? 1 : c)));
            }
            if (IsClosed && n > 0) r.Add(r[0]);
            return r;
        }
        /// <summary>Lines along each of the two offset paths.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            if (pts.Count < 2) return;
            foreach (var off in Offsets)
            {
                var p = OffsetPath(off * Scale);
                for (int i = 0; i + 1 < p.Count; i++) entitySet.Add(CopyProps(new Line(p[i], p[i + 1])));
            }
        }
        internal override IEnumerable<Point3d> ExtentPoints() => pts.Count < 2 ? pts : Offsets.SelectMany(o => OffsetPath(o * Scale));
        public override void TransformBy(Matrix3d m) { Scale *= Vector3d.XAxis.TransformBy(m).Length; pts = pts.Select(p => p.TransformBy(m)).ToList(); Normal = Transformed(Normal, m); }
    }

    /// <summary>A paper-space viewport: a Width × Height window at CenterPoint showing model space
    /// around ViewCenter (relative to ViewTarget) at the height ViewHeight.</summary>
    public class Viewport : Entity
    {
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Point2d ViewCenter { get; set; }
        public double ViewHeight { get; set; } = 1;
        public Point3d ViewTarget { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double TwistAngle { get; set; }
        public double CustomScale
        {
            get => ViewHeight == 0 ? 1 : Height / ViewHeight;
            set { if (value != 0) ViewHeight = Height / value; }
        }
        public bool On { get; set; } = true;
        /// <summary>1 for the layout's own sheet viewport, 2, 3, ... for the others, in order added.</summary>
        public int Number =>
            (OwnerId.Target as BlockTableRecord)?.Entities.OfType<Viewport>().ToList().IndexOf(this) + 1 ?? 0;
        internal override IEnumerable<Point3d> ExtentPoints() => new[]
        {
            CenterPoint - new Vector3d(Width / 2, Height / 2, 0), CenterPoint + new Vector3d(Width / 2, Height / 2, 0),
        };
        public override void TransformBy(Matrix3d m)
        {
            double s = Vector3d.XAxis.TransformBy(m).Length;
            CenterPoint = CenterPoint.TransformBy(m); Width *= s; Height *= s;
        }
    }
}
