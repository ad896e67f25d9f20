/*
 * Opens a password-protected PDF file from the constructor and loads its catalog and page objects
 * immediately. Load picks one key from the store and reads both the catalog and the page entries
 * under that same key.
 */
using System.Collections;
using System.IO;

internal class PdfDocumentReader
{
    private string _path;
    private string _password;
    private ark _catalog;
    private SecretSource[] _pages;

    public ark Catalog
    {
        get => _catalog;
    }

    public SecretSource[] Pages
    {
        get => _pages;
    }


    public PdfDocumentReader(string path, string password)
    {
        _path = path;
        _password = password;
        Load();
    }


    private void Load()
    {
        var store = new apf(new FileStream(_path, FileMode.Open, FileAccess.Read), _password.ToCharArray());
        IEnumerator enumerator = store.aqlx.GetEnumerator();
        string key = null;
        // Stops at the first key for which uvj returns true. If none matches, key keeps the last
        // key enumerated, or stays null when there are no keys.
        while (enumerator.MoveNext())
        {
            key = (string)enumerator.Current;
            if (store.uvj(key))
            {
                break;
            }
        }
        _catalog = store.uvh(key).aqlt;
        apj[] entries = store.uvp(key);
        _pages = new SecretSource[entries.Length];
        for (int i = 0; i < entries.Length; i++)
        {
            _pages[i] = entries[i].aqmd;
        }
    }
}
