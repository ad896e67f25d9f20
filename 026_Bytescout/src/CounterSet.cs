/*
 * Holds five public integer counters and a four-slot integer array, all starting at zero.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Web;
using System.Xml.XPath;

internal class CounterSet {
    public int FirstCount;
    public int SecondCount;
    public int ThirdCount;
    public int FourthCount;
    public int FifthCount;
    /// <summary>
    /// Starts with four zeroed slots, so valid indexes are 0 to 3.
    /// </summary>
    public int[] Buckets = new int[4];

    public CounterSet() {
    }
}
