using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Bytescout.Zip
{
    /// <summary>
    /// A class for representing a zip file - that is, an archive of files and
    /// directories.
    /// </summary>
    /// <remarks>
    /// A ZipFile represents a zip archive, which can be read from a file,
    /// a stream or a byte array, and saved to a file or a stream.
    /// </remarks>
    public class ZipFile : IDisposable, IEnumerable
	{
		private bool _disposed;
		private string _comment;
		private DataSourceInfo _entries;
		private bool _memoryCacheOnRead = true;

		/// <summary> 
		/// Create an empty zip archive.
		/// </summary>
		/// <remarks>
		/// <para>
		/// If you use this constructor, call one of the Save overloads
		/// to write the archive.
		/// </para>
		/// </remarks>
		public ZipFile() {
			_entries = new DataSourceInfo();
		}

		/// <summary> 
		/// Constructor that reads a zip archive contained in a file.
		/// </summary>
		public ZipFile(string zipFileName) : this(zipFileName, true) { }

		/// <summary> 
		/// Constructor that reads a zip archive contained in a file, and
		/// specifies whether the zip content should be loaded into memory
		/// when reading.  
		/// </summary>
		/// <param name="memoryCache">true if the entire zip archive should
		/// be loaded into memory, false otherwise.</param>
		public ZipFile(string zipFileName, bool memoryCache) : this() {
			if (!File.Exists(zipFileName))
				throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 62339), 63308));

			_memoryCacheOnRead = memoryCache;
			using (Stream fs = File.OpenRead(zipFileName))
				Read(fs);
		}

		/// <summary> 
		/// Constructor that reads a zip archive from a stream.  This
		/// constructor reads Local File headers contained within the stream,
		/// and then the Central Directory directly after those Local
		/// File entries.
		/// </summary>
		public ZipFile(Stream s) : this(s, true) { }


		/// <summary> 
		/// Constructor that reads a zip archive from a stream, and optionally
		/// loads the entire content of the zip archive into memory.
		/// </summary>
		/// <param name="memoryCache">true if the entire zip archive should
		/// be loaded into memory, false otherwise.</param>
		public ZipFile(Stream s, bool memoryCache) : this() {
			if (!s.CanRead)
				throw new ArgumentException(StringDecoder.Decode(XorHelper.XorString("", 57702), 63207));

			if (s.Length == 0)
				throw new ArgumentException(StringDecoder.Decode(XorHelper.XorString("", 57702), 63207));

			_memoryCacheOnRead = memoryCache;

			Read(s);
		}

		/// <summary> 
		/// Creates a zip archive from a byte array.
		/// </summary>
		/// <remarks>
		/// <para> 
		/// A zip archive saved into a byte array can be read back into
		/// a <c>ZipFile</c> via this constructor.
		/// </para>
		/// </remarks>
		/// <param name="buffer">The byte array containing the zip archive.
		///  </param>
		public ZipFile(byte[] buffer) : this(buffer, true) { }

		/// <summary> 
		/// Creates a zip archive from a byte array, optionally loading the entire
		/// content into memory.
		/// </summary>
		/// <param name="memoryCache">true if the entire zip archive should
		/// be loaded into memory, false otherwise.</param>
		/// 
		///<param name="buffer">The byte array containing the zip archive.
		///</param>
		public ZipFile(byte[] buffer, bool memoryCache) : this() {
			if (buffer == null)
				throw new ArgumentException(StringDecoder.Decode(XorHelper.XorString("", 60183), 58355));

			if (buffer.Length == 0)
				throw new ArgumentException(StringDecoder.Decode(XorHelper.XorString("", 60183), 58355));

			_memoryCacheOnRead = memoryCache;

			using (Stream ms = new MemoryStream(buffer)) {
				Read(ms);
			}
		}


		/// <summary>
		/// A finalizer for the ZipFile class.
		/// </summary>
		~ZipFile() {
			Dispose(false);
		}


		/// <summary>
		/// Dispose the ZipFile.
		/// </summary>
		/// <remarks>
		/// This method is called when exiting a using block (C#) or Using block (VB).
		/// </remarks>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks the ZipFile as disposed.
		/// </summary>
		/// <param name="disposeManagedResources"> should always be true.
		/// </param>
		protected virtual void Dispose(bool disposeManagedResources) {
			if (!_disposed) {
				_disposed = true;
			}
		}


		#region GetEnumerator

		/// <summary>
		/// Provides an enumerator that walks through the items in the zip archive.
		/// </summary>
		/// <example> 
		/// 
		/// This example shows how you can extract the entire contents of a
		/// zip archive via enumeration.
		/// 
		/// <code>
		/// using (ZipFile zip = new ZipFile("Resources/ZipContentOfManyFiles.zip"))
		/// {
		///   foreach (ZipEntry e in zip)
		///   {
		///     e.ExtractTo("Resources/Extract", false);
		///   }
		/// }
		/// </code>
		///
		/// </example>
		///
		/// <returns>An IEnumerator, which can be used to walk the entries in the zip
		/// file.</returns>
		public IEnumerator GetEnumerator() {
			return _entries.GetEnumerator();
		}


		/// <summary>
		/// Provides an enumerator that walks through the entries contained in the 
		/// zip archive.
		/// </summary>
		IEnumerator
			IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Returns the number of entries in the ZipFile. 
		/// </summary>
		public int EntryCount { get { return _entries.Count; } }


		/// <summary>
		/// This is an integer indexer into the Zip File.
		/// </summary>
		/// <remarks>
		/// <para>
		/// If you have a ZipFile instance <c>zip</c>, you can do this:
		/// <code>
		/// ZipEntry e1= zip[0];
		/// ZipEntry e2= zip[1];
		/// </code>
		/// </para> 
		/// 
		/// </remarks>
		/// 
		/// <returns>the ZipEntry within the Zip file at the specified index</returns>
		public ZipEntry this[int index] {
			get {
				return _entries[index];
			}
		}


		/// <summary>
		/// The comment attached to the zip archive.
		/// </summary>
		/// <remarks>
		/// <para> 
		/// This property is referenced at Save time.  You can set it any
		/// time before saving.  When reading existing zip archives
		/// this property is set accordingly.
		/// </para>
		/// 
		/// </remarks>
		///
		/// <seealso cref="Bytescout.Zip.ZipEntry.Comment">ZipEntry.Comment</seealso>
		public string Comment {
			get {
				return _comment;
			}

			set {
				_comment = value;
			}
		}

		#endregion


		#region Add

		/// <summary>
		/// Adds an item, either a file or a directory, to a zip file archive.
		/// </summary>
		/// 
		/// <remarks>
		/// 
		/// <para>
		/// Calling this method is equivalent to calling <see
		/// cref="AddItem(string, string)"/> with the pathInArchive
		/// argument equal to null.
		/// </para>
		/// 
		/// </remarks>
		///
		/// <param name="fileOrFolderName">the name of the file or directory to add.</param>
		///
		/// <returns>The <c>ZipEntry</c> added to the archive.</returns>
		public ZipEntry AddItem(String fileOrFolderName) {
			return AddItem(fileOrFolderName, null);
		}


		/// <summary>
		/// Adds an item, either a file or a directory, to a zip file
		/// archive, explicitly specifying the directory path to be used in the
		/// archive.
		/// </summary>
		/// 
		/// <remarks>
		/// 
		/// <para> 
		/// The item is not written until one of the Save overloads is called.
		/// </para>
		/// 
		/// </remarks>
		/// <example>
		/// This example shows how to add a file to a zip, but using a
		/// different pathname for the file in the archive.
		/// 
		/// <code>
		/// using (ZipFile zip = new ZipFile())
		/// {
		///   zip.AddItem(inputFileName, @"images\flowers");
		///   zip.Save(outputFileName);
		/// }
		/// </code>
		/// </example>
		/// 
		/// <param name="fileOrFolderName">the name of the file or directory to add.</param>
		/// 
		/// <param name="pathInArchive">
		/// The path, inside the archive you want the item to be 
		/// added. This path may include directories.  
		/// </param>
		/// 
		/// <returns>The <c>ZipEntry</c> added to the archive.</returns>
		/// 
		public ZipEntry AddItem(String fileOrFolderName, String pathInArchive) {
			if (File.Exists(fileOrFolderName))
				return _addEntry(fileOrFolderName, pathInArchive);

			if (Directory.Exists(fileOrFolderName))
				return _addDirectory(fileOrFolderName, pathInArchive);

			// we throw here if the fileOrFolderName was not explicitly null
			if (fileOrFolderName != null)
				throw new Exception(String.Format(StringDecoder.Decode(XorHelper.XorString("", 59592), 59553), fileOrFolderName));

			return _addEntry(null, pathInArchive);
		}


		internal void AddEntry(ZipEntry newEntry) {
			_FixupFilenameIfNecessary(newEntry);
			_entries.Add(newEntry);
		}


		/// <summary>
		/// Adds a directory (and its subdirectories, if any) to the zip archive.
		/// </summary>
		/// 
		/// <param name="folderName">the name of the directory to add.</param>
		public void AddFolder(string folderName) {
			AddFolder(folderName, null);
		}


		/// <summary>
		/// Adds a directory (and it subdirectories, if any) to a zip file archive.
		/// </summary>
		/// 
		/// <remarks>
		/// 
		/// <para> 
		/// This method takes the given directory, and any files and child
		/// directories, and adds them recursively into the zip file.
		/// A directory that holds no files is added as a directory entry.
		/// </para>
		/// </remarks>
		///
		/// <param name="folderName">the name of the directory to add.</param>
		/// 
		/// <param name="pathInArchive">
		/// The path inside an archive at which to store the 
		/// added directory.
		/// </param>
		public void AddFolder(string folderName, string pathInArchive) {
			int i = 0;

			foreach (string f in Directory.GetFiles(folderName)) {
				_addEntry(f, pathInArchive);
				i++;
			}

			if (i == 0) // empty directory
				_addDirectory(folderName, pathInArchive);
			foreach (string dirname in Directory.GetDirectories(folderName)) {
				// get just the leafname
				string leafname = Path.GetFileName(dirname).ToString();
				AddFolder(dirname, pathInArchive == null ? null : Path.Combine(pathInArchive, leafname));
			}
		}



		/// <summary>
		/// Adds a file to the ZipFile.
		/// </summary>
		/// 
		///<param name="fileName"> The name of the file to add. It should refer to a file in the filesystem. The name of the file may
		///include a path. </param>
		/// <param name="pathInArchive">
		/// The path, inside the archive, that should be used for the entry added.
		/// </param>
		/// <returns>The entry added.</returns>
		private ZipEntry _addEntry(string fileName, string pathInArchive) {
			ZipEntry ze = new ZipEntry(fileName, pathInArchive, _memoryCacheOnRead);
			_FixupFilenameIfNecessary(ze);
			_entries.Add(ze);
			return ze;
		}


		private ZipEntry _addDirectory(string directoryName, string pathInArchive) {
			if (!directoryName.EndsWith(Path.DirectorySeparatorChar.ToString()))
				directoryName = directoryName + Path.DirectorySeparatorChar;

			var ze = new ZipEntry(directoryName, pathInArchive, _memoryCacheOnRead);
			ze.MarkAsDirectory();
			_FixupFilenameIfNecessary(ze);
			_entries.Add(ze);

			return ze;
		}


		#endregion


		#region IO

		/// <summary>
		/// Checks for an existing entry with the same name as the supplied ZipEntry.
		/// </summary>
		/// <remarks>
		/// A zip file cannot have two entries with the same name at 
		/// the same path.  If this is attempted, an exception is thrown. 
		/// </remarks>
		private void _FixupFilenameIfNecessary(ZipEntry entry) {
			foreach (ZipEntry e in _entries) {
				if (entry.FileName == e.FileName) {
					throw new Exception(String.Format(StringDecoder.Decode(XorHelper.XorString("", 58923), 60452), entry.FileName));
				}
			}
		}


		private void _WriteEntireZip64EndOfCentralDirectory(Stream s) {
			foreach (ZipEntry e in _entries)
				e.WriteLocalEntry(s);
			_WriteCentralDirectory(s);
		}

		/// <summary>
		/// Saves the zip archive to the named file, replacing any existing file.
		/// </summary>
		public void Save(string zipFileName) {
			Stream fs = new FileStream(zipFileName, FileMode.Create);
			_WriteEntireZip64EndOfCentralDirectory(fs);
			fs.Close();
			fs = null;
		}

		/// <summary>
		/// Saves the zip archive to the given writable stream.
		/// </summary>
		public void Save(Stream outStream) {
			if (!outStream.CanWrite)
				throw new ArgumentException(StringDecoder.Decode(XorHelper.XorString("", 59031), 59072));

			_WriteEntireZip64EndOfCentralDirectory(outStream);
		}

		private void _WriteCentralDirectory(Stream s) {
			long startOfCentralDirectory = s.Length;

			foreach (ZipEntry e in _entries)
				e.WriteCentralEntry(s);

			long endOfCentralDirectory = s.Length;
			_WriteEndOfCentralDirectory(s, startOfCentralDirectory, endOfCentralDirectory);
		}

		private void _WriteEndOfCentralDirectory(Stream s, long startOfCentralDirectory, long endOfCentralDirectory) {
			byte[] block = new byte[1024];
			int j = 0;

			block[j++] = 0x50;
			block[j++] = 0x4b;
			block[j++] = 5;
			block[j++] = 6;

			unchecked {
				block[j++] = 0x00;
				block[j++] = 0x00;
				block[j++] = 0x00;
				block[j++] = 0x00;
				block[j++] = (byte) (_entries.Count & 0x00FF);
				block[j++] = (byte) ((_entries.Count & 0xFF00) >> 8);
				block[j++] = (byte) (_entries.Count & 0x00FF);
				block[j++] = (byte) ((_entries.Count & 0xFF00) >> 8);

				int sizeOfCentralDirectory = (int) (endOfCentralDirectory - startOfCentralDirectory);

				block[j++] = (byte) (sizeOfCentralDirectory & 0x000000FF);
				block[j++] = (byte) ((sizeOfCentralDirectory & 0x0000FF00) >> 8);
				block[j++] = (byte) ((sizeOfCentralDirectory & 0x00FF0000) >> 16);
				block[j++] = (byte) ((sizeOfCentralDirectory & 0xFF000000) >> 24);

				int ofs = (int) startOfCentralDirectory;
				block[j++] = (byte) (ofs & 0x000000FF);
				block[j++] = (byte) ((ofs & 0x0000FF00) >> 8);
				block[j++] = (byte) ((ofs & 0x00FF0000) >> 16);
				block[j++] = (byte) ((ofs & 0xFF000000) >> 24);
			}

			if ((_comment == null) || (_comment.Length == 0)) {
				unchecked {
					block[j++] = 0;
					block[j++] = 0;
				}
			} else {
				unchecked {
					var commentLength = (short) _comment.Length;

					// the size of our buffer defines the max length of the comment we can write
					if (commentLength + j + 2 > block.Length)
						commentLength = (short) (block.Length - j - 2);

					block[j++] = (byte) (commentLength & 0x00FF);
					block[j++] = (byte) ((commentLength & 0xFF00) >> 8);

					char[] commentBytes = _comment.ToCharArray();

					int k = 0;
					for(k =0 ; k < commentLength; k++) {
						if (j + k >= block.Length)
							break;
						block[j + k] = System.BitConverter.GetBytes(commentBytes[k])[0];
					}

					j = j + k;
				}
			}

			s.Write(block, 0, j);
		}

		private void Read(Stream s) {
			ZipEntry e;
			while ((e = ZipEntry.ReadLocalEntry(s, _memoryCacheOnRead)) != null) {
				_entries.Add(e);
			}

			// Copy the comment and directory flag of each central directory entry
			ZipEntry dirEntry;
			while ((dirEntry = ZipEntry.ReadCentralEntry(s, _memoryCacheOnRead)) != null) {
				foreach (ZipEntry entry in _entries) {
					if (entry.FileName == dirEntry.FileName) {
						entry.Comment = dirEntry.Comment;
						if (dirEntry.IsDirectory)
							entry.MarkAsDirectory();
						break;
					}
				}
			}

			_ReadCentralDirectoryFooter(s);
		}

		private void _ReadCentralDirectoryFooter(Stream s) {

			int precedingSignature = DosStreamHelper.ReadLittleEndianInt32(s);

			if (precedingSignature != 0x06054b50) {
				s.Seek(-4, SeekOrigin.Current);
				throw new Exception(String.Format(StringDecoder.Decode(XorHelper.XorString("", 62632), 62287), precedingSignature, s.Position));
			}

			byte[] block = new byte[16];
			s.Read(block, 0, block.Length);

			_readThisComment(s);
		}
		private void _readThisComment(Stream s) {
			byte[] block = new byte[2];
			int n = s.Read(block, 0, block.Length);

			short commentLength = (short)(block[0] + block[1]*256);

			if (commentLength > 0) {
				block = new byte[commentLength];
				s.Read(block, 0, block.Length);

				_comment = DosStreamHelper.BytesToString(block, 0, block.Length);
			}
		}
		#endregion

		#region Extract
		/// <summary>
		/// Extracts all of the items in the zip archive, to the specified path in the filesystem.
		/// If an extracted file or directory exists, the existing file or directory is not overwritten.
		/// </summary>
		///
		/// <param name="path">A string representation of the path to use when extracting entries.
		/// The path may relative or fully-qualified.
		/// </param>
		public void Extract(string path) { Extract(path, false); }


		/// <summary>
		/// Extracts all of the items in the zip archive, to the specified path in the filesystem,
		/// specifying whether extracted entries should overwrite existing files.
		/// </summary>
		///
		/// <param name="path">A string representation of the path to use when extracting entries.
		/// The path may relative or fully-qualified.
		/// </param>
		/// <param name="overwriteExisting">true if the caller wants to extract an entry and overwrite any existing file or directory of the same name.</param>
		public void Extract(string path, bool overwriteExisting) {
			foreach (ZipEntry e in _entries)
				e.ExtractTo(path, overwriteExisting);
		}
		#endregion
	}

}
