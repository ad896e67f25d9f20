using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Schema;

/// <summary>
/// Represents the U3D annotation object.
/// </summary>
internal class U3DAnnotation : Annotation
{
    private readonly AnnotationData m_content;

    #region public properties

    /// <summary>
    /// Gets the type of this annotation. The value is <see cref="T:Bytescout.PDF.AnnotationType.U3D"/>.
    /// </summary>
    public override Bytescout.PDF.AnnotationType Type
    {
        get
        {
            return Bytescout.PDF.AnnotationType.U3D;
        }
    }

    /// <summary>
    /// Gets or sets the horizontal position of this annotation in the PDF document.
    /// </summary>
    public float Left
    {
        get { return m_x; }
        set { m_x = value; }
    }

    /// <summary>
    /// Gets or sets the vertical position of this annotation in the PDF document.
    /// </summary>
    public float Top
    {
        get { return m_y; }
        set { m_y = value; }
    }

    /// <summary>
    /// Gets or sets the width of this three-dimensional annotation.
    /// </summary>
    public float Width
    {
        get { return m_dX; }
        set { m_dX = value; }
    }

    /// <summary>
    /// Gets or sets the height of this three-dimensional annotation.
    /// </summary>
    public float Height
    {
        get { return m_dY; }
        set { m_dY = value; }
    }

    /// <summary>
    /// Gets the 3D content data of this annotation.
    /// </summary>
    public AnnotationData Content
    {
        get
        {
            return m_content;
        }
    }

    /// <summary>
    /// Gets or sets the visibility flag; true when it is not set.
    /// </summary>
    internal bool Visible
    {
        get
        {
            PdfBoolean o = _dict[StringDecryptor.DecryptString("", 59043)] as PdfBoolean;
            if (o == null)
                return true;
            return o.GetValue();
        }
        set
        {
            _dict.Add(StringDecryptor.DecryptString("", 61200), new PdfBoolean(value));
        }
    }

    /// <summary>
    /// The area in the document where the 3D content will be drawn
    /// </summary>
    internal System.Drawing.RectangleF Bounds
    {
        get
        {
            PdfArray o = _dict[StringDecryptor.DecryptString("", 57669)] as PdfArray;
            if (o == null)
            {
                return System.Drawing.RectangleF.FromLTRB(-Width / 2, - Height / 2, Width / 2, Height / 2);
            }
            float[] f = new float[4];
            for (int i = 0; i < 4; i++)
            {
                PdfNumber n = o[i] as PdfNumber;
                if (n != null)
                    f[i] = (float)n.GetValue();
            }
            return System.Drawing.RectangleF.FromLTRB(f[0], f[1], f[2], f[3]);
        }
        set
        {
            PdfArray o = new PdfArray();
            o.Add(new PdfNumber(value.Left));
            o.Add(new PdfNumber(value.Top));
            o.Add(new PdfNumber(value.Right));
            o.Add(new PdfNumber(value.Bottom));

            _dict.Add(StringDecryptor.DecryptString("", 58956), o);
        }
    }

    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of the U3DAnnotation class with the given 3D content
    /// and position.
    /// </summary>
    /// <param name="u3d">U3D content object.</param>
    /// <param name="x">Object left corner coordinate.</param>
    /// <param name="y">Object top corner coordinate.</param>
    /// <param name="dX">Object width.</param>
    /// <param name="dY">Object height.</param>
    public U3DAnnotation(AnnotationData u3d, float x, float y, float dX, float dY)
        : base(x, y, dX, dY, null)
    {
        if (u3d == null)
        {
            throw new ArgumentNullException("Can not create U3D annotation because parameter u3d is null.");
        }

        _dict.Add(StringDecryptor.DecryptString("", 58378), new PdfName("3D"));
        m_content = u3d;

        _dict.Add(StringDecryptor.DecryptString("", 59593), m_content.ToPdfObject());
    }

    /// <summary>
    /// Initializes a new instance of the U3DAnnotation class with the given 3D content
    /// and bounds.
    /// </summary>
    /// <param name="u3d">U3D content object.</param>
    /// <param name="rect">Object bounds.</param>
    public U3DAnnotation(AnnotationData u3d, System.Drawing.RectangleF rect)
        : this(u3d, rect.Left, rect.Top, rect.Width, rect.Height)
    {
    }

    internal U3DAnnotation(PdfDictionary d, PdfDocument2 owner)
        : base(d, owner)
    {
    }

    #endregion /* constructors*/

    internal override Annotation Clone(PdfDocument2 owner, PdfPage page)
    {
        if (m_page == null)
        {
            SetOwner(owner);
            SetPage(page, true);
            return this;
        }

        PdfDictionary d = DictionaryCloner.Clone(this._dict);

        PdfObject u = _dict[StringDecryptor.DecryptString("", 60442)];
        if (u != null)
            d.Add(StringDecryptor.DecryptString("", 60442), AnnotationData.CloneContent(u));

        string[] names = new string[] { StringDecryptor.DecryptString("", 58845), StringDecryptor.DecryptString("", 60712), StringDecryptor.DecryptString("", 61298), StringDecryptor.DecryptString("", 63190) };
        for (int i = 0; i < names.Length; i++)
        {
            PdfObject o = _dict[names[i]];
            if (o != null)
                d.Add(names[i], o.Clone());
        }
        U3DAnnotation _3dAnnotation = new U3DAnnotation(d, owner);
        _3dAnnotation.SetPage(m_page, false);
        _3dAnnotation.SetPage(page, true);
        return _3dAnnotation;
    }

    internal override void SetOwner(PdfDocument2 owner)
    {
        m_owner = owner;
    }

    internal override void Finish() { }
}
