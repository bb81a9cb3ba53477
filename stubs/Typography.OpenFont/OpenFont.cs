// Stand-in (adapter) for the Typography.OpenFont TrueType reader, which no package serves under
// that name. It has only the members that GenerateFont.cs and GlyphPointFList.cs use, and hands
// all parsing to the Machina.Typography.OpenFont package (extern alias Machina).
//
// Two values Machina keeps to itself are taken by reflection on the parsed Machina objects:
//  - GlyphPointF.onCurve: Machina's GlyphPointF has the flag only as the internal field
//    "onCurve"; each point's field is read with FieldInfo.GetValue.
//  - Typeface.UnderlineThickness: Machina parses the 'post' table into its internal
//    Typeface.PostTable property, whose type is internal but has a public UnderlineThickness
//    property; both are read with PropertyInfo.GetValue. A font without a 'post' table gives 0.
extern alias Machina;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using M = Machina::Typography.OpenFont;

namespace Typography.OpenFont
{
    public class OpenFontReader
    {
        /// <summary>Reads the font at the stream's start; null where Machina gives null.</summary>
        public Typeface Read(Stream stream)
        {
            M.Typeface typeface = new M.OpenFontReader().Read(stream);
            return typeface == null ? null : new Typeface(typeface);
        }
    }

    public class Typeface
    {
        private readonly M.Typeface _typeface;

        internal Typeface(M.Typeface typeface)
        {
            _typeface = typeface;
        }

        public string Name => _typeface.Name;
        public ushort UnitsPerEm => _typeface.UnitsPerEm;
        public short Ascender => _typeface.Ascender;
        public short Descender => _typeface.Descender;
        public short UnderlinePosition => _typeface.UnderlinePosition;

        public short UnderlineThickness
        {
            get
            {
                PropertyInfo postProperty = typeof(M.Typeface).GetProperty("PostTable", BindingFlags.Instance | BindingFlags.NonPublic);
                if (postProperty == null)
                {
                    throw new MissingMemberException("Machina Typeface", "PostTable");
                }
                object post = postProperty.GetValue(_typeface);
                if (post == null)
                {
                    return 0;
                }
                return (short)post.GetType().GetProperty("UnderlineThickness").GetValue(post);
            }
        }

        public void CollectUnicode(List<uint> unicodes) => _typeface.CollectUnicode(unicodes);

        public ushort GetGlyphIndex(int codepoint) => _typeface.GetGlyphIndex(codepoint);

        public ushort GetAdvanceWidthFromGlyphIndex(ushort glyphIndex) => _typeface.GetAdvanceWidthFromGlyphIndex(glyphIndex);

        public Glyph GetGlyph(ushort glyphIndex)
        {
            M.Glyph glyph = _typeface.GetGlyph(glyphIndex);
            return glyph == null ? null : new Glyph(glyph);
        }
    }

    public class Glyph
    {
        private static readonly FieldInfo OnCurveField =
            typeof(M.GlyphPointF).GetField("onCurve", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly M.Glyph _glyph;
        private GlyphPointF[] _glyphPoints;

        internal Glyph(M.Glyph glyph)
        {
            _glyph = glyph;
        }

        /// <summary>The outline points in font units, converted once on first use.</summary>
        public GlyphPointF[] GlyphPoints
        {
            get
            {
                if (_glyphPoints == null)
                {
                    if (OnCurveField == null)
                    {
                        throw new MissingFieldException("Machina GlyphPointF", "onCurve");
                    }
                    M.GlyphPointF[] source = _glyph.GlyphPoints ?? new M.GlyphPointF[0];
                    GlyphPointF[] points = new GlyphPointF[source.Length];
                    for (int i = 0; i < source.Length; i++)
                    {
                        points[i] = new GlyphPointF(source[i].X, source[i].Y, (bool)OnCurveField.GetValue(source[i]));
                    }
                    _glyphPoints = points;
                }
                return _glyphPoints;
            }
        }

        public ushort[] EndPoints => _glyph.EndPoints;
        public short MinX => _glyph.MinX;
        public short MaxX => _glyph.MaxX;
        public short MinY => _glyph.MinY;
        public short MaxY => _glyph.MaxY;
        public Bounds Bounds => new Bounds(_glyph.Bounds.YMin, _glyph.Bounds.YMax);
    }

    /// <summary>The glyph's vertical extent, the part of Machina's bounds the callers read.</summary>
    public struct Bounds
    {
        public Bounds(short yMin, short yMax)
        {
            YMin = yMin;
            YMax = yMax;
        }

        public short YMin { get; }
        public short YMax { get; }
    }

    public struct GlyphPointF
    {
        public bool onCurve;

        public GlyphPointF(float x, float y, bool onCurve)
        {
            X = x;
            Y = y;
            this.onCurve = onCurve;
        }

        public float X { get; }
        public float Y { get; }
    }
}
