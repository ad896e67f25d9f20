/*
 * Gathers document-level and form-field data from a PdfDocument into DocumentEntry, EntryGroup and
 * EntryItem objects and serializes the result, and provides a Rijndael block-cipher wrapper that
 * keeps the IV as the first block of the ciphertext. CreatePageData flattens the outline tree into
 * indented text and decodes #xx escapes in the catalog's key/value pairs. It copies option flags
 * into the entry and can also call BuildFormFields, which scans every page's annotations for form
 * widgets. SerializePageData serializes that entry and rewrites fixed substrings.
 * RijndaelStreamCipher shares one RijndaelManaged instance across calls: every decrypt sets its IV
 * from the input, and every encrypt generates a new IV.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Linq;
using Generic = System.Collections.Generic;

using CORE = Bytescout.PDF;
using System.Security.Cryptography;

internal static class FormExportHelper
{
    /// <summary>
    /// Writes each title on its own line after indent, then recurses into the children with a fixed
    /// string appended to indent, so nesting depth shows as indentation. With a non-null prefix and
    /// a title at least that long, the title's first prefix.Length characters are replaced by
    /// prefix; CreatePageData passes null, so titles are written unchanged there.
    /// </summary>
    internal static void AppendBookmarks(OutlineCollection outlines, string indent, StringBuilder builder, string prefix)
    {
        foreach (Outline outline in outlines)
        {
            string title = outline.Title;

            if (prefix != null && title.Length >= prefix.Length)
            {
                builder.Append(indent).Append(prefix);
                builder.AppendLine(title.Substring(prefix.Length));
            }
            else
            {
                builder.Append(indent).AppendLine(title);
            }

            AppendBookmarks(outline.Children, indent + StringDecryptor.DecryptString("", 63212), builder, prefix);
        }
    }

    /// <summary>
    /// Each loop runs at most once, so the result is true only for a non-null, non-empty string
    /// whose first character equals value; null and "" give false.
    /// </summary>
    internal static bool StartsWithChar(string text, char value)
    {
        while (text != null)
        {
            while (text.Length > 0)
            {
                return text[0] == value;
            }

            break;
        }

        return false;
    }

    internal static int ParseHex(string hex)
    {
        return int.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
    }

    /// <summary>
    /// Decodes #xx hex escapes in a name. Example "/A#20B": the leading '/' is copied and stripped,
    /// "A#20B" splits into "A" and "20B", "A" is copied literally, "20" becomes a space and "B" is
    /// appended, giving "/A B".
    /// </summary>
    internal static string DecodeNameEscapes(string name)
    {
        if (name.IndexOf('#') == -1)
        {
            return name;
        }

        // A fixed substring is replaced before escapes are looked for, and the returns below hand
        // back this altered name.
        if (name.IndexOf(StringDecryptor.DecryptString("", 62586), StringComparison.Ordinal) > -1)
        {
            name = name.Replace(StringDecryptor.DecryptString("", 62586), StringDecryptor.DecryptString("", 57364));
        }

        var hashIndex = name.IndexOf('#');

        // Only the first '#' is checked: if a space follows it, the whole name is returned with no
        // decoding.
        if (hashIndex == -1 || (hashIndex < name.Length - 1 && name[hashIndex + 1] == ' '))
        {
            return name;
        }

        string source = name;

        System.Text.StringBuilder decoded = new System.Text.StringBuilder("");

        try
        {
            bool startsWithEscape = false;

            if (StartsWithChar(source, '/'))
            {
                source = source.Substring(1);
                decoded.Append('/');
                startsWithEscape = false;
            }
            else if (StartsWithChar(source, '#'))
            {
                startsWithEscape = true;
            }

            string[] parts = source.Split('#');

            for (int index = 0; index < parts.Length; index++)
            {
                string part = parts[index];

                // Empty parts come from "##" or a trailing '#' and are dropped, so "A##41" decodes
                // to "AA".
                if (part == "")
                {
                    continue;
                }

                // Text before the first '#' is literal.
                if (index == 0 && !startsWithEscape)
                {
                    decoded.Append(part);
                    continue;
                }

                int length = part.Length;

                // Only the first two characters after a '#' are read as hex and the rest is copied
                // literally; a single character such as "#A" is read as one hex digit, giving
                // character 10.
                if (length == 2)
                {
                    decoded.Append(Convert.ToChar(ParseHex(part)));
                }
                else if (length > 2)
                {
                    string s1 = part.Substring(0, 2);
                    decoded.Append(Convert.ToChar(ParseHex(s1)));
                    decoded.Append(part.Substring(2, length - 2));
                }
                else
                    decoded.Append(Convert.ToChar(Convert.ToUInt32(part, 0x10)));
            }
        }
        catch
        {
            // Any part with non-hex characters, such as "#zz", makes the method return the name
            // undecoded.
            return name;
        }

        return decoded.ToString();
    }

    /// <summary>
    /// Returns null only for a null document, since the loop body always returns. Id is the page
    /// count, not an index; Language holds the bookmark text; Bounds comes from the first page or
    /// is Rectangle.Empty when there are no pages. Attribute keys and values are unescaped, and one
    /// leading '/' is removed from each key.
    /// </summary>
    public static DocumentEntry CreatePageData(PdfDocument document, bool includeFields = false)
    {
        while (document != null)
        {
            var catalog = document.Catalog;
            CookieHelper annotDictionary = catalog;

            var options = document.Options;

            string valueOverride = null;
            var formFieldIndex = document.Pages.Count;
            StringBuilder valSB = new StringBuilder();
            AppendBookmarks(document.Outlines, "", valSB, valueOverride);
            var fieldValue = valSB.ToString();
            // IsVisible is true for any non-zero Style.
            bool multiline = (options.Style != 0);

            // IsLocked is true when either the owner or the user password differs from "".
            bool readOnly = (options.OwnerPassword != "") || (options.UserPassword != "");

            var oLocs = new Generic.List<RectangleF>();
            foreach (PdfPage op in document.Pages)
            {
                oLocs.Add(op.Bounds);
            }

            var attributes = new Generic.List<Generic.KeyValuePair<string, string>>();
            foreach (Generic.KeyValuePair< string, string> kp in annotDictionary.AllValues)
            {
                var key = DecodeNameEscapes(kp.Key);
                if (key.Length > 0 && key[0] == '/')
                    key = key.Substring(1);

                var value = DecodeNameEscapes(kp.Value);

                // valueOverride is always null here, so the decoded value is kept.
                attributes.Add(new Generic.KeyValuePair<string, string>(key, valueOverride ??  value));
            }

            var result = new DocumentEntry
            {
                Id = formFieldIndex,
                Title = annotDictionary.SecondaryText,
                Author = annotDictionary.PrimaryText,
                Publisher = annotDictionary.SenaryText,
                Subject = annotDictionary.TertiaryText,
                Keywords = annotDictionary.LastVisitText,

                Language = fieldValue,

                Version = annotDictionary.QuaternaryText,
                Path = annotDictionary.QuinaryText,
                IsVisible = multiline,
                IsLocked = readOnly,
                Bounds = oLocs.Count <= 0 ? Rectangle.Empty : oLocs[0],
                Label = annotDictionary.CreatedText,
                Style = options.Style,

                IsEnabled = options.Enabled,

                IsHidden = options.Hidden,
                IsSelected = options.Selected,
                IsReadOnly = options.ReadOnly,
                IsDirty = options.Dirty,
                IsCollapsed = options.Collapsed,
                IsPinned = options.Pinned,
                IsExpanded = options.Direction == Direction.LeftToRight,
                Attributes = attributes,
            };

            // Group stays unset unless includeFields is true, which avoids scanning every page's
            // annotations.
            if (includeFields)
            {
                result.Group = BuildFormFields(document);
            }

            result.Order = document.Fonts.Order;

            return result;
        }

        return null;
    }

    /// <summary>
    /// Returns "" when CreatePageData yields null. The three replacements run in order: the first
    /// two map onto a common string and the third maps that string back to the first one's text, so
    /// occurrences of the second string and of the common string all end up as the first string.
    /// </summary>
    public static string SerializePageData(PdfDocument document, bool includeFields = false)
    {
        var info = CreatePageData(document, includeFields);

        while (info != null)
        {
            var json = Serializer.Serialize(info, IndentStyle.Indented);
            json = json
                .Replace(StringDecryptor.DecryptString("", 62050), StringDecryptor.DecryptString("", 60318))
                .Replace(StringDecryptor.DecryptString("", 58922), StringDecryptor.DecryptString("", 60318))
                .Replace(StringDecryptor.DecryptString("", 60318), StringDecryptor.DecryptString("", 62050));

            return json;
        }
        return "";

    }

    /// <summary>
    /// Pages are visited in order and Index is the zero-based page index. Only edit, combo, check,
    /// radio and list box annotations are collected. The annotation's X, Y, Width and Height are
    /// stored in Minimum, Maximum, Step and DefaultValue.
    /// </summary>
    internal static EntryGroup BuildFormFields(PdfDocument document)
    {
        var objs = new Generic.List<EntryItem>();

        for (int i = 0; i < document.Pages.Count; i++)
        {
            var op = document.Pages[i];

            foreach (Annotation ann in op.Annotations)
            {
                if (ann as EditBoxAnnotation != null || ann as ComboBoxAnnotation != null || ann as CheckBoxAnnotation != null || ann as RadioButtonAnnotation != null || ann as ListBoxAnnotation != null)
                {

                    var annInfo = new EntryItem()
                    {
                        Type = ann.Type.ToString(),
                        Index = i,
                        Name = ((ConnectorShape)ann).QualifiedName,
                        Unit = ((ConnectorShape)ann).Caption,
                        Minimum = ((AnnotationBase2)ann).X,
                        Maximum = ((AnnotationBase2)ann).Y,
                        Step = ((AnnotationBase2)ann).Width,
                        DefaultValue = ((AnnotationBase2)ann).Height
                    };
                    // Format carries each type's current value; for check boxes and radio buttons
                    // it is the bool's "True" or "False" text.
                    switch (ann.Type)
                    {
                        case CORE.AnnotationType.EditBox:

                            annInfo.Format = ((EditBoxAnnotation)ann).Text2;

                            break;

                        case CORE.AnnotationType.ComboBox:

                            var cb = (ComboBoxAnnotation)ann;
                            annInfo.Format = cb.SelectedText;
                            annInfo.Note = cb.DisplayValue;
                            annInfo.Tags = cb.Lines.GetTexts();
                            annInfo.Aliases = cb.Lines.GetValues();

                            break;

                        case CORE.AnnotationType.CheckBox:

                            annInfo.Format = ((CheckBoxAnnotation)ann).Checked.ToString();

                            break;

                        case CORE.AnnotationType.RadioButton:

                            annInfo.Format = ((RadioButtonAnnotation)ann).Checked.ToString();

                            break;

                        case CORE.AnnotationType.ListBox:

                            var lb = (ListBoxAnnotation)ann;
                            // Selected items and export values are joined with one fixed
                            // separator; a null array leaves the field null rather than "".
                            annInfo.Format = lb.SelectedItems != null ? String.Join(StringDecryptor.DecryptString("", 58405), lb.SelectedItems) : null;
                            annInfo.Note = lb.ExportValues != null ? String.Join(StringDecryptor.DecryptString("", 58405), lb.ExportValues) : null;
                            annInfo.Tags = lb.Lines.GetTexts();
                            annInfo.Aliases = lb.Lines.GetValues();

                            break;
                    }
                    objs.Add(annInfo);

                }
            }
        }

        return new EntryGroup
        {
            Items = objs
        };
    }

} // End of Class FormExportHelper

/// <summary>
/// Wraps RijndaelManaged with its default 16-byte block. Ciphertext is laid out as one IV block
/// followed by the encrypted data, and both decrypt methods expect that layout.
/// </summary>
internal class RijndaelStreamCipher
{
    private readonly System.Security.Cryptography.RijndaelManaged _rijndael;
    internal bool UseFixedIv
    {
        get
        {
            return _useFixedIv;
        }
        set
        {
            _useFixedIv = value;
        }
    }
    /// <summary>
    /// When true, EncryptToStream replaces the generated IV with the bytes 0, 1, 2 and so on.
    /// </summary>
    private bool _useFixedIv = false;
    public RijndaelStreamCipher(byte[] key)
    {
        _rijndael = new RijndaelManaged();
        _rijndael.Key = key;
    }

    /// <summary>
    /// Input shorter than one block writes nothing. The first block becomes the IV, and the block
    /// count is rounded up: count 48 leaves 32 bytes and 2 blocks, so the loop decrypts bytes 16 to
    /// 31 once and TransformFinalBlock handles bytes 32 to 47. Exceptions during decryption are
    /// caught, leaving output with whatever was already written.
    /// </summary>
    public void DecryptBuffer(byte[] data, int offset, int count, Stream output)
    {
        int blockSize = _rijndael.BlockSize / 8;

        if (count < blockSize)
        {
            return;
        }

        byte[] iv = new byte[blockSize];

        System.Array.Copy(data, offset, iv, 0, blockSize);

        _rijndael.IV = iv;

        var trfm = _rijndael.CreateDecryptor();

        int blocks = count - blockSize;
        if (blocks % blockSize == 0)
            blocks /= blockSize;
        else blocks = blocks / blockSize + 1;

        byte[] cipher = new byte[blockSize];

        int pos = offset + blockSize;

        try
        {
            for (int rf = 0; rf < blocks - 1; rf++)
            {
                trfm.TransformBlock(data, pos, blockSize, cipher, 0);
                pos += blockSize;
                // The first call's buffer is not written because the padding decryptor holds back
                // one block, so each later call yields the previous block and TransformFinalBlock
                // returns the held block plus the last one with padding removed.
                if (rf != 0)
                    output.Write(cipher, 0, blockSize);
            }

            // The final call takes every remaining byte, from pos to offset + count.
            cipher = trfm.TransformFinalBlock(data, pos, offset + count - pos);
            output.Write(cipher, 0, cipher.Length);
        }
        catch { }

        trfm.Dispose();
    }

    /// <summary>
    /// Works like DecryptBuffer but reads from a stream; count includes the IV block. For count 40
    /// the loop reads one 16-byte block and the final read takes 40 % 16 = 8 bytes; a multiple of
    /// the block size reads a full block last.
    /// </summary>
    public void DecryptStream(Stream input, int count, Stream output)
    {
        var fbSize = _rijndael.BlockSize / 8;

        if (count < fbSize)
        {
            return;
        }

        var iv = new byte[fbSize];

        input.Read(iv, 0, fbSize);
        _rijndael.IV = iv;
        var trfm = _rijndael.CreateDecryptor();

        int bc = count - fbSize;
        if (bc % fbSize == 0)
            bc /= fbSize;
        else bc = bc / fbSize + 1;

        var cipher = new byte[fbSize];

        try
        {
            for (int i = 0; i < bc - 1; i++)
            {
                // The iv array is reused as the read buffer once the decryptor has been created.
                input.Read(iv, 0, fbSize);

                trfm.TransformBlock(iv, 0, fbSize, cipher, 0);

                if (i != 0)
                    output.Write(cipher, 0, fbSize);
            }

            var lastBlockSize = count % fbSize;
            if (lastBlockSize == 0) lastBlockSize = fbSize;
            input.Read(iv, 0, lastBlockSize);

            cipher = trfm.TransformFinalBlock(iv, 0, lastBlockSize);

            output.Write(cipher, 0, cipher.Length);
        }
        catch { }

        trfm.Dispose();
    }

    /// <summary>
    /// Output is the IV block followed by the ciphertext. The loop encrypts into iv and then writes
    /// the previous block, because cipher starts as the IV and the two buffers are swapped. For
    /// count 32, one block goes through the loop and the last 16 bytes go to TransformFinalBlock,
    /// which pads them to 32 bytes, so 64 bytes are written. Count 0 gives the IV plus one padding
    /// block.
    /// </summary>
    public void EncryptToStream(byte[] data, int offset, int count, Stream output)
    {
        RijndaelManaged rijndael = _rijndael;
        rijndael.GenerateIV();

        if (_useFixedIv)
        {
            var fixedIv = _rijndael.IV;

            for (int i = 0; i < fixedIv.Length; i++)
            {
                fixedIv[i] = (byte)(i & 0xFF);
            }

            _rijndael.IV = fixedIv;
        }

        var trfm = _rijndael.CreateEncryptor();

        var cipher = _rijndael.IV;

        int fbSize = cipher.Length;

        byte[] iv = new byte[fbSize];

        int blocks = count / fbSize;

        // When count is an exact multiple of the block size, the last full block is held back for
        // TransformFinalBlock so padding is still produced.
        if (count % fbSize == 0)
            blocks--;

        int ps = offset;

        for (int i = 0; i < blocks; i++)
        {
            trfm.TransformBlock(data, ps, fbSize, iv, 0);
            ps += fbSize;

            output.Write(cipher, 0, fbSize);

            var t = cipher;
            cipher = iv;
            iv = t;
        }

        var lastBlockSize = count % fbSize;
        if (lastBlockSize == 0 && count != 0)
            lastBlockSize = fbSize;
        iv = trfm.TransformFinalBlock(data, ps, lastBlockSize);
        output.Write(cipher, 0, fbSize);
        output.Write(iv, 0, iv.Length);

        trfm.Dispose();
    }

    /// <summary>
    /// Only the key changes; later calls still set or generate their own IV.
    /// </summary>
    public void SetKey(byte[] key)
    {
        _rijndael.Key = key;
    }
} // End of Class RijndaelStreamCipher
