/*
 * Font-level record for shape fonts: a string-keyed dictionary of glyphs records, along with a
 * boundingBox, family name, and double-valued ascender, descender, underline, resolution and line
 * height metrics.
 */
using CadModelLib.CadModel.Font;
using System.Collections.Generic;

namespace CadModelLib.CadModel
{
    public class ShxFontModel
    {
        public Dictionary<string,glyphs> glyphs { get; set; }
        public double ascender { get; set; }
        public double underlinePosition { get; set; }
        public boundingBox boundingBox { get; set; }
        public double resolution { get; set; }
        public double descender { get; set; }
        public string familyName { get; set; }
        public double lineHeight { get; set; }
        public double underlineThickness { get; set; }
    }
}
