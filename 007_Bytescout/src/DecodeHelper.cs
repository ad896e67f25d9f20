/// <summary>
/// Constructs a Jpeg2000Decoder over the given stream and returns that decoder's Image stream as
/// the result. No other work is done here, so all reading and any failure happen inside the
/// decoder.
/// </summary>
internal class DecodeHelper {
    //*******************************************************************
    // Entry Point Methods
    //******************************************************************* 

    //*******************************************************************
    // Decode
    //*******************************************************************

    public static System.IO.MemoryStream DecodeToMemory(
            System.IO.Stream stream) {
        Jpeg2000Decoder decoder = new Jpeg2000Decoder(stream);

        return decoder.Image;
    }
}
