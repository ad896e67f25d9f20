/*
 * Three indices starting at -1 and a Flags value starting at zero.
 */
using System;

internal class Segment
{
    public int StartIndex = -1;
    public int EndIndex = -1;
    public int CurrentIndex = -1;
    public int Flags = 0;
}
