/*
 * Describes one axis: its id, line segments, handle strings and named intersection points, with
 * every collection starting empty rather than null.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Axis
{
    internal class AxisInfo
    {
        public string AxisId { get; set; }
        public List<AxisSegment> Segments { get; set; } = new List<AxisSegment>();
        public List<string> Handle { get; set; } = new List<string>();
        public Dictionary<string, Point3d> Intersections { get; set; } = new Dictionary<string, Point3d>();
    }
}
