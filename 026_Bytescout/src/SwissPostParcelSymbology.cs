/// <summary>
/// Specializes the Code128 encoder for Swiss Post parcel codes, fixing the alphabet to Code128 C
/// and setting the symbology type in both constructors. ValidateData strips the resource string
/// that RemoveSeparators removes, rejects results shorter than 18 characters, then hands the
/// stripped text to the base check. GetEncodedText works on EncodedData with that string stripped.
/// For encoding it puts the start code first. For display it leaves the start code out and inserts
/// a resource string at indexes 2, 5 and 12, each measured in the text already changed by the
/// earlier inserts.
/// </summary>
internal class SwissPostParcelSymbology : Code128Encoder
{
    public SwissPostParcelSymbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.SwissPostParcel;
    }
    public SwissPostParcelSymbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.SwissPostParcel;
    }
    public override bool ValidateData(string data, bool option)
    {
        if (RemoveSeparators(data).Length < 18)
        {
            return false;
        }
        return base.ValidateData(RemoveSeparators(data), option);
    }
    private static string RemoveSeparators(string data)
    {
        return data.Replace(ResourceStrings.GetString("", 59586), "");
    }
    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 60651);
    }
    protected override string GetDefaultData()
    {
        return ResourceStrings.GetString("", 60347);
    }
    public override string GetEncodedText(bool forDisplay)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        if (!forDisplay)
        {
            builder.Append(GetStartCode());
        }
        builder.Append(RemoveSeparators(EncodedData));
        string text = builder.ToString();
        if (forDisplay)
        {
            text = text.Insert(2, ResourceStrings.GetString("", 58102));
            text = text.Insert(5, ResourceStrings.GetString("", 58102));
            text = text.Insert(12, ResourceStrings.GetString("", 58102));
        }
        return text;
    }
    protected override Bytescout.BarCode.Code128Alphabet GetAlphabet()
    {
        return Bytescout.BarCode.Code128Alphabet.C;
    }
}
