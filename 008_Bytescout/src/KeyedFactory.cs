/// <summary>
/// Builds a new Container per call, registers it using the base class's license fields, and returns
/// the text it reads from the path, passing a password computed from that path.
/// </summary>
internal class KeyedFactory : FactoryBase
{
    public KeyedFactory(string file, byte[] bytes, int length) : base(file, bytes, length) { }
    public KeyedFactory(string file, ResolverOptions options) : base(file, options) { }

    internal override ResultHandle CreateForKey(string path)
    {
        Container pdfex = new Container();
        pdfex.SetRegistrationKeyPro(ConfigHelper.Decode(licenseData), licenseOwner, licenseKey);
        return pdfex.GetText(path, Utilities.Hashing.TextPassword(path));
    }
}
