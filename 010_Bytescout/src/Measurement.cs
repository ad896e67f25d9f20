/*
 * Holds two integer settings and a flag, copies them from another instance through the internal
 * constructor, and compares instances by value across all three in Equals; each property reads or
 * writes one field directly, with no range checks.
 */
using System;

class Measurement
{
    /// <summary>
    /// Starts at 75, while the other two fields start at zero and false.
    /// </summary>
    private int _maxPdfFileSizeMb = 75;
    private int _maxPdfFileRecursionDepth;
    private bool _tryToRepairStructure;

    public Measurement() { }
    /// <summary>
    /// Copies every field, so the new instance equals the source under Equals until either one is
    /// changed.
    /// </summary>
    internal Measurement(Measurement options)
    {
        if (options == null)
            throw new ArgumentNullException("options");
        this._maxPdfFileSizeMb = options._maxPdfFileSizeMb;
        this._maxPdfFileRecursionDepth = options._maxPdfFileRecursionDepth;
        this._tryToRepairStructure = options._tryToRepairStructure;
    }

    public override bool Equals(object obj)
    {
        // A null or non-Measurement argument gives null here, so Equals returns false.
        Measurement pdfReaderOptions = obj as Measurement;
        if (pdfReaderOptions == null)
            return false;
        if (this._maxPdfFileSizeMb != pdfReaderOptions._maxPdfFileSizeMb)
            return false;
        if (this._maxPdfFileRecursionDepth != pdfReaderOptions._maxPdfFileRecursionDepth)
            return false;
        return this._tryToRepairStructure == pdfReaderOptions._tryToRepairStructure;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public int Scale
    {
        get
        {
            return this._maxPdfFileSizeMb;
        }
        set
        {
            this._maxPdfFileSizeMb = value;
        }
    }

    public int Offset
    {
        get
        {
            return this._maxPdfFileRecursionDepth;
        }
        set
        {
            this._maxPdfFileRecursionDepth = value;
        }
    }

    public bool Visible
    {
        get
        {
            return this._tryToRepairStructure;
        }
        set
        {
            this._tryToRepairStructure = value;
        }
    }
}
