/*
 * Builds a zip archive in memory and, on Close, writes it to a file path or to a caller's stream.
 * Callers open an entry with StartEntry or StartUncompressedEntry. They then either write XML
 * through the XmlWriter overrides or write raw bytes with WriteBytes and WriteStream. The
 * overrides all forward to an XmlTextWriter created lazily over that entry. Opening a new entry
 * closes the previous entry's XML writer, and Close closes the last writer before saving and
 * disposing the archive.
 */
using System;
using System.IO;
using System.Xml;
using Bytescout.Zip;

class ZipXmlWriter : XmlWriter
{
    private XmlWriter writer;
    private ZipFile archive;
    private Stream entryStream;
    private Stream outputStream;
    private string outputPath;

    public ZipXmlWriter(string path)
    {
        if (this.archive != null || this.writer != null)
        {
            this.Close();
        }
        // Any existing file at the path is deleted here, at construction, before anything is
        // saved. Close later saves to this path when no stream was given.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        this.outputPath = path;
        this.archive = new ZipFile();
        this.entryStream = null;
    }

    public ZipXmlWriter(Stream stream)
    {
        this.outputStream = stream;
        if (this.archive != null || this.writer != null)
        {
            this.Close();
        }
        this.archive = new ZipFile();
        this.entryStream = null;
    }

    /// <summary>
    /// The XML writer is closed before saving, so its buffered output reaches the current entry
    /// first. Afterwards archive is null, and StartEntry or FindEntryStream would throw
    /// NullReferenceException.
    /// </summary>
    public override void Close()
    {
        if (this.writer != null)
        {
            this.writer.Close();
            this.writer = null;
        }
        if (this.archive != null)
        {
            // A stream passed to the constructor takes priority; otherwise the stored path is
            // used.
            if (this.outputStream != null)
            {
                this.archive.Save(this.outputStream);
            }
            else
            {
                this.archive.Save(this.outputPath);
            }
            this.archive.Dispose();
            this.archive = null;
        }
        this.entryStream = null;
    }

    public void StartEntry(string entryName)
    {
        if (this.writer != null)
        {
            this.writer.Close();
            this.writer = null;
        }
        // Entries are added in call order. The entry's stream is wrapped in NonClosingStream
        // before any XmlTextWriter receives it.
        this.entryStream = new NonClosingStream(this.archive.AddItem(null, entryName).Stream);
    }

    public void StartUncompressedEntry(string entryName)
    {
        if (this.writer != null)
        {
            this.writer.Close();
            this.writer = null;
        }
        ZipEntry zipEntry = this.archive.AddItem(null, entryName);
        // Same as StartEntry, except that the entry is flagged to be saved without compression.
        zipEntry.SaveUncompressed = true;
        this.entryStream = new NonClosingStream(zipEntry.Stream);
    }

    /// <summary>
    /// Searches linearly by exact FileName. The matching stream is rewound to 0 before it is
    /// returned, and null means no entry has that name.
    /// </summary>
    internal Stream FindEntryStream(string entryName)
    {
        for (int i = 0; i < this.archive.EntryCount; i++)
        {
            if ((this.archive)[i].FileName == entryName)
            {
                (this.archive)[i].Stream.Seek(0L, SeekOrigin.Begin);
                return (this.archive)[i].Stream;
            }
        }
        return null;
    }

    public XmlWriter ActiveWriter
    {
        get
        {
            // Created on first use as UTF-8 over the current entry. Any member that reaches
            // ActiveWriter creates it, including the WriteState getter and Flush, so an entry must
            // be started first.
            if (this.writer == null)
            {
                this.writer = new XmlTextWriter(this.entryStream, System.Text.Encoding.UTF8);
            }
            return this.writer;
        }
    }

    /// <summary>
    /// Copies source in 4096-byte chunks until Read returns 0, from wherever source is currently
    /// positioned. The bytes go straight into the entry stream and bypass the XML writer, which may
    /// still hold buffered text for the same entry.
    /// </summary>
    public void WriteStream(Stream source)
    {
        int bytesRead;
        byte[] buffer = new byte[4096];
        while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
        {
            this.entryStream.Write(buffer, 0, bytesRead);
        }
    }

    /// <summary>
    /// Writes the whole array to the current entry. Like WriteStream, it needs a started entry.
    /// </summary>
    public void WriteBytes(byte[] buffer)
    {
        this.entryStream.Write(buffer, 0, buffer.Length);
    }

    public override void WriteStartElement(string prefix, string localName, string ns)
    {
        this.ActiveWriter.WriteStartElement(prefix, localName, ns);
    }

    public override void WriteEndElement()
    {
        this.ActiveWriter.WriteEndElement();
    }

    public override void WriteStartAttribute(string prefix, string localName, string ns)
    {
        this.ActiveWriter.WriteStartAttribute(prefix, localName, ns);
    }

    public void WriteAttributePair(string prefix, string localName, string ns, string value)
    {
        this.ActiveWriter.WriteAttributeString(prefix, localName, ns, value);
    }

    public override void WriteEndAttribute()
    {
        this.ActiveWriter.WriteEndAttribute();
    }

    public override void WriteString(string text)
    {
        this.ActiveWriter.WriteString(text);
    }

    public override void WriteFullEndElement()
    {
        this.ActiveWriter.WriteFullEndElement();
    }

    public override void WriteCData(string text)
    {
        this.ActiveWriter.WriteCData(text);
    }

    public override void WriteComment(string text)
    {
        this.ActiveWriter.WriteComment(text);
    }

    public override void WriteProcessingInstruction(string name, string text)
    {
        this.ActiveWriter.WriteProcessingInstruction(name, text);
    }

    public override void WriteEntityRef(string name)
    {
        this.ActiveWriter.WriteEntityRef(name);
    }

    public override void WriteCharEntity(char ch)
    {
        this.ActiveWriter.WriteCharEntity(ch);
    }

    public override void WriteWhitespace(string ws)
    {
        this.ActiveWriter.WriteWhitespace(ws);
    }

    public override void WriteSurrogateCharEntity(char lowChar, char highChar)
    {
        this.ActiveWriter.WriteSurrogateCharEntity(lowChar, highChar);
    }

    public override void WriteChars(char[] buffer, int index, int count)
    {
        this.ActiveWriter.WriteChars(buffer, index, count);
    }

    public override void WriteRaw(char[] buffer, int index, int count)
    {
        this.ActiveWriter.WriteRaw(buffer, index, count);
    }

    public override void WriteRaw(string data)
    {
        this.ActiveWriter.WriteRaw(data);
    }

    public override void WriteBase64(byte[] buffer, int index, int count)
    {
        this.ActiveWriter.WriteBase64(buffer, index, count);
    }

    public override WriteState WriteState
    {
        get
        {
            return this.ActiveWriter.WriteState;
        }
    }

    public override void Flush()
    {
        this.ActiveWriter.Flush();
    }

    public override string LookupPrefix(string ns)
    {
        return this.ActiveWriter.LookupPrefix(ns);
    }

    /// <summary>
    /// DOCTYPE output is rejected with NotSupportedException instead of being forwarded.
    /// </summary>
    public override void WriteDocType(string name, string pubid, string sysid, string subset)
    {
        throw new NotSupportedException();
    }

    public override void WriteEndDocument()
    {
        this.ActiveWriter.WriteEndDocument();
    }

    public override void WriteStartDocument(bool standalone)
    {
        this.ActiveWriter.WriteStartDocument(standalone);
    }

    public override void WriteStartDocument()
    {
        this.ActiveWriter.WriteStartDocument();
    }

    /// <summary>
    /// Exposes the underlying archive, which is null after Close.
    /// </summary>
    internal ZipFile Archive
    {
        get
        {
            return this.archive;
        }
    }
}
