/*
 * Reads ASCII numbers and text from a shared byte array through a movable window: SetRange picks
 * the slice, then ParseDouble, ParseInteger, MatchesText or ToString read only that slice, so one
 * instance can serve many tokens.
 */
namespace Bytescout.PDF
{
	internal class ByteNumberSpan
	{
		private readonly byte[] data;

		private int offset;

		private int length;

		internal int Offset
		{
			get
			{
				return offset;
			}
		}

		internal int Length
		{
			get
			{
				return length;
			}
		}

		internal ByteNumberSpan(byte[] data)
		{
			this.data = data;
		}

		internal void SetRange(int offset, int length)
		{
			this.offset = offset;
			this.length = length;
		}

		/// <summary>
		/// Scans right to left, adding digits into fraction. On reaching '.', the digits before it
		/// go into whole, and the first byte may be a digit, sign or point. For "-1.5": fraction=5,
		/// fractionScale=10, whole=1, sign=-1, giving -1.5. Without a point the digits stay in
		/// fraction and are returned as a whole number.
		/// </summary>
		internal double ParseDouble(out bool success)
		{
			if (length == 0)
			{
				success = false;
				return 0.0;
			}
			int fraction = 0;
			int whole = 0;
			int fractionScale = 1;
			int wholeScale = 1;
			bool hasPoint = false;
			for (int i = offset + length - 1; i > offset; i--)
			{
				if (data[i] >= 48 && data[i] <= 57)
				{
					fraction += (data[i] - 48) * fractionScale;
					fractionScale *= 10;
				}
				else
				{
					if (data[i] == 46)
					{
						for (int j = i - 1; j > offset; j--)
						{
							if (data[j] >= 48 && data[j] <= 57)
							{
								whole += (data[j] - 48) * wholeScale;
								wholeScale *= 10;
							}
							else
							{
								success = false;
								return 0.0;
							}
						}
						hasPoint = true;
						break;
					}
					success = false;
					return 0.0;
				}
			}
			sbyte sign = 1;
			// A leading digit joins whole when a point was seen, else fraction; for "12.5", 1*10
			// is added to whole 2, giving 12.
			if (data[offset] >= 48 && data[offset] <= 57)
			{
				if (hasPoint)
				{
					whole += (data[offset] - 48) * wholeScale;
				}
				else
				{
					fraction += (data[offset] - 48) * fractionScale;
				}
			}
			else if (data[offset] == 45)
			{
				sign = -1;
			}
			else if (data[offset] == 46)
			{
				hasPoint = true;
			}
			else if (data[offset] != 43)
			{
				success = false;
				return 0.0;
			}
			success = true;
			if (!hasPoint)
			{
				return fraction * sign;
			}
			return ((double)whole + (double)fraction / (double)fractionScale) * sign;
		}

		/// <summary>
		/// Same right-to-left digit sum, with '+' or '-' allowed only in the first byte; "-42"
		/// gives 2, then 42, then -42.
		/// </summary>
		internal int ParseInteger(out bool success)
		{
			if (length == 0)
			{
				success = false;
				return 0;
			}
			int result = 0;
			int scale = 1;
			for (int i = offset + length - 1; i > offset; i--)
			{
				if (data[i] >= 48 && data[i] <= 57)
				{
					result += (data[i] - 48) * scale;
					scale *= 10;
				}
				else
				{
					success = false;
					return 0;
				}
			}
			if (data[offset] >= 48 && data[offset] <= 57)
			{
				result += (data[offset] - 48) * scale;
			}
			else if (data[offset] == 45)
			{
				result = -result;
			}
			else if (data[offset] != 43)
			{
				success = false;
				return 0;
			}
			success = true;
			return result;
		}

		/// <summary>
		/// Each byte is compared with the char code at the same position, so matching is exact and
		/// case-sensitive.
		/// </summary>
		internal bool MatchesText(string text)
		{
			if (text.Length != length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (data[i + offset] != text[i])
				{
					return false;
				}
			}
			return true;
		}

		public override string ToString()
		{
			char[] array = new char[length];
			for (int i = 0; i < length; i++)
			{
				array[i] = (char)data[offset + i];
			}
			return new string(array);
		}
	}
}
