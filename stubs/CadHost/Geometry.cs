// Stand-in for the CAD host's Teigha.Geometry and Teigha.Runtime API, not the real host: only the
// members that the plug-in calls. A Plane is always the XY plane through the origin.
using System;
using System.Collections.Generic;

namespace Teigha.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static readonly Vector3d ZAxis = new Vector3d(0, 0, 1);
    }

    public class Point3dCollection : List<Point3d> { }

    public class Plane { }
}

namespace Teigha.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public readonly string GlobalName;
        public CommandMethodAttribute(string globalName) => GlobalName = globalName;
    }

    // The console has no progress bar: Start prints the text, the rest shows nothing.
    public class ProgressMeter
    {
        public void Start(string text) => Console.WriteLine(text);
        public void SetLimit(int limit) { }
        public void MeterProgress() { }
        public void Stop() { }
    }
}
