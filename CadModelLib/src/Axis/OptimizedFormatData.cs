/*
 * Output map from string keys to AxisOutputInfo, starting empty, with the same shape as
 * AxisGridData.
 */
using System.Collections.Generic;

namespace CadModelLib.CadModel.Axis
{
    internal class OptimizedFormatData
    {
        public Dictionary<string, AxisOutputInfo> Axes { get; set; } = new Dictionary<string, AxisOutputInfo>();
    }
}
