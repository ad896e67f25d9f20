/*
 * Builds an IntervalTree over three overlapping Segment1 values through a Segment1Selector, then
 * queries it at a series of float points and once with a Segment1.
 */
namespace Bytescout.PDFExtractor.TableDetectorPT{
    public class ExampleTestFixture
    {
        public void FindAt_Overlapping ()
        {
            // Set up
            Segment1 s1 = new Segment1(20, 60);
            Segment1 s2 = new Segment1(10, 50);
            Segment1 s3 = new Segment1(40, 70);
            IntervalTree<Segment1, float> tree = new IntervalTree<Segment1, float>(new [] {s1, s2, s3}, new Segment1Selector());

            // The points run from 0 to 75 and hit every bound the inputs use (10, 20, 40, 50, 60,
            // 70), the gaps between them, and values below and above all three.
            tree.FindAt(0f);
            tree.FindAt(10f);
            tree.FindAt(15f);
            tree.FindAt(20f);
            tree.FindAt(30f);
            tree.FindAt(40f);
            tree.FindAt(45f);
            tree.FindAt(50f);
            tree.FindAt(55f);
            tree.FindAt(60f);
            tree.FindAt(65f);
            tree.FindAt(70f);
            tree.FindAt(75f);
            // This is the one query made with a segment rather than a point.
            tree.FindAt(new Segment1(15, 25));
        }
    }
}
