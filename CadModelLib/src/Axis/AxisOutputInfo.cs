/*
 * Output form of an axis, shaped like AxisInfo but labeled by AxisNumber and holding
 * AxisOutputSegment items; every collection starts empty.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Axis
{
    internal class AxisOutputInfo
    {
        public string AxisNumber { get; set; }
        public List<AxisOutputSegment> Segments { get; set; } = new List<AxisOutputSegment>();
        public List<string> Handle { get; set; } = new List<string>();
        public Dictionary<string, Point3d> Intersections { get; set; } = new Dictionary<string, Point3d>();
    }
}
