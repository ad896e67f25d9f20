/*
 * Models a link annotation that targets either a Destination or an Action. Both are stored in the
 * inherited annotation dictionary, and the matching object is kept in a field. The two are
 * mutually exclusive: assigning one clears the other through the paired setters. The public
 * constructors require a non-null target and write a fixed name entry first, while the internal
 * constructor rebuilds the fields from an existing dictionary. CloneForPage either adopts this
 * instance for its first page or builds a copy whose coordinates are laid out for the target page.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class LinkAnnotation : Annotation
	{
		/// <summary>
		/// Mirrors the destination entry and is kept in step by SetDestination and LoadDestination.
		/// </summary>
		private Destination _destination;

		private Action _action;

		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Link;
			}
		}

		public float Left
		{
			get
			{
				return base.Left;
			}
			set
			{
				base.Left = value;
			}
		}

		public float Top
		{
			get
			{
				return base.Top;
			}
			set
			{
				base.Top = value;
			}
		}

		public float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		public float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		public DeviceColor Color
		{
			get
			{
				// A missing entry reads as null; a present entry is cast with as, so an entry that
				// is not a PdfArray reaches the mapper as null.
				if (this.dictionary[StringLookup.agku("\0\0\0\0", 58757)] == null)
				{
					return null;
				}
				return PdfEnumMapper.PdfArrayToDeviceColor(this.dictionary[StringLookup.agku("\0\0\0\0", 58757)] as PdfArray);
			}
			set
			{
				if (value == null)
				{
					this.dictionary.Remove(StringLookup.agku("\0\0\0\0", 57827));
					return;
				}
				this.dictionary.Set(StringLookup.agku("\0\0\0\0", 57827), PdfEnumMapper.DeviceColorToPdfArray(value));
			}
		}

		public RectangleF Borders
		{
			get
			{
				PdfArray array = this.dictionary[StringLookup.agku("\0\0\0\0", 59682)] as PdfArray;
				if (array == null)
				{
					return new RectangleF(0f, 0f, 0f, 0f);
				}
				try
				{
					float left = (float)((PdfNumber)array[0]).GetValue();
					float top = (float)((PdfNumber)array[1]).GetValue();
					float width = (float)((PdfNumber)array[2]).GetValue();
					// Only three numbers are read, and the height is always reported as
					// float.MinValue. Any failed cast or element access returns an empty rectangle
					// instead of throwing.
					return new RectangleF(left, top, width, float.MinValue);
				}
				catch
				{
					return new RectangleF(0f, 0f, 0f, 0f);
				}
			}
			set
			{
				// Writes Left, Top and Width only; the rectangle's Height is not stored.
				PdfArray array = new PdfArray();
				array.Add(new PdfNumber(value.Left));
				array.Add(new PdfNumber(value.Top));
				array.Add(new PdfNumber(value.Width));
				this.dictionary.Set(StringLookup.agku("\0\0\0\0", 60052), array);
			}
		}

		public Destination Destination
		{
			get
			{
				return this._destination;
			}
			set
			{
				this.SetDestination(value);
			}
		}

		public Action Action
		{
			get
			{
				return this._action;
			}
			set
			{
				this.SetAction(value);
			}
		}

		public LinkAnnotationHighlightingMode HighlightingMode
		{
			get
			{
				return PdfEnumMapper.PdfNameToLinkHighlightingMode(this.dictionary[StringLookup.agku("\0\0\0\0", 57724)] as PdfName2);
			}
			set
			{
				this.dictionary.Set(StringLookup.agku("\0\0\0\0", 63733), PdfEnumMapper.LinkHighlightingModeToPdfName(value));
			}
		}

		public LinkAnnotation(Destination destination, float left, float top, float width, float height) : base(left, top, width, height, null)
		{
			if (destination == null)
			{
				throw new ArgumentNullException(StringLookup.agku("\0\0\0\0", 61639));
			}
			this.dictionary.Set(StringLookup.agku("\0\0\0\0", 59595), new PdfName2(StringLookup.agku("\0\0\0\0", 59243)));
			// Assigning through the property runs SetDestination, which also clears any action
			// entry.
			this.Destination = destination;
		}

		public LinkAnnotation(Action action, float left, float top, float width, float height) : base(left, top, width, height, null)
		{
			if (action == null)
			{
				throw new ArgumentNullException(StringLookup.agku("\0\0\0\0", 61521));
			}
			this.dictionary.Set(StringLookup.agku("\0\0\0\0", 63472), new PdfName2(StringLookup.agku("\0\0\0\0", 60644)));
			this.Action = action;
		}

		public LinkAnnotation(Destination destination, RectangleF boundingBox) : this(destination, boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height)
		{
		}

		public LinkAnnotation(Action action, RectangleF boundingBox) : this(action, boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height)
		{
		}

		internal LinkAnnotation(PdfDictionary2 b, IDocumentAccessor i) : base(b, i)
		{
			this.LoadDestination();
			this.LoadAction();
		}

		internal override Annotation CloneForPage(IDocumentAccessor b, Page i)
		{
			// An annotation not yet on a page is moved rather than copied: it takes the document
			// and the page, and the same instance is returned.
			if (this.linkedPage == null)
			{
				this.SetDocument(b);
				this.SetPage(i, true);
				return this;
			}
			// For an annotation already on a page, the dictionary is cloned and three entries are
			// then cloned or rebuilt separately before a new LinkAnnotation is made from the
			// result.
			PdfDictionary2 clone = DictionaryCloner.Clone(this.dictionary);
			IChainNode node = this.dictionary[StringLookup.agku("\0\0\0\0", 60073)];
			if (node != null)
			{
				clone.Set(StringLookup.agku("\0\0\0\0", 60073), node.Clone());
			}
			PdfArray array = this.dictionary[StringLookup.agku("\0\0\0\0", 60337)] as PdfArray;
			if (array != null)
			{
				RectangleF rectangleF;
				if (this.linkedPage == null)
				{
					rectangleF = default(RectangleF);
				}
				else
				{
					rectangleF = this.linkedPage.PageBox;
				}
				// The coordinate array is recomputed by PathLayout.LayoutPoints from the source
				// page's box to the target page's box.
				clone.Set(StringLookup.agku("\0\0\0\0", 60337), PathLayout.LayoutPoints(array, rectangleF, i.PageBox, this.linkedPage == null));
			}
			IChainNode node2 = this.dictionary[StringLookup.agku("\0\0\0\0", 57748)];
			if (node2 != null)
			{
				clone.Set(StringLookup.agku("\0\0\0\0", 57748), node2.Clone());
			}
			// The new instance loads its destination and action from the cloned dictionary, and
			// they are then reassigned from this one. Because each setter clears the other, the
			// action, assigned last, wins if both are set.
			LinkAnnotation linkAnnotation = new LinkAnnotation(clone, b);
			if (this._destination != null)
			{
				linkAnnotation.Destination = this.Destination;
			}
			if (this._action != null)
			{
				linkAnnotation.Action = this._action;
			}
			// The new annotation is first given the source page with false, then the target page
			// with true.
			linkAnnotation.SetPage(this.linkedPage, false);
			linkAnnotation.SetPage(i, true);
			return linkAnnotation;
		}

		internal override void SetDocument(IDocumentAccessor b)
		{
			this.pageTree = b;
			if (this._action != null)
			{
				this._action.PropagateDocument(b);
			}
		}

		internal override void RefreshAppearance()
		{
		}

		private void SetDestination(Destination b)
		{
			if (b == null)
			{
				this._destination = null;
				this.dictionary.Remove(StringLookup.agku("\0\0\0\0", 60995));
				return;
			}
			this._destination = b;
			this.dictionary.Set(StringLookup.agku("\0\0\0\0", 60995), this._destination.ToPdfObject());
			// Clearing the action leaves the link with a single target.
			this.Action = null;
		}

		private void SetAction(Action b)
		{
			if (b == null)
			{
				this._action = null;
				this.dictionary.Remove(StringLookup.agku("\0\0\0\0", 59933));
				return;
			}
			// The action is cloned for this annotation's pageTree as it stands at the time of the
			// call, so the stored Action is the clone and not the caller's instance.
			this._action = b.CloneFor(this.pageTree);
			this.dictionary.Set(StringLookup.agku("\0\0\0\0", 59933), this._action.GetDictionary());
			this.Destination = null;
		}

		private void LoadDestination()
		{
			IChainNode b = this.dictionary[StringLookup.agku("\0\0\0\0", 63484)];
			if (b != null)
			{
				this._destination = new Destination(b, this.pageTree);
			}
		}

		private void LoadAction()
		{
			PdfDictionary2 actionDictionary = this.dictionary[StringLookup.agku("\0\0\0\0", 61773)] as PdfDictionary2;
			if (actionDictionary != null)
			{
				try
				{
					this._action = Bytescout.PDF.Action.Create(actionDictionary, this.pageTree);
				}
				catch (PDFException)
				{
					// If the stored action cannot be parsed, the entry is dropped and _action
					// stays null, instead of the load failing.
					this.dictionary.Remove(StringLookup.agku("\0\0\0\0", 61773));
				}
			}
		}
	}
}
