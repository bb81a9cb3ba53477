/*
 * Plain struct with public fields describing one layer; in a default instance Name, Color and
 * Handle are null.
 */
using Autodesk.AutoCAD.Colors;
using System;

namespace CadModelLib.CadModel.LayerTable
{
    public struct LayerInfoDto
    {
        public string Name;         // 图层名
        public Int16 LineWeight;      // 线宽（1/100 mm）
        public bool IsFrozen;       // 是否冻结
        public bool IsOff;          // 是否关闭
        public Autodesk.AutoCAD.Colors.Color Color;    // 颜色
        public string Handle;
    }
}
