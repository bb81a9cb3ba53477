/*
 * One output segment between two AutoCAD points, tagged with a handle string.
 */
using Autodesk.AutoCAD.Geometry;

namespace CadModelLib.CadModel.Axis
{
    internal class AxisOutputSegment
    {
        public Point3d Start { get; set; } 
        public Point3d End { get; set; }
        public string Handle { get; set; }
    }
}
