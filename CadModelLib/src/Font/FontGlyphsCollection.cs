/*
 * Groups a font family's glyphs with its bounding box, underline thickness, resolution and line
 * gap; FamilyName and Glyphs serialize as F and G.
 */
using CadModelLib.CadModel.Common;
using System;

namespace CadModelLib.CadModel.Font
{
    public class FontGlyphsCollection
    {

        [Newtonsoft.Json.JsonProperty("F")]
        public string FamilyName { get; set; }
        [Newtonsoft.Json.JsonProperty("G")]
        public object Glyphs { get; set; }
        public boundingBox boundingBox { get; set; }
        public double underlineThickness { get; set; }
        public Double resolution { get; set; }
        public Int16 LineGap { get; set; }

    }
}
