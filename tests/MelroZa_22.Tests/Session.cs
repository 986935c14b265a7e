using System;
using System.IO;
using CadHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelroZa_22.Tests
{
    static class Session
    {
        // Types the lines into the host on the drawing; gives all it printed, and the last drawing printed.
        public static string Run(string drawing, string typed, out string last)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(typed));
            Host.Open(drawing.Split('\n'));
            Host.Serve(typeof(WorkWithBlocks.ThinBlocks).Assembly);
            string all = output.ToString();
            last = all.Substring(all.LastIndexOf("LAYER 0 on"));
            return all;
        }
    }
}
