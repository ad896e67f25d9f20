/*
 * Models a link annotation whose behavior comes from either an Appearance action or a FormNode
 * target, both kept as fields and mirrored into the annotation dictionary. Public constructors
 * require one of the two and store it through the matching setter. Each setter clears the other,
 * so a link built through the public constructors carries only one. The dictionary-based
 * constructor reads both back from an existing dictionary, and CreateCopy moves or clones the
 * annotation onto another page, recomputing its rectangle between page bounds.
 */
using System;
using System.Drawing;
internal class LinkAnnotation : Annotation
{
	private Appearance linkAction;
	private FormNode linkTarget;
	public override Bytescout.PDF.AnnotationType Type
	{
		get
		{
			return Bytescout.PDF.AnnotationType.Link;
		}
	}

	public float Left
	{
		get
		{
			return this.LeftValue;
		} 
		set
		{
			this.LeftValue = value;
		}
	}

	public float Top
	{
		get
		{
			return this.TopValue;
		} 
		set
		{
			this.TopValue = value;
		}
	}

	public float Right
	{
		get
		{
			return this.RightValue;
		} 
		set
		{
			this.RightValue = value;
		}
	}

	public float Bottom
	{
		get
		{
			return this.BottomValue;
		} 
		set
		{
			this.BottomValue = value;
		}
	}

	public Brush2 Destination
	{
		get
		{
			bool missing = this.Dictionary[StringDecryptor.DecryptString("", 60654)] == null;
			if (missing)
			{
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(this.Dictionary[StringDecryptor.DecryptString("", 60654)] as PdfArray);
		} 
		set
		{
			if (value == null)
			{
				this.Dictionary.RemoveItem(StringDecryptor.DecryptString("", 61175));
				return;
			}
			this.Dictionary.SetValue(StringDecryptor.DecryptString("", 61175), PdfEnumMapper.PdfColorToArray(value));
		}
	}

	public RectangleF Bounds
	{
		get
		{
			PdfArray array = this.Dictionary[StringDecryptor.DecryptString("", 58970)] as PdfArray;
			if (array != null)
			{
				// Any exception from a missing element or a non-number in the first three
				// positions is swallowed, and the getter falls back to the zero rectangle below.
				try
				{
					float x = (float)((PdfNumber)array[0]).GetValue();
					float y = (float)((PdfNumber)array[1]).GetValue();
					float width = (float)((PdfNumber)array[2]).GetValue();
					return new RectangleF(x, y, width, float.MinValue);
				}
				catch
				{
				}
			}
			return new RectangleF(0f, 0f, 0f, 0f);
		} 
		set
		{
			PdfArray array = new PdfArray();
			array.AddItem(new PdfNumber(value.Left));
			array.AddItem(new PdfNumber(value.Top));
			array.AddItem(new PdfNumber(value.Width));
			this.Dictionary.SetValue(StringDecryptor.DecryptString("", 60209), array);
		}
	}

	public Appearance LinkAction
	{
		get
		{
			return this.linkAction;
		} 
		set
		{
			this.SetLinkAction(value);
		}
	}

	public FormNode LinkTarget
	{
		get
		{
			return this.linkTarget;
		} 
		set
		{
			this.SetLinkTarget(value);
		}
	}

	public PointsValue Points
	{
		get
		{
			return PdfEnumMapper.NameToShadingType(this.Dictionary[StringDecryptor.DecryptString("", 57853)] as PdfName);
		} 
		set
		{
			this.Dictionary.SetValue(StringDecryptor.DecryptString("", 60865), PdfEnumMapper.ShadingTypeToName(value));
		}
	}

	public LinkAnnotation(Appearance action, float x, float y, float width, float height) : base(x, y, width, height, null)
	{
		if (action == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 60803));
		}
		this.Dictionary.SetValue(StringDecryptor.DecryptString("", 61667), new PdfName(StringDecryptor.DecryptString("", 61379)));
		// Assigned through the LinkAction property so that SetLinkAction records the operands in
		// the dictionary and clears any target.
		this.LinkAction = action;
	}

	public LinkAnnotation(FormNode target, float x, float y, float width, float height) : base(x, y, width, height, null)
	{
		if (target == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 63715));
		}
		this.Dictionary.SetValue(StringDecryptor.DecryptString("", 60148), new PdfName(StringDecryptor.DecryptString("", 59600)));
		// LinkTarget stores a copy made for this annotation's Document, not the passed instance,
		// and clears any action.
		this.LinkTarget = target;
	}

	public LinkAnnotation(Appearance action, RectangleF bounds) : this(action, bounds.X, bounds.Y, bounds.Width, bounds.Height)
	{
	}

	public LinkAnnotation(FormNode target, RectangleF bounds) : this(target, bounds.X, bounds.Y, bounds.Width, bounds.Height)
	{
	}

	/// <summary>
	/// ReadAction and ReadTarget each fill their field independently, so a dictionary holding both
	/// entries yields both, unlike the public constructors.
	/// </summary>
	internal LinkAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document)
	{
		this.ReadAction();
		this.ReadTarget();
	}

	internal override Annotation CreateCopy(PdfDocument2 document, PdfPage page)
	{
		// An annotation not yet on any page is moved rather than copied: it adopts the document,
		// attaches to the given page and returns itself.
		bool noPage = this.Page == null;
		if (noPage)
		{
			this.SetPage(document);
			this.AttachPage(page, true);
			return this;
		}
		PdfDictionary dictionary = DictionaryCloner.CloneDictionary(this.Dictionary);
		PdfObject first = this.Dictionary[StringDecryptor.DecryptString("", 59596)];
		if (first != null)
		{
			dictionary.SetValue(StringDecryptor.DecryptString("", 59596), first.Clone());
		}
		PdfArray array = this.Dictionary[StringDecryptor.DecryptString("", 60264)] as PdfArray;
		if (array != null)
		{
			RectangleF pageBounds;
			if (this.Page == null)
			{
				pageBounds = default(RectangleF);
			}
			else
			{
				pageBounds = this.Page.Bounds;
			}
			// The rectangle is recomputed from the source page bounds to the destination page
			// bounds by AnnotationSerializer.TransformRectangle instead of being cloned unchanged.
			dictionary.SetValue(StringDecryptor.DecryptString("", 60264), AnnotationSerializer.TransformRectangle(array, pageBounds, page.Bounds, this.Page == null));
		}
		PdfObject second = this.Dictionary[StringDecryptor.DecryptString("", 59133)];
		if (second != null)
		{
			dictionary.SetValue(StringDecryptor.DecryptString("", 59133), second.Clone());
		}
		// Constructing from the cloned dictionary re-reads the action and target, and the
		// assignments below then replace them with the original's. Because LinkTarget is assigned
		// last and clears the action, an original holding both ends up with only the target.
		LinkAnnotation copy = new LinkAnnotation(dictionary, document);
		if (this.linkAction != null)
		{
			copy.LinkAction = this.LinkAction;
		}
		if (this.linkTarget != null)
		{
			copy.LinkTarget = this.linkTarget;
		}
		copy.AttachPage(this.Page, false);
		copy.AttachPage(page, true);
		return copy;
	}

	internal override void SetPage(PdfDocument2 document)
	{
		this.Document = document;
		if (this.linkTarget != null)
		{
			this.linkTarget.SetOwner(document);
		}
	}

	internal override void Reset()
	{
	}

	private void SetLinkAction(Appearance action)
	{
		bool isNull = action == null;
		if (isNull)
		{
			PdfDictionary dictionary = this.Dictionary;
			string key = StringDecryptor.DecryptString("", 57544);
			dictionary.RemoveItem(key);
			this.linkAction = null;
			return;
		}
		this.linkAction = action;
		this.Dictionary.SetValue(StringDecryptor.DecryptString("", 57544), this.linkAction.GetOperands());
		// Setting LinkTarget to null takes the null path in SetLinkTarget, which removes only the
		// target entry and field, so the two setters do not call each other back and forth.
		this.LinkTarget = null;
	}

	private void SetLinkTarget(FormNode target)
	{
		bool isNull = target == null;
		if (isNull)
		{
			this.linkTarget = null;
			this.Dictionary.RemoveItem(StringDecryptor.DecryptString("", 59782));
			return;
		}
		// CopyFor binds the target to this annotation's Document, and both the field and the
		// dictionary entry refer to that copy, which is what the LinkTarget getter returns.
		this.linkTarget = target.CopyFor(this.Document);
		this.Dictionary.SetValue(StringDecryptor.DecryptString("", 59782), this.linkTarget.GetDictionary());
		this.LinkAction = null;
	}

	private void ReadAction()
	{
		PdfObject value = this.Dictionary[StringDecryptor.DecryptString("", 61111)];
		if (value == null)
		{
			return;
		}
		this.linkAction = new Appearance(value, this.Document);
	}

	private void ReadTarget()
	{
		PdfDictionary dictionary = this.Dictionary[StringDecryptor.DecryptString("", 58276)] as PdfDictionary;
		if (dictionary == null)
		{
			return;
		}
		try
		{
			this.linkTarget = FormNode.Create(dictionary, this.Document);
		}
		catch (InvalidMatrixException)
		{
			// A target that FormNode.Create rejects with InvalidMatrixException is dropped from
			// the dictionary, so loading changes the stored dictionary and leaves linkTarget null.
			this.Dictionary.RemoveItem(StringDecryptor.DecryptString("", 58276));
		}
	}
}
