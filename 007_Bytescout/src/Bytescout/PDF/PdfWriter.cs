/*
 * Serializes the cross-reference builder's objects as a classic PDF: header, numbered objects,
 * xref table, trailer, then startxref. Each object's byte position is stored on its entry so the
 * xref table can list it, and the xref start is kept for the startxref line. When a linearized
 * page is set and Document is given, the array written for that entry is patched in place
 * afterwards, so the stream must be seekable.
 */
using System.Globalization;
using System.IO;
using System.Text;

namespace Bytescout.PDF
{
	internal class PdfWriter
	{
		private readonly CrossRefBuilder crossRef;

		private long startXref;

		private readonly Compression compression;

		private int[] linearizationValues;

		internal ProfileDocument Document;

		private int linearizedPage = -1;

		private int linearizationArrayOffset = -1;

		public int LinearizedPageNumber
		{
			get
			{
				return linearizedPage;
			}
			set
			{
				linearizedPage = value;
			}
		}

		public PdfWriter(CrossRefBuilder builder, Compression compression)
		{
			crossRef = builder;
			this.compression = compression;
		}

		public void Save(string path)
		{
			EnsureDirectory(path);
			// FileMode.Create replaces any existing file at path.
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				WriteDocument(fileStream);
			}
		}

		public void WriteDocument(Stream stream)
		{
			string header = "%PDF-1.2";
			byte[] bytes = Encoding.Default.GetBytes(header);
			stream.Write(bytes, 0, header.Length);
			PdfDictionary2 trailer = crossRef.BuildTrailer();
			WriteObjects(stream);
			WriteCrossRefTable(stream);
			WriteTrailer(stream, trailer);
			WriteStartXref(stream);
			int count = crossRef.Entries.Count;
			// After writing, every entry except entry 0 has its Index set to -1.
			for (int i = 1; i < count; i++)
			{
				crossRef.Entries[i].Value.Index = -1;
			}
			if (linearizedPage <= 0 || Document == null)
			{
				return;
			}
			// Slot 3 becomes the byte count from the position in slot 2 to the end. The array is
			// rewritten at its recorded offset as '[', space-separated invariant-culture numbers,
			// and ']', over the bytes already there.
			linearizationValues[3] = (int)(stream.Length - linearizationValues[2]);
			stream.Position = linearizationArrayOffset;
			stream.WriteByte(91);
			for (int i = 0; i < linearizationValues.Length; i++)
			{
				string value = linearizationValues[i].ToString(CultureInfo.InvariantCulture);
				for (int j = 0; j < value.Length; j++)
				{
					stream.WriteByte((byte)value[j]);
				}
				stream.WriteByte(32);
			}
			stream.WriteByte(93);
			ObjectStreamDecoder decoder = new ObjectStreamDecoder(stream, linearizationValues, Document);
			decoder.Decode();
		}

		private void EnsureDirectory(string path)
		{
			// Only '\' counts as a separator; a path with none, or starting with one, creates no
			// directory.
			int index = path.LastIndexOf('\\');
			if (index == -1)
			{
				return;
			}
			string directory = path.Substring(0, index);
			if (directory == "")
			{
				return;
			}
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
		}

		private void WriteObjects(Stream stream)
		{
			int count = crossRef.Entries.Count;
			byte[] endObject = Encoding.ASCII.GetBytes("endobj" + "\n");
			WriteContext context = default(WriteContext);
			context.output = stream;
			context.RawKeys = false;
			context.streamBuffer = new MemoryStream(4096);
			context.stringBuffer = new MemoryStream(1024);
			context.compression = compression;
			context.encryptor = crossRef.Security;
			// With security set, the last entry is kept out of the loop and written afterwards
			// with no encryptor and raw keys.
			if (crossRef.Security != null)
			{
				count--;
			}
			for (int i = 1; i < count; i++)
			{
				ObjectEntry entry = crossRef.Entries[i];
				// The position before the "N 0 obj" line becomes this object's xref offset.
				entry.StreamNumber = (int)stream.Position;
				string s = i.ToString() + " 0 obj" + "\n";
				stream.Write(Encoding.ASCII.GetBytes(s), 0, s.Length);
				context.objectNumber = i;
				if (entry.Value.Index == linearizedPage)
				{
					// Returns where this entry's array was written and its values, which
					// WriteDocument later patches.
					linearizationArrayOffset = EncryptDictionaryBase.WriteDictionary(context, entry.Value as PdfDictionary2, out linearizationValues);
				}
				else
				{
					entry.Value.Subscribe(context);
				}
				stream.Write(endObject, 0, endObject.Length);
			}
			if (crossRef.Security != null)
			{
				context.encryptor = null;
				context.RawKeys = true;
				ObjectEntry entry = crossRef.Entries[count];
				entry.StreamNumber = (int)stream.Position;
				string s = count.ToString() + " 0 obj" + "\n";
				stream.Write(Encoding.ASCII.GetBytes(s), 0, s.Length);
				entry.Value.Subscribe(context);
				stream.Write(endObject, 0, endObject.Length);
			}
			context.streamBuffer.Dispose();
			context.stringBuffer.Dispose();
		}

		private void WriteCrossRefTable(Stream stream)
		{
			startXref = stream.Position;
			// One subsection from object 0 covering every entry. Each line holds a 10-digit
			// offset, space, 5-digit generation, space, 'n' or 'f', and CR LF: 20 bytes, as PDF
			// requires.
			string s = "xref" + "\n" + "0 " + crossRef.Entries.Count.ToString() + " " + "\n";
			byte[] bytes = Encoding.ASCII.GetBytes(s);
			stream.Write(bytes, 0, s.Length);
			int count = crossRef.Entries.Count;
			byte[] offset = new byte[10];
			byte[] generation = new byte[5];
			for (int i = 0; i < count; i++)
			{
				FormatOffset(crossRef.Entries[i].StreamNumber, offset);
				stream.Write(offset, 0, offset.Length);
				stream.WriteByte(32);
				FormatGeneration(crossRef.Entries[i].StreamIndex, generation);
				stream.Write(generation, 0, generation.Length);
				stream.WriteByte(32);
				// Entry 0 is marked free ('f'); all others are marked in use ('n').
				if (i != 0)
				{
					stream.WriteByte(110);
				}
				else
				{
					stream.WriteByte(102);
				}
				stream.WriteByte(13);
				stream.WriteByte(10);
			}
		}

		private void WriteTrailer(Stream stream, PdfDictionary2 trailer)
		{
			string s = "trailer" + "\n";
			byte[] bytes = Encoding.ASCII.GetBytes(s);
			stream.Write(bytes, 0, s.Length);
			WriteContext context = new WriteContext(stream);
			context.RawKeys = false;
			trailer.Subscribe(context);
			stream.Write(Encoding.ASCII.GetBytes(StringLookup.agku("", 62935)), 0, 1);
		}

		private void WriteStartXref(Stream stream)
		{
			string s = "startxref" + "\n" + startXref.ToString() + "\n" + "%%EOF" + "\n";
			stream.Write(Encoding.ASCII.GetBytes(s), 0, s.Length);
		}

		/// <summary>
		/// Fills the buffer right to left with zero padding, so 1234 becomes "0000001234".
		/// </summary>
		private void FormatOffset(long value, byte[] buffer)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] = (byte)(value % 10 + 48);
				value /= 10;
			}
		}

		private void FormatGeneration(int value, byte[] buffer)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] = (byte)(value % 10 + 48);
				value /= 10;
			}
		}
	}
}
