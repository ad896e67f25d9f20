using System.Drawing;
using Bytescout.BarCode;
using Xunit;
using ZXing;

namespace BarCode.Tests
{
	/// <summary>
	/// Each symbology a reader knows: encode a value, read the image back.
	/// </summary>
	public class EncoderTests
	{
		private static Result Render(SymbologyType symbology, string value, bool addChecksum = false)
		{
			using (Barcode barcode = new Barcode(symbology))
			{
				barcode.Value = value;
				barcode.AddChecksum = addChecksum;
				using (Image image = barcode.GetImage())
					return Decoder.Decode(image);
			}
		}

		[Theory]
		[InlineData(SymbologyType.EAN13, "590123412345", BarcodeFormat.EAN_13, "5901234123457")]
		[InlineData(SymbologyType.EAN8, "9638507", BarcodeFormat.EAN_8, "96385074")]
		[InlineData(SymbologyType.UPCA, "03600029145", BarcodeFormat.UPC_A, "036000291452")]
		[InlineData(SymbologyType.UPCE, "0123456", BarcodeFormat.UPC_E, "01234565")]
		[InlineData(SymbologyType.ISBN, "978-0-306-40615", BarcodeFormat.EAN_13, "9780306406157")]
		[InlineData(SymbologyType.ITF14, "1540014128876", BarcodeFormat.ITF, "15400141288763")]
		[InlineData(SymbologyType.Codabar, "123456", BarcodeFormat.CODABAR, "123456")]
		[InlineData(SymbologyType.PZN, "123456", BarcodeFormat.CODE_39, "-01234562")]
		[InlineData(SymbologyType.DeutschePostIdentcode, "56310243031", BarcodeFormat.ITF, "563102430313")]
		[InlineData(SymbologyType.Code93, "CODE 93", BarcodeFormat.CODE_93, "CODE 93")]
		[InlineData(SymbologyType.MSI, "1234567", BarcodeFormat.MSI, "12345674")]
		[InlineData(SymbologyType.QRCode, "Hello, world", BarcodeFormat.QR_CODE, "Hello, world")]
		[InlineData(SymbologyType.DataMatrix, "Hello, world", BarcodeFormat.DATA_MATRIX, "Hello, world")]
		[InlineData(SymbologyType.Aztec, "Hello, world", BarcodeFormat.AZTEC, "Hello, world")]
		[InlineData(SymbologyType.PDF417, "Hello, world", BarcodeFormat.PDF_417, "Hello, world")]
		[InlineData(SymbologyType.GS1_DataBar_Omnidirectional, "(01)00012345678905", BarcodeFormat.RSS_14, "00012345678905")]
		[InlineData(SymbologyType.GS1_DataBar_Expanded_Stacked, "(01)98898765432106(3202)012345(10)ABC-12/x", BarcodeFormat.RSS_EXPANDED, "(01)98898765432106(3202)012345(10)ABC-12/x")]
		public void EncodesWhatAReaderReads(SymbologyType symbology, string value, BarcodeFormat format, string expected)
		{
			Result result = Render(symbology, value, symbology == SymbologyType.MSI);
			Assert.NotNull(result);
			Assert.Equal(format, result.BarcodeFormat);
			Assert.Equal(expected, result.Text);
		}
	}
}
