/*
 * One glyph record: integer x extents, a double ha, an outline string o and an integer fh.
 * ShxFontModel keys these records by string, and ExportFont holds one.
 */
using CadModelLib.CadModel.Common;
using System;

namespace CadModelLib.CadModel.Font
{
    public class glyphs
    {
        private int _x_min;

        private int _x_max;

        private double _ha;

        private string _o;

        public Int32 x_min { get => _x_min; set => _x_min = value; }
        public Int32 x_max { get => _x_max; set => _x_max = value; }
        public double ha { get => _ha; set => _ha = value; }
        public string o { get => _o; set => _o = value; }
        public Int32 fh { get; set; }
    }
}
