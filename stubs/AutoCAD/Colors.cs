// Stand-in for AutoCAD's colour type (Autodesk.AutoCAD.Colors). A colour is ByLayer, ByBlock,
// an index colour (ACI 1..255) or an RGB colour. ColorValue gives the RGB: the standard indices
// 1..9 use their fixed values; 10..249 follow a plain hue wheel (24 hues of 15°, each with five
// shades, even indices full colour and odd ones half-way to white); 250..255 are greys.
// ByLayer, ByBlock and index 7 give white.
using System;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>
    /// Colours are immutable values made only through FromColorIndex or FromRgb. ColorValue turns
    /// an index colour into RGB through AciToRgb and the Standard table, while FromRgb keeps the
    /// RGB bytes and records the closest of the nine standard colours as ColorIndex.
    /// </summary>
    public enum ColorMethod
    {
        ByLayer = 0xC0,
        ByBlock = 0xC1,
        ByColor = 0xC2,
        ByAci = 0xC3,
    }

    public sealed class Color
    {
        private readonly byte r, g, b;
        private Color(ColorMethod method, short index, byte r, byte g, byte b)
        {
            ColorMethod = method; ColorIndex = index; this.r = r; this.g = g; this.b = b;
        }

        public ColorMethod ColorMethod { get; }
        /// <summary>ACI of the colour: 256 ByLayer, 0 ByBlock, the index for ACI colours, and the
        /// nearest standard index (1..9) for RGB colours.</summary>
        public short ColorIndex { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;

        public System.Drawing.Color ColorValue
        {
            get
            {
                if (ColorMethod == ColorMethod.ByColor) return System.Drawing.Color.FromArgb(r, g, b);
                if (ColorMethod == ColorMethod.ByAci) { var c = AciToRgb(ColorIndex); return System.Drawing.Color.FromArgb(c[0], c[1], c[2]); }
                return System.Drawing.Color.FromArgb(255, 255, 255);
            }
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
                case ColorMethod.ByBlock: return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
                case ColorMethod.ByAci:
                    if (colorIndex == 256) return FromColorIndex(ColorMethod.ByLayer, 256);
                    if (colorIndex == 0) return FromColorIndex(ColorMethod.ByBlock, 0);
                    if (colorIndex < 1 || colorIndex > 255) throw new ArgumentOutOfRangeException(nameof(colorIndex));
                    return new Color(ColorMethod.ByAci, colorIndex, 0, 0, 0);
                default: throw new ArgumentException("Not an index colour method", nameof(colorMethod));
            }
        }

        public static Color FromRgb(byte red, byte green, byte blue) =>
            new Color(ColorMethod.ByColor, NearestStandardIndex(red, green, blue), red, green, blue);

        public override bool Equals(object obj) =>
            obj is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.r == r && c.g == g && c.b == b;
        public override int GetHashCode() => ((int)ColorMethod << 24) ^ (ColorIndex << 12) ^ (r << 16) ^ (g << 8) ^ b;
        public override string ToString() =>
            IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : ColorMethod == ColorMethod.ByAci ? ColorIndex.ToString() : $"{r},{g},{b}";

        private static readonly byte[][] Standard =
        {
            null,
            new byte[] { 255, 0, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 0, 255, 0 },
            new byte[] { 0, 255, 255 }, new byte[] { 0, 0, 255 }, new byte[] { 255, 0, 255 },
            new byte[] { 255, 255, 255 }, new byte[] { 128, 128, 128 }, new byte[] { 192, 192, 192 },
        };

        internal static byte[] AciToRgb(int index)
        {
            if (index >= 1 && index <= 9) return Standard[index];
            if (index >= 250) { var v = (byte)(51 + (index - 250) * 204 / 5); return new[] { v, v, v }; }
            double hue = (index / 10 - 1) * 15.0;
            double value = new[] { 1.0, 0.8, 0.6, 0.5, 0.3 }[index % 10 / 2];
            bool pale = index % 2 == 1;
            double h = hue / 60, x = 1 - Math.Abs(h % 2 - 1);
            double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x }
                : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
            var res = new byte[3];
            for (int i = 0; i < 3; i++)
            {
                double c = pale ? (rgb[i] + 1) / 2 : rgb[i];
                res[i] = (byte)Math.Round(255 * c * value);
            }
            return res;
        }

        private static short NearestStandardIndex(byte r, byte g, byte b)
        {
            short best = 7; int bestD = int.MaxValue;
            for (short i = 1; i <= 9; i++)
            {
                var c = Standard[i];
                int d = (c[0] - r) * (c[0] - r) + (c[1] - g) * (c[1] - g) + (c[2] - b) * (c[2] - b);
                if (d < bestD) { bestD = d; best = i; }
            }
            return best;
        }
    }
}
