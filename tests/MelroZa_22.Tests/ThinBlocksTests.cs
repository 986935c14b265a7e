/*
 * Runs the hiding command through a host session and checks which texts and block inserts are
 * moved to the hidden, switched-off layer when another object's box overlaps theirs. It also
 * checks that picking an object of an unsupported type hides nothing.
 */
using Xunit;

namespace MelroZa_22.Tests
{
    public class ThinBlocksTests
    {
        const string Drawing = "TEXT 0 0 2 AB\nTEXT 3 1 2 CD\nTEXT 50 50 2 EF\nPOINT 20 20\nPOINT 20 20\nBLOCK tree\nLINE -1 -1 0 1 1 0\nEND\n"
            + "INSERT tree 100 100\nINSERT tree 101 100\nINSERT tree 200 200\nBLOCK house\nLINE -1 -1 0 1 1 0\nEND\nINSERT house 98.5 101.5\nLINE 0 20 0 5 20 0\nTEXT 6 2 2 GH";

        [Fact]
        public void HidesTextsThatAnotherVisibleObjectCrosses()
        {
            string all = Session.Run(Drawing, "ThinBlocks\n5\nThinBlocks\n7\n", out string last);
            Assert.Matches("(?s)Ищу.*Ищу.*окончила", all);
            Assert.Contains("LAYER 0 невидимый off", last);
            // AB spans 0..4 by 0..2, and CD spans 3..7 by 1..3, so their boxes overlap. GH at
            // 6..10 by 2..4 also overlaps CD. EF at 50..54 touches nothing and stays visible.
            Assert.Contains("5 TEXT 0 невидимый 0,0,0 AB\n6 TEXT 0 невидимый 3,1,0 CD\n7 TEXT 0 50,50,0 EF\n8 POINT 0 20,20,0 \n9 POINT 0 20,20,0", last);
        }

        [Fact]
        public void ThinsOnlyInsertsOfPickedBlockAndSavesNothingWithoutPick()
        {
            // house crosses a tree, which is of another block, so the tree stays and hides house.
            Session.Run(Drawing, "ПрячемНаложения\n17\n", out string last);
            Assert.Contains("12 INSERT 0 100,100,0 tree", last);
            // House's box is 97.5..99.5 by 100.5..102.5, and it overlaps the box of tree insert
            // 12, which is 99..101 by 99..101. It does not overlap insert 13, which spans 100..102
            // in X.
            Assert.Contains("17 INSERT 0 невидимый 98.5,101.5,0 house", last);

            // Handle 18 is a plain line, so the pick is refused, and the empty answer that follows
            // ends the command with nothing hidden.
            string all = Session.Run(Drawing, "ThinBlocks\n18\n\n", out last);
            Assert.Contains("Это не Блок,Текст,Мтекст или Точка", all);
            Assert.Contains("Нет выбранных объектов. Программа завершила работу.", all);
            Assert.DoesNotContain("невидимый", last);
        }
    }
}
