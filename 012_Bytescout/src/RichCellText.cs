/*
 * Holds a cell's text either as one plain string or as a list of styled runs, and moves it between
 * a worksheet cell, shared-string XML and plain or formatted text. The cell constructor runs Init,
 * which keeps the displayed value for cells without rich markup and otherwise splits the markup
 * into runs. The XML constructor runs DeserializeFrom, which keeps runs only when at least one run
 * element is found and otherwise keeps the plain string. Both paths leave at most one of the two
 * fields set, and every member checks the run list first and falls back to the string.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;

internal partial class RichCellText
{
    #region Private data
    /// <summary>
    /// Styled runs; null means the text is held in sValueAsString instead.
    /// </summary>
    private DataPartList oValueAsCollection;
    /// <summary>
    /// Plain value, used by every member whenever the run list is null.
    /// </summary>
    private string sValueAsString;
    #endregion

    public RichCellText(System.Xml.XmlReader oReader)
    {
        DeserializeFrom(oReader);
    }
    public RichCellText(Cell oSource)
    {
        // build internal data with rich text collection from specified cell formatted text and value
        Init(oSource);
    }

    #region Public properties
    public string Text
    {
        get { return sValueAsString; }
        set { sValueAsString = value; }
    }
    public DataPartList Runs
    {
        get { return oValueAsCollection; }
        set { oValueAsCollection = value; }
    }
    #endregion

    /// <summary>
    /// Joins the run texts with all formatting dropped; for plain text, returns the string as
    /// stored.
    /// </summary>
    public override string ToString()
    {
        if (oValueAsCollection != null)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (StyledText oValue in oValueAsCollection)
            {
                sb.Append(oValue.Text);
            }

            return sb.ToString();
        }

        return sValueAsString;
    }

    public override int GetHashCode()
    {
        if (oValueAsCollection != null)
        {
            return oValueAsCollection.GetHashCode();
        }

        return sValueAsString.GetHashCode();
    }

    /// <summary>
    /// Checks run in order: same reference, either side null, plain strings unequal, both run lists
    /// null, one missing, different counts, then each run pair. Two rich texts whose strings are
    /// both null are therefore equal only when their runs match pairwise.
    /// </summary>
    public static bool operator == (RichCellText left, RichCellText right)
    {
        // compare by reference
        if (object.ReferenceEquals(left, right))
        {
            return true;
        }

        if ((object.ReferenceEquals(left, null)) || (object.ReferenceEquals(right, null)))
        {
            return false;
        }

        if (left.sValueAsString != right.sValueAsString)
        {
            return false;
        }

        if (left.oValueAsCollection == null && right.oValueAsCollection == null)
        {
            return true;
        }

        if ((left.oValueAsCollection == null) || (right.oValueAsCollection == null))
        {
            return false;
        }

        if (left.oValueAsCollection.Count != right.oValueAsCollection.Count)
        {
            return false;
        }

        for (int i = 0; i < left.oValueAsCollection.Count; i++)
        {
            // Uses the run type's own != operator, so how two runs count as equal is decided
            // there.
            if (left.oValueAsCollection[i] != right.oValueAsCollection[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool operator != (RichCellText left, RichCellText right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        RichCellText oItem = obj as RichCellText;

        if (oItem == null)
        {
            return false;
        }

        return (this == oItem);
    }

    /// <summary>
    /// Writes one wrapping element; rich text delegates each run's markup to the run itself, and
    /// plain text becomes a single child text element.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter oWriter)
    {
        oWriter.WriteStartElement(XmlSharedStringItemElementValue);

        if (oValueAsCollection != null)
        {
            foreach (StyledText oValue in oValueAsCollection)
            {
                oValue.WriteXml( oWriter );
            }
        }
        else
        {
            // preserve space if leading or trailing space symbols are present
            if ((sValueAsString != null) && (sValueAsString.Length > 0)
                && ((sValueAsString[0] == ' ') || (sValueAsString[sValueAsString.Length - 1] == ' ')))
            {
                oWriter.WriteStartElement(XmlStringItemTElementValue);
                oWriter.WriteAttributeString(XmlPreserveValueValue, XmlSerializationPreserveValue);
                oWriter.WriteString(sValueAsString);
                oWriter.WriteEndElement();
            }
            else
                oWriter.WriteElementString(XmlStringItemTElementValue, sValueAsString);
        }

        oWriter.WriteEndElement();
    }

    /// <summary>
    /// Each run formats its own text against the root font, and the pieces are joined in run order;
    /// plain text is returned unformatted.
    /// </summary>
    public string GetFormattedText(SpreadsheetFont oRootFont)
    {
        if (oValueAsCollection != null)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach( StyledText oValue in oValueAsCollection )
            {
                sb.Append(oValue.FormatText(oRootFont));
            }

            return sb.ToString();
        }

        return sValueAsString;
    }



    #region Private methods
    /// <summary>
    /// Both fields are cleared first so that only the branch taken below sets one of them.
    /// </summary>
    private void Init(Cell oSource)
    {
        oValueAsCollection = null;
        sValueAsString = null;

        // plain cell keeps its displayed value
        if ((oSource.htmlText == null) || (oSource.htmlText.Length == 0))
        {
            sValueAsString = oSource.ValueAsExcelDisplays;
            return;
        }

        StringList oValues = new StringList();
        FontTable oFonts = new FontTable();

        // parse string and split it into similarly styled segments
        RichTextEncoder.ParseRuns( oSource.htmlText, oSource.cellFont, out oValues, out oFonts );
        // ParseRuns returns parallel lists: the segment at index i uses the font at the same
        // index.
        oValueAsCollection = new DataPartList();

        for (int oIter = 0; oIter < oValues.Count2; oIter++)
        {
            // Empty segments are skipped, so the run list can be shorter than the segment list,
            // but each kept segment is still paired with the font at its original index.
            if (oValues[oIter] == "")
            {
                continue;
            }
            oValueAsCollection.Append(new StyledText(oValues[oIter], oFonts[oIter]));
        }

        return;
    }

    /// <summary>
    /// The local list shadows the field and is assigned through this only at the end, so the object
    /// changes only after the whole element has been read.
    /// </summary>
    private void DeserializeFrom(System.Xml.XmlReader oReader)
    {
        bool bValid = false;

        DataPartList oValueAsCollection = new DataPartList();
        string sCurrentRawValue = null;
        bool bFirstElement = true;

        // For an empty element nothing is read, and both fields end up null.
        if (!oReader.IsEmptyElement)
        {
            int iDepth = oReader.Depth;

            // Reads child nodes until the depth returns to the starting element's level, which
            // happens at its end tag.
            while ((oReader.Read()) && (oReader.Depth > iDepth))
            {
                if (!oReader.IsStartElement())
                {
                    continue;
                }

                // Only the first child start element is checked as a plain text item; later ones
                // are never read as plain strings.
                if (bFirstElement)
                {
                    if (oReader.LocalName == XmlStringItemTElementValue)
                    {
                        if ((oReader.GetAttribute(XmlPreserveValueValue) == XmlSerializationPreserveValue))
                        {
                            sCurrentRawValue = oReader.ReadString();
                        }
                        else
                        {	// space is not preserved, so trim it
                            // Without the preserve attribute, leading and trailing spaces are
                            // dropped, mirroring how WriteXml adds the attribute only when such
                            // spaces exist.
                            sCurrentRawValue = oReader.ReadString().Trim();
                        }
                    }

                    bFirstElement = false;
                }

                if (oReader.LocalName == XmlRichTextRunElementValue)
                {
                    bValid = true;
                }

                // Every start element reached, including the first, is appended as a run, but the
                // list is kept only if a run element was seen.
                oValueAsCollection.Append(new StyledText(oReader));
            }
        }

        // Without any run element, the collected list is discarded and the first text item's
        // value, or null, becomes the plain text.
        if (!bValid)
        {
            this.oValueAsCollection = null;
            this.sValueAsString = sCurrentRawValue;
            return;
        }
        
        this.oValueAsCollection = oValueAsCollection;
        this.sValueAsString = null;
    }
    #endregion
}
