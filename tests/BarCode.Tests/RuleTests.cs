using System.Collections.Generic;
using System.Drawing;
using Bytescout.BarCode;
using Xunit;

namespace BarCode.Tests
{
	/// <summary>
	/// Check characters, value checks and the rules of the postal symbologies.
	/// </summary>
	public class RuleTests
	{
		private static Bitmap Render(SymbologyType symbology, string value, bool addChecksum = false)
		{
			using (Barcode barcode = new Barcode(symbology))
			{
				barcode.Value = value;
				barcode.AddChecksum = addChecksum;
				barcode.DrawCaption = false;
				return (Bitmap)barcode.GetImage();
			}
		}

		/// <summary>
		/// Left edge, top and bottom of each bar (dark column run).
		/// </summary>
		private static List<int[]> Bars(Bitmap image)
		{
			List<int[]> bars = new List<int[]>();
			bool inBar = false;
			for (int x = 0; x < image.Width; x++)
			{
				int top = -1, bottom = -1;
				for (int y = 0; y < image.Height; y++)
				{
					if (image.GetPixel(x, y).GetBrightness() < 0.5f)
					{
						if (top == -1)
							top = y;
						bottom = y;
					}
				}

				if (top != -1 && !inBar)
					bars.Add(new[] { x, top, bottom });
				inBar = top != -1;
			}
			return bars;
		}

		[Fact]
		public void Interleaved2of5AddsTheMod10CheckDigit()
		{
			using (Bitmap image = Render(SymbologyType.I2of5, "123456", true))
				Assert.Equal("01234565", Decoder.Decode(image).Text);
		}

		[Fact]
		public void InvalidValueIsRefused()
		{
			using (Barcode barcode = new Barcode(SymbologyType.EAN13))
			{
				Assert.False(barcode.ValueIsValid("12345"));
				Assert.False(barcode.ValueIsValid("5901234123458"));
				Assert.True(barcode.ValueIsValid("5901234123457"));
				barcode.Value = "12345";
				Assert.Throws<BarcodeException>(() => barcode.GetImage());
			}
		}

		[Fact]
		public void GS1ValuesNeedBracketedIdentifiersWithData()
		{
			using (Barcode barcode = new Barcode())
			{
				Assert.True(barcode.ValueIsValidGS1("(01)00012345678905(10)ABC"));
				Assert.False(barcode.ValueIsValidGS1("0100012345678905"));
				Assert.False(barcode.ValueIsValidGS1("(01)(10)ABC"));
				Assert.False(barcode.ValueIsValidGS1("(1)00012345678905"));
			}
		}

		[Fact]
		public void Gs1DataMatrixCarriesFnc1AndSeparators()
		{
			using (Barcode barcode = new Barcode(SymbologyType.GS1_DataMatrix))
			{
				barcode.Value = "(01)00012345678905(10)ABC";
				using (Image image = barcode.GetImage())
					Assert.Equal("\u001d0100012345678905\u001d10ABC", Decoder.Decode(image).Text);
			}
		}

		[Fact]
		public void PostnetFramesFiveBarDigitsAndCheckDigit()
		{
			using (Bitmap image = Render(SymbologyType.Postnet, "12345"))
			{
				List<int[]> bars = Bars(image);
				// frame + 6 digits (5 and the check digit 5) of 5 bars + frame
				Assert.Equal(32, bars.Count);
				int tallTop = bars[0][1];
				string pattern = "";
				foreach (int[] bar in bars)
					pattern += bar[1] == tallTop ? '1' : '0';
				Assert.Equal("1" + "00011" + "00101" + "00110" + "01001" + "01010" + "01010" + "1", pattern);
			}
		}

		[Fact]
		public void RoyalMailHasStartCheckAndStopButKixHasNone()
		{
			using (Bitmap royalMail = Render(SymbologyType.RoyalMail, "SN34RD1A"))
			using (Bitmap kix = Render(SymbologyType.DutchKix, "SN34RD1A"))
			{
				Assert.Equal(1 + 4 * 9 + 1, Bars(royalMail).Count);
				Assert.Equal(4 * 8, Bars(kix).Count);
			}
		}

		[Fact]
		public void Code11AddsCheckCharacterC()
		{
			using (Bitmap plain = Render(SymbologyType.Code11, "123-45"))
			using (Bitmap checkedOnce = Render(SymbologyType.Code11, "123-45", true))
			{
				// start, 6 characters, stop: 3 bars each; the check character C adds one character
				Assert.Equal(8 * 3, Bars(plain).Count);
				Assert.Equal(9 * 3, Bars(checkedOnce).Count);
			}
		}

		private static int GfMultiply(int a, int b)
		{
			int result = 0;
			for (int i = 0; i < 6; i++)
			{
				if ((b & (1 << i)) != 0)
					result ^= a;
				a <<= 1;
				if ((a & 64) != 0)
					a ^= 67;
			}
			return result;
		}

		[Fact]
		public void AustralianPostParityMakesAReedSolomonCodeword()
		{
			using (Bitmap image = Render(SymbologyType.AustralianPostCustomerBarcode, "1139987520"))
			{
				List<int[]> bars = Bars(image);
				Assert.Equal(37, bars.Count);
				int fullTop = int.MaxValue, fullBottom = 0;
				foreach (int[] bar in bars)
				{
					fullTop = System.Math.Min(fullTop, bar[1]);
					fullBottom = System.Math.Max(fullBottom, bar[2]);
				}

				// 0 full, 1 ascender, 2 descender, 3 tracker
				List<int> values = new List<int>();
				foreach (int[] bar in bars)
				{
					bool up = bar[1] == fullTop;
					bool down = bar[2] == fullBottom;
					values.Add(up && down ? 0 : up ? 1 : down ? 2 : 3);
				}

				Assert.Equal(new[] { 1, 3 }, values.GetRange(0, 2).ToArray());
				Assert.Equal(new[] { 1, 3 }, values.GetRange(35, 2).ToArray());
				// FCC 11 and DPID 39987520 in the N table
				Assert.Equal(new[] { 0, 1, 0, 1, 1, 0, 3, 0, 3, 0, 2, 2, 2, 1, 1, 2, 0, 2, 0, 0 }, values.GetRange(2, 20).ToArray());

				// the 11 symbols (bar triples) of data and parity vanish at the roots a^1..a^4 of the generator
				int[] symbols = new int[11];
				for (int i = 0; i < 11; i++)
					symbols[i] = values[2 + i * 3] * 16 + values[3 + i * 3] * 4 + values[4 + i * 3];

				int root = 1;
				for (int k = 1; k <= 4; k++)
				{
					root = GfMultiply(root, 2);
					int sum = 0;
					foreach (int symbol in symbols)
						sum = GfMultiply(sum, root) ^ symbol;
					Assert.Equal(0, sum);
				}
			}
		}

		/// <summary>
		/// Reads Telepen back from the element widths: "11" is a 1 bit, "31" two 0 bits, "33" the bits 010,
		/// "13" opens and closes a run 0 1…1 0.
		/// </summary>
		[Fact]
		public void TelepenSendsStartDataCheckAndStopWithEvenParity()
		{
			using (Barcode barcode = new Barcode(SymbologyType.Telepen))
			{
				barcode.Value = "AB";
				barcode.DrawCaption = false;
				barcode.DrawQuietZones = false;
				using (Bitmap image = (Bitmap)barcode.GetImage())
				{
					string text = "";
					int y = image.Height / 2, run = 0;
					bool dark = true;
					for (int x = 0; x < image.Width; x++)
					{
						bool pixel = image.GetPixel(x, y).GetBrightness() < 0.5f;
						if (pixel != dark)
						{
							text += run / 3;
							run = 0;
							dark = pixel;
						}
						run++;
					}
					text += run / 3;

					string bits = "";
					for (int i = 0; i < text.Length; i += 2)
					{
						string pair = text.Substring(i, 2);
						if (pair == "11") bits += "1";
						else if (pair == "31") bits += "00";
						else if (pair == "33") bits += "010";
						else if (pair == "13")
						{
							int close = text.IndexOf("13", i + 2);
							while ((close - i) % 2 != 0)
								close = text.IndexOf("13", close + 1);
							bits += "0" + new string('1', (close - i) / 2 + 1) + "0";
							i = close;
						}
					}

					Assert.Equal(5 * 8, bits.Length);
					string decoded = "";
					for (int c = 0; c < 5; c++)
					{
						int value = 0, ones = 0;
						for (int b = 0; b < 8; b++)
						{
							if (bits[c * 8 + b] == '1')
							{
								value |= 1 << b;
								ones++;
							}
						}
						Assert.Equal(0, ones % 2);
						decoded += (char)(value & 0x7F);
					}
					// start '_', "AB", check 127 - (65 + 66) % 127 = '{', stop 'z'
					Assert.Equal("_AB{z", decoded);
				}
			}
		}

		[Fact]
		public void IsbnDrawsItsNumberAsAdditionalCaptionUnlessTurnedOff()
		{
			using (Barcode barcode = new Barcode(SymbologyType.ISBN))
			{
				barcode.Value = "978-0-306-40615-7";
				Size captioned = barcode.GetMinimalSize();
				barcode.Options.ISBNAutoCaption = false;
				Size plain = barcode.GetMinimalSize();
				Assert.True(captioned.Height > plain.Height);
			}
		}

		[Fact]
		public void MadeUpRegistrationKeyStaysUnregistered()
		{
			using (Barcode barcode = new Barcode())
			{
				barcode.RegistrationName = "demo";
				barcode.RegistrationKey = "0123-4567-89AB-CDEF-0123";
				Assert.Equal("Unregistered", barcode.LicenseInfo.LicenseType);
			}
		}
	}
}
