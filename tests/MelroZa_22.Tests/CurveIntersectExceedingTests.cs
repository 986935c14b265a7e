/*
 * Runs the height-difference command through a host session on a drawing of four 3D lines and one
 * text. It checks the labels the command adds where lines cross in plan, and checks that an empty
 * selection adds nothing.
 */
using WorkWithComunications;
using Xunit;

namespace MelroZa_22.Tests
{
    public class CurveIntersectExceedingTests
    {
        /// <summary>
        /// A new database holds four table objects first, so the lines get handles 5 to 8 and the
        /// text gets 9.
        /// </summary>
        const string Drawing = "LINE 0 0 105.37 10 10 105.37\nLINE 0 10 103.914 10 0 103.914\nLINE 0 5 100 10 5 110\nLINE 50 50 0 60 60 0\nTEXT 0 0 1 x";

        [Fact]
        public void LabelsHeightDifferenceAtEachPlanCrossing()
        {
            CurveIntersectExceeding.decimalPlacesNumber = short.MinValue;
            string all = Session.Run(Drawing, "CurveIntersectExceeding\n-1\n16\n2\n5 6 7 8 9\n", out string last);
            Assert.Contains("Будет обработано 4 объектов.", all);
            Assert.EndsWith($"9 TEXT 0 0,0,0 x\n10 TEXT 0 5,5,0 {1.46}\n11 TEXT 0 5,5,0 {0.37}\n12 TEXT 0 5,5,0 {1.09}\n", last);
        }

        [Fact]
        public void EmptySelectionAddsNothing()
        {
            CurveIntersectExceeding.decimalPlacesNumber = 2;
            string all = Session.Run(Drawing, "ПревышениеНаПересечениях\n\n", out string last);
            Assert.Contains("Будет обработано 0 объектов.", all);
            Assert.EndsWith("9 TEXT 0 0,0,0 x\n", last);
        }
    }
}
