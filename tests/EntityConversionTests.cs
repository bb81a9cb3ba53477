/*
 * Exercises GenerateBlockReference one kind of entity at a time, without the command: each test
 * builds a small drawing in memory, appends entities to model space, a block definition or a paper
 * layout, calls the matching Get method and reads back the JSON written under the ids, block or
 * Paper_ folders. CommonVariables is static shared state, so the constructor resets every field
 * the converter reads and registers one TrueType style, simsun.ttf, for text to use. xUnit creates
 * a new instance for each test, so each test has its own database and output root. Entries are
 * matched by their H handle inside short keyed lists, such as CEL for lines and CEB for block
 * references.
 */
using accoreconsole;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using CadModelLib.CadModel.Font;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using CV = accoreconsole.Tools.CommonVariables;

namespace Tests
{
    /// <summary>
    /// Drawings built in the stand-in go through GetModelSpace, GetPaperSace and
    /// GetBlockTableRecord; the JSON files they write (synchronously) are read back.
    /// </summary>
    public class EntityConversionTests
    {
        /// <summary>
        /// A new GUID-named root for every test instance, so files from one test never merge into
        /// another's results.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ect-" + Guid.NewGuid().ToString("N"));
        private readonly Database db = new Database();
        private readonly BlockTableRecord ms;
        private readonly GenerateBlockReference gen = new GenerateBlockReference();

        public EntityConversionTests()
        {
            CV.EntityInfo = Directory.CreateDirectory(Path.Combine(root, "ids"));
            CV.blockInfo = Directory.CreateDirectory(Path.Combine(root, "block"));
            CV.FontInfo = Directory.CreateDirectory(Path.Combine(root, "font"));
            CV.dwgFileName = "plan";
            // Database writing is off by default; only the box test turns it on and creates the
            // tables first.
            CV.cadIsWriteDB = false;
            CV.cadIsPaper = 0;
            CV.EnableViewportFilter = 0;
            CV.ViewPort.Clear();
            CV.PaperSpaceNames.Clear();
            CV.jsonData.Clear();
            CV.wordLits.Clear();
            CV.TextStyleDic.Clear();
            // The only registered style; the text tests expect F to be simsun.ttf and collected
            // words under that key.
            CV.TextStyleDic["simsun.ttf"] = new TextStyleMap { StyleName = "simsun.ttf", FontFileName = "simsun.ttf", IsTTF = true, XScale = 1 };
            // Makes this database the active document so code that reads MdiActiveDocument sees
            // the test drawing.
            Application.DocumentManager.MdiActiveDocument = new Document(db, "C:\\dwg\\plan.dwg");
            var bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
            ms = (BlockTableRecord)bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);
            // Layer A, on and thawed, is the default layer that Add uses.
            AddLayer("A", false, false);
        }

        /// <summary>
        /// Returns the new layer record's id; the off and frozen flags are how the visibility test
        /// hides whole layers.
        /// </summary>
        private ObjectId AddLayer(string name, bool off, bool frozen) =>
            ((LayerTable)db.LayerTableId.GetObject(OpenMode.ForWrite)).Add(new LayerTableRecord { Name = name, IsOff = off, IsFrozen = frozen });

        /// <summary>
        /// The layer is set before the entity is appended; with no block given it goes to model
        /// space, and the returned handle string is what the JSON writes as H.
        /// </summary>
        private string Add(Entity ent, string layer = "A", BlockTableRecord btr = null)
        {
            ent.Layer = layer;
            (btr ?? ms).AppendEntity(ent);
            return ent.Handle.ToString();
        }

        /// <summary>All JSON files of a folder merged into one object.</summary>
        private static JObject Read(string dir)
        {
            // Arrays are concatenated on merge, so when several files each hold a CEL list, the
            // merged CEL holds all their entries.
            var all = new JObject();
            // A folder that was never created yields an empty object rather than an exception.
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json"))
                    all.Merge(JObject.Parse(File.ReadAllText(f)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat });
            return all;
        }

        private JObject RunModel()
        {
            // The layer table is read before model space is walked, the same order every test here
            // uses.
            gen.GeylayerTable(db);
            gen.GetModelSpace(db);
            return Read(CV.EntityInfo.FullName);
        }

        /// <summary>
        /// Returns null when the list is missing or has no entry with that handle; the
        /// null-conditional keeps a missing key from throwing here.
        /// </summary>
        private static JToken ByHandle(JToken list, string handle) => list?.FirstOrDefault(t => (string)t["H"] == handle);

        [Fact]
        public void ModelSpaceEntitiesAreWrittenWithHandleLayerAndGeometry()
        {
            string line = Add(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            var pl = new Polyline();
            // Bulge 1 makes the segment from (0,0) to (10,0) a half circle, so its center is the
            // chord midpoint (5,0), which CP is checked against.
            pl.AddVertexAt(0, new Point2d(0, 0), 1, 0, 0);
            pl.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
            string poly = Add(pl);
            string circle = Add(new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 2));
            string arc = Add(new Arc(new Point3d(1, 1, 0), 3, 0, Math.PI / 2));
            string ellipse = Add(new Ellipse(new Point3d(0, 0, 0), Vector3d.ZAxis, new Vector3d(4, 0, 0), 0.5, 0, 2 * Math.PI));
            var fit = new Point3dCollection(new[] { new Point3d(0, 0, 0), new Point3d(5, 3, 0), new Point3d(10, 0, 0) });
            string spline = Add(new Spline(fit, 3, 0));
            string p3d = Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { new Point3d(0, 0, 0), new Point3d(1, 1, 1) }), false));
            string solid = Add(new Solid(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(1, 1, 0)));
            // %%d is the degree sign control code; T1 must hold the decoded text AB°.
            string text = Add(new DBText { TextString = "AB%%d", Position = new Point3d(3, 4, 0), Height = 2.5, Rotation = 0.5, WidthFactor = 0.8 });

            var json = RunModel();

            Assert.Equal("A", (string)ByHandle(json["CEL"], line)["L"]);
            // VS[1] is the end point, (10,0).
            Assert.Equal(10.0, (double)ByHandle(json["CEL"], line)["VS"][1]["X"]);
            var bulged = ByHandle(json["CEPL"], poly)["VS"][0];
            Assert.Equal(new[] { 5.0, 0.0 }, new[] { (double)bulged["CP"]["X"], (double)bulged["CP"]["Y"] });
            Assert.Equal(2.0, (double)ByHandle(json["CEA"], circle)["RD"]);
            // Arcs are written into the same CEA list as circles, with their radius under RD.
            Assert.Equal(3.0, (double)ByHandle(json["CEA"], arc)["RD"]);
            Assert.NotNull(ByHandle(json["CEE"], ellipse));
            // The three fit points come back as three VS entries.
            Assert.Equal(3, ByHandle(json["CESPL"], spline)["VS"].Count());
            Assert.Equal(2, ByHandle(json["CEPL3D"], p3d)["VS"].Count());
            Assert.NotNull(ByHandle(json["CES"], solid)["P3"]);
            var t = ByHandle(json["CET"], text);
            Assert.Equal("AB°", (string)t["T1"]);
            // Position X, height, rotation in radians and width factor pass through unchanged: 3,
            // 2.5, 0.5 and 0.8.
            Assert.Equal(new[] { 3.0, 2.5, 0.5, 0.8 }, new[] { (double)t["P"]["X"], (double)t["H1"], (double)t["RT"], (double)t["WF"] });
            Assert.Equal("simsun.ttf", (string)t["F"]);
            // wordLits collects decoded text per font file, so the glyphs a font needs can be
            // exported later.
            Assert.Contains("AB°", CV.wordLits["simsun.ttf"]);
            Assert.Contains(line, gen.Layers["A"].Handles);
            // LayoutHandle["Model"] lists every model space handle that was written.
            Assert.Contains(text, gen.LayoutHandle["Model"]);
        }

        [Fact]
        public void InvisibleEntitiesAndEntitiesOnOffOrFrozenLayersAreLeftOut()
        {
            AddLayer("Off", true, false);
            AddLayer("Frozen", false, true);
            string shown = Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            // Hidden through its own Visible flag, while the next two are hidden through their
            // layers.
            string hidden = Add(new Line(new Point3d(0, 1, 0), new Point3d(1, 1, 0)) { Visible = false });
            string off = Add(new Line(new Point3d(0, 2, 0), new Point3d(1, 2, 0)), "Off");
            string frozen = Add(new Line(new Point3d(0, 3, 0), new Point3d(1, 3, 0)), "Frozen");

            // Only the shown line may reach CEL, and the three others must also be absent from
            // LayoutHandle.
            var handles = RunModel()["CEL"].Select(l => (string)l["H"]).ToList();

            Assert.Equal(new[] { shown }, handles);
            Assert.DoesNotContain(hidden, gen.LayoutHandle["Model"]);
            Assert.DoesNotContain(off, gen.LayoutHandle["Model"]);
            Assert.DoesNotContain(frozen, gen.LayoutHandle["Model"]);
        }

        [Fact]
        public void ViewportFilterDropsAnEntityOutsideTheActiveView()
        {
            CV.EnableViewportFilter = 1; // the new drawing's *Active view spans (0,0)-(420,297)
            string inside = Add(new Line(new Point3d(10, 10, 0), new Point3d(20, 20, 0)));
            // This line lies wholly outside the 420 by 297 view, so it is the one the filter
            // drops.
            string outside = Add(new Line(new Point3d(1000, 1000, 0), new Point3d(1010, 1000, 0)));

            var handles = RunModel()["CEL"].Select(l => (string)l["H"]).ToList();

            Assert.Equal(new[] { inside }, handles);
        }

        [Fact]
        public void MTextBecomesABlockOfItsLineTexts()
        {
            // \P is the MText paragraph break, so the contents hold the two lines one and two.
            string mtext = Add(new MText { Contents = "one\\Ptwo", Location = new Point3d(0, 10, 0), TextHeight = 3 });

            var json = RunModel();
            var blocks = Read(CV.blockInfo.FullName);

            // The MText is written as a block reference whose BH is its own handle, and its block
            // in the block folder is keyed by that same handle.
            var reference = ByHandle(json["CEB"], mtext);
            Assert.Equal(mtext, (string)reference["BH"]);
            var texts = blocks[mtext]["Entities"]["CET"];
            Assert.Equal(new[] { "one", "two" }, texts.Select(x => (string)x["T1"]));
            // Every line text keeps the MText's handle as H rather than a handle of its own.
            Assert.All(texts, x => Assert.Equal(mtext, (string)x["H"]));
            Assert.Contains("one", CV.wordLits["simsun.ttf"]);
        }

        [Fact]
        public void BlockReferenceCarriesTransformAttributesAndClip()
        {
            var bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForWrite);
            var def = new BlockTableRecord { Name = "B" };
            bt.Add(def);
            string defLine = Add(new Line(new Point3d(0, 0, 0), new Point3d(2, 0, 0)), "0", def);
            var attDef = new AttributeDefinition { Tag = "T", TextString = "?", Height = 1 };
            Add(attDef, "0", def);
            // Inserted at (100,50), turned 90 degrees and scaled 2 in every direction, so BTF is
            // far from the identity.
            var br = new BlockReference(new Point3d(100, 50, 0), def.ObjectId) { Rotation = Math.PI / 2, ScaleFactors = new Scale3d(2) };
            string reference = Add(br);
            var att = new AttributeReference();
            att.SetAttributeFromBlock(attDef, br.BlockTransform);
            att.TextString = "V1";
            br.AttributeCollection.AppendAttribute(att);
            br.CreateExtensionDictionary();
            var filters = new DBDictionary();
            ((DBDictionary)br.ExtensionDictionary.GetObject(OpenMode.ForWrite)).SetAt("ACAD_FILTER", filters);
            var clip = new Point2dCollection(new[] { new Point2d(0, 0), new Point2d(1, 1) });
            // The clip lives under the reference's extension dictionary as ACAD_FILTER then
            // SPATIAL; its second boundary point has X 1, which is checked through SFB.CBP.
            filters.SetAt("SPATIAL", new SpatialFilter { Definition = new SpatialFilterDefinition(clip, Vector3d.ZAxis, 0, 0, 0, true) });

            gen.GeylayerTable(db);
            // Block definitions go into the block folder, keyed by the block name B.
            gen.GetBlockTableRecord(db);
            var json = RunModel();
            var block = Read(CV.blockInfo.FullName)["B"]["Entities"];

            Assert.Equal(defLine, (string)block["CEL"].Single()["H"]);
            Assert.Empty(block["CET"]); // a non-constant attribute definition shows through its reference
            var r = ByHandle(json["CEB"], reference);
            Assert.Equal("B", (string)r["N"]);
            // BTF is the reference's 4 by 4 transform flattened in the order Matrix3d.ToArray
            // gives.
            Assert.Equal(br.BlockTransform.ToArray(), r["BTF"].Select(v => (double)v).ToArray());
            // A2 lists the reference's attributes, with the value under T1 and the tag under T3.
            Assert.Equal("V1", (string)r["A2"].Single()["T1"]);
            Assert.Equal("T", (string)r["A2"].Single()["T3"]);
            Assert.Equal(1.0, (double)r["SFB"]["CBP"][1]["X"]);
        }

        [Fact]
        public void BoxSolidIsMeshedIntoTrianglesAndGetsDatabaseRows()
        {
            CV.cadIsWriteDB = true;
            CV.cadisCesiumDB = false;
            string dbPath = Path.Combine(root, "plan.db");
            // The tables must exist before conversion writes the property and tree rows.
            GenerateCadSqlDB.NewTable(dbPath);
            var box = new Solid3d();
            box.CreateBox(2, 2, 2);
            string handle = Add(box);

            var solid = ByHandle(RunModel()["CES"], handle);

            // Twelve triangles of three vertex indices each give 36 entries, over the box's 8
            // corner vertices.
            Assert.Equal(36, solid["Farray_v"].Count()); // 6 faces, 2 triangles each
            Assert.Equal(8, solid["V"].Count());
            var rows = new List<string>();
            using (var connection = new SQLiteConnection("data source=" + dbPath))
            {
                connection.Open();
                // The union turns property rows and the tree parent row into name=value strings,
                // so one list holds both.
                var command = new SQLiteCommand("select propertyname, value from CADmodel_property where glid=@h union all " +
                    "select 'tree', pGlid from CADmodel_tree where glid=@h", connection);
                command.Parameters.AddWithValue("@h", handle);
                var reader = command.ExecuteReader();
                while (reader.Read()) rows.Add(reader.GetString(0) + "=" + reader.GetString(1));
            }
            // The solid's tree parent must be the handle of its layer A.
            string layerHandle = db.LayerTableId.GetObject(OpenMode.ForRead) is LayerTable lt ? lt["A"].Handle.ToString() : "";
            Assert.Contains("Layer=A", rows);
            Assert.Contains("Type=Solid3d", rows);
            Assert.Contains("tree=" + layerHandle, rows);
        }

        [Fact]
        public void DimensionsLeadersAndMlinesBecomeBlocksOfTheirPieces()
        {
            // Measures from (0,0) to (10,0) with an empty text override, so the dimension text
            // written is 10.
            string dim = Add(new RotatedDimension(0, new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, 5, 0), ""));
            var leader = new Leader();
            leader.AppendVertex(new Point3d(0, 0, 0));
            leader.AppendVertex(new Point3d(5, 5, 0));
            leader.AppendVertex(new Point3d(10, 5, 0));
            string lead = Add(leader);
            var mleader = new MLeader { MText = new MText { Contents = "note", Location = new Point3d(10, 5, 0) } };
            mleader.LeaderLines.Add(new Point3dCollection(new[] { new Point3d(0, 0, 0), new Point3d(10, 5, 0) }));
            string mlead = Add(mleader);
            var mline = new Mline { Justification = MlineJustification.Zero, Scale = 2 };
            mline.AppendSegment(new Point3d(0, 0, 0));
            mline.AppendSegment(new Point3d(10, 0, 0));
            string ml = Add(mline);

            var json = RunModel();
            var blocks = Read(CV.blockInfo.FullName);

            foreach (var h in new[] { dim, lead, mlead, ml })
                Assert.Equal(h, (string)ByHandle(json["CEB"], h)["BH"]);
            // The dimension's block holds three lines and one text.
            Assert.Equal(3, blocks[dim]["Entities"]["CEL"].Count());
            Assert.Equal("10", (string)blocks[dim]["Entities"]["CET"].Single()["T1"]);
            // Three leader vertices give two line segments.
            Assert.Equal(2, blocks[lead]["Entities"]["CEL"].Count());
            Assert.Equal("note", (string)blocks[mlead]["Entities"]["CET"].Single()["T1"]);
            // With zero justification and scale 2 the two element lines land at Y 1 and -1.
            Assert.Equal(new[] { 1.0, -1.0 }, blocks[ml]["Entities"]["CEL"].Select(l => (double)l["VS"][0]["Y"]));
            Assert.Contains(dim, gen.Layers["A"].Handles);
        }

        [Fact]
        public void EachHatchKeepsItsOwnBoundaryBlock()
        {
            // A closed square: five points, the last repeating the first, starting at (x,0).
            Point2dCollection Square(double x, double size) => new Point2dCollection(new[] { new Point2d(x, 0), new Point2d(x + size, 0), new Point2d(x + size, size), new Point2d(x, size), new Point2d(x, 0) });
            var holed = new Hatch();
            string first = Add(holed);
            // Five zero bulges keep every edge of the loop straight.
            holed.AppendLoop(HatchLoopTypes.Outermost, Square(0, 10), new DoubleCollection(new double[5]));
            holed.AppendLoop(HatchLoopTypes.Polyline, Square(2, 4), new DoubleCollection(new double[5]));
            var plain = new Hatch();
            string second = Add(plain);
            plain.AppendLoop(HatchLoopTypes.Outermost, Square(20, 5), new DoubleCollection(new double[5]));

            var json = RunModel();
            var blocks = Read(CV.blockInfo.FullName);

            // Each hatch's block is keyed by its own handle: the first holds the outer square at X
            // 0 and the hole at X 2, the second only its square at X 20, so loops never leak
            // between hatches.
            foreach (var (h, xs) in new[] { (first, new[] { 0.0, 2.0 }), (second, new[] { 20.0 }) })
            {
                var reference = ByHandle(json["CEB"], h);
                Assert.Equal(h, (string)reference["BH"]);
                Assert.Equal(h, (string)reference["N"]);
                Assert.Equal(xs, blocks[h]["Entities"]["CEPL"].Select(p => (double)p["VS"][0]["SP"]["X"]));
            }
        }

        [Fact]
        public void HatchBoundaryPathTagsTheHoleAndWritesArcsAndSplines()
        {
            var holed = new Hatch();
            string h = Add(holed);
            // Counter-clockwise outline whose right side is a half circle (bulge 1) about (10,5), and a clockwise hole.
            holed.AppendLoop(HatchLoopTypes.Outermost, new Point2dCollection(new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10) }), new DoubleCollection(new[] { 0, 1.0, 0, 0 }));
            holed.AppendLoop(HatchLoopTypes.Polyline, new Point2dCollection(new[] { new Point2d(2, 2), new Point2d(2, 4), new Point2d(4, 4), new Point2d(4, 2) }), new DoubleCollection(new double[4]));
            var curved = new Hatch();
            string c = Add(curved);
            // Degree 2 with four control points needs seven knots: 0,0,0,0.5,1,1,1.
            var spline = new NurbCurve2d(2, new Point2dCollection(new[] { new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10), new Point2d(0, 0) }), new DoubleCollection(new[] { 0, 0, 0, 0.5, 1, 1, 1.0 }));
            // Edge type 1 is a line and 4 a spline, one for each curve of the loop.
            curved.AppendLoop(HatchLoopTypes.External, new Curve2dCollection { new LineSegment2d(new Point2d(0, 0), new Point2d(10, 0)), spline }, new IntegerCollection { 1, 4 });

            var hatches = RunModel()["CEH"];

            // In BoundaryData, N opens the outer loop and H the hole, each followed by M and its
            // start point with two decimals.
            string path = (string)ByHandle(hatches, h)["BoundaryData"];
            Assert.StartsWith(" N M0.00,0.00 ", path);
            Assert.Contains(" H M2.00,2.00 ", path);
            // The bulge from (10,0) to (10,10) is written as R with center (10,5) and radius 5.
            Assert.Contains("R10.00,5.00,5,", path);
            // S lists the spline's control points after the first, which is where the line edge
            // ends.
            Assert.Contains("S10.00,10.00,0.00,10.00,0.00,0.00", (string)ByHandle(hatches, c)["BoundaryData"]);
        }

        [Fact]
        public void AxisLabelBlocksMeetTheirLinesAndATickKeepsTheAxisDirection()
        {
            // Every bubble reference and axis line in this test goes on this layer.
            const string layer = "轴网-轴号";
            AddLayer(layer, false, false);
            var bubble = new BlockTableRecord { Name = "Bubble" };
            ((BlockTable)db.BlockTableId.GetObject(OpenMode.ForWrite)).Add(bubble);
            // The circle stands on the insertion point, where the axis line meets it.
            Add(new Circle(new Point3d(0, 400, 0), Vector3d.ZAxis, 400), "0", bubble);
            // The number attribute sits at the circle's center, 400 above the insertion point.
            var number = new AttributeDefinition { Tag = "NO", Height = 300, Position = new Point3d(0, 400, 0) };
            Add(number, "0", bubble);
            // Axis 1 gets a bubble at each end of a vertical line and axis A one at each end of a
            // horizontal line at Y 4000; each rotation turns the circle away from its line, e.g.
            // -π/2 at (3000,4000) puts the center at (3400,4000).
            foreach (var (id, at, rotation) in new[] { ("1", new Point3d(0, 9000, 0), 0.0), ("1", Point3d.Origin, Math.PI),
                ("A", new Point3d(-3000, 4000, 0), Math.PI / 2), ("A", new Point3d(3000, 4000, 0), -Math.PI / 2) })
            {
                var br = new BlockReference(at, bubble.ObjectId) { Rotation = rotation };
                Add(br, layer);
                var att = new AttributeReference();
                att.SetAttributeFromBlock(number, br.BlockTransform);
                att.TextString = id;
                br.AttributeCollection.AppendAttribute(att);
            }
            Add(new Line(Point3d.Origin, new Point3d(0, 9000, 0)), layer);
            Add(new Line(new Point3d(-3000, 4000, 0), new Point3d(3000, 4000, 0)), layer);
            // A short tick below the right circle is axis A's last segment.
            Add(new Line(new Point3d(3400, 3600, 0), new Point3d(3400, 3500, 0)), layer);

            // The grid is stored in CV.jsonData["AxialGrid"] rather than in a file.
            gen.GetLayerAxialGrid(db);

            // Axis A crosses axis 1 at (0,4000) even though a vertical tick touches A's right
            // bubble.
            JToken crossing = JObject.FromObject(CV.jsonData["AxialGrid"])["Axes"]["A"]["Intersections"]["1"]["Point"];
            Assert.Equal(0.0, (double)crossing["X"]);
            Assert.Equal(4000.0, (double)crossing["Y"]);
        }

        [Fact]
        public void ActiveUcsMapsUcsPointsToWorld()
        {
            // Origin (100,0,0), X along world Y and Y along world -X, so Z stays world Z.
            var ucs = new UcsTableRecord { Name = "*Active*", Origin = new Point3d(100, 0, 0), XAxis = Vector3d.YAxis, YAxis = new Vector3d(-1, 0, 0) };
            ((UcsTable)db.UcsTableId.GetObject(OpenMode.ForWrite)).Add(ucs);

            Point3d p = new Point3d(1, 2, 3).TransformBy(accoreconsole.Tools.GetCurrentUcsFromSideDatabase(db));

            // (1,2,3) maps to (100,0,0) + 1·(0,1,0) + 2·(-1,0,0) + 3·(0,0,1) = (98,1,3).
            Assert.Equal(new[] { 98.0, 1, 3 }, new[] { p.X, p.Y, p.Z });
        }

        [Fact]
        public void PaperLayoutWritesPaperFolderWithItsViewports()
        {
            var layout = (Layout)LayoutManager.Current.GetLayoutId("Layout1").GetObject(OpenMode.ForRead);
            var paper = (BlockTableRecord)layout.BlockTableRecordId.GetObject(OpenMode.ForWrite);
            Add(new Viewport { CenterPoint = new Point3d(210, 148.5, 0), Width = 420, Height = 297 }, "0", paper); // the sheet
            // 40 paper units tall showing a view 400 high gives scale 40/400 = 0.1, and a view
            // width of 400·80/40 = 800.
            string vp = Add(new Viewport { CenterPoint = new Point3d(100, 100, 0), Width = 80, Height = 40, ViewCenter = new Point2d(50, 20), ViewHeight = 400 }, "0", paper);
            string line = Add(new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)), "A", paper);

            gen.GeylayerTable(db);
            gen.GetPaperSace(db);
            // Paper output goes to a folder named Paper_ plus the layout name.
            var json = Read(Path.Combine(root, "Paper_Layout1"));

            // The sheet viewport is left out, so only the second viewport is listed for Layout1.
            var viewport = json["CEVP"]["Layout1"].Single();
            Assert.Equal(vp, (string)viewport["Id"]);
            Assert.Equal(800.0, (double)viewport["ViewWidth"]);
            Assert.Equal(0.1, (double)viewport["CustomScale"], 6);
            Assert.Equal(line, (string)json["CEL"].Single()["H"]);
            Assert.Contains(line, gen.LayoutHandle["Layout1"]);
            // Converting the layout also records its name in PaperSpaceNames.
            Assert.Contains("Layout1", CV.PaperSpaceNames);
        }
    }
}
