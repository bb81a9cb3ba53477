/*
 * Describes a TrueType glyph with numeric metrics (ha, x_min, x_max, AdvanceWidth), an outline
 * string o, its glyph index, a scale factor and a clockwise flag.
 */
using System;

namespace CadModelLib.CadModel.Font
{
    public class TTFGlyph
    {
        public double ha { get; set; }
        public double x_min { get; set; }
        public double x_max { get; set; }
        public string o { get; set; }
        public Double AdvanceWidth { get; set; }

        public Int32 glyphIndex { get; set; }

        /// <summary>
        /// 缩放系数 1单位转1000坐标比例值
        /// </summary>
        public double scale { get; set; }

        /// <summary>
        /// 是否顺时针
        /// </summary>
        public bool IsClockwise { get; set; }
    }
}
