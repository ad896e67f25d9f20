/*
 * Reads a password-protected file at construction and keeps the header and entries of the first
 * name in reader.bads that reader.goe accepts; if none matches, both stay null.
 */
using System.Xml.Serialization;
using System.IO;
using ByteScout.InvoiceParser.Templates;
using System.Security.Cryptography;

internal class SecureFileLoader
{
    private string filePath;
    private string password;
    private FileHeader header;
    private ArchiveEntry[] entries;

    public FileHeader Header
    {
        get { return header; }
    }
    public ArchiveEntry[] Entries
    {
        get { return entries; }
    }

    public SecureFileLoader(string filePath, string password)
    {
        this.filePath = filePath;
        this.password = password;
        Load();
    }

    private void Load()
    {
        // FileMode.Open throws if the file is missing.
        DocumentReader reader = new DocumentReader(new FileStream(filePath, FileMode.Open, FileAccess.Read), password.ToCharArray());
        foreach (string name in reader.bads)
        {
            if (reader.goe(name))
            {
                header = reader.goc(name).Key;
                EntryRecord[] records = reader.gok(name);
                entries = new ArchiveEntry[records.Length];
                // Entries keeps the order and length of records, with one bady per record.
                for (int i=0; i<records.Length; i++)
                    entries[i] = records[i].bady;
                // Any later matching names are ignored.
                return;
            }
        }
    }
}
