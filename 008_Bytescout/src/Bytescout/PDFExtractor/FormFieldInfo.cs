/*
 * Holds one form field's page index, type, names, value, box and item list as plain get/set
 * properties over private fields, with no checks or derived values.
 */
namespace Bytescout.PDFExtractor
{
	public class FormFieldInfo
	{
		private int pageIndex;

		private string type;

		private string fieldName;

		private string altFieldName;

		private string value;

		/// <summary>
		/// Position and size are stored as given, and nothing here relates Left to Width or Top to
		/// Height.
		/// </summary>
		private double left;

		private double top;

		private double width;

		private double height;

		private string[] items;

		public int PageIndex
		{
			get
			{
				return pageIndex;
			}
			set
			{
				pageIndex = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public string FieldName
		{
			get
			{
				return fieldName;
			}
			set
			{
				fieldName = value;
			}
		}

		public string AltFieldName
		{
			get
			{
				return altFieldName;
			}
			set
			{
				altFieldName = value;
			}
		}

		/// <summary>
		/// The backing field shares its name with the setter's implicit value parameter, so both
		/// accessors qualify it with this; without that, the setter would assign the parameter to
		/// itself.
		/// </summary>
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public double Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
			}
		}

		public double Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		/// <summary>
		/// Only this property carries an ignore condition tied to null, and Items stays null until
		/// a caller assigns an array.
		/// </summary>
		[IgnoreConditionAttribute(Condition = IgnoreCondition.WhenNull)]
		public string[] Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
	}
}
