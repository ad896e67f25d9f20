/*
 * Reads one embedded file of a PDF portfolio: a constructor takes either an object index or a file
 * specification dictionary, and LoadProperties pulls names, collection-item fields, sizes, dates,
 * subtype and a thumbnail reference out of that file spec and its embedded stream, storing its
 * success in IsValid. The getters return what LoadProperties stored, except Thumbnail, which loads
 * and caches a Bitmap on first access. GetContent, WriteContent and SaveToFile decode the stream
 * found through objectNumber and fall back once to the object its /F entry references.
 * MergeEntries combines entry lists by object number, and Dispose releases the cached thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;


    /// <summary>
    /// Represents an embedded file within the PDF portfolio
    /// </summary>
    internal class PortfolioEntry : IDisposable
{
    /// <summary>
    /// File specification dictionary that every metadata lookup in LoadProperties reads from; set
    /// by either constructor.
    /// </summary>
    private PdfDictionary fileSpec;
    /// <summary>
    /// Dictionary of the embedded stream; LoadProperties replaces it with the dictionary of the
    /// object named by its /F reference when that reference parses.
    /// </summary>
    private PdfDictionary streamDictionary;
    private PdfDocument2 document;

        /// <summary>
        /// <para>Gets base dictionary of the object</para>
        /// </summary>
    public PdfDictionary FileSpec {
        get { return fileSpec; }
    }

        /// <summary>
        /// <para>Gets name of the object</para>
        /// </summary>
    public string Name {
        get {
            // An empty stored name reads as "untitled". That happens when LoadProperties fails or
            // throws before it assigns a name.
            return ((name == "") ? "untitled" : name); }
    }

        /// <summary>
        /// <para>Gets name of the item file</para>
        /// </summary>
    public string SafeName {
        get { return safeName; }
    }

        /// <summary>
        /// <para>Gets name of the item in Unicode file</para>
        /// </summary>
    public string UnicodeName {
        get { return unicodeName; }
    }

        /// <summary>
        /// <para>Gets number of the object in the document</para>
        /// </summary>
    internal int ObjectNumber {
        get { return objectNumber; }
    }

        /// <summary>
        /// <para>Gets index of the content stream</para>
        /// </summary>
    internal int ObjectIndex {
        get { return objectIndex; }
    }

        /// <summary>
        /// <para>Gets date of the item</para>
        /// </summary>
    public DateTime Date {
        get { return date; }
    }

        /// <summary>
        /// <para>Gets date of the item modification</para>
        /// </summary>
    public DateTime ModifiedDate {
        get { return modifiedDate; }
    }

    public DateTime CreatedDate {
        get { return createdDate; }
    }

    public string FolderLocation {
        get { return folderLocation; }
    }

    public string ToAddress {
        get { return toAddress; }
    }

    public string CcAddress {
        get { return ccAddress; }
    }

    public string FromAddress {
        get { return fromAddress; }
    }

    public string SubjectPrefix {
        get { return subjectPrefix; }
    }

    public string Subject {
        get { return subject; }
    }

    public string Guid {
        get { return guid; }
    }

    public string Importance {
        get { return importance; }
    }

    public int Order {
        get { return order; }
    }

        /// <summary>
        /// <para>Gets compiled content subtype</para>
        /// </summary>
    public string Subtype {
        get { return subtype; }
    }

    public string Description {
        get { return description; }
    }

    public string DisplayName {
        get { return displayName; }
    }

    public string Summary {
        get { return summary; }
    }

        /// <summary>
        /// <para>Gets original size</para>
        /// </summary>
    public int UncompressedSize {
        get { return uncompressedSize; }
    }

        /// <summary>
        /// <para>Gets compressed size</para>
        /// </summary>
    public int CompressedSize {
        get { return compressedSize; }
    }

    public Bitmap Thumbnail {
        get {
            // A value of -1 means the file spec had no /Thumb entry, so this returns null without
            // touching the document.
            if(thumbnailNumber == -1)
                return null;
            // The bitmap is loaded once and cached, and Dispose(true) releases that cached
            // instance. If the loader yields null, the next access tries the load again.
            if(thumbnail == null)
            {
                PdfObject thumbnailObject = document.GetObject(thumbnailNumber);
                thumbnail = ImageLoader.LoadBitmap(thumbnailObject, document);
            }
            return thumbnail;
        }
    }

    /// <summary>
    /// Adds each new entry whose objectNumber is not yet in the list. A duplicate replaces the
    /// existing entry only when the existing one has no object index and the new one has one.
    /// Example: the list holds 12 with index -1; new items 12 with index 5 and 13 give a list
    /// holding 12 with index 5, then 13. Because the list grows during the loop, a duplicate inside
    /// newEntries is also merged rather than added twice.
    /// </summary>
    internal static void MergeEntries(List<PortfolioEntry> entries, IEnumerable<PortfolioEntry> newEntries)
    {
        foreach(PortfolioEntry item in newEntries)
        {
            bool all_new = true;
            for(int i = 0; i < entries.Count; i++)
                if(entries[i].objectNumber == item.objectNumber)
                {
                    all_new = false;
                    // When the object number matches, this keeps whichever entry carries a real
                    // object index and never replaces one that already has an index.
                    if((entries[i].objectIndex == -1) && (item.objectIndex != -1))
                        entries[i] = item;
                    break;
                }
            if(all_new)
                entries.Add(item);
        }

    }
    /// <summary>
    /// An empty name makes LoadProperties derive the name from the file spec instead of forcing it.
    /// </summary>
    public PortfolioEntry(int objectNumber, int objectIndex, PdfDocument2 document):this(objectNumber, objectIndex, document, "")
    {}
    /// <summary>
    /// A value of -1 and an empty string mark a property as absent. ToString and the getters'
    /// callers rely on these markers, so keep them when adding fields.
    /// </summary>
    private int objectIndex = -1;
    private int objectNumber = -1;
    private string description = "";
    private string name = "";
    private string safeName = "";
    private string unicodeName = "";
    private string fromAddress = "";
    private string subjectPrefix = "";
    private string subject = "";
    private string toAddress = "";
    private string displayName = "";
    private string summary = "";
    private string subtype = "";
    private string importance = "";
    private string ccAddress = "";
    private string folderLocation = "";
    private string guid = "";
    /// <summary>
    /// Stays -1 unless /adobe:Order parses as an integer; ToString prints Order only when it is
    /// above -1.
    /// </summary>
    private int order = -1;
    private int uncompressedSize = -1;
    private int compressedSize = -1;
    private int thumbnailNumber = -1;
    private Bitmap thumbnail = null;
    private DateTime date = DateTime.MinValue;
    private DateTime modifiedDate = DateTime.MinValue;
    private DateTime createdDate = DateTime.MinValue;
    private bool isValid = false;

    /// <summary>
    /// The caller supplies objectNumber, so LoadProperties skips deriving it from /EF. The file
    /// spec is fetched from the document by objectIndex.
    /// </summary>
    public PortfolioEntry(int objectNumber, int objectIndex, PdfDocument2 document, string name)
    {
        this.objectNumber = objectNumber;
        this.document = document;
        this.objectIndex = objectIndex;
        fileSpec = document.GetDictionary(objectIndex);
        isValid = LoadProperties(name);
    }
    /// <summary>
    /// objectNumber stays -1 here, which makes LoadProperties resolve the stream's object number
    /// from the file spec's /EF entry.
    /// </summary>
    public PortfolioEntry(PdfDictionary fileSpec, PdfDocument2 document, string name)
    {
        this.document = document;
        this.fileSpec = fileSpec;
        isValid = LoadProperties(name);
    }

    public bool IsValid {
        get {
            return isValid;
        }
    }

    /// <summary>
    /// Dispose(false) releases nothing, so the thumbnail bitmap is freed only through an explicit
    /// Dispose call.
    /// </summary>
    ~PortfolioEntry()
    {
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            PdfUtil.DisposeObject(ref thumbnail);
        }
    }

    /// <summary>
    /// Releases all resources used by this object.
    /// </summary>
    public void Dispose()
    {
        Dispose (true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Any exception anywhere in the body makes this return false, leaving the fields set before
    /// the throw in place. The order matters: names must be settled before the stream lookup, and
    /// the sizes from /Length and /DL before /Params can raise uncompressedSize.
    /// </summary>
    protected bool LoadProperties(string fileName)
    {
        try
        {
            string embeddedFiles = fileSpec["/EF"];
            // Per the PDF file specification, /EF is either an inline dictionary whose /F holds
            // the stream reference, or it is handled here as a direct reference.
            if (objectNumber == -1)
            {
                if (PdfUtil.IsDictionary(embeddedFiles))
                {
                    PdfDictionary files = new PdfDictionary(embeddedFiles);
                    objectNumber = PdfUtil.ParseReference(files["/F"]);
                }
                else
                    objectNumber = PdfUtil.ParseReference(embeddedFiles);
            }
            if (fileSpec["/Desc"] != null)
                description = PdfUtil.DecodeText(fileSpec["/Desc"]);
            if (fileSpec["/UF"] != null)
                unicodeName = PdfUtil.DecodeText(fileSpec["/UF"]);
            // Each collection item key fills one field and overwrites the default only when
            // present and non-empty, so missing keys keep their "" or MinValue defaults.
            if (fileSpec["/CI"] != null)
            {
                PdfDictionary collectionItem = document.ResolveDictionary(fileSpec["/CI"]);
                string item = collectionItem["/1"];
                if (!string.IsNullOrEmpty(item))
                    folderLocation = PdfUtil.DecodeText(item);
                item = collectionItem["/2"];
                if (!string.IsNullOrEmpty(item))
                    fromAddress = PdfUtil.DecodeText(item);
                item = collectionItem["/3"];
                if (!string.IsNullOrEmpty(item))
                {
                    // Key "/3" may be a dictionary carrying a prefix under /P and the text under
                    // /D, or plain text that goes straight to subject.
                    PdfDictionary textDictionary=null;
                    if(PdfUtil.IsDictionary(item))
                        textDictionary = document.ResolveDictionary(item);
                    if (textDictionary != null)
                    {
                        string part = textDictionary["/P"];
                        if (!string.IsNullOrEmpty(part))
                            subjectPrefix = PdfUtil.DecodeText(part);
                        part = textDictionary["/D"];
                        if (!string.IsNullOrEmpty(part))
                            subject = PdfUtil.DecodeText(part);
                    }
                    else
                        subject = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/4"];
                if (!string.IsNullOrEmpty(item))
                    try
                    {
                        // An unparsable date falls back to MinValue instead of failing the whole
                        // entry.
                        date = PdfUtil.ParseDate(PdfUtil.DecodeText(item));
                    }
                    catch (Exception)
                    {
                        date = DateTime.MinValue;
                    }
                item = collectionItem["/7"];
                if (!string.IsNullOrEmpty(item))
                {
                    guid = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/8"];
                if (!string.IsNullOrEmpty(item))
                {
                    toAddress = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/9"];
                if (!string.IsNullOrEmpty(item))
                {
                    ccAddress = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/B"];
                if (!string.IsNullOrEmpty(item))
                {
                    importance = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/adobe:DisplayName"];
                if (!string.IsNullOrEmpty(item))
                {
                    displayName = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/adobe:Summary"];
                if (!string.IsNullOrEmpty(item))
                {
                    // /P and /D are concatenated without a separator: /P "Re: " and /D "Budget"
                    // give "Re: Budget". When no dictionary results, the raw value is decoded as
                    // text.
                    PdfDictionary textDictionary = document.ResolveDictionary(item);
                    if (textDictionary != null)
                    {
                        string part = textDictionary["/P"];
                        if (!string.IsNullOrEmpty(part))
                            summary = PdfUtil.DecodeText(part);
                        part = textDictionary["/D"];
                        if (!string.IsNullOrEmpty(part))
                            summary += PdfUtil.DecodeText(part);
                    }
                    else
                        summary = PdfUtil.DecodeText(item);
                }
                item = collectionItem["/adobe:Order"];
                if (!string.IsNullOrEmpty(item))
                {
                    int orderValue = -1;
                    // A failed parse leaves order at -1, so a non-numeric value is treated as
                    // absent.
                    if (PdfUtil.TryParseInt(item, ref orderValue))
                        order = orderValue;
                }
            }
            // With no explicit name, the name is taken from the first non-empty of the /F text,
            // safeName and unicodeName. If all are empty the entry is invalid. safeName is then
            // derived from whichever name won.
            if (string.IsNullOrEmpty(fileName))
            {
                string col = PdfUtil.DecodeText(fileSpec["/F"]);
                if (!string.IsNullOrEmpty(col))
                    name = col;
                if (string.IsNullOrEmpty(name))
                {
                    name = safeName;
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = unicodeName;
                }
                if (string.IsNullOrEmpty(name))
                    return false;
                if (string.IsNullOrEmpty(safeName))
                    safeName = PdfUtil.GetSafeFileName(name);
            }
            else
            {
                // An explicit name overrides the file spec's /F, and safeName is always derived
                // from it.
                name = fileName;
                safeName = PdfUtil.GetSafeFileName(fileName);
            }
            // Requires objectNumber to be resolved by now: either passed in or found through /EF
            // above.
            streamDictionary = document.GetDictionary(objectNumber);
            int streamReference = PdfUtil.ParseReference(streamDictionary["/F"]);
            if (streamReference != -1)
                streamDictionary = document.GetObject(streamReference).Dictionary;
            string value = document.ResolveReference(streamDictionary["/Length"]);
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    // Only FeatureDisabledException is absorbed here, giving -1; any other parse
                    // error reaches the outer catch and makes the entry invalid.
                    compressedSize = PdfUtil.ParseInt(value);
                }
                catch (FeatureDisabledException)
                {
                    compressedSize = -1;
                }
            }
            else
            {
                compressedSize = -1;
            }
            // Without /DL the uncompressed size defaults to the compressed one. For example,
            // /Length 1000 with no /DL gives 1000 for both.
            value = streamDictionary["/DL"];
            if (!string.IsNullOrEmpty(value))
            {
                uncompressedSize = PdfUtil.ParseInt(value);
            }
            else
            {
                uncompressedSize = compressedSize;
            }
            value = fileSpec["/Thumb"];
            if (!string.IsNullOrEmpty(value))
            {
                thumbnailNumber = PdfUtil.ParseReference(value);
            }
            else
            {
                thumbnailNumber = -1;
            }
            value = streamDictionary["/Subtype"];
            if (!string.IsNullOrEmpty(value))
            {
                subtype = PdfUtil.DecodeText(value);
                // Strips the leading name slash, so "/text" becomes "text". A lone "/" is kept
                // because the length must exceed 1.
                if (subtype.Length > 1 && PdfUtil.StartsWithChar(subtype, '/'))
                    subtype = subtype.Substring(1);
            }
            else
            {
                subtype = "";
            }
            value = streamDictionary["/Params"];
            if (!string.IsNullOrEmpty(value))
            {
                PdfDictionary parameters = document.ResolveDictionary(value);
                // /Size only ever raises the size. Continuing the example, /Size 4096 lifts
                // uncompressedSize from 1000 to 4096, while a smaller /Size is ignored.
                string param = parameters["/Size"];
                if (!string.IsNullOrEmpty(param))
                {
                    int size = PdfUtil.ParseInt(parameters["/Size"]);
                    if (size > uncompressedSize)
                        uncompressedSize = size;
                }
                param = parameters["/ModDate"];
                if (!string.IsNullOrEmpty(param))
                {
                    try
                    {
                        modifiedDate = PdfUtil.ParseDate(PdfUtil.DecodeText(param));
                    }
                    catch (Exception)
                    {
                        modifiedDate = DateTime.MinValue;
                    }
                }
                param = parameters["/CreationDate"];
                if (!string.IsNullOrEmpty(param))
                {
                    try
                    {
                        createdDate = PdfUtil.ParseDate(PdfUtil.DecodeText(param));
                    }
                    catch (Exception)
                    {
                        createdDate = DateTime.MinValue;
                    }
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public byte[] GetContent()
    {
        // Returns null when both decodes yield nothing. Unlike WriteContent, an empty array from
        // the first decode is returned as is, without trying the /F fallback.
        PdfObject contentObject = document.GetObject(objectNumber);
        byte[] content = StreamFilters.ApplyFilters(contentObject, document);
        if (content == null)
        {
            int reference = PdfUtil.ParseReference(contentObject.Dictionary["/F"]);
            if (reference != -1)
            {
                contentObject = document.GetObject(reference);
                content = StreamFilters.ApplyFilters(contentObject, document);
            }
        }
        return content;
    }

    /// <summary>
    /// <para>Exports current object to the file</para>
    /// </summary>
    /// <param name="stream"> - Stream for writing the data</param>
    /// <returns><para>True if successful. False if there were errors</para></returns>
    public bool WriteContent(System.IO.Stream stream)
    {
        // Returns false for a null stream or when neither the object nor its /F target decodes to
        // any bytes. Otherwise it writes the whole decoded buffer in one call and leaves the
        // stream open.
        if(stream != null)
        {
            PdfObject contentObject = document.GetObject(objectNumber);
            byte[] content = StreamFilters.ApplyFilters(contentObject, document);
            if (content == null || content.Length == 0)
            {
                int reference = PdfUtil.ParseReference(contentObject.Dictionary["/F"]);
                if (reference != -1)
                {
                    contentObject = document.GetObject(reference);
                    content = StreamFilters.ApplyFilters(contentObject, document);
                    if (content == null || content.Length == 0)
                        return false;
                }else
                    return false;
            }
            stream.Write(content, 0, content.Length);
        }else
            return false;
        return true;
    }

    /// <summary>
    /// <para>Exports current object to the file</para>
    /// </summary>
    /// <param name="fileName"> - File name</param>
    /// <returns><para>True if successful. False if there were errors</para></returns>
    public bool SaveToFile(string fileName)
    {
        // FileMode.Create creates or truncates the file before decoding, so a false result still
        // leaves an empty file behind.
        using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
        {
            return WriteContent(fs);
        }
    }

    /// <summary>
    /// Name, both sizes and the three dates are always printed, with MinValue shown for absent
    /// dates and -1 for unknown sizes. Text fields appear only when non-empty, and Order only when
    /// above -1.
    /// </summary>
    public override string ToString() {
        var sb = new StringBuilder();
        sb.AppendLine("Name: " + Name);
        sb.AppendLine("Size (compressed): " + CompressedSize.ToString());
        sb.AppendLine("Size (UNCompressed): " + UncompressedSize.ToString());

        if (!string.IsNullOrEmpty(FolderLocation))
            sb.AppendLine("Folder Location: " + FolderLocation);

        if (!string.IsNullOrEmpty(Guid))
            sb.AppendLine("GUID: " + Guid);

        if (!string.IsNullOrEmpty(FromAddress))
            sb.AppendLine("From: " + FromAddress);

        if (!string.IsNullOrEmpty(ToAddress))
            sb.AppendLine("To: " + ToAddress);

        if (!string.IsNullOrEmpty(CcAddress))
            sb.AppendLine("CC: " + CcAddress);

        if (!string.IsNullOrEmpty(Importance))
            sb.AppendLine("Importance: " + Importance);

        if (!string.IsNullOrEmpty(SubjectPrefix))
            sb.AppendLine("Subject Prefix: " + SubjectPrefix);

        if (!string.IsNullOrEmpty(Subject))
            sb.AppendLine("Subject: " + Subject);

        if (!string.IsNullOrEmpty(Subtype))
            sb.AppendLine("Subtype: " + Subtype);

        if (Order > -1)
            sb.AppendLine("Order: " + Order.ToString());

        sb.AppendLine("Date: " + Date.ToString());

        sb.AppendLine("Date Created: " + CreatedDate.ToString());
        sb.AppendLine("Date Modified: " + ModifiedDate.ToString());

        if (!string.IsNullOrEmpty(DisplayName))
            sb.AppendLine("Display Name: " + DisplayName);

        if (!string.IsNullOrEmpty(Description))
            sb.AppendLine("Description: " + Description);

        if (!string.IsNullOrEmpty(Summary))
            sb.AppendLine("Summary: " + Summary);

        return sb.ToString();
    }
}
