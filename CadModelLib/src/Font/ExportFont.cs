/*
 * Carries font-wide metrics plus one glyphs record, with defaults preset for a family named
 * Helvetiker at a resolution of 1000 units.
 */
using CadModelLib.CadModel.Common;
using System;

namespace CadModelLib.CadModel.Font
{
    public class ExportFont
    {
        private glyphs _glyphs;

        public glyphs glyphs { get => _glyphs; set => _glyphs = value; }
        private Int32 _ascender = 1189;
        private Int32 _underlinePosition = -100;
        /// <summary>
        /// The box's yMax and yMin equal the ascender and descender defaults (1189 and -334), so
        /// changing one set without the other leaves them out of step.
        /// </summary>
        private boundingBox _boundingBox = new boundingBox() { yMin = -334, xMin = -111, yMax = 1189, xMax = 1672 };
        /// <summary>
        /// This property is private, so Newtonsoft's default serializer skips it and the box never
        /// appears in output.
        /// </summary>
        private boundingBox boundingBox { get => _boundingBox; set => _boundingBox = value; }
        private Int32 _resolution = 1000;
        private Int32 _descender = -334;
        private string _familyName = "Helvetiker";
        private Int32 _lineHeight = 1522;
        private Int32 _underlineThickness = 50;

        public Int32 ascender { get => _ascender; set => _ascender = value; }
        public Int32 underlinePosition { get => _underlinePosition; set => _underlinePosition = value; }
        public Int32 resolution { get => _resolution; set => _resolution = value; }
        public Int32 descender { get => _descender; set => _descender = value; }
        public string familyName { get => _familyName; set => _familyName = value; }
        public Int32 lineHeight { get => _lineHeight; set => _lineHeight = value; }
        public Int32 underlineThickness { get => _underlineThickness; set => _underlineThickness = value; }
    }
}
