namespace ByteScout.TextRecognition
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Constants (and some functions) to be used in COM (Classic ASP, PHP, Python and so on).
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ComHelpers
	{
		private readonly TextRecognizer _textRecognizer;

		internal TextRecognizer Recognizer => _textRecognizer;

		internal ComHelpers(TextRecognizer textRecognizer)
		{
			_textRecognizer = textRecognizer;
		}

		/// <summary>
		/// Gets the AreaRotation.Rotate180FlipXY value.
		/// </summary>
		public int AreaRotation_Rotate180FlipXY => (int)AreaRotation.Rotate180FlipXY;

		/// <summary>
		/// Gets the AreaRotation.RotateNoneFlipNone value.
		/// </summary>
		public int AreaRotation_RotateNoneFlipNone => (int)AreaRotation.RotateNoneFlipNone;

		/// <summary>
		/// Gets the AreaRotation.Rotate270FlipXY value.
		/// </summary>
		public int AreaRotation_Rotate270FlipXY => (int)AreaRotation.Rotate270FlipXY;

		/// <summary>
		/// Gets the AreaRotation.Rotate90FlipNone value.
		/// </summary>
		public int AreaRotation_Rotate90FlipNone => (int)AreaRotation.Rotate90FlipNone;

		/// <summary>
		/// Gets the AreaRotation.Rotate180FlipNone value.
		/// </summary>
		public int AreaRotation_Rotate180FlipNone => (int)AreaRotation.Rotate180FlipNone;

		/// <summary>
		/// Gets the AreaRotation.RotateNoneFlipXY value.
		/// </summary>
		public int AreaRotation_RotateNoneFlipXY => (int)AreaRotation.RotateNoneFlipXY;

		/// <summary>
		/// Gets the AreaRotation.Rotate270FlipNone value.
		/// </summary>
		public int AreaRotation_Rotate270FlipNone => (int)AreaRotation.Rotate270FlipNone;

		/// <summary>
		/// Gets the AreaRotation.Rotate90FlipXY value.
		/// </summary>
		public int AreaRotation_Rotate90FlipXY => (int)AreaRotation.Rotate90FlipXY;

		/// <summary>
		/// Gets the AreaRotation.Rotate180FlipY value.
		/// </summary>
		public int AreaRotation_Rotate180FlipY => (int)AreaRotation.Rotate180FlipY;

		/// <summary>
		/// Gets the AreaRotation.RotateNoneFlipX value.
		/// </summary>
		public int AreaRotation_RotateNoneFlipX => (int)AreaRotation.RotateNoneFlipX;

		/// <summary>
		/// Gets the AreaRotation.Rotate270FlipY value.
		/// </summary>
		public int AreaRotation_Rotate270FlipY => (int)AreaRotation.Rotate270FlipY;

		/// <summary>
		/// Gets the AreaRotation.Rotate90FlipX value.
		/// </summary>
		public int AreaRotation_Rotate90FlipX => (int)AreaRotation.Rotate90FlipX;

		/// <summary>
		/// Gets the AreaRotation.Rotate180FlipX value.
		/// </summary>
		public int AreaRotation_Rotate180FlipX => (int)AreaRotation.Rotate180FlipX;

		/// <summary>
		/// Gets the AreaRotation.RotateNoneFlipY value.
		/// </summary>
		public int AreaRotation_RotateNoneFlipY => (int)AreaRotation.RotateNoneFlipY;

		/// <summary>
		/// Gets the AreaRotation.Rotate270FlipX value.
		/// </summary>
		public int AreaRotation_Rotate270FlipX => (int)AreaRotation.Rotate270FlipX;

		/// <summary>
		/// Gets the AreaRotation.Rotate90FlipY value.
		/// </summary>
		public int AreaRotation_Rotate90FlipY => (int)AreaRotation.Rotate90FlipY;


		/// <summary>
		/// Gets the OCRObjectType.Paragraph value.
		/// </summary>
		public int OCRObjectType_Paragraph => (int)OCRObjectType.Paragraph;

		/// <summary>
		/// Gets the OCRObjectType.Block value.
		/// </summary>
		public int OCRObjectType_Block => (int)OCRObjectType.Block;

		/// <summary>
		/// Gets the OCRObjectType.Line value.
		/// </summary>
		public int OCRObjectType_Line => (int)OCRObjectType.Line;

		/// <summary>
		/// Gets the OCRObjectType.Word value.
		/// </summary>
		public int OCRObjectType_Word => (int)OCRObjectType.Word;

		/// <summary>
		/// Gets the OCRObjectType.Symbol value.
		/// </summary>
		public int OCRObjectType_Symbol => (int)OCRObjectType.Symbol;

		/// <summary>
		/// Gets the OCRProposedContentType.Auto value.
		/// </summary>
		public int OCRProposedContentType_Auto => (int)OCRProposedContentType.Auto;

		/// <summary>
		/// Gets the OCRProposedContentType.SingleBlock value.
		/// </summary>
		public int OCRProposedContentType_SingleBlock => (int)OCRProposedContentType.SingleBlock;

		/// <summary>
		/// Gets the OCRProposedContentType.SingleLine value.
		/// </summary>
		public int OCRProposedContentType_SingleLine => (int)OCRProposedContentType.SingleLine;

		/// <summary>
		/// Gets the OCRProposedContentType.SingleWord value.
		/// </summary>
		public int OCRProposedContentType_SingleWord => (int)OCRProposedContentType.SingleWord;

		/// <summary>
		/// Gets the OCRProposedContentType.SingleCharacter value.
		/// </summary>
		public int OCRProposedContentType_SingleCharacter => (int)OCRProposedContentType.SingleCharacter;
	}
}
