// Stand-in for the CAD host's Teigha.DatabaseServices API, not the real host: only the members that the
// plug-in calls, working on an in-memory drawing. Its rules:
// - A drawing is a flat list of objects; an object's handle is its place in that list, from 1.
// - A transaction copies every object when it starts; disposed without Commit it puts the copies back.
// - Extents: a line, the box of its ends; a text, from Position, Height high and Height times its number
//   of characters wide; an mtext, Location is its top-left corner, Width wide, TextHeight high; a point,
//   the point itself; a block reference, its block definition's extents moved to its Position.
// - IntersectWith finds where two lines (an Xline unbounded) meet in 3D, within a small tolerance.
//   GetOrthoProjectedCurve gives the curve with Z = 0.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }
    public enum Intersect { OnBothOperands }
    public enum DxfCode { Start = 0, BlockName = 2 }

    public class RXClass { public string DxfName; }

    public struct ObjectId
    {
        internal Database Db;
        internal int Handle;
        public static readonly ObjectId Null;
        public static bool operator ==(ObjectId a, ObjectId b) => a.Db == b.Db && a.Handle == b.Handle;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => Handle;
        /// <summary>
        /// The mode is ignored and no transaction is needed here: the live object in the list is
        /// returned, whereas the host opens the object for reading or for writing as asked.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => Db.Objs[Handle - 1];
        public RXClass ObjectClass => new RXClass { DxfName = GetObject(OpenMode.ForRead).DxfName };
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public struct TypedValue
    {
        public readonly int TypeCode;
        public readonly object Value;
        public TypedValue(int typeCode, object value) { TypeCode = typeCode; Value = value; }
    }

    public struct Extents3d
    {
        public Point3d MinPoint, MaxPoint;
        internal static Extents3d Box(IEnumerable<Point3d> p) => new Extents3d
        {
            MinPoint = new Point3d(p.Min(q => q.X), p.Min(q => q.Y), p.Min(q => q.Z)),
            MaxPoint = new Point3d(p.Max(q => q.X), p.Max(q => q.Y), p.Max(q => q.Z))
        };
        internal bool Touches(Extents3d o) => MinPoint.X <= o.MaxPoint.X && MaxPoint.X >= o.MinPoint.X && MinPoint.Y <= o.MaxPoint.Y && MaxPoint.Y >= o.MinPoint.Y;
    }

    public class Database
    {
        internal List<DBObject> Objs = new List<DBObject>();
        public readonly ObjectId BlockTableId, LayerTableId, CurrentSpaceId;
        public readonly TransactionManager TransactionManager;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            BlockTableId = Add(new BlockTable());
            LayerTableId = Add(new LayerTable());
            CurrentSpaceId = Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Add(new LayerTableRecord { Name = "0" });
        }

        internal ObjectId Add(DBObject o)
        {
            Objs.Add(o);
            return o.ObjectId = new ObjectId { Db = this, Handle = Objs.Count };
        }

        internal IEnumerable<Entity> ModelSpace => Objs.OfType<Entity>().Where(e => e.OwnerId == CurrentSpaceId);
    }

    public class TransactionManager
    {
        readonly Database db;
        internal TransactionManager(Database db) => this.db = db;
        public Transaction StartTransaction() => new Transaction(db);
    }

    public class Transaction : IDisposable
    {
        readonly Database db;
        List<DBObject> saved;
        internal Transaction(Database db) { this.db = db; saved = db.Objs.Select(o => o.Copy()).ToList(); }
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        /// <summary>
        /// Does nothing in this stub, because the object is already in the drawing. In the host,
        /// this call hands the new object to the transaction, which then closes it on commit or
        /// abort.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() => saved = null;
        public void Dispose() { if (saved != null) db.Objs = saved; }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }
        internal virtual string DxfName => "";
        internal DBObject Copy() => (DBObject)MemberwiseClone();
        public void Dispose() { } // holds no native memory to free
    }

    public class BlockTable : DBObject
    {
        public ObjectId this[string name] => ObjectId.Db.Objs.OfType<BlockTableRecord>().First(b => b.Name == name).ObjectId;
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        public string Name;
        public ObjectId AppendEntity(Entity entity) { entity.OwnerId = ObjectId; return ObjectId.Db.Add(entity); }
    }

    public class LayerTable : DBObject
    {
        public bool Has(string name) => ObjectId.Db.Objs.OfType<LayerTableRecord>().Any(l => l.Name == name);
        public ObjectId Add(LayerTableRecord record) => ObjectId.Db.Add(record);
    }

    public class LayerTableRecord : DBObject { public string Name; public bool IsOff; }

    public abstract class Entity : DBObject
    {
        public string Layer = "0";
        internal ObjectId OwnerId;
        public abstract Extents3d GeometricExtents { get; }
    }

    public abstract class Curve : Entity
    {
        const double Tolerance = 1e-6;
        internal Point3d P; // A curve is a line P + t D, with t from 0 to 1 unless Unbounded
        internal Vector3d D;
        internal bool Unbounded;
        internal Point3d At(double t) => new Point3d(P.X + t * D.X, P.Y + t * D.Y, P.Z + t * D.Z);
        bool Holds(double t) => Unbounded || t > -Tolerance && t < 1 + Tolerance;
        public override Extents3d GeometricExtents => Extents3d.Box(new[] { P, At(1) });

        /// <summary>
        /// The plane argument is ignored here, and only Z is cleared, whatever plane is passed. The
        /// host projects onto the plane it is given.
        /// </summary>
        public Curve GetOrthoProjectedCurve(Plane plane)
        {
            Curve flat = (Curve)Copy();
            flat.ObjectId = ObjectId.Null;
            flat.P.Z = 0;
            flat.D.Z = 0;
            return flat;
        }

        // The two lines meet where their closest points coincide.
        public void IntersectWith(Entity entity, Intersect mode, Point3dCollection points, IntPtr a, IntPtr b)
        {
            // The mode and both pointer arguments are ignored, and an entity that is not a Curve
            // gives no points. The host also intersects arcs, texts, block references and other
            // entities.
            if (!(entity is Curve o))
                return;
            Func<Vector3d, Vector3d, double> dot = (u, v) => u.X * v.X + u.Y * v.Y + u.Z * v.Z;
            Vector3d w = new Vector3d(P.X - o.P.X, P.Y - o.P.Y, P.Z - o.P.Z);
            double dd = dot(D, D), dk = dot(D, o.D), kk = dot(o.D, o.D), dw = dot(D, w), kw = dot(o.D, w);
            double den = dd * kk - dk * dk;
            if (Math.Abs(den) < 1e-12)
                return;
            double t = (dk * kw - kk * dw) / den, s = (dd * kw - dk * dw) / den;
            Point3d p = At(t), q = o.At(s);
            if (Holds(t) && o.Holds(s) && Math.Abs(p.X - q.X) + Math.Abs(p.Y - q.Y) + Math.Abs(p.Z - q.Z) < Tolerance)
                points.Add(p);
        }
    }

    public class Line : Curve
    {
        public Line(Point3d start, Point3d end) { P = start; D = new Vector3d(end.X - start.X, end.Y - start.Y, end.Z - start.Z); }
        internal override string DxfName => "LINE";
    }

    public class Xline : Curve
    {
        public Xline() => Unbounded = true;
        public Point3d BasePoint { get => P; set => P = value; }
        public Vector3d UnitDir { get => D; set => D = value; }
        internal override string DxfName => "XLINE";
    }

    public class DBText : Entity
    {
        public Point3d Position;
        public double Height;
        public string TextString = "";
        internal override string DxfName => "TEXT";
        public override Extents3d GeometricExtents =>
            Extents3d.Box(new[] { Position, new Point3d(Position.X + Height * TextString.Length, Position.Y + Height, Position.Z) });
    }

    public class MText : Entity
    {
        public Point3d Location;
        public double TextHeight, Width;
        public string Contents = "";
        internal override string DxfName => "MTEXT";
        public override Extents3d GeometricExtents =>
            Extents3d.Box(new[] { Location, new Point3d(Location.X + Width, Location.Y - TextHeight, Location.Z) });
    }

    public class DBPoint : Entity
    {
        public Point3d Position;
        internal override string DxfName => "POINT";
        public override Extents3d GeometricExtents => new Extents3d { MinPoint = Position, MaxPoint = Position };
    }

    public class BlockReference : Entity
    {
        public Point3d Position;
        readonly ObjectId block;
        public BlockReference(Point3d position, ObjectId blockId) { Position = position; block = blockId; }
        public string Name => ((BlockTableRecord)block.GetObject(OpenMode.ForRead)).Name;
        internal override string DxfName => "INSERT";
        public override Extents3d GeometricExtents => Extents3d.Box(block.Db.Objs.OfType<Entity>().Where(e => e.OwnerId == block)
            .Select(e => e.GeometricExtents).SelectMany(x => new[] { x.MinPoint, x.MaxPoint })
            .Select(p => new Point3d(p.X + Position.X, p.Y + Position.Y, p.Z + Position.Z)));
    }
}
