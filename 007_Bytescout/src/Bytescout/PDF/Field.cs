using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDF
{
	/// <summary>
	/// Base class of the form fields. A field is a widget annotation that is also a field of the
	/// document's form: it has a name (partial name T, full name with its parents), field flags,
	/// border and background colours, a border and actions run on viewer events.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class Field : Annotation
	{
		private AnnotationMetadata characteristics;

		private AnnotationBorderStyle borderStyle;

		private string altName;

		internal Field(float left, float top, float width, float height, string name, IDocumentAccessor document)
			: base(left, top, width, height, document)
		{
			dictionary.Set("Subtype", new PdfName2("Widget"));
			dictionary.Set("F", new PdfNumber(4));
			dictionary.Set("T", new PdfString(name ?? ""));
		}

		internal Field(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
		}

		/// <summary>
		/// Gets the partial name of the field.
		/// </summary>
		public string Name
		{
			get
			{
				PdfString name = dictionary["T"] as PdfString;
				return name == null ? "" : name.ToString();
			}
		}

		/// <summary>
		/// Gets the full name: the partial names of the field and its parents, joined by dots.
		/// </summary>
		public string FullName
		{
			get
			{
				StringBuilder builder = new StringBuilder(Name);
				PdfDictionary2 parent = dictionary["Parent"] as PdfDictionary2;
				while (parent != null)
				{
					PdfString name = parent["T"] as PdfString;
					if (name != null)
						builder.Insert(0, name.ToString() + ".");
					parent = parent["Parent"] as PdfDictionary2;
				}
				return builder.ToString();
			}
			internal set
			{
				string name = value ?? "";
				int dot = name.TrimEnd('.').LastIndexOf('.');
				dictionary.Set("T", new PdfString(dot < 0 ? name : name.Substring(dot + 1)));
			}
		}

		/// <summary>
		/// Gets or sets the name under which the field's widget is known when fields of the same
		/// name are merged.
		/// </summary>
		public string AltName
		{
			get { return altName ?? FullName; }
			set { altName = value; }
		}

		/// <summary>
		/// Gets or sets the background colour of the widget.
		/// </summary>
		public DeviceColor BackgroundColor
		{
			get { return Characteristics.BackgroundColor; }
			set { Characteristics.BackgroundColor = value; RefreshAppearance(); }
		}

		/// <summary>
		/// Gets or sets the border colour of the widget.
		/// </summary>
		public DeviceColor BorderColor
		{
			get { return Characteristics.BorderColor; }
			set { Characteristics.BorderColor = value; RefreshAppearance(); }
		}

		/// <summary>
		/// Gets or sets the border width.
		/// </summary>
		public float BorderWidth
		{
			get { return BorderStyle.Width; }
			set { BorderStyle.Width = value; RefreshAppearance(); }
		}

		/// <summary>
		/// Gets the border style of the widget.
		/// </summary>
		public AnnotationBorderStyle BorderStyle
		{
			get
			{
				if (borderStyle == null)
				{
					PdfDictionary2 style = dictionary["BS"] as PdfDictionary2;
					if (style == null)
					{
						borderStyle = new AnnotationBorderStyle();
						dictionary.Set("BS", borderStyle.GetStore());
					}
					else
					{
						borderStyle = new AnnotationBorderStyle(style);
					}
				}
				return borderStyle;
			}
		}

		internal AnnotationMetadata Characteristics
		{
			get
			{
				if (characteristics == null)
				{
					PdfDictionary2 mk = dictionary["MK"] as PdfDictionary2;
					if (mk == null)
					{
						characteristics = new AnnotationMetadata();
						dictionary.Set("MK", characteristics.GetStore());
					}
					else
					{
						characteristics = new AnnotationMetadata(mk);
					}
				}
				return characteristics;
			}
		}

		internal uint FieldFlags
		{
			get
			{
				PdfNumber flags = dictionary["Ff"] as PdfNumber;
				return flags == null ? 0u : (uint)flags.GetValue();
			}
			set { dictionary.Set("Ff", new PdfNumber(value)); }
		}

		public Action OnActivated
		{
			get { return GetAction(null, "A"); }
			set { SetAction(null, "A", value); }
		}

		public Action OnMouseEnter { get { return GetAction("AA", "E"); } set { SetAction("AA", "E", value); } }

		public Action OnMouseExit { get { return GetAction("AA", "X"); } set { SetAction("AA", "X", value); } }

		public Action OnMouseDown { get { return GetAction("AA", "D"); } set { SetAction("AA", "D", value); } }

		public Action OnMouseUp { get { return GetAction("AA", "U"); } set { SetAction("AA", "U", value); } }

		public Action OnReceiveFocus { get { return GetAction("AA", "Fo"); } set { SetAction("AA", "Fo", value); } }

		public Action OnLoseFocus { get { return GetAction("AA", "Bl"); } set { SetAction("AA", "Bl", value); } }

		public Action OnPageOpen { get { return GetAction("AA", "PO"); } set { SetAction("AA", "PO", value); } }

		public Action OnPageClose { get { return GetAction("AA", "PC"); } set { SetAction("AA", "PC", value); } }

		public Action OnPageVisible { get { return GetAction("AA", "PV"); } set { SetAction("AA", "PV", value); } }

		public Action OnPageInvisible { get { return GetAction("AA", "PI"); } set { SetAction("AA", "PI", value); } }

		public Action OnKeyPressed { get { return GetAction("AA", "K"); } set { SetAction("AA", "K", value); } }

		public Action OnBeforeFormatting { get { return GetAction("AA", "F"); } set { SetAction("AA", "F", value); } }

		public Action OnChange { get { return GetAction("AA", "V"); } set { SetAction("AA", "V", value); } }

		public Action OnOtherFieldChanged { get { return GetAction("AA", "C"); } set { SetAction("AA", "C", value); } }

		/// <summary>
		/// Fills the template with the background colour.
		/// </summary>
		internal void DrawBackground(GraphicsTemplate template)
		{
			DeviceColor color = BackgroundColor;
			if (color != null)
				template.DrawRectangle(new SolidBrush(color), 0f, 0f, template.Width, template.Height);
		}

		/// <summary>
		/// Strokes the border of the template with the border colour and width.
		/// </summary>
		internal void DrawBorder(GraphicsTemplate template)
		{
			DeviceColor color = BorderColor;
			float width = BorderWidth;
			if (color == null || width <= 0f)
				return;
			template.DrawRectangle(new SolidPen(color, width), width / 2f, width / 2f, template.Width - width, template.Height - width);
		}

		/// <summary>
		/// Copies the field entries (type, flags, value, appearance settings) into a copy of the
		/// field's dictionary, each cloned.
		/// </summary>
		internal static void CopyFieldEntries(PdfDictionary2 source, PdfDictionary2 target)
		{
			string[] keys = { "FT", "Ff", "V", "DV", "DA", "Q", "Opt", "TI", "I", "MaxLen", "TU", "TM", "MK", "BS", "AP", "AS" };
			foreach (string key in keys)
			{
				IChainNode value = source[key];
				if (value != null)
					target.Set(key, value.Clone());
			}
		}

		/// <summary>
		/// Gives the copy of a field the actions of the original.
		/// </summary>
		internal static void CopyFieldActions(Field source, Field target)
		{
			target.OnActivated = source.OnActivated;
			target.OnMouseEnter = source.OnMouseEnter;
			target.OnMouseExit = source.OnMouseExit;
			target.OnMouseDown = source.OnMouseDown;
			target.OnMouseUp = source.OnMouseUp;
			target.OnReceiveFocus = source.OnReceiveFocus;
			target.OnLoseFocus = source.OnLoseFocus;
			target.OnPageOpen = source.OnPageOpen;
			target.OnPageClose = source.OnPageClose;
			target.OnPageVisible = source.OnPageVisible;
			target.OnPageInvisible = source.OnPageInvisible;
			target.OnKeyPressed = source.OnKeyPressed;
			target.OnBeforeFormatting = source.OnBeforeFormatting;
			target.OnChange = source.OnChange;
			target.OnOtherFieldChanged = source.OnOtherFieldChanged;
		}

		private Action GetAction(string group, string key)
		{
			PdfDictionary2 owner = group == null ? dictionary : dictionary[group] as PdfDictionary2;
			PdfDictionary2 action = owner == null ? null : owner[key] as PdfDictionary2;
			return action == null ? null : Action.Create(action, pageTree);
		}

		private void SetAction(string group, string key, Action action)
		{
			PdfDictionary2 owner = dictionary;
			if (group != null)
			{
				owner = dictionary[group] as PdfDictionary2;
				if (owner == null)
				{
					if (action == null)
						return;
					owner = new PdfDictionary2();
					dictionary.Set(group, owner);
				}
			}
			if (action == null)
				owner.Remove(key);
			else
				owner.Set(key, action.CloneFor(pageTree).GetDictionary());
		}
	}
}
