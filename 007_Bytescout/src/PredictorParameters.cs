/// <summary>
/// Reads the four predictor settings from a parameter dictionary once and exposes them read-only.
/// Each value falls back to a default when the dictionary is null or its entry is missing or not a
/// PdfNumber: Predictor 1, Colors 1, BitsPerComponent 8, Columns 1. Numbers are cast straight to
/// int with no range check here; PngPredictorStream replaces an unknown predictor with 1,
/// unsupported bits with 8 and colors outside 1–4 with 1, but uses Columns as given. DecodeStream
/// builds no predictor stage at all when Predictor is 1.
/// </summary>
internal struct PredictorParameters {
    //*********************************
    // Fields - Header Values
    //*********************************
    private int predictor;
    private int colors;
    private int bitsPerComponent;
    private int columns;

    //*******************************************************************
    // Properties
    //*******************************************************************

    //*********************************
    // Properties - Header Values
    //*********************************

    public int Predictor {
        get {
            return predictor;
        }
    }

    public int Colors {
        get {
            return colors;
        }
    }

    public int BitsPerComponent {
        get {
            return bitsPerComponent;
        }
    }

    public int Columns {
        get {
            return columns;
        }
    }

    //*******************************************************************
    // Constructors
    //*******************************************************************
        
    public PredictorParameters(PdfDictionary2 parameters) {
        predictor = ReadPredictor(parameters);

        colors = ReadColors(parameters);
        bitsPerComponent = ReadBitsPerComponent(parameters);

        columns = ReadColumns(parameters);
    }

    //*******************************************************************
    // Helper Methods
    //*******************************************************************

    private static int ReadPredictor(PdfDictionary2 parameters) {
        if (parameters == null) return 1;

        PdfNumber number = parameters[StringLookup.GetString("", 63005)] as PdfNumber;

        if (number == null) return 1;

        return (int)number.GetValue();
    }

    private static int ReadColors(PdfDictionary2 parameters) {
        if (parameters == null) return 1;

        PdfNumber number = parameters[StringLookup.GetString("", 61739)] as PdfNumber;

        if (number == null) return 1;

        return (int)number.GetValue();
    }

    private static int ReadBitsPerComponent(PdfDictionary2 parameters) {
        if (parameters == null) return 8;

        PdfNumber number = parameters[StringLookup.GetString("", 62525)] as PdfNumber;

        if (number == null) return 8;

        return (int)number.GetValue();
    }

    private static int ReadColumns(PdfDictionary2 parameters) {
        if (parameters == null) return 1;

        PdfNumber number = parameters[StringLookup.GetString("", 59534)] as PdfNumber;

        if (number == null) return 1;

        return (int)number.GetValue();
    }
}
