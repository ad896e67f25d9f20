/*
 * Declares bestMatch, which takes a float array and a linked list of ints and returns an int.
 */
namespace BarcodeReader.Core.Common
{
    using System.Collections.Generic;

    internal interface IBestMatch
    {
        int bestMatch(float[] e, LinkedList<int> symbols);
    }
}
