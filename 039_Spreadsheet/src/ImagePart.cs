/*
 * Holds the bytes and the package path of one image stored under /xl/media. The constructor
 * chooses the source. When EmbeddedPicture is present, its bytes are used and the extension is
 * taken from its file name. Otherwise the Picture image is encoded by StyleConverter.ImageToBytes,
 * which supplies both the bytes and the extension. Either way the next image number is taken from
 * the shared PackageContext counter. WritePart stores the bytes as an uncompressed zip entry under
 * that path.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.OpenXML.IO;
using Bytescout.Spreadsheet.OpenXML.Parser;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.OpenXML.Utils;
using System;

/// <summary>
/// MSOffice 2007 specification.
/// </summary>
internal class ImagePart
{
	public const string NoNamespace = null;
	public const string ImageRelationshipType = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
	/// <summary>
	/// Format template: the number fills the file name and the extension follows a dot. The
	/// constructor replaces the template with the final path.
	/// </summary>
	private string _fileName_Image = @"/xl/media/{0:d}.{1}";
	private byte[] _data_Image = null;
	private System.Drawing.Imaging.ImageFormat _format = System.Drawing.Imaging.ImageFormat.Png;

	public ImagePart(PackageContext ids, PictureShape picture)
	{
		if (picture.EmbeddedPicture != null)
			_InitExternalImage(ids, picture);
		else
			_InitInternalImage(ids, picture);
	}

	public string PartName
	{
		get { return _fileName_Image; }
	}

	public void WritePart(ZipXmlWriter zip)
	{
		// The image goes in uncompressed, and the stored bytes are written exactly as held.
		zip.StartUncompressedEntry(PartName);
		zip.WriteRawBytes(_data_Image);
	}

	/// <summary>
	/// Initializes the external picture
	/// </summary>
	/// <param name="ids"></param>
	/// <param name="picture"></param>
	private void _InitExternalImage(PackageContext ids, PictureShape picture)
	{
		// Path.GetExtension returns the extension including its leading dot, or an empty string
		// when the file name has none.
		string imgExt = System.IO.Path.GetExtension(picture.EmbeddedPicture.FileName);
		_fileName_Image = string.Format(_fileName_Image, ++ids.next_id_Image, imgExt);

		_data_Image = (picture.EmbeddedPicture.Bits);
	}

	/// <summary>
	/// Initializes the internal GDI-image.
	/// </summary>
	/// <param name="ids"></param>
	/// <param name="picture"></param>
	private void _InitInternalImage(PackageContext ids, PictureShape picture)
	{
		System.Drawing.Image img = picture.Picture;

		string imgExt;
		// The converter fills both the extension and the byte array through out parameters.
		StyleConverter.ImageToBytes(img, out imgExt, out _data_Image);

		// Pre-increment: a counter at 2 gives this image the number 3.
		_fileName_Image = String.Format(_fileName_Image, ++ids.next_id_Image, imgExt);
	}
}
