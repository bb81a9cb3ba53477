/*
 * Builds small SHX fonts byte by byte in the shapes, bigfont and unifont layouts, reads them with
 * ShxTextReader and compares each decoded glyph with an expected string. Load deletes the file
 * right after Read, so every later call on the reader works from what Read kept. Describe flattens
 * a result into moves, lines and arcs plus its bounding box, rounding so the strings match
 * exactly. The last test converts a whole drawing and checks that only the glyphs the drawing uses
 * reach the typeface JSON.
 */
using accoreconsole;
using Autodesk.AutoCAD.DatabaseServices;
using CadModelLib.CadModel.Font;
using Example;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class ShxTextReaderTests
    {
        private static byte[] Header(string kind)
        {
            // The header is 25 bytes: the signature text, CR LF and the 0x1A byte; the bigfont
            // test's offsets count on that length.
            return Encoding.ASCII.GetBytes("AutoCAD-86 " + kind + " 1.0\r\n\x1A");
        }

        private static byte[] Name(string name, params byte[] bytes)
        {
            // A shape record's data is its null-terminated name followed by the given bytes.
            return Encoding.ASCII.GetBytes(name + "\0").Concat(bytes).ToArray();
        }

        private static ShxTextReader Load(Action<BinaryWriter> write)
        {
            string path = Path.Combine(Path.GetTempPath(), "shx-" + Guid.NewGuid().ToString("N") + ".shx");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                write(writer);
            }
            var reader = new ShxTextReader();
            reader.Read(path);
            File.Delete(path);
            return reader;
        }

        private static string N(double value)
        {
            // Four decimals and the invariant culture give 1.5708 for π/2 whatever the machine's
            // locale.
            return Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 路径写成 "m x y|l x y|a cx cy r start end clockwise"，框写成 "minX minY maxX maxY"
        /// </summary>
        private static string Describe(ResultModelList result)
        {
            var parts = result.Pairs.Values.Select(m => m.EllipseCurve != null
                ? "a " + N(m.EllipseCurve.Center.X) + " " + N(m.EllipseCurve.Center.Y) + " " + N(m.EllipseCurve.Radius) + " " + N(m.EllipseCurve.Startangle) + " " + N(m.EllipseCurve.Endangle) + " " + m.EllipseCurve.Aclockwise
                : (m.WriteDown ? "l " : "m ") + N(m.Line.X) + " " + N(m.Line.Y));
            return string.Join("|", parts) + " / " + N(result.Box.Min.X) + " " + N(result.Box.Min.Y) + " " + N(result.Box.Max.X) + " " + N(result.Box.Max.Y);
        }

        [Fact]
        public void Shapes_ReadsHeightsVectorsScaleOctantArcAndPushPop()
        {
            byte[] info = Name("T", 6, 2, 0, 0);
            // 抬笔上移1，落笔，放大2倍右画1，还原，八分圆弧(半径1，起始0，2个八分位)，压栈，左画1，出栈，抬笔位移(3,-2)
            byte[] a = Name("A", 2, 0x14, 1, 4, 2, 0x10, 3, 2, 10, 1, 0x02, 5, 0x18, 6, 2, 8, 3, 0xFE, 0);
            var reader = Load(w =>
            {
                w.Write(Header("shapes"));
                // The index lists shape 0 and 0x41 with their lengths, and the data follows in the
                // same order; GetList leaves shape 0 out.
                w.Write((ushort)0); w.Write((ushort)0x41); w.Write((ushort)2);
                w.Write((ushort)0); w.Write((ushort)info.Length);
                w.Write((ushort)0x41); w.Write((ushort)a.Length);
                w.Write(info);
                w.Write(a);
            });

            Assert.Equal(new List<int> { 0x41 }, reader.GetList());
            Assert.Equal(6, reader.Up);
            Assert.Equal(2, reader.Down);
            Assert.Equal("\\u0041", reader.GetCodeValue(0x41));
            // Trace: the arc runs around (1,1) from (2,1) to (1,2); the pop returns there after
            // the left stroke to (0,2), so the (3,-2) move ends at (4,0), a pen-up point the box 0
            // 1 2 2 leaves out.
            Assert.Equal("m 0 1|l 2 1|a 1 1 1 0 1.5708 0|l 0 2|m 4 0 / 0 1 2 2", Describe(reader.ReadCode(0x41)));
        }

        [Fact]
        public void BigFont_ReadsIndexByAddressAndBulgeArc()
        {
            byte[] info = Name("B", 8, 0, 0, 0);
            // 以编码为名称；抬笔上移1，落笔，凸度127的半圆到(2,1)，抬笔右移3
            byte[] glyph = new byte[] { 0xB0, 0xA1, 0, 2, 0x14, 1, 12, 2, 0, 127, 2, 0x30, 0 };
            // The 25 header bytes, three shorts and two shorts put the index at 25 + 6 + 4 = 35;
            // three 8-byte entries move the info data to 35 + 24 = 59.
            const int indexStart = 25 + 6 + 4;
            int infoAddress = indexStart + 3 * 8;
            var reader = Load(w =>
            {
                w.Write(Header("bigfont"));
                w.Write((short)2); w.Write((short)3); w.Write((short)1);
                w.Write((short)0x81); w.Write((short)0xFE);
                w.Write((ushort)0); w.Write((ushort)info.Length); w.Write(infoAddress);
                // An entry with zero code, length and address sits in the index yet never shows up
                // in GetList.
                w.Write((ushort)0); w.Write((ushort)0); w.Write(0);
                // The glyph data starts right after the 6-byte info record, at 59 + 6 = 65.
                w.Write((ushort)0xB0A1); w.Write((ushort)glyph.Length); w.Write(infoAddress + info.Length);
                w.Write(info);
                w.Write(glyph);
            });

            Assert.Equal(new List<int> { 0xB0A1 }, reader.GetList());
            Assert.Equal(8, reader.Up);
            Assert.Equal(0, reader.Down);
            Assert.Equal("\\u0041", reader.GetCodeValue(0x41));
            // Only the form of the double-byte code's value is checked, not which character it is.
            Assert.Matches(@"^\\u[0-9A-F]{4}$", reader.GetCodeValue(0xB0A1));
            // The semicircle from (0,1) to (2,1) turns around (1,1) from π to 2π; the box reaches
            // y 0 at the arc's lowest point, not only at its ends, and leaves out the pen-up point
            // (5,1).
            Assert.Equal("m 0 1|a 1 1 1 3.1416 6.2832 0|m 5 1 / 0 0 2 1", Describe(reader.ReadCode(0xB0A1)));
        }

        [Fact]
        public void Unifont_ReadsInfoSubshapeVerticalSkipAndClockwiseArc()
        {
            byte[] info = Name("U", 10, 3, 0, 1, 0, 0);
            byte[] one = Name("one", 1, 0x14, 2, 0x10, 0);
            // 压栈，子形0x31，出栈，缩小一半，跳过竖排命令，抬笔位移，落笔多段位移，顺时针八分圆弧
            byte[] zhong = Name("zhong", 5, 7, 0x00, 0x31, 6, 3, 2, 14, 0x44, 8, 4, 0, 1, 9, 0, 4, 2, 0, 0, 0, 10, 2, 0xA2, 0);
            var reader = Load(w =>
            {
                w.Write(Header("unifont"));
                // Unlike the other layouts, the count is an int, then the info record's length and
                // data follow with no code in front; each shape comes as code, length and data
                // inline.
                w.Write(3);
                w.Write((short)info.Length);
                w.Write(info);
                w.Write((ushort)0x31); w.Write((ushort)one.Length); w.Write(one);
                w.Write((ushort)0x4E2D); w.Write((ushort)zhong.Length); w.Write(zhong);
            });

            Assert.Equal(new List<int> { 0x31, 0x4E2D }, reader.GetList());
            Assert.Equal(10, reader.Up);
            Assert.Equal(3, reader.Down);
            Assert.Equal("\\u4E2D", reader.GetCodeValue(0x4E2D));
            // The closing pen-up move to (1,1) lies outside the box 0 0 0 1.
            Assert.Equal("m 0 0|l 0 1|m 1 1 / 0 0 0 1", Describe(reader.ReadCode(0x31)));
            // Shape 0x31's path shows up inline at the start of zhong's, and the clockwise arc
            // from (3,2) around (3,1) to (4,1) sets the box's right edge at 4.
            Assert.Equal("m 0 0|l 0 1|m 2 0|l 2 2|l 3 2|a 3 1 1 1.5708 0 1 / 0 0 4 2", Describe(reader.ReadCode(0x4E2D)));
        }

        [Fact]
        public void ShxStyleExportsTheGlyphsOfTheDrawingsCharactersOnly()
        {
            // A shapes font with A, B and C, installed beside the plug-in; the drawing writes "BA".
            Host.Install(ConvertedSample.PluginDir, "simsun.ttf", "malgun.ttf");
            // Code 0 is the info record; the loop below gives A, B and C the codes 0x41 to 0x43.
            byte[][] shapes = { Name("T", 6, 2, 0, 0), Name("A", 1, 0x12, 0), Name("B", 1, 0x10, 0), Name("C", 1, 0x14, 0) };
            using (var w = new BinaryWriter(File.Create(Path.Combine(ConvertedSample.PluginDir, "Fonts", "abc.shx"))))
            {
                w.Write(Header("shapes"));
                w.Write((ushort)0); w.Write((ushort)0x43); w.Write((ushort)shapes.Length);
                for (int i = 0; i < shapes.Length; i++)
                {
                    w.Write((ushort)(i == 0 ? 0 : 0x40 + i)); w.Write((ushort)shapes[i].Length);
                }
                foreach (byte[] shape in shapes)
                {
                    w.Write(shape);
                }
            }
            Database db = new Database();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ((TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite)).Add(new TextStyleTableRecord() { Name = "Abc", FileName = "abc.shx" });
                BlockTable blocks = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                ((BlockTableRecord)trans.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(new DBText() { TextString = "BA", TextStyleName = "Abc" });
                trans.Commit();
            }
            string outPath = Path.Combine(Path.GetTempPath(), "shx-" + Guid.NewGuid().ToString("N"));
            Host.Open(db, Path.Combine(outPath, "plan.dwg"));

            Assert.True(ConvertCommand.Convert(db, Path.Combine(outPath, "plan.dwg"), outPath));
            JObject typeface = JObject.Parse(File.ReadAllText(Path.Combine(outPath, "fonts", "abc.shx0.typeface.json")));
            // Only A and B, the characters of "BA", may appear and C must be absent; sorting makes
            // the check ignore glyph order.
            Assert.Equal(new[] { "A", "B" }, ((JObject)typeface["glyphs"]).Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("m 0 0 l 1 1 ", (string)typeface["glyphs"]["A"]["o"]);
            // up comes from the info record's first byte.
            Assert.Equal(6, (int)typeface["up"]);
        }
    }
}
