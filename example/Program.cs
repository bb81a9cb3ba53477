// The example: builds a drawing in the stand-in as opening a DWG would give it, makes it the
// active document, loads both plug-ins, runs CADCONVERT, clicks Export and About, and prints the
// files written.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.IO;
using System.Linq;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The steps run in a fixed order: install with the plug-in folder and font file names,
        /// open the built database under a drawing path, load, run CADCONVERT, trigger UploadApp
        /// and AboutApp, then list the files found.
        /// </summary>
        public static void Main()
        {
            // The plug-in folder is wherever the assembly holding ConvertCommand was loaded from,
            // and every path below is built from it.
            string pluginDir = Path.GetDirectoryName(typeof(accoreconsole.ConvertCommand).Assembly.Location);
            Host.Install(pluginDir, "simsun.ttf", "malgun.ttf", "DejaVuSans.ttf");
            string dwgPath = Path.Combine(pluginDir, "drawings", "sample.dwg");
            // The database from Build is paired with a path in the drawings subfolder, which the
            // listing below also scans.
            Host.Open(Build(), dwgPath);
            Host.Load();
            Host.Run("CADCONVERT");
            Host.Click("UploadApp");
            Host.Click("AboutApp");
            Console.WriteLine();
            // Both folders are listed recursively and sorted by full path, so the output order
            // follows the path names.
            foreach (string folder in new[] { Path.Combine(pluginDir, "drawings"), Path.Combine(pluginDir, "Cache") })
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    // Paths are printed relative to the plug-in folder by cutting its length plus
                    // one separator character.
                    Console.WriteLine(file.Substring(pluginDir.Length + 1) + "  " + new FileInfo(file).Length + " bytes");
                }
            }
        }

        /// <summary>
        /// Lines, an arc, a circle, a bulged polyline, texts in a TrueType style and in an SHX style
        /// whose file is not installed, a block with an attribute, a hatch, a viewport on Layout1, an
        /// axis grid and a tree.
        /// </summary>
        public static Database Build()
        {
            // Everything is added inside one transaction; each table is opened for write before
            // records are added to it.
            Database db = new Database();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                foreach (string name in new[] { "Walls", "Notes", "轴网-轴号", "绿化与景观" })
                {
                    layers.Add(new LayerTableRecord() { Name = name });
                }
                TextStyleTable styles = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite);
                // The TrueType style gives both a file name and a typeface descriptor, while the
                // SHX style gives only a file name.
                styles.Add(new TextStyleTableRecord() { Name = "Sans", FileName = "DejaVuSans.ttf", Font = new FontDescriptor("DejaVu Sans", false, false, 0, 0) });
                styles.Add(new TextStyleTableRecord() { Name = "Simplex", FileName = "simplex.shx" });

                BlockTable blocks = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord door = new BlockTableRecord() { Name = "Door" };
                blocks.Add(door);
                // Door holds a 900-unit line and a quarter arc from 0 to π/2 around the same
                // corner, plus an attribute definition tagged NO.
                door.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(0, 900, 0)));
                door.AppendEntity(new Arc(new Point3d(0, 0, 0), 900, 0, Math.PI / 2));
                AttributeDefinition tag = new AttributeDefinition() { Tag = "NO", TextString = "D1", Position = new Point3d(100, 100, 0), Height = 150 };
                door.AppendEntity(tag);
                BlockTableRecord tree = new BlockTableRecord() { Name = "Tree" };
                blocks.Add(tree);
                tree.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 500));

                // Model space is fetched from the block table by its standard record name.
                BlockTableRecord model = (BlockTableRecord)trans.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                model.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(6000, 0, 0)) { Layer = "Walls" });
                model.AppendEntity(new Line(new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0)) { Layer = "Walls" });
                model.AppendEntity(new Arc(new Point3d(3000, 4000, 0), 3000, 0, Math.PI) { Layer = "Walls" });
                model.AppendEntity(new Circle(new Point3d(3000, 2000, 0), Vector3d.ZAxis, 300));
                Polyline polyline = new Polyline() { Layer = "Walls" };
                // A bulge of 1 on the first vertex makes the segment from (0,0) to (10,0) a
                // semicircle.
                polyline.AddVertexAt(0, new Point2d(0, 0), 1, 0, 0);
                polyline.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
                model.AppendEntity(polyline);
                model.AppendEntity(new DBText() { TextString = "Plan A", Position = new Point3d(100, 4500, 0), Height = 250, TextStyleName = "Sans", Layer = "Notes" });
                model.AppendEntity(new DBText() { TextString = "North", Position = new Point3d(100, 5000, 0), Height = 250, TextStyleName = "Simplex", Layer = "Notes" });
                // \P in MText contents is a paragraph break, so this text has two lines.
                model.AppendEntity(new MText() { Contents = "Room\\PKitchen", Location = new Point3d(1000, 3000, 0), TextHeight = 200, TextStyleName = "Sans", Layer = "Notes" });

                // The door is inserted at (2000,0) and turned a quarter turn; the attribute
                // reference is placed by applying that insertion's BlockTransform to the
                // definition.
                BlockReference reference = new BlockReference(new Point3d(2000, 0, 0), door.ObjectId) { Rotation = Math.PI / 2 };
                model.AppendEntity(reference);
                AttributeReference number = new AttributeReference();
                number.SetAttributeFromBlock(tag, reference.BlockTransform);
                reference.AttributeCollection.AppendAttribute(number);

                Hatch hatch = new Hatch() { Layer = "Walls" };
                model.AppendEntity(hatch);
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                // The loop repeats its first point to close the 500-unit square and gives one zero
                // bulge for each of its five points.
                hatch.AppendLoop(HatchLoopTypes.Outermost, new Point2dCollection(new[] { new Point2d(0, 0), new Point2d(500, 0), new Point2d(500, 500), new Point2d(0, 500), new Point2d(0, 0) }), new DoubleCollection(new double[5]));
                hatch.EvaluateHatch(true);

                // Axes 1 and 2 run up, A and B across: each has a label in a circle at both ends.
                foreach (var axis in new[] { ("1", new Point3d(0, -1000, 0), new Point3d(0, 9000, 0)), ("2", new Point3d(6000, -1000, 0), new Point3d(6000, 9000, 0)),
                    ("A", new Point3d(-1000, 0, 0), new Point3d(7000, 0, 0)), ("B", new Point3d(-1000, 8000, 0), new Point3d(7000, 8000, 0)) })
                {
                    // toEnd is 400 units along the axis, equal to the label circle radius, so each
                    // axis line starts and stops on the circles rather than at their centers.
                    Vector3d toEnd = (axis.Item3 - axis.Item2).GetNormal() * 400;
                    foreach (Point3d end in new[] { axis.Item2, axis.Item3 })
                    {
                        model.AppendEntity(new Circle(end, Vector3d.ZAxis, 400) { Layer = "轴网-轴号" });
                        model.AppendEntity(new DBText() { TextString = axis.Item1, Position = end, Height = 300, Layer = "轴网-轴号" });
                    }
                    model.AppendEntity(new Line(axis.Item2 + toEnd, axis.Item3 - toEnd) { Layer = "轴网-轴号" });
                }
                model.AppendEntity(new BlockReference(new Point3d(8000, 2000, 0), tree.ObjectId) { Layer = "绿化与景观" });

                // Layout1 is looked up by name in the layout dictionary; its own block record
                // holds the paper-space entities.
                DBDictionary layouts = (DBDictionary)trans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
                Layout layout = (Layout)trans.GetObject(layouts.GetAt("Layout1"), OpenMode.ForRead);
                BlockTableRecord paper = (BlockTableRecord)trans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
                // The first viewport of a layout is the sheet itself, the second a view into model space.
                paper.AppendEntity(new Viewport() { CenterPoint = new Point3d(148.5, 105, 0), Width = 297, Height = 210, ViewCenter = new Point2d(148.5, 105), ViewHeight = 210 });
                // This viewport shows model space around (3000,2000) with a 6000-unit view height
                // inside a 200 by 150 frame.
                paper.AppendEntity(new Viewport() { CenterPoint = new Point3d(150, 100, 0), Width = 200, Height = 150, ViewCenter = new Point2d(3000, 2000), ViewHeight = 6000 });
                paper.AppendEntity(new DBText() { TextString = "Sheet 1", Position = new Point3d(20, 20, 0), Height = 5, TextStyleName = "Sans" });
                // Without Commit the added objects would be discarded when the transaction is
                // disposed.
                trans.Commit();
            }
            return db;
        }
    }
}
