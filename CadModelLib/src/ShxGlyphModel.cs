/*
 * Single-glyph counterpart of ShxFontModel: an outline string o with its bounding box, resolution,
 * underline thickness and line gap.
 */
using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Font;
using System;

namespace CadModelLib.CadModel
{
    public class ShxGlyphModel
    {
        public string o { get; set; }
        public boundingBox boundingBox { get; set; }
        public double resolution { get; set; }
        public double underlineThickness { get; set; }
        public Int16 LineGap { get; set; }
    }
}
