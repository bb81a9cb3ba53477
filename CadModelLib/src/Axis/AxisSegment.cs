/*
 * One axis segment from Start to End, with its handle string.
 */
using Autodesk.AutoCAD.Geometry;

namespace CadModelLib.CadModel.Axis
{
    
    internal class AxisSegment
    {
        public Point3d Start { get; set; }
        public Point3d End { get; set; }
        public string Handle { get; set; }
    }
}
