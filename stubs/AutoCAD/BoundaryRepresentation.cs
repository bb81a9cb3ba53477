// Stand-in for AutoCAD's boundary representation and meshing (Autodesk.AutoCAD.BoundaryRepresentation).
// A Brep is read from a Solid3d's planar faces: its vertices and a Mesh2d whose
// elements are the faces themselves (quadrilaterals and triangles stay whole, larger polygons
// are fanned into triangles), each wound counter-clockwise seen from outside.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    /// <summary>Errors of the boundary representation; not an Autodesk.AutoCAD.Runtime.Exception.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class Vertex
    {
        internal Vertex(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    public class Edge
    {
        public Vertex Vertex1 { get; }
        public Vertex Vertex2 { get; }
    }

    public class Brep : IDisposable
    {
        internal readonly List<Point3d[]> Faces;
        public Brep(Entity entity)
        {
            if (!(entity is Solid3d solid)) throw new Exception("Brep needs a Solid3d, not " + entity?.GetType().Name);
            Faces = solid.Faces.ToList();
        }
        public IEnumerable<Vertex> Vertices => Faces.SelectMany(f => f).Distinct().Select(p => new Vertex(p)).ToList();
        public void Dispose() { }
    }

    public class Mesh2dControl : IDisposable
    {
        public uint MaxSubdivisions { get; set; }
        public void Dispose() { }
    }

    public class Mesh2dFilter : IDisposable
    {
        internal readonly List<Brep> Breps = new List<Brep>();
        public void Insert(Brep brep, Mesh2dControl control) => Breps.Add(brep);
        public void Dispose() { }
    }

    public class Node
    {
        internal Node(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    public class Element2d
    {
        internal Element2d(IEnumerable<Point3d> points) { Nodes = points.Select(p => new Node(p)).ToList(); }
        public IEnumerable<Node> Nodes { get; }
        public override string ToString() => "Element2d(" + string.Join(" ", Nodes.Select(n => n.Point.ToString())) + ")";
    }

    public class Mesh2d : IDisposable
    {
        public Mesh2d(Mesh2dFilter filter)
        {
            var e = new List<Element2d>();
            foreach (var f in filter.Breps.SelectMany(b => b.Faces))
            {
                if (f.Length == 3 || f.Length == 4) e.Add(new Element2d(f));
                else for (int i = 1; i + 1 < f.Length; i++) e.Add(new Element2d(new[] { f[0], f[i], f[i + 1] }));
            }
            Element2ds = e;
        }
        public IEnumerable<Element2d> Element2ds { get; }
        public void Dispose() { }
    }
}
