// Stand-in for AutoCAD's drawing database (Autodesk.AutoCAD.DatabaseServices): the Database with
// its symbol tables and dictionaries, handles, ObjectIds, transactions, XData and layouts.
// Objects are plain property bags held in memory by their Database; an ObjectId points at the
// object itself, so opening it, in a transaction or not, always gives that same object.
// Disposing an object does nothing; there is no undo, so a transaction's end changes nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public enum UnitsValue
    {
        Millimeters = 4,
    }

    public enum LineWeight
    {
        ByLayer = -1, ByLineWeightDefault = -3,
    }

    /// <summary>A database handle; ToString gives its value as upper-case hex, e.g. "1A".</summary>
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Target == null;
        public Handle Handle => Target?.Handle ?? default(Handle);
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (Target == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            return Target;
        }
        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Target == null ? 0 : Target.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + Handle.Value + ")";
    }

    public class DBObjectCollection : List<DBObject>, IDisposable
    {
        public void Dispose() { foreach (var o in this) o.Dispose(); }
    }

    /// <summary>
    /// Base of everything a Database holds. An object joins a database (gets its ObjectId, Handle
    /// and owner) when it is appended to a block, added to a table or set in a dictionary.
    /// </summary>
    public abstract class DBObject : IDisposable
    {
        private ObjectId extDict;
        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId OwnerId { get; internal set; }
        /// <summary>True while the object belongs to no database.</summary>
        public bool AutoDelete => Database == null;
        public ResultBuffer XData { get; set; }
        public ObjectId ExtensionDictionary => extDict;

        public void CreateExtensionDictionary()
        {
            if (!extDict.IsNull) return;
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            var d = new DBDictionary();
            Database.Register(d, this);
            extDict = d.ObjectId;
        }

        internal void ClearExtensionDictionary() => extDict = ObjectId.Null;

        public void Dispose() { }

        /// <summary>Objects owned by this one that join the database together with it.</summary>
        internal virtual IEnumerable<DBObject> OwnedObjects => Enumerable.Empty<DBObject>();
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>A list of typed values; ToString gives "((1001,APP)(1070,1)(1000,text))".</summary>
    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
        public override string ToString() => "(" + string.Concat(values.Select(v => v.ToString())) + ")";
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(ObjectId value) { Value = value; }
        public ObjectId Value { get; }
    }

    /// <summary>Named objects; keys ignore case and are kept in the order they were set.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly List<KeyValuePair<string, DBObject>> entries = new List<KeyValuePair<string, DBObject>>();
        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
        public bool Contains(string entryName) => IndexOf(entryName) >= 0;
        public ObjectId GetAt(string entryName)
        {
            int i = IndexOf(entryName);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, entryName);
            return entries[i].Value.ObjectId;
        }
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            int i = IndexOf(searchKey);
            if (i >= 0) entries[i] = new KeyValuePair<string, DBObject>(searchKey, newValue);
            else entries.Add(new KeyValuePair<string, DBObject>(searchKey, newValue));
            if (newValue.Database == null && Database != null) Database.Register(newValue, this);
            return newValue.ObjectId;
        }
        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            entries.Select(e => new DBDictionaryEntry(e.Value.ObjectId)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> OwnedObjects => entries.Select(e => e.Value);
    }

    /// <summary>Symbol table: records by name (ignoring case), enumerated as ObjectIds in the order added.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();
        internal virtual bool AllowsDuplicates => false;
        private SymbolTableRecord Find(string name) =>
            Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string name) => Find(name) != null;
        public ObjectId this[string name] => (Find(name) ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound, name)).ObjectId;
        public ObjectId Add(SymbolTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "record has no name");
            if (!AllowsDuplicates && Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, value.Name);
            Records.Add(value);
            if (Database != null) Database.Register(value, this);
            return value.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> OwnedObjects => Records;
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class UcsTable : SymbolTable { }
    public class ViewTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class ViewportTable : SymbolTable { internal override bool AllowsDuplicates => true; }

    /// <summary>A block definition: the entities it holds, in the order appended.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        public Point3d Origin { get; set; }
        /// <summary>The referenced drawing's path for an external reference; empty otherwise.</summary>
        public string PathName { get; set; } = "";

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Database != null) throw new Runtime.Exception(ErrorStatus.AlreadyInDb);
            Entities.Add(entity);
            if (Database != null) Database.Register(entity, this);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> OwnedObjects => Entities;
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public bool IsFrozen { get; set; }
        public bool IsOff { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord { }

    public struct FontDescriptor
    {
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeFace ?? "";
        }
        /// <summary>The TrueType family name; empty for an SHX style.</summary>
        public string TypeFace { get; }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        /// <summary>Font file (an .shx or .ttf name).</summary>
        public string FileName { get; set; } = "";
        public string BigFontFileName { get; set; } = "";
        public FontDescriptor Font { get; set; } = new FontDescriptor("", false, false, 0, 0);
        public double XScale { get; set; } = 1;
    }

    public class UcsTableRecord : SymbolTableRecord
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; } = Vector3d.XAxis;
        public Vector3d YAxis { get; set; } = Vector3d.YAxis;
    }

    /// <summary>Common part of saved views and viewport records: a view of Width × Height
    /// centred on CenterPoint (relative to Target), looking along -ViewDirection.</summary>
    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double Width { get; set; } = 1;
        public double Height { get; set; } = 1;
    }

    public class ViewTableRecord : AbstractViewTableRecord { }
    public class ViewportTableRecord : AbstractViewTableRecord { }

    /// <summary>A sheet (paper space) or the model tab, bound to its block.</summary>
    public class Layout : DBObject
    {
        public string LayoutName { get; set; }
        public bool ModelType { get; internal set; }
        public ObjectId BlockTableRecordId { get; internal set; }
    }

    public class LayoutManager
    {
        private readonly Database db;
        private LayoutManager(Database db) { this.db = db; }
        /// <summary>The manager of the working database (the active document's).</summary>
        public static LayoutManager Current =>
            new LayoutManager(HostApplicationServices.WorkingDatabase ?? throw new Runtime.Exception(ErrorStatus.NoDatabase));
        public string CurrentLayout
        {
            get => db.CurrentLayoutName;
            set
            {
                if (GetLayoutId(value).IsNull) throw new Runtime.Exception(ErrorStatus.InvalidInput, "no layout " + value);
                db.CurrentLayoutName = ((Layout)GetLayoutId(value).Target).LayoutName;
            }
        }
        /// <summary>The layout's id, or ObjectId.Null when there is none of that name.</summary>
        public ObjectId GetLayoutId(string name) =>
            db.LayoutDictionary.Contains(name) ? db.LayoutDictionary.GetAt(name) : ObjectId.Null;
        /// <summary>Adds a paper-space layout with a new block named *Paper_Space0, *Paper_Space1, ...</summary>
        public ObjectId CreateLayout(string name)
        {
            if (db.LayoutDictionary.Contains(name)) throw new Runtime.Exception(ErrorStatus.DuplicateKey, name);
            int i = 0;
            while (db.BlockTable.Has(BlockTableRecord.PaperSpace + i)) i++;
            return db.AddLayout(name, BlockTableRecord.PaperSpace + i, false);
        }
    }

    public static class HostApplicationServices
    {
        /// <summary>The database commands work on; making a document active sets it.</summary>
        public static Database WorkingDatabase { get; set; }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        internal IEnumerable<Point3d> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return new Point3d((i & 1) == 0 ? MinPoint.X : MaxPoint.X, (i & 2) == 0 ? MinPoint.Y : MaxPoint.Y, (i & 4) == 0 ? MinPoint.Z : MaxPoint.Z);
        }
        /// <summary>The box around the points; throws when there are none.</summary>
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            Extents3d? e = null;
            foreach (var p in points)
            {
                if (e == null) e = new Extents3d(p, p);
                else { var x = e.Value; x.AddPoint(p); e = x; }
            }
            return e ?? throw new Runtime.Exception(ErrorStatus.InvalidExtents);
        }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public class Transaction : IDisposable
    {
        internal Transaction() { }
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode, false, false);
        public void Commit() { }
        public void Dispose() { }
    }

    public class TransactionManager
    {
        internal TransactionManager() { }
        public Transaction StartTransaction() => new Transaction();
    }

    /// <summary>
    /// A drawing. new Database() gives what opening a new drawing gives: the tables, layer "0",
    /// text style "Standard", linetypes ByBlock/ByLayer/Continuous, viewport "*Active", the
    /// named objects dictionary and the layouts "Model" (*Model_Space) and "Layout1"
    /// (*Paper_Space). Handles are numbered from 1 in the order objects join.
    /// </summary>
    public class Database : IDisposable
    {
        private long nextHandle = 1;
        internal string CurrentLayoutName = "Model";

        public Database()
        {
            TransactionManager = new TransactionManager();
            BlockTable = Root(new BlockTable());
            LayerTableId = Root(new LayerTable()).ObjectId;
            TextStyleTableId = Root(new TextStyleTable()).ObjectId;
            LinetypeTableId = Root(new LinetypeTable()).ObjectId;
            UcsTableId = Root(new UcsTable()).ObjectId;
            Root(new ViewTable());
            ViewportTableId = Root(new ViewportTable()).ObjectId;
            var nod = Root(new DBDictionary());
            NamedObjectsDictionaryId = nod.ObjectId;
            LayoutDictionary = new DBDictionary();
            LayoutDictionaryId = nod.SetAt("ACAD_LAYOUT", LayoutDictionary);

            var lt = (LinetypeTable)LinetypeTableId.Target;
            lt.Add(new LinetypeTableRecord { Name = "ByBlock" });
            Celtype = lt.Add(new LinetypeTableRecord { Name = "ByLayer" });
            lt.Add(new LinetypeTableRecord { Name = "Continuous" });
            Clayer = ((LayerTable)LayerTableId.Target).Add(new LayerTableRecord { Name = "0" });
            ((TextStyleTable)TextStyleTableId.Target).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
            ((ViewportTable)ViewportTableId.Target).Add(new ViewportTableRecord
            {
                Name = "*Active", CenterPoint = new Point2d(210, 148.5), Width = 420, Height = 297,
            });
            AddLayout("Model", BlockTableRecord.ModelSpace, true);
            AddLayout("Layout1", BlockTableRecord.PaperSpace, false);
        }

        private T Root<T>(T obj) where T : DBObject { Register(obj, null); return obj; }

        internal ObjectId AddLayout(string name, string blockName, bool model)
        {
            var btr = new BlockTableRecord { Name = blockName };
            BlockTable.Add(btr);
            var layout = new Layout { LayoutName = name, ModelType = model, BlockTableRecordId = btr.ObjectId };
            return LayoutDictionary.SetAt(name, layout);
        }

        /// <summary>Makes obj (and what it owns) part of this database, owned by owner.</summary>
        internal void Register(DBObject obj, DBObject owner)
        {
            if (obj.Database == null)
            {
                obj.Database = this;
                obj.Handle = new Handle(nextHandle++);
            }
            obj.OwnerId = owner?.ObjectId ?? ObjectId.Null;
            foreach (var child in obj.OwnedObjects.ToList()) Register(child, obj);
        }

        internal BlockTable BlockTable { get; }
        internal DBDictionary LayoutDictionary { get; }
        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId => BlockTable.ObjectId;
        public ObjectId LayerTableId { get; }
        public ObjectId TextStyleTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId UcsTableId { get; }
        public ObjectId ViewportTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId LayoutDictionaryId { get; }

        // System variables kept in the drawing, with the values a new metric drawing has.
        public ObjectId Clayer { get; set; }
        public bool Mirrtext { get; set; }
        public double Angbase { get; set; }
        public bool Angdir { get; set; }
        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;
        public int Lunits { get; set; } = 2;
        public int Luprec { get; set; } = 4;
        public int Aunits { get; set; }
        public int Auprec { get; set; }
        public bool Orthomode { get; set; }
        public int Pdmode { get; set; }
        public double Pdsize { get; set; }
        public Color Cecolor { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public ObjectId Celtype { get; set; }
        public LineWeight Celweight { get; set; } = LineWeight.ByLayer;
        public double Celtscale { get; set; } = 1;
        public double Ltscale { get; set; } = 1;
        public bool Fillmode { get; set; } = true;
        public double Dimtxt { get; set; } = 2.5;
        public double Dimscale { get; set; } = 1;

        /// <summary>Lower corner of the model-space entities' extents (the origin when there are none).</summary>
        public Point3d Extmin => ModelExtents()?.MinPoint ?? Point3d.Origin;
        /// <summary>Upper corner of the model-space entities' extents (the origin when there are none).</summary>
        public Point3d Extmax => ModelExtents()?.MaxPoint ?? Point3d.Origin;

        private Extents3d? ModelExtents()
        {
            Extents3d? e = null;
            foreach (var ent in ((BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Target).Entities)
            {
                Extents3d x;
                try { x = ent.GeometricExtents; } catch (Runtime.Exception) { continue; }
                if (e == null) e = x; else { var y = e.Value; y.AddExtents(x); e = y; }
            }
            return e;
        }

        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    using Autodesk.AutoCAD.Geometry;

    /// <summary>A clip boundary: a polygon in a plane (two points make a rectangle).</summary>
    public struct SpatialFilterDefinition
    {
        private readonly Point2d[] points;
        public SpatialFilterDefinition(Point2dCollection points, Vector3d normal, double elevation, double frontClip, double backClip, bool enabled)
        {
            this.points = points.ToArray(); Enabled = enabled;
        }
        public Point2dCollection GetPoints() => new Point2dCollection(points ?? new Point2d[0]);
        public bool Enabled { get; }
    }

    /// <summary>The clip of a block reference, kept as "SPATIAL" in the "ACAD_FILTER"
    /// dictionary of the reference's extension dictionary.</summary>
    public class SpatialFilter : DBObject
    {
        public SpatialFilterDefinition Definition { get; set; }
        public bool Inverted { get; set; }
    }
}
