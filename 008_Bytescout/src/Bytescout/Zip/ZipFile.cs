/*
 * Keeps a list of zip entries in memory, filled either by parsing an existing archive or by adding
 * files and folders from disk, and then saved or extracted. Reading takes local entry records
 * until none is returned, copies comment and directory flags from the central records onto entries
 * with the same file name, and then parses the end record and the archive comment. Writing puts
 * out every local record, then every central record, then an end record whose size and offset come
 * from the stream lengths measured around the central block. Each add path rejects a file name
 * that is already in the list.
 */
namespace Bytescout.Zip
{
	using System;
	using System.IO;
	using System.Collections;

	public class ZipFile : IEnumerable, IDisposable
	{
		private bool disposed = false;

		private string comment = null;

		/// <summary>
		/// Entries are written in list order, so insertion order fixes the order of records in a
		/// saved archive.
		/// </summary>
		private DataSourceInfo entries;

		public ZipFile() : base() {
			entries = new DataSourceInfo();
		}

		/// <summary>
		/// Throws if the path is not an existing file; the file stream is closed as soon as parsing
		/// returns.
		/// </summary>
		public ZipFile(string zipFileName) : this()  {
			if(!File.Exists(zipFileName))
			{
				throw new Exception(cvf.arln(@"", 62399));
			}

			using(System.IO.Stream stream = File.OpenRead(zipFileName))
			{
				ReadArchive(stream);
			}
		}

		/// <summary>
		/// Needs a readable stream with a nonzero Length; parsing starts at the current position,
		/// and the stream is left open for the caller.
		/// </summary>
		public ZipFile(System.IO.Stream s) : this()  {
			if(!s.CanRead || s.Length <= 0)
			{
				throw new ArgumentException(cvf.arln(@"", 63422));
			}

			ReadArchive(s);
		}

		public ZipFile(byte[] buffer) : this()  {
			if(buffer == null || buffer.Length <= 0)
			{
				throw new ArgumentException(cvf.arln(@"", 62787));
			}

			using(System.IO.Stream s = new System.IO.MemoryStream(buffer))
			{
				ReadArchive(s);
			}
		}

		~ZipFile()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only sets the flag; this method releases nothing else.
		/// </summary>
		protected virtual void Dispose(bool disposeManagedResources)
		{
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public int EntryCount
		{
			get  {
				return this.entries.Count;
			}
		}

		public ZipEntry this[int index]
		{
			get  {
				return this.entries[index];
			}
		}

		public string Comment
		{
			get  {
				return this.comment;
			}
			set  {
				this.comment = value;
			}
		}

		public ZipEntry AddItem(string fileOrFolderName)
		{
			return this.AddItem(fileOrFolderName, null);
		}

		/// <summary>
		/// A path is tried first as a file, then as a directory; a non-null path that is neither
		/// throws, while null makes a file entry with no source file.
		/// </summary>
		public ZipEntry AddItem(string fileOrFolderName, string pathInArchive)
		{
			if (File.Exists(fileOrFolderName))
			{
				return AddFileEntry(fileOrFolderName, pathInArchive);
			}
			else
			{
				if (Directory.Exists(fileOrFolderName))
				{
					return AddFolderEntry(fileOrFolderName, pathInArchive);
				}
				else
				{
					if (fileOrFolderName != null)
					{
						throw new Exception(string.Format(cvf.arln(@"", 57737), fileOrFolderName));
					}
					else
					{
						return this.AddFileEntry(null, pathInArchive);
					}
				}
			}
		}

		internal void AddEntry(ZipEntry entry)
		{
			this.CheckDuplicate(entry);
			this.entries.Add(entry);
		}

		public void AddFolder(string folderName)
		{
			this.AddFolder(folderName, null);
		}

		public void AddFolder(string folderName, string pathInArchive)
		{
			int dirItemCount = 0;
			foreach (string fileToAdd in System.IO.Directory.GetFiles(folderName))
			{
				this.AddFileEntry(fileToAdd, pathInArchive);
				dirItemCount++;
			}

			// A folder with no files directly inside gets its own directory entry, so empty
			// folders are kept; a folder holding only subfolders also gets one.
			if (dirItemCount == 0)
			{
				this.AddFolderEntry(folderName, pathInArchive);
			}

			foreach (string dir in System.IO.Directory.GetDirectories(folderName))
			{
				string dirName = System.IO.Path.GetFileName(dir).ToString();
				// Under pathInArchive "docs", subfolder "img" becomes "docs\img" on Windows; a
				// null pathInArchive is passed down as null.
				this.AddFolder(dir, pathInArchive == null ? null : Path.Combine(pathInArchive, dirName));
			}
		}

		private ZipEntry AddFileEntry(string fileName, string pathInArchive)
		{
			ZipEntry entry = new ZipEntry(fileName, pathInArchive);

			ZipEntry entryToAdd = entry;
			CheckDuplicate(entryToAdd);
			this.entries.Add(entry);

			return entry;
		}

		private ZipEntry AddFolderEntry(string folderName, string pathInArchive)
		{
			// Adds one backslash when it is missing, so "C:\data" becomes "C:\data\"; a null name
			// throws here.
			while (true)
			{
				if (folderName.EndsWith("\\"))
				{
					break;
				}

				folderName = folderName + "\\";
			}
			ZipEntry folder = new ZipEntry(folderName, pathInArchive);

			folder.MarkAsDirectory();
			CheckDuplicate(folder);
			this.entries.Add(folder);

			return folder;
		}

		/// <summary>
		/// Exact, case-sensitive FileName comparison over the whole list, so adding n entries costs
		/// about n² comparisons.
		/// </summary>
		private void CheckDuplicate(ZipEntry entry)
		{
			foreach (ZipEntry item in this.entries)
			{
				if (entry.FileName == item.FileName)
				{
					throw new Exception(string.Format(cvf.arln(@"", 61875), entry.FileName));
				}
			}
		}

		private void WriteArchive(System.IO.Stream s)
		{
			foreach (ZipEntry entry in this.entries)
			{
				entry.WriteLocalEntry(s);
			}
			this.WriteCentralDirectory(s);
		}
		public void Save(string zipFileName)
		{
			// FileMode.Create truncates any existing file, and the finally block closes it even
			// when writing throws.
			System.IO.Stream s = new FileStream(zipFileName, FileMode.Create);
			try
			{
				this.WriteArchive(s);
			}
			finally
			{
				s.Close();
				s = null;
			}
		}
		public void Save(System.IO.Stream outStream)
		{
			if (!outStream.CanWrite)
			{
				throw new ArgumentException(cvf.arln(@"", 62329));
			}
			// The caller keeps ownership of outStream, which is not closed here.
			this.WriteArchive(outStream);
		}
		private void WriteCentralDirectory(System.IO.Stream s)
		{
			// Offsets come from s.Length, so they match archive offsets only when the archive
			// starts at position zero of an otherwise empty stream.
			long stream1Pos = s.Length;
			foreach (ZipEntry entry in this.entries)
			{
				entry.WriteCentralEntry(s);
			}
			long stream2Pos = s.Length;
			this.WriteEndOfCentralDirectory(s, stream1Pos, stream2Pos);
		}
		private void WriteEndOfCentralDirectory(System.IO.Stream s, long entryStartPos, long cdStart)
		{
			int bufferSize = 1024;
			byte[] buffer = new byte[bufferSize];
			int i = 0;

			// Signature bytes, then two zero 16-bit disk numbers; read back as a little-endian
			// Int32 they give 101010256, the value ReadEndOfCentralDirectory checks.
			buffer[i++] = 80;
			buffer[i++] = 75;
			buffer[i++] = 5;
			buffer[i++] = 6;
			buffer[i++] = 0;
			buffer[i++] = 0;
			buffer[i++] = 0;
			buffer[i++] = 0;

			// The low 16 bits of the entry count are written twice, as this-disk and total counts;
			// 300 entries gives 0x2C, 0x01.
			buffer[i++] = (byte)(this.entries.Count & 0xFF);
			buffer[i++] = (byte)((this.entries.Count & 0xFF00) >> 8);
			buffer[i++] = (byte)(this.entries.Count & 0xFF);
			buffer[i++] = (byte)((this.entries.Count & 0xFF00) >> 8);

			// The first argument is the length before the central records and the second the
			// length after, so their difference is the central block size and the first is its
			// offset.
			int sz = (int)(cdStart - entryStartPos);
			buffer[i++] = (byte)(sz & 0x000000FF);
			buffer[i++] = (byte)((sz & 0x0000FF00) >> 8);
			buffer[i++] = (byte)((sz & 0x00FF0000) >> 16);
			buffer[i++] = (byte)((sz & 0xFF000000) >> 24);

			int start = (int)entryStartPos;
			buffer[i++] = (byte)(start & 0x000000FF);
			buffer[i++] = (byte)((start & 0x0000FF00) >> 8);
			buffer[i++] = (byte)((start & 0x00FF0000) >> 16);
			buffer[i++] = (byte)((start & 0xFF000000) >> 24);

			if (this.comment == null || this.comment.Length == 0)
			{
				buffer[i++] = 0; // zero-length comment
				buffer[i++] = 0;
			}
			else
			{
				short clen = (short)this.comment.Length;
				// At this point i is 20, so a comment longer than 1002 characters is cut to 1002
				// to fit the 1024-byte buffer.
				if (clen + i + 2 > buffer.Length)
				{
					clen = (short)(buffer.Length - i - 2); // hard limit on comment
				}
				buffer[i++] = (byte)(clen & 0x00FF);
				buffer[i++] = (byte)((clen & 0xFF00) >> 8);
				char[] chars = this.comment.ToCharArray();
				int j = 0;
				for (j = 0; j < clen; j++)
				{
					if (i + j >= buffer.Length)
					{
						break;
					}
					// Keeps only the first byte BitConverter gives for each char, its low byte on
					// little-endian platforms.
					buffer[i + j] = BitConverter.GetBytes(chars[j])[0];
				}
				i = i + j;
			}

			s.Write(buffer, 0, i);
		}

		private void ReadArchive(System.IO.Stream s)
		{
			ZipEntry e;
			while (true)
			{
				if ((e = ZipEntry.ReadLocalEntry(s)) == null)
				{
					break;
				}
				this.entries.Add(e);
			}

			ZipEntry e1;
			// Central records are matched to local entries by file name; a central record with no
			// match is ignored.
			while ((e1 = ZipEntry.ReadCentralEntry(s)) != null)
			{
				foreach (ZipEntry e2 in this.entries)
				{
					if (e1.FileName == e2.FileName)
					{
						e2.Comment = e1.Comment;

						if (e1.IsDirectory)
						{
							e2.MarkAsDirectory();
						}
						break;
					}
				}
			}

			this.ReadEndOfCentralDirectory(s);
		}

		private void ReadEndOfCentralDirectory(System.IO.Stream s)
		{
			int b = DosStreamHelper.ReadLittleEndianInt32(s);

			if (b != 101010256L)
			{
				// Moves back over the four bytes so the exception reports the position where the
				// mismatch starts.
				s.Seek(-4, SeekOrigin.Current);
				throw new Exception(string.Format(cvf.arln(@"", 60052), b, s.Position));
			}

			// Skips the 16 bytes of disk numbers, entry counts, central size and offset; none are
			// checked against the entries read.
			byte[] buf = new byte[16];
			s.Read(buf, 0, buf.Length);
			this.ReadArchiveComment(s);
		}

		private void ReadArchiveComment(System.IO.Stream s)
		{
			byte[] buffer = new byte[2];
			s.Read(buffer, 0, buffer.Length);
			// A little-endian 16-bit length; when it is zero the comment field stays null.
			short commentLength = (short)(buffer[0] + buffer[1] * 256);
			if (commentLength > 0)
			{
				buffer = new byte[(int)commentLength];
				s.Read(buffer, 0, buffer.Length);
				this.comment = DosStreamHelper.BytesToString(buffer, 0, buffer.Length);
			}
		}
		public void Extract(string path)
		{
			this.Extract(path, false);
		}
		public void Extract(string path, bool overwriteExisting)
		{
			// Entries are extracted in list order, each one deciding overwrites from the same
			// flag.
			foreach (ZipEntry e in this.entries)
			{
				e.ExtractTo(path, overwriteExisting);
			}
		}
	}
}
