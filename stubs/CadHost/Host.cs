// Stand-in for the CAD host's start, not the real host: `CadHost.exe PLUGIN.dll DRAWING.txt` loads the
// plug-in, reads and prints the drawing (its format is in README.md), then runs the commands typed one a
// line (either CommandMethod name, any letter case), the lines after a command answering its prompts, and
// prints the drawing after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HostMgd.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace CadHost
{
    /// <summary>
    /// Reads the drawing lines into a new database, one object per line, where BLOCK sends the
    /// following objects into a new block until END returns to the current space, then makes that
    /// database the active document and prints it. Serve runs each non-blank input line as the
    /// method whose CommandMethod name matches ignoring case, creating an instance for non-static
    /// methods and printing exceptions thrown inside the command, then prints the layers and
    /// model-space objects again.
    /// </summary>
    public static class Host
    {
        static void Main(string[] args)
        {
            Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
            Open(File.ReadAllLines(args[1]));
            Serve(Assembly.LoadFrom(args[0]));
        }

        public static void Open(IEnumerable<string> drawing)
        {
            Application.DocumentManager.MdiActiveDocument = new Document(Read(drawing));
            Print();
        }

        public static void Serve(Assembly plugin)
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                if (line.Trim() == "")
                    continue;
                Run(plugin, line.Trim());
                Print();
            }
        }

        static void Run(Assembly plugin, string name)
        {
            MethodInfo method = plugin.GetTypes().SelectMany(t => t.GetMethods()).FirstOrDefault(m => m.GetCustomAttributes<CommandMethodAttribute>()
                .Any(a => string.Equals(a.GlobalName, name, StringComparison.OrdinalIgnoreCase)));
            if (method == null)
            {
                Console.WriteLine("Неизвестная команда: " + name);
                return;
            }
            try
            {
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        static Database Read(IEnumerable<string> drawing)
        {
            Database db = new Database();
            BlockTableRecord space = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite);
            foreach (string line in drawing)
            {
                string[] w = line.Trim().Split(' ');
                Func<int, double> n = i => double.Parse(w[i], CultureInfo.InvariantCulture);
                Func<int, Point3d> at = i => new Point3d(n(i), n(i + 1), 0);
                switch (w[0])
                {
                    case "LINE": space.AppendEntity(new Line(new Point3d(n(1), n(2), n(3)), new Point3d(n(4), n(5), n(6)))); break;
                    case "TEXT": space.AppendEntity(new DBText { Position = at(1), Height = n(3), TextString = string.Join(" ", w.Skip(4)) }); break;
                    case "MTEXT": space.AppendEntity(new MText { Location = at(1), TextHeight = n(3), Width = n(4), Contents = string.Join(" ", w.Skip(5)) }); break;
                    case "POINT": space.AppendEntity(new DBPoint { Position = at(1) }); break;
                    case "BLOCK": db.Add(space = new BlockTableRecord { Name = w[1] }); break;
                    case "END": space = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite); break;
                    case "INSERT": space.AppendEntity(new BlockReference(at(2), ((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[w[1]])); break;
                    case "": break;
                    default: throw new FormatException("Неизвестный объект: " + line);
                }
            }
            return db;
        }

        static void Print()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Console.WriteLine();
            foreach (LayerTableRecord layer in db.Objs.OfType<LayerTableRecord>())
                Console.WriteLine($"LAYER {layer.Name} {(layer.IsOff ? "off" : "on")}");
            foreach (Entity e in db.ModelSpace)
            {
                (Point3d p, string s) = e switch
                {
                    Curve c => (c.P, ""),
                    DBText t => (t.Position, t.TextString),
                    MText m => (m.Location, m.Contents),
                    DBPoint d => (d.Position, ""),
                    BlockReference b => (b.Position, b.Name),
                    _ => (default(Point3d), "")
                };
                Console.WriteLine(FormattableString.Invariant($"{e.ObjectId.Handle} {e.DxfName} {e.Layer} {p.X},{p.Y},{p.Z} {s}"));
            }
        }
    }
}
