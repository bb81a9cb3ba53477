/*
 * Maps string keys to AxisInfo axes; the map starts empty.
 */
using System.Collections.Generic;

namespace CadModelLib.CadModel.Axis
{
    internal class AxisGridData
    {
        public Dictionary<string, AxisInfo> Axes { get; set; } = new Dictionary<string, AxisInfo>();
    }
}
