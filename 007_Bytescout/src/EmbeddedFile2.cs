/*
 * Builds a file-attachment dictionary from a file path or from an open stream. The whole content
 * is read into memory and copied into a new PdfStream, which gets its length, an alias of the
 * name, an MD5 checksum, two date stamps and the size. The name is used for both Title and Text,
 * and the finished dictionary is stored through the inherited Dictionary property. The path
 * constructor takes its dates from the file's creation and last-write times, while the stream
 * constructor uses the current time for both.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class EmbeddedFile2 : PdfDictionary
{
	internal EmbeddedFile2(string path)
	{
		FileInfo fileInfo = new FileInfo(path);
		// The file stream is disposed once InitializeDataSource2 has copied its content.
		using (FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
		{
			InitializeDataSource2(fileStream, fileInfo.Name, fileInfo);
		}
	}

	internal EmbeddedFile2(Stream stream, string name)
	{
		InitializeDataSource2(stream, name);
	}

	private void InitializeDataSource2(Stream stream, string name, FileInfo fileInfo = null)
	{
		Text = name;
		Title = name;
		PdfDictionary2 fileDictionary = new PdfDictionary2();
		PdfStream pdfStream = new PdfStream();
		// The buffer is sized by the stream's full Length and filled from its current position.
		byte[] buffer = new byte[stream.Length];
		stream.Read(buffer, 0, buffer.Length);
		pdfStream.GetStream().Write(buffer, 0, buffer.Length);
		pdfStream.Dictionary.Set(StringLookup.agku("", 62288), new PdfNumber(buffer.Length));
		// The stream's name entry comes from AliasLookup applied to the file name.
		pdfStream.Dictionary.Set(StringLookup.agku("", 60271), new PdfName2(AliasLookup.ResolveAlias(name)));
		PdfDictionary2 parameters = new PdfDictionary2();
		MD5 md5 = MD5.Create();
		// The 16-byte MD5 digest is stored as a PdfString built with the true flag, unlike the two
		// date strings.
		byte[] checksum = md5.ComputeHash(buffer);
		parameters.Set(StringLookup.agku("", 58897), new PdfString(checksum, true));
		parameters.Set(StringLookup.agku("", 59802), new PdfString(Encoding.ASCII.GetBytes(TextHelper.FormatDateStamp((fileInfo == null) ? DateTime.Now : fileInfo.CreationTime)), false));
		parameters.Set(StringLookup.agku("", 60807), new PdfString(Encoding.ASCII.GetBytes(TextHelper.FormatDateStamp((fileInfo == null) ? DateTime.Now : fileInfo.LastWriteTime)), false));
		parameters.Set(StringLookup.agku("", 61307), new PdfNumber(buffer.Length));
		pdfStream.Dictionary.Set(StringLookup.agku("", 57385), parameters);
		fileDictionary.Set(StringLookup.agku("", 59192), pdfStream);
		Dictionary = fileDictionary;
	}
}
