// Stands in for the CAD host's .NET API: the drawing database (ZwSoft.ZwCAD.DatabaseServices),
// kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Holds a drawing's objects in plain in-memory lists, numbering handles from 1 as objects are
    /// added. Unlike the host, open modes, UpgradeOpen and DowngradeOpen neither check nor change
    /// anything. GetObject returns an object even when it is erased, where the host throws.
    /// </summary>
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public enum DwgVersion { AC1027 = 29 }

    public enum FileOpenMode { OpenTryForReadShare = 3 }

    /// <summary>Drawing units, numbered as INSUNITS.</summary>
    public enum UnitsValue
    {
        Undefined = 0, Inches, Feet, Miles, Millimeters, Centimeters, Meters, Kilometers, Microinches, Mils,
        Yards, Angstroms, Nanometers, Microns, Decimeters, Dekameters, Hectometers, Gigameters, Astronomical,
        Lightyears, Parsecs,
    }

    public enum LineWeight { ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3, LineWeight000 = 0 }

    /// <summary>An object's handle; two handles are equal when their values are.</summary>
    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        /// <summary>Hex text, as drawings show handles.</summary>
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>Refers to one object of a database; ObjectId.Null refers to none.</summary>
    public struct ObjectId
    {
        private readonly DBObject _obj;
        internal ObjectId(DBObject obj) { _obj = obj; }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => _obj == null;
        public Handle Handle => _obj == null ? default(Handle) : _obj.Handle;
        public Database Database => _obj?.Database;
        public DBObject GetObject(OpenMode mode) => _obj;

        public static bool operator ==(ObjectId a, ObjectId b) => ReferenceEquals(a._obj, b._obj);
        public static bool operator !=(ObjectId a, ObjectId b) => !ReferenceEquals(a._obj, b._obj);
        public override bool Equals(object obj) => obj is ObjectId id && id == this;
        public override int GetHashCode() => _obj == null ? 0 : _obj.GetHashCode();
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _ids = new List<ObjectId>();
        public int Count => _ids.Count;
        public int Add(ObjectId id) { _ids.Add(id); return _ids.Count - 1; }
        public IEnumerator<ObjectId> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One item of a result buffer: a DXF group code and its value.</summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) { _values.Add(value); }
        public TypedValue[] AsArray() => _values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values.ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    /// <summary>After the last item, Current keeps the last item read.</summary>
    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly TypedValue[] _values;
        private int _index = -1;
        private TypedValue _current;
        internal ResultBufferEnumerator(TypedValue[] values) { _values = values; }
        public TypedValue Current => _current;
        object IEnumerator.Current => _current;
        public bool MoveNext()
        {
            if (_index + 1 >= _values.Length) { _index = _values.Length; return false; }
            _current = _values[++_index];
            return true;
        }
        public void Reset() { _index = -1; }
    }

    /// <summary>
    /// A database object. It gets its ObjectId and Handle when added to a database (AppendEntity,
    /// SetAt, SymbolTable.Add, postToDb).
    /// </summary>
    public class DBObject : IDisposable
    {
        private readonly List<KeyValuePair<string, List<TypedValue>>> _xdata = new List<KeyValuePair<string, List<TypedValue>>>();

        public ObjectId Id { get; private set; }
        public Handle Handle { get; private set; }
        public Database Database { get; private set; }
        public bool IsErased { get; private set; }

        internal void AddTo(Database db, long handle)
        {
            Database = db;
            Handle = new Handle(handle);
            Id = new ObjectId(this);
        }

        /// <summary>
        /// Only a flag is set, with no check that the object is open for write, which the host
        /// requires.
        /// </summary>
        public void Erase() { IsErased = true; }
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Dispose() { }

        /// <summary>
        /// All the object's xdata: for each application a (1001, name) item followed by its items. Set
        /// replaces the data of each application the buffer names; an application with no items loses
        /// its data.
        /// </summary>
        public ResultBuffer XData
        {
            get
            {
                if (_xdata.Count == 0) return null;
                var rb = new ResultBuffer();
                foreach (var app in _xdata)
                {
                    rb.Add(new TypedValue(1001, app.Key));
                    foreach (var v in app.Value) rb.Add(v);
                }
                return rb;
            }
            // Any application name is taken, whether or not it is in the RegAppTable; the host
            // rejects xdata whose application is not registered.
            set
            {
                string app = null;
                List<TypedValue> items = null;
                foreach (TypedValue v in value.AsArray())
                {
                    if (v.TypeCode == 1001)
                    {
                        if (app != null) SetAppData(app, items);
                        app = (string)v.Value;
                        items = new List<TypedValue>();
                    }
                    else
                    {
                        items?.Add(v);
                    }
                }
                if (app != null) SetAppData(app, items);
            }
        }

        private void SetAppData(string app, List<TypedValue> items)
        {
            _xdata.RemoveAll(kv => string.Equals(kv.Key, app, StringComparison.OrdinalIgnoreCase));
            if (items.Count > 0) _xdata.Add(new KeyValuePair<string, List<TypedValue>>(app, items));
        }

        /// <summary>(1001, name) and the application's items, or null when it has none.</summary>
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            foreach (var app in _xdata)
            {
                if (string.Equals(app.Key, applicationName, StringComparison.OrdinalIgnoreCase))
                {
                    var rb = new ResultBuffer(new TypedValue(1001, app.Key));
                    foreach (var v in app.Value) rb.Add(v);
                    return rb;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A drawing kept in memory: its block table with model space, registered applications table
    /// and named objects dictionary.
    /// </summary>
    public class Database : IDisposable
    {
        private long _nextHandle = 1;
        private readonly List<DBObject> _objects = new List<DBObject>();

        /// <summary>
        /// Both arguments are ignored. The database always gets a block table holding only model
        /// space, a registered applications table and a named objects dictionary. It has no layer
        /// table or paper space, whereas the host builds a full default drawing when
        /// buildDefaultDrawing is true.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            var blockTable = new BlockTable();
            BlockTableId = Add(blockTable);
            var modelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            blockTable.Add(modelSpace);
            RegAppTableId = Add(new RegAppTable());
            NamedObjectsDictionaryId = Add(new DBDictionary());
            TransactionManager = new TransactionManager(this);
        }

        internal ObjectId Add(DBObject obj)
        {
            if (obj.Database != this)
            {
                obj.AddTo(this, _nextHandle++);
                _objects.Add(obj);
            }
            return obj.Id;
        }

        internal IEnumerable<DBObject> Objects => _objects.Where(o => !o.IsErased);

        public ObjectId BlockTableId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public TransactionManager TransactionManager { get; }

        public UnitsValue Insunits { get; set; } = UnitsValue.Meters;
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double NorthDirection { get; set; }

        private Extents3d? ModelExtents()
        {
            var ms = (BlockTableRecord)((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            Extents3d? ext = null;
            foreach (ObjectId id in ms)
            {
                Extents3d e = ((Entity)id.GetObject(OpenMode.ForRead)).GeometricExtents;
                if (ext == null) ext = e;
                else { var x = ext.Value; x.AddExtents(e); ext = x; }
            }
            return ext;
        }

        /// <summary>Upper corner of the model space entities' extents.</summary>
        public Point3d Extmax => ModelExtents()?.MaxPoint ?? new Point3d(-1e20, -1e20, -1e20);
        /// <summary>Lower corner of the model space entities' extents.</summary>
        public Point3d Extmin => ModelExtents()?.MinPoint ?? new Point3d(1e20, 1e20, 1e20);

        /// <summary>DWG files can't be saved or read here: nothing is written or read.</summary>
        public void SaveAs(string fileName, DwgVersion version) { }
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) { }
        public void CloseInput(bool closeFile) { }

        public void Dispose() { }
    }

    public static class HostApplicationServices
    {
        /// <summary>The active document's database.</summary>
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) =>
            ((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace];
    }

    public class TransactionManager
    {
        private readonly Database _db;
        internal TransactionManager(Database db) { _db = db; }
        public Transaction StartTransaction() => new Transaction(_db);
    }

    /// <summary>Changes apply to the database at once; Commit and Dispose only end the transaction.</summary>
    public class Transaction : IDisposable
    {
        private readonly Database _db;
        internal Transaction(Database db) { _db = db; }
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) _db.Add(obj);
        }
        public void Commit() { }
        /// <summary>
        /// Disposing without Commit keeps every change here, while the host aborts the transaction
        /// and undoes them.
        /// </summary>
        public void Dispose() { }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> _entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key) => _entries.ContainsKey(key);
        public ObjectId GetAt(string key) => _entries[key].Id;

        /// <summary>Adds the object to the dictionary's database, under key (replacing an entry).</summary>
        public ObjectId SetAt(string key, DBObject value)
        {
            Database.Add(value);
            _entries[key] = value;
            return value.Id;
        }

        public ObjectId Remove(string key)
        {
            ObjectId id = _entries[key].Id;
            _entries.Remove(key);
            return id;
        }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>A symbol table: its records in the order added, found by name case-insensitively.</summary>
    public class SymbolTable : DBObject, IEnumerable
    {
        private readonly List<SymbolTableRecord> _records = new List<SymbolTableRecord>();

        /// <summary>
        /// A missing name throws InvalidOperationException from First, where the host throws its
        /// own runtime exception; erased records are still found.
        /// </summary>
        public ObjectId this[string name] => _records.First(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)).Id;

        /// <summary>
        /// Duplicate names are accepted, and the indexer then finds the first one; the host rejects
        /// a duplicate record name.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            Database.Add(record);
            _records.Add(record);
            return record.Id;
        }

        public IEnumerator GetEnumerator() => _records.Where(r => !r.IsErased).Select(r => r.Id).GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class RegAppTableRecord : SymbolTableRecord { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsLocked { get; set; }
        public bool IsFrozen { get; set; }
    }

    /// <summary>A block: its entities in the order appended.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        private readonly List<Entity> _entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            Database.Add(entity);
            _entities.Add(entity);
            return entity.Id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => _entities.Where(e => !e.IsErased).Select(e => e.Id).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A bounding box; a new Extents3d has both corners at the origin.</summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddExtents(Extents3d src)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, src.MinPoint.X), Math.Min(MinPoint.Y, src.MinPoint.Y), Math.Min(MinPoint.Z, src.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, src.MaxPoint.X), Math.Max(MaxPoint.Y, src.MaxPoint.Y), Math.Max(MaxPoint.Z, src.MaxPoint.Z));
        }

        /// <summary>Becomes the box around the eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d a = MinPoint, b = MaxPoint;
            Point3d first = new Point3d(a.X, a.Y, a.Z).TransformBy(m);
            var box = new Extents3d(first, first);
            foreach (double x in new[] { a.X, b.X })
                foreach (double y in new[] { a.Y, b.Y })
                    foreach (double z in new[] { a.Z, b.Z })
                    {
                        Point3d p = new Point3d(x, y, z).TransformBy(m);
                        box.AddExtents(new Extents3d(p, p));
                    }
            this = box;
        }

        public bool IsEqualTo(Extents3d other) => MinPoint == other.MinPoint && MaxPoint == other.MaxPoint;
    }

    /// <summary>A view: its centre (in display coordinates), width, height, direction, target and twist.</summary>
    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Width { get; set; } = 1;
        public double Height { get; set; } = 1;
        public Vector3d ViewDirection { get; set; } = new Vector3d(0, 0, 1);
        public Point3d Target { get; set; }
        public double ViewTwist { get; set; }

        internal ViewTableRecord Copy() =>
            new ViewTableRecord { CenterPoint = CenterPoint, Width = Width, Height = Height, ViewDirection = ViewDirection, Target = Target, ViewTwist = ViewTwist };
    }
}
