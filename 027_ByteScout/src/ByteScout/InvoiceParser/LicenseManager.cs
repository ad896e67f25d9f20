namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// The parser's licence manager: the usage counters, wait and licence info of LicenseManager2, but no
    /// name or key is checked here, so none activates: output stays in demo mode (IsActivated is false).
    /// </summary>
    internal class LicenseManager : LicenseManager2
    {
        internal new void Validate(string registrationName, string registrationKey)
        {
            base.Validate(registrationName, registrationKey);
            IsActivated = false;
        }
    }
}
