/*
 * Keeps the layout settings of a cell: wrapping, indent, offset, width, spacing, line spacing and
 * two alignments. The defaults are 0 for indent, offset and spacing, width 100, line spacing 1.2
 * and no wrapping. Default hands out one shared instance built on first use. WriteDifferences
 * compares this style with another and writes a node for each of four numeric settings that
 * differ, so only changed values reach the stream.
 */
using System;
using System.IO;

internal class CellStyle : ICloneable
{
    private bool isWrapped;
    private float indent;
    private float offset;
    private float width;
    private float spacing;
    private EncodingKind alignment;
    private BitKind verticalAlignment;
    private float lineSpacing;

    private static CellStyle defaultStyle = null;

    public bool IsWrapped
    {
        get
        {
            return this.isWrapped;
        }
        set
        {
            this.isWrapped = value;
        }
    }
    public float LineSpacing
    {
        get
        {
            return this.lineSpacing;
        }
        set
        {
            this.lineSpacing = value;
        }
    }
    public float Indent
    {
        get
        {
            return this.indent;
        }
        set
        {
            this.indent = value;
        }
    }
    public float Offset
    {
        get
        {
            return this.offset;
        }
        set
        {
            this.offset = value;
        }
    }
    public float Width
    {
        get
        {
            return this.width;
        }
        set
        {
            this.width = value;
        }
    }
    public float Spacing
    {
        get
        {
            return this.spacing;
        }
        set
        {
            this.spacing = value;
        }
    }
    public EncodingKind Alignment
    {
        get
        {
            return this.alignment;
        }
        set
        {
            this.alignment = value;
        }
    }
    public BitKind VerticalAlignment
    {
        get
        {
            return this.verticalAlignment;
        }
        set
        {
            this.verticalAlignment = value;
        }
    }

    /// <summary>
    /// Built on the first read, after which the same object is returned every time, so a change
    /// made to it is seen by every caller of Default.
    /// </summary>
    internal static CellStyle Default
    {
        get
        {
            if (defaultStyle == null) defaultStyle = new CellStyle();
            return defaultStyle;
        }
    }

    public CellStyle() {
        this.indent = this.offset = this.spacing = 0;
        this.width = 100;
        this.lineSpacing = 1.2f;
        this.alignment = EncodingKind.Default;
        this.verticalAlignment = BitKind.Default;
        this.isWrapped = false;
    }

    /// <summary>
    /// MemberwiseClone copies every field into a new CellStyle, and the copy is returned as object,
    /// so callers must cast it.
    /// </summary>
    public object Clone() {
        return this.MemberwiseClone();
    }

    /// <summary>
    /// Writes the values of cmpFont, not those of this style, in the order indent, spacing, width,
    /// offset; wrapping, line spacing and the alignments are never compared. For example, if this
    /// width is 100 and cmpFont's width is 120, one WidthNode holding 120 is written.
    /// </summary>
    internal void WriteDifferences(CellStyle cmpFont, MemoryStream content, ResourceDictionary element) {
        if (!indent.Equals(cmpFont.indent))
            this.WriteNode(new IndentNode(cmpFont.indent), content);
        if (!spacing.Equals(cmpFont.spacing))
            this.WriteNode(new SpacingNode(cmpFont.spacing), content);
        if (!width.Equals(cmpFont.width))
            this.WriteNode(new WidthNode(cmpFont.width), content);
        if (!offset.Equals(cmpFont.offset))
            this.WriteNode(new OffsetNode(cmpFont.offset), content);
    }

    private void WriteNode(IObjectNode a, System.IO.MemoryStream c) {
        a.WriteTo(c);
    }
}
