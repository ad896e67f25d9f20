/// <summary>
/// Holds a single dictionary.
/// </summary>
internal class DictionaryWrapper
{
    /// <summary>
    /// Set once by a constructor and never replaced afterwards.
    /// </summary>
    private readonly PdfDictionary m_dict;

    internal DictionaryWrapper()
    {
        m_dict = new PdfDictionary();
    }

    /// <summary>
    /// Keeps the given dictionary without a null check, so GetDictionary can return null.
    /// </summary>
    internal DictionaryWrapper(PdfDictionary dict)
    {
        m_dict = dict;
    }

    internal PdfDictionary GetDictionary()
    {
        return m_dict;
    }
}
