/*
 * Wraps a list of Typography.OpenFont glyph points in one object.
 */
using System.Collections.Generic;
using Typography.OpenFont;

namespace CadModelLib.CadModel.Font
{
    public class GlyphPointFList
    {
        public List<GlyphPointF> glyphPointList { get; set; }
    }
}
