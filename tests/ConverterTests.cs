/*
 * Runs the CADCONVERT command once over the example drawing and checks what it writes: layer
 * handles and paper space names in root.json, per-entity files under ids, the Paper_Layout1
 * folder, rows in the SQLite file, font JSON files, the axis grid and radii in jsonData.json, and
 * glyph outlines of a TrueType style. ConvertedSample is an xUnit class fixture, so the conversion
 * happens once and every test in ConverterTests reads the same output folder. Two tests stand
 * apart: one rewrites a temp file through FileHelp, and one converts a drawing whose only line
 * sits on a layer that is never defined and expects error code 2.
 */
using accoreconsole;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Example;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The example's drawing converted once by the CADCONVERT command, as AutoCAD would run it.
    /// </summary>
    public class ConvertedSample
    {
        /// <summary>
        /// The folder of the assembly that holds ConvertCommand; Host.Install gets it with the font
        /// files, and the log test looks for its dated log folder under it.
        /// </summary>
        public static readonly string PluginDir = Path.GetDirectoryName(typeof(ConvertCommand).Assembly.Location);
        public readonly string OutPath;

        public ConvertedSample()
        {
            Host.Install(PluginDir, "simsun.ttf", "malgun.ttf", "DejaVuSans.ttf");
            // A new GUID-named folder under the temp path for each fixture, so no run reads output
            // left by an earlier one.
            string dwgPath = Path.Combine(Path.GetTempPath(), "conv-" + Guid.NewGuid().ToString("N"), "sample.dwg");
            Host.Open(Example.Program.Build(), dwgPath);
            Host.Run("CADCONVERT");
            // The output folder is the drawing's folder plus the drawing name without its
            // extension: sample.dwg in conv-<guid> gives conv-<guid>\sample.
            OutPath = Path.Combine(Path.GetDirectoryName(dwgPath), "sample");
        }

        /// <summary>
        /// Parses a JSON file given relative to OutPath; a relative path with subfolders, such as
        /// fonts\..., works because Path.Combine joins it on.
        /// </summary>
        public JObject Json(string file) => JObject.Parse(File.ReadAllText(Path.Combine(OutPath, file)));
    }

    public class ConverterTests : IClassFixture<ConvertedSample>
    {
        private readonly ConvertedSample sample;

        public ConverterTests(ConvertedSample sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void CommandConvertsTheDrawingEndToEnd()
        {
            JObject root = sample.Json("root.json");
            // The key path runs LayerOut, then the drawing name, then layer, then the layer name,
            // then its Handles list.
            JArray walls = (JArray)root["LayerOut"]["sample"]["layer"]["Walls"]["Handles"];
            Assert.Equal(5, walls.Count);
            Assert.Equal(new[] { "Layout1" }, root["PaperSpaceNames"].ToObject<string[]>());

            // Joining the text of every ids file finds a handle whichever file holds it; the
            // surrounding quotes keep a short handle from matching inside a longer one.
            string entities = string.Concat(Directory.GetFiles(Path.Combine(sample.OutPath, "ids")).Select(File.ReadAllText));
            Assert.All(walls, handle => Assert.Contains("\"" + handle + "\"", entities));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(sample.OutPath, "Paper_Layout1")));

            using (var connection = new SQLiteConnection("data source=" + Path.Combine(sample.OutPath, "sample.db")))
            {
                connection.Open();
                // Counts the tree rows at level 1, which the test expects to be five.
                var layers = new SQLiteCommand("select count(*) from CADmodel_tree where level = 1", connection).ExecuteScalar();
                Assert.Equal(5L, layers);
            }

            // Every font file that root.json names was written, and every style points at one.
            var fontFiles = root["Font"].Children<JProperty>().SelectMany(p => p.Value.ToObject<string[]>()).ToList();
            Assert.All(fontFiles, name => Assert.True(File.Exists(Path.Combine(sample.OutPath, "fonts", name + ".json")), name));
            // Font names carry the drawing name as a prefix, so dejavusans.ttf is listed as
            // sampledejavusans.ttf.
            Assert.Equal(new[] { "sampledejavusans.ttf" }, root["FontStyle"]["Sans"]["FN"].ToObject<string[]>());
            // The SHX file of "Simplex" is not installed, so the style falls back to simsun.ttf.
            Assert.Equal(new[] { "samplesimsun.ttf" }, root["FontStyle"]["Simplex"]["FN"].ToObject<string[]>());
        }

        [Fact]
        public void AxisGridAndRadiiLandInJsonData()
        {
            JObject data = sample.Json("jsonData.json");
            JToken crossing = data["AxialGrid"]["Axes"]["A"]["Intersections"]["2"]["Point"];
            Assert.Equal(6000.0, (double)crossing["X"]);
            Assert.Equal(0.0, (double)crossing["Y"]);
            // Sorting the names keeps the check independent of the order of properties in the
            // JSON.
            Assert.Equal(new[] { "A", "B" }, ((JObject)data["AxialGrid"]["Axes"]).Properties().Select(p => p.Name).OrderBy(n => n));

            // The bulged polyline from (0,0) to (10,0) is a half circle about (5,0).
            JToken bulge = data["RadiusDimensionInfos"].Single(r => (double)r["Radius"] == 5.0);
            Assert.Equal(5.0, (double)bulge["Center"]["X"]);
        }

        [Fact]
        public void TrueTypeStyleExportsOutlinesOfItsCharacters()
        {
            // The typeface file name is the lower-case font file name followed by 0.typeface.json.
            JObject typeface = sample.Json(Path.Combine("fonts", "dejavusans.ttf0.typeface.json"));
            Assert.Equal("dejavu sans", (string)typeface["familyName"]);
            // "Kitchen" is written in the "Sans" style; 'e' has straight and curved outline parts.
            JToken e = typeface["glyphs"]["e"];
            // The outline is a space-separated command string in the typeface JSON form, where m
            // moves, l draws a line and q a quadratic curve.
            string[] commands = ((string)e["o"]).Split(' ');
            Assert.Contains("m", commands);
            Assert.Contains("l", commands);
            Assert.Contains("q", commands);
            Assert.InRange((double)e["ha"], 500, 1000);
        }

        [Fact]
        public void LogGoesUnderTheDatedFolder()
        {
            string dated = Path.Combine(ConvertedSample.PluginDir, "log", DateTime.Now.ToString("yyyy-MM-dd"), "accoreconsole");
            Assert.NotEmpty(Directory.GetFiles(dated, "*.log"));
        }

        [Fact]
        public void RewritingAFileLeavesOnlyTheNewContent()
        {
            string file = Path.Combine(Path.GetTempPath(), "rw-" + Guid.NewGuid().ToString("N") + ".json");
            // The longer content goes first, so if the second write did not truncate, the tail of
            // the first would still be in the file.
            FileHelp.FileWriteLine("{\"Handles\":[1,2,3]}", file);
            FileHelp.FileWriteLine("{}", file);
            Assert.Equal("{}", File.ReadAllText(file));
            // The same check for the binary writer: three bytes, then one, must leave exactly one.
            FileHelp.FileWriteLineByBinaryWriter(new byte[] { 1, 2, 3 }, file);
            FileHelp.FileWriteLineByBinaryWriter(new byte[] { 9 }, file);
            Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void AFailedConversionLeavesErrorLogWithCode2()
        {
            Database db = new Database();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blocks = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord model = (BlockTableRecord)trans.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // NoSuchLayer is never added to the layer table, which is what makes this
                // conversion fail.
                model.AppendEntity(new Line(Point3d.Origin, new Point3d(1, 0, 0)) { Layer = "NoSuchLayer" });
                trans.Commit();
            }
            string outPath = Path.Combine(Path.GetTempPath(), "fail-" + Guid.NewGuid().ToString("N"));
            Host.Open(db, Path.Combine(outPath, "broken.dwg"));

            // Convert returns false on failure and leaves errorLog.error in the output folder with
            // a code field.
            Assert.False(ConvertCommand.Convert(db, Path.Combine(outPath, "broken.dwg"), outPath));
            Assert.Equal("2", (string)JObject.Parse(File.ReadAllText(Path.Combine(outPath, "errorLog.error")))["code"]);
        }
    }
}
