// Stand-in for the CAD host's HostMgd.ApplicationServices and HostMgd.EditorInput API, not the real host:
// only the members that the plug-in calls. Its rules:
// - The editor prints each prompt and reads the answer from standard input. GetEntity reads the handle of
//   a model-space object of an allowed class, else prints the reject message and asks again; GetInteger
//   reads a whole number within the limits, else says so and asks again; an empty line or the end of
//   input cancels both. GetSelection reads handles separated by spaces on one line.
// - A SelectionFilter matches code 0 (DXF names, a comma-separated list) and code 2 (block name).
// - SelectCrossingPolygon gives the model-space objects whose extents touch or lie in the polygon's
//   bounding box, leaving out those on layers that are off. An empty selection has Status Error.
using System;
using System.Collections.Generic;
using System.Linq;
using HostMgd.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace HostMgd.ApplicationServices
{
    public static class Application { public static readonly DocumentCollection DocumentManager = new DocumentCollection(); }

    public class DocumentCollection { public Document MdiActiveDocument; }

    public class Document
    {
        public readonly Database Database;
        public readonly Editor Editor;
        public Document(Database database) { Database = database; Editor = new Editor(database); }
    }
}

namespace HostMgd.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class PromptEntityOptions
    {
        internal readonly string Message;
        internal string RejectMessage;
        internal readonly List<Type> Allowed = new List<Type>();
        public bool AllowObjectOnLockedLayer;
        public PromptEntityOptions(string message) => Message = message;
        public void SetRejectMessage(string message) => RejectMessage = message;
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add(type);
    }

    public class PromptEntityResult { public ObjectId ObjectId; public PromptStatus Status; }

    public class PromptIntegerOptions
    {
        internal readonly string Message;
        public int LowerLimit = int.MinValue, UpperLimit = int.MaxValue;
        public PromptIntegerOptions(string message) => Message = message;
    }

    public class PromptIntegerResult { public int Value; public PromptStatus Status; }

    public class PromptSelectionOptions { public string MessageForAdding = ""; }

    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) => this.ids = ids;
        public ObjectId[] GetObjectIds() => ids;
    }

    public class PromptSelectionResult
    {
        public readonly PromptStatus Status = PromptStatus.Error;
        public readonly SelectionSet Value;

        internal PromptSelectionResult(IEnumerable<Entity> found)
        {
            ObjectId[] ids = found.Select(e => e.ObjectId).ToArray();
            if (ids.Length > 0)
            {
                Status = PromptStatus.OK;
                Value = new SelectionSet(ids);
            }
        }
    }

    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] values) => this.values = values;

        internal bool Matches(Entity e) => values.All(v => v.TypeCode == (int)DxfCode.Start ? ((string)v.Value).Split(',').Contains(e.DxfName)
            : v.TypeCode != (int)DxfCode.BlockName || (e as BlockReference)?.Name == (string)v.Value);
    }

    public class Editor
    {
        readonly Database db;
        internal Editor(Database db) => this.db = db;

        static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            return Console.ReadLine()?.Trim() ?? "";
        }

        public void WriteMessage(string message) => Console.Write(message);

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            for (string answer; (answer = Ask(options.Message)) != "";)
            {
                Entity e = db.ModelSpace.FirstOrDefault(x => x.ObjectId.Handle.ToString() == answer);
                if (e != null && options.Allowed.Any(type => type.IsInstanceOfType(e)))
                    return new PromptEntityResult { ObjectId = e.ObjectId, Status = PromptStatus.OK };
                Console.WriteLine(options.RejectMessage);
            }
            return new PromptEntityResult { Status = PromptStatus.Cancel };
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            for (string answer; (answer = Ask(options.Message)) != "";)
            {
                if (int.TryParse(answer, out int value) && value >= options.LowerLimit && value <= options.UpperLimit)
                    return new PromptIntegerResult { Value = value, Status = PromptStatus.OK };
                Console.WriteLine($"Нужно целое число от {options.LowerLimit} до {options.UpperLimit}.");
            }
            return new PromptIntegerResult { Status = PromptStatus.Cancel };
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string[] handles = Ask(options.MessageForAdding).Split(' ');
            return new PromptSelectionResult(db.ModelSpace.Where(e => handles.Contains(e.ObjectId.Handle.ToString()) && filter.Matches(e)));
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter) => new PromptSelectionResult(db.ModelSpace.Where(filter.Matches));

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon)
        {
            Extents3d box = Extents3d.Box(polygon);
            HashSet<string> off = new HashSet<string>(db.Objs.OfType<LayerTableRecord>().Where(l => l.IsOff).Select(l => l.Name));
            return new PromptSelectionResult(db.ModelSpace.Where(e => !off.Contains(e.Layer) && e.GeometricExtents.Touches(box)));
        }
    }
}
