/// <summary>
/// Holds the EarlyChange setting for LZW decoding, read once from a parameter dictionary. A null
/// dictionary or a missing or non-number entry gives 1, and any number other than 0 also becomes 1,
/// so the stored value is 0 or 1. LzwDecodeStream adds it to the next free code when choosing the
/// code width: with 1, codes widen to 10 bits once that code reaches 511; with 0, at 512.
/// </summary>
internal struct LzwParameters {
    //*********************************
    // Fields - Configuration Constants
    //*********************************
    private int earlyChange;

    //*******************************************************************
    // Properties
    //*******************************************************************

    //*************************************
    // Properties - Configuration Constants
    //*************************************

    public int EarlyChange {
        get {
            return earlyChange;
        }
    }

    //*******************************************************************
    // Constructors
    //*******************************************************************
        
    public LzwParameters(PdfDictionary2 parameters) {
        earlyChange = ReadEarlyChange(parameters);
    }

    //*******************************************************************
    // Helper Methods
    //*******************************************************************

    private static int ReadEarlyChange(PdfDictionary2 parameters) {
        if (parameters == null) return 1;

        PdfNumber number = parameters[StringLookup.GetString("", 60808)] as PdfNumber;

        if (number == null) return 1;

        return number.GetValue() == 0 ? 0 : 1;
    }
}
