/*
 * Keeps a PDF choice field's flags, font, font color, alignment and option list in sync with its
 * field dictionary. The boolean properties read and write single bits of FieldFlags through
 * GetFlag and SetFlag, while the font and color are written into the DA string by
 * ApplyColorAndFontToDA. Changes to the font, color, alignment or items call BuildAppearance. The
 * option list is wrapped in ChoiceItems the first time Items is read. A field loaded from an
 * existing dictionary gets its font and color by parsing that DA string.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace Bytescout.PDF
{
	/// <summary>
	/// Represents a base class for <c>ListBox</c> and <c>ComboBox</c> fields.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract partial class ChoiceField: Field
	{
		private Font m_font;
		private DeviceColor m_fontColor;
		private ChoiceItems m_items;

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether items are sorted alphabetically.
		/// </summary>
		public bool Sort
		{
			get { return GetFlag(20); }
			set { SetFlag(20, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether a spell check is applied.
		/// </summary>
		public bool SpellCheck
		{
			// The stored bit is the inverse of the property, so a set bit 23 means spell checking
			// is off.
			get { return !GetFlag(23); }
			set { SetFlag(23, !value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to send form value immediately after selected change.
		/// </summary>
		public bool CommitOnSelChange
		{
			get { return GetFlag(27); }
			set { SetFlag(27, value); }
		}

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		public Font Font
		{
			get { return m_font; }
			set
			{
				if(value == null)
					throw new NullReferenceException();

				// Detaches the handler from the old font so that later size changes on it no
				// longer rebuild this field.
				if(m_font != null)
				{
					m_font.SizeChanged -= new ProgressCallback(m_font_FontDataChanged);
				}
				m_font = value;
				ApplyColorAndFontToDA();
				m_font.SizeChanged += new ProgressCallback(m_font_FontDataChanged);
				// Registers every item's text, and a ComboBox's edit text as well, with the new
				// font's backend before the appearance is rebuilt.
				for(int i = 0; i < this.Items.Count; i++)
					m_font.Backend.RegisterText(this.Items[i]);

				if(this is ComboBox)
				{
					m_font.Backend.RegisterText(((ComboBox)this).Text);
				}

				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the color font.
		/// </summary>
		public DeviceColor FontColor
		{
			get { return m_fontColor; }
			set
			{
				if(value == null)
					throw new NullReferenceException();
				m_fontColor = value;
				ApplyColorAndFontToDA();

				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the text alignment in box.
		/// </summary>
		public TextAlign TextAlign
		{
			get { return PdfEnumMapper.PdfNumberToTextAlign(dictionary[c_szQ] as PdfNumber); }
			set { dictionary.Set(c_szQ, PdfEnumMapper.TextAlignToPdfNumber(value)); BuildAppearance(); }
		}

		/// <summary>
		/// Gets the items of the box.
		/// </summary>
		public ChoiceItems Items
		{
			get
			{
				// The option array is read on first access only, so reading Items can add an empty
				// Opt array to the dictionary.
				if(m_items == null)
				{
					ParseItems();
				}

				return m_items;
			}
		}

		internal bool Combo
		{
			get { return GetFlag(18); }
			set { SetFlag(18, value); }
		}

		internal bool Edit
		{
			get { return GetFlag(19); }
			set { SetFlag(19, value); }
		}

		internal bool MultiSelect2
		{
			get { return GetFlag(22); }
			set { SetFlag(22, value); }
		}

		#endregion

		internal ChoiceField(float left, float top, float width, float height,
			string name, IDocumentAccessor owner)
			: base(left, top, width, height,
				name, owner)
		{
			// A new field starts with Helvetica 12 in black, but its DA entry is not written here.
			dictionary.Set(c_FieldTypeKey, new PdfName2(c_ChoiceTypeName));
			m_font = new Font(StandardFonts.Helvetica, 12f);
			m_font.SizeChanged += new ProgressCallback(m_font_FontDataChanged);
			m_fontColor = new ColorRGB(0, 0, 0);
		}

		internal ChoiceField(PdfDictionary2 dict, IDocumentAccessor owner)
			: base(dict, owner)
		{
			ParseFontData();
		}

		internal static void CopyDictionaryEntries(PdfDictionary2 source, PdfDictionary2 target)
		{
			// Only keys present in the source are copied, and each one is cloned so that the two
			// dictionaries do not share entries.
			string[] keys = new string[] { c_DV, c_szOP, c_DA, c_szFT, c_Opt };
			for(int i = 0; i < keys.Length; i++)
			{
				IChainNode entry = source[keys[i]];
				if(entry != null)
					target.Set(keys[i], entry.Clone());
			}
		}

		/// <summary>
		/// Unlike the Font and FontColor setters, this registers no item text and does not rebuild
		/// the appearance.
		/// </summary>
		internal void SetFontAndColor(Font font, DeviceColor color)
		{
			if(m_font != null)
			{
				m_font.SizeChanged -= new ProgressCallback(m_font_FontDataChanged);
			}
			m_font = font;
			m_fontColor = color;
			ApplyColorAndFontToDA();
			m_font.SizeChanged += new ProgressCallback(m_font_FontDataChanged);
		}

		private void ApplyColorAndFontToDA()
		{
			// Without a page tree the font cannot be registered, so DA stays unchanged until the
			// field has one.
			if(pageTree == null || m_fontColor == null)
				return;

			if(m_font != null)
			{
				string DAFontName = pageTree.RegisterFont(m_font);
				string daString = "/" + DAFontName + " " + TextHelper.FormatDecimal(m_font.Size) + " Tf " + m_fontColor?.ToString();

				// The operator follows the color's component count: for example, Size 12 with an
				// RGB color gives "/name 12 Tf", then the color string, then "rg". Any other count
				// adds no operator.
				switch(m_fontColor.Colorspace.N)
				{
					case 1:
						daString += " g"; break;
					case 3:
						daString += " rg"; break;
					case 4:
						daString += " k"; break;
				}

				dictionary.Set(c_DA, new PdfString(System.Text.Encoding.ASCII.GetBytes(daString), false));
			}
		}

		private bool GetFlag(byte value)
		{
			// Flag numbers count from 1, so flag 20 shifts right by 19 and tests bit 19 (mask
			// 524288).
			return ((this.FieldFlags >> (value - 1)) % 2) != 0;
		}

		private void SetFlag(byte value, bool state)
		{
			if(state)
			{
				this.FieldFlags = (uint)(this.FieldFlags | (1 << (value - 1)));
			}
			else
			{
				this.FieldFlags = this.FieldFlags & ~(uint)(1 << (value - 1));
			}
		}

		private void ParseItems()
		{
			PdfArray options = dictionary[c_Opt] as PdfArray;
			if(options == null)
			{
				options = new PdfArray();
				dictionary.Set(c_Opt, options);
				m_items = new ChoiceItems(options);
				// If there is no value and no options but there are kids, the code follows the
				// first Kids entry downward until it reaches a node that has V or has no Kids. It
				// then wraps that node's Opt array.
				if(dictionary[c_V] == null && dictionary[c_Kids] != null)
				{
					PdfDictionary2 kid = dictionary[c_Kids] as PdfDictionary2;
					while(kid[c_V] == null && kid[c_Kids] != null)
						kid = kid[c_Kids] as PdfDictionary2;

					PdfArray kidOptions = kid[c_Opt] as PdfArray;
					m_items = new ChoiceItems(kidOptions);
				}
			}
			else
				m_items = new ChoiceItems(options);

			m_items.ItemAdded += new EventCallback(items_ValueInserted);
			m_items.ItemsChanged += new ErrorCallback(items_DataChanged);
		}

		private void items_DataChanged(object sender)
		{
			BuildAppearance();
		}

		private void items_ValueInserted(object sender, TextHolder e)
		{
			m_font.Backend.RegisterText(e.Text);
		}

		private void ParseFontData()
		{
			if(pageTree == null)
				return;

			PdfString DA = dictionary[c_DA] as PdfString;
			byte[] da_value = null;
			// The field's own DA takes priority. Otherwise the string from pageTree.GetForm() is
			// used, and if neither exists the field defaults to black Helvetica 12.
			if(DA != null)
				da_value = DA.GetBytes();
			else
			{
				PdfString formDA = pageTree.GetForm();
				if(formDA != null)
					da_value = formDA.GetBytes();
			}

			if(da_value == null)
			{
				m_fontColor = new ColorRGB(0, 0, 0);
				m_font = new Font(StandardFonts.Helvetica, 12f);
				m_font.SizeChanged += new ProgressCallback(m_font_FontDataChanged);
				return;
			}
			// All objects in the DA content are read into a list first, so that the two passes
			// below can scan them separately.
			PdfContentParser DAParser = new PdfContentParser(new System.IO.MemoryStream(da_value));
			List<IStreamedObject> daObjects = new List<IStreamedObject>();
			IStreamedObject daObject;
			while((daObject = DAParser.ReadContent()) != null)
				daObjects.Add(daObject);

			ParseDAObjects(daObjects);
			ParseDAOperators(daObjects);
		}

		private void ParseDAObjects(List<IStreamedObject> dt)
		{
			// Scans from the end, so when the DA contains more than one LabelWeightSegment, the
			// last one decides the font and size.
			for(int i = dt.Count - 1; i >= 0; i--)
			{
				if(dt[i] is LabelWeightSegment)
				{
					PdfDictionary2 FIFace = pageTree.FindPage(((LabelWeightSegment)dt[i]).Label.Substring(1));

					if(FIFace != null)
						m_font = new Font(FontBackend.FromDictionary(FIFace));
					else
						m_font = new Font(StandardFonts.Helvetica, 8f);

					float size = ((LabelWeightSegment)dt[i]).Weight;

					m_font.Size = size;
					break;
				}
			}

			if(m_font == null)
				m_font = new Font(StandardFonts.Helvetica, 12f);

			m_font.SizeChanged += new ProgressCallback(m_font_FontDataChanged);
		}

		private void m_font_FontDataChanged(object sender)
		{
			BuildAppearance();
			// The DA is rewritten after a size change so that its size matches the font.
			ApplyColorAndFontToDA();
		}
		
	}
}
