/*
 * Holds four integer margins, left, top, right and bottom. Every property setter raises Changed,
 * so subscribers see each edit. The values can be set through the constructors or parsed from
 * bracketed text such as "[1;2;3;4]". Equals compares the four values, and Clone makes a shallow
 * copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Bytescout.BarCode
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : ICloneable, IMarginValues
	{
		private int left;

		private int top;

		private int right;

		private int bottom;

		private EventHandler changed;

		/// <summary>
		/// Add and remove run lock-free. Each reads the delegate, builds a combined or reduced one,
		/// and swaps it in with CompareExchange, retrying if another thread changed the field in
		/// between.
		/// </summary>
		public event EventHandler Changed
		{
			add
			{
				EventHandler current = changed;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref changed, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				EventHandler current = changed;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref changed, reduced, previous);
				}
				while (current != previous);
			}
		}

		protected virtual void FireChanged(object sender)
		{
			// The null-conditional call reads the field once, so a handler removed concurrently
			// cannot leave a null delegate to invoke. Null is passed as the EventArgs.
			changed?.Invoke(sender, null);
		}

		public Margins()
		{
		}

		/// <summary>
		/// Assigns the fields directly, so no Changed event is raised.
		/// </summary>
		public Margins(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public Margins(string value)
		{
			string[] array = value.Split('[', ']', ';');
			// "[10;20;30;40]" splits into six pieces whose first and last are empty. A missing
			// bracket, a fifth value or text around the brackets changes the count or those ends,
			// and the constructor throws.
			if (array.Length != 6 || array[0].Length != 0 || array[5].Length != 0)
			{
				throw new BarcodeException(ResourceStrings.Decode("(Ro^M M6S&_~DL5HS#MkO$Tg([", 59490));
			}
			Left = ParseInt(array[1]);
			Top = ParseInt(array[2]);
			Right = ParseInt(array[3]);
			Bottom = ParseInt(array[4]);
		}

		private static int ParseInt(string text)
		{
			// Uses the current culture. Leading or trailing spaces are accepted, while a
			// non-numeric or out-of-range part throws from int.Parse.
			return int.Parse(text, CultureInfo.CurrentCulture);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// The direct cast makes a non-Margins argument throw InvalidCastException, and null
			// throws on the first member access.
			Margins margins = (Margins)obj;
			return margins.Left == Left && margins.Top == Top && margins.Right == Right && margins.Bottom == Bottom;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(ResourceStrings.Decode("k", 61715));
			stringBuilder.Append(Left.ToString());
			stringBuilder.Append(ResourceStrings.Decode("}\u001f", 58765));
			stringBuilder.Append(Top.ToString());
			stringBuilder.Append(ResourceStrings.Decode("}\u001f", 58765));
			stringBuilder.Append(Right.ToString());
			stringBuilder.Append(ResourceStrings.Decode("}\u001f", 58765));
			stringBuilder.Append(Bottom.ToString());
			stringBuilder.Append(ResourceStrings.Decode("\u000b", 60408));
			return stringBuilder.ToString();
		}

		public object Clone()
		{
			// The shallow copy also copies the delegate field, so the clone starts with the same
			// Changed subscribers.
			return MemberwiseClone();
		}

		[Description("The left margin in pixels.")]
		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				// Changed fires even when the new value equals the old one.
				left = value;
				FireChanged(this);
			}
		}

		[Description("The top margin in pixels.")]
		public int Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
				FireChanged(this);
			}
		}

		[Description("The right margin in pixels.")]
		public int Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
				FireChanged(this);
			}
		}

		[Description("The bottom margin in pixels.")]
		public int Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				bottom = value;
				FireChanged(this);
			}
		}
	}
}
