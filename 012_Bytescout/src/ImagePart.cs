/*
 * Holds the bytes and package name of one picture so they can be written into the package. When
 * ShapeData is present, the constructor takes the stored bytes and the file extension; otherwise
 * it converts the Picture to PNG. Either way it increments the context's MergeCount and formats
 * that number into the name. WriteImage then stores the bytes as an uncompressed entry under that
 * name.
 */
using System.IO;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

/// <summary>
/// Represents an image part inside the document.
/// </summary>
internal class ImagePart
{
	#region Constants
	public const string UnsetPath = null;
	public const string ImageRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
	#endregion

	#region Member Variables

	private byte[] m_arImageData;
	/// <summary>
	/// This starts as a format string and the constructor replaces it with the formatted name, so
	/// each instance formats it exactly once.
	/// </summary>
	private string m_sImageFileName = Resources.MediaMediaFileNameFormat;
	private ImageFormat m_imgImageFormat = ImageFormat.Png;
	#endregion

	#region Constructors

	public ImagePart(PackageContext context, PictureShape shape)
	{
		if (shape.ShapeData != null)
		{
			ProcessRawPicture(context, shape);
		}
		else
		{
			ProcessStandardPicture(context, shape);
		}
	}
	#endregion

	#region Properties

	public string PartName
	{
		get
		{
			return m_sImageFileName;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Writes the image data as a package entry.
	/// </summary>
	/// <param name="writer"></param>
	public void WriteImage(ZipXmlWriter writer)
	{
		writer.StartUncompressedEntry(PartName);
		writer.WriteBytes(m_arImageData);
	}
	#endregion

	#region Private Methods

	private void ProcessStandardPicture(PackageContext context, PictureShape shape)
	{
		string imageExtension;
		XlsxStyleConverter.SaveImageAsPng(shape.Picture, out imageExtension, out m_arImageData);
		m_sImageFileName = string.Format(m_sImageFileName, ++context.MergeCount, imageExtension);
	}

	private void ProcessRawPicture(PackageContext context, PictureShape shape)
	{
		// Path.GetExtension keeps the leading dot, e.g. "photo.jpeg" gives ".jpeg", and that value
		// is what goes into the name.
		string targetName = Path.GetExtension(shape.ShapeData.FileName);
		m_sImageFileName = string.Format(m_sImageFileName, ++context.MergeCount, targetName);
		m_arImageData = shape.ShapeData.Data;
	}

	#endregion
}
