using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Bytescout.Zip
{
    /// <summary>
    /// One file or directory of a zip archive: read from local and central directory headers,
    /// written back as a local header with its (deflated or stored) data and a central
    /// directory record. The content is held in memory.
    /// </summary>
    public class ZipEntry
    {
        private string _fileName;
        private string _comment;
        private bool _isDirectory;
        private bool _saveUncompressed;
        private MemoryStream _content = new MemoryStream();
        private DateTime _lastModified = DateTime.Now;
        private uint _crc;
        private int _compressedSize;
        private int _uncompressedSize;
        private short _method;
        private long _localHeaderOffset;

        private ZipEntry()
        {
        }

        internal ZipEntry(string fileName, string pathInArchive, bool memoryCache)
        {
            string name = fileName == null ? null : Path.GetFileName(fileName.TrimEnd('\\', '/'));
            if (pathInArchive == null)
                _fileName = name;
            else if (name == null)
                _fileName = pathInArchive;
            else
                _fileName = pathInArchive.TrimEnd('\\', '/') + "/" + name;
            _fileName = (_fileName ?? String.Empty).Replace('\\', '/');
            if (fileName != null && File.Exists(fileName))
            {
                byte[] data = File.ReadAllBytes(fileName);
                _content.Write(data, 0, data.Length);
                _lastModified = File.GetLastWriteTime(fileName);
            }
        }

        /// <summary>Name of the entry inside the archive, with "/" separators.</summary>
        public string FileName
        {
            get { return _fileName; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        public bool IsDirectory
        {
            get { return _isDirectory; }
        }

        /// <summary>When true the entry is stored, not deflated.</summary>
        public bool SaveUncompressed
        {
            get { return _saveUncompressed; }
            set { _saveUncompressed = value; }
        }

        /// <summary>The uncompressed content; it can be written before the archive is saved.</summary>
        public Stream Stream
        {
            get { return _content; }
        }

        /// <summary>Writes the entry below the given directory.</summary>
        public void ExtractTo(string baseDirectory, bool overwrite)
        {
            string target = Path.Combine(baseDirectory, _fileName.Replace('/', Path.DirectorySeparatorChar));
            if (_isDirectory)
            {
                Directory.CreateDirectory(target);
                return;
            }
            string dir = Path.GetDirectoryName(target);
            if (!String.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            if (File.Exists(target) && !overwrite)
                return;
            File.WriteAllBytes(target, _content.ToArray());
        }

        /// <summary>Marks the entry as a directory.</summary>
        internal void MarkAsDirectory()
        {
            _isDirectory = true;
            if (!_fileName.EndsWith("/"))
                _fileName += "/";
        }

        /// <summary>Reads a local file header and its data; null when the next block is no local header.</summary>
        internal static ZipEntry ReadLocalEntry(Stream s, bool memoryCache)
        {
            int signature = DosStreamHelper.ReadLittleEndianInt32(s);
            if (signature != 0x04034b50)
            {
                s.Seek(-4, SeekOrigin.Current);
                return null;
            }
            byte[] header = ReadBlock(s, 26);
            ZipEntry entry = new ZipEntry();
            short flags = BitConverter.ToInt16(header, 2);
            entry._method = BitConverter.ToInt16(header, 4);
            entry._lastModified = DosStreamHelper.FromDosDateTime(BitConverter.ToInt32(header, 6));
            entry._crc = BitConverter.ToUInt32(header, 10);
            entry._compressedSize = BitConverter.ToInt32(header, 14);
            entry._uncompressedSize = BitConverter.ToInt32(header, 18);
            int nameLength = BitConverter.ToUInt16(header, 22);
            int extraLength = BitConverter.ToUInt16(header, 24);
            byte[] name = ReadBlock(s, nameLength);
            entry._fileName = ((flags & 0x800) != 0 ? Encoding.UTF8 : Encoding.GetEncoding(437)).GetString(name);
            ReadBlock(s, extraLength);
            byte[] data = ReadBlock(s, entry._compressedSize);
            if ((flags & 8) != 0)
            {
                // data descriptor after the data: signature (optional), crc, sizes
                if (DosStreamHelper.ReadLittleEndianInt32(s) != 0x08074b50)
                    s.Seek(-4, SeekOrigin.Current);
                ReadBlock(s, 12);
            }
            if (entry._method == 8)
            {
                using (DeflateStream inflater = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                    inflater.CopyTo(entry._content);
            }
            else
            {
                entry._content.Write(data, 0, data.Length);
            }
            entry._content.Position = 0;
            if (entry._fileName.EndsWith("/"))
                entry._isDirectory = true;
            return entry;
        }

        /// <summary>Reads a central directory record; null when the next block is none.</summary>
        internal static ZipEntry ReadCentralEntry(Stream s, bool memoryCache)
        {
            int signature = DosStreamHelper.ReadLittleEndianInt32(s);
            if (signature != 0x02014b50)
            {
                s.Seek(-4, SeekOrigin.Current);
                return null;
            }
            byte[] header = ReadBlock(s, 42);
            short flags = BitConverter.ToInt16(header, 4);
            int nameLength = BitConverter.ToUInt16(header, 24);
            int extraLength = BitConverter.ToUInt16(header, 26);
            int commentLength = BitConverter.ToUInt16(header, 28);
            int attributes = BitConverter.ToInt32(header, 34);
            Encoding encoding = (flags & 0x800) != 0 ? Encoding.UTF8 : Encoding.GetEncoding(437);
            ZipEntry entry = new ZipEntry();
            entry._fileName = encoding.GetString(ReadBlock(s, nameLength));
            ReadBlock(s, extraLength);
            if (commentLength > 0)
                entry._comment = encoding.GetString(ReadBlock(s, commentLength));
            entry._isDirectory = entry._fileName.EndsWith("/") || (attributes & 0x10) != 0;
            return entry;
        }

        /// <summary>Writes the local file header and the entry data.</summary>
        internal void WriteLocalEntry(Stream s)
        {
            byte[] raw = _content.ToArray();
            _uncompressedSize = raw.Length;
            _crc = new ZipCRC32().GetCrc32(new MemoryStream(raw));
            byte[] data = raw;
            _method = 0;
            if (!_isDirectory && !_saveUncompressed)
            {
                MemoryStream packed = new MemoryStream();
                using (DeflateStream deflater = new DeflateStream(packed, CompressionMode.Compress, true))
                    deflater.Write(raw, 0, raw.Length);
                data = packed.ToArray();
                _method = 8;
            }
            _compressedSize = data.Length;
            _localHeaderOffset = s.Length;
            s.Seek(0, SeekOrigin.End);
            byte[] name = Encoding.UTF8.GetBytes(_fileName);
            BinaryWriter w = new BinaryWriter(s);
            w.Write(0x04034b50);
            w.Write((short)20);
            w.Write((short)0x800);
            w.Write(_method);
            w.Write(DosStreamHelper.ToDosDateTime(_lastModified));
            w.Write(_crc);
            w.Write(_compressedSize);
            w.Write(_uncompressedSize);
            w.Write((short)name.Length);
            w.Write((short)0);
            w.Write(name);
            w.Write(data);
            w.Flush();
        }

        /// <summary>Writes the central directory record of the entry.</summary>
        internal void WriteCentralEntry(Stream s)
        {
            s.Seek(0, SeekOrigin.End);
            byte[] name = Encoding.UTF8.GetBytes(_fileName);
            byte[] comment = Encoding.UTF8.GetBytes(_comment ?? String.Empty);
            BinaryWriter w = new BinaryWriter(s);
            w.Write(0x02014b50);
            w.Write((short)20);
            w.Write((short)20);
            w.Write((short)0x800);
            w.Write(_method);
            w.Write(DosStreamHelper.ToDosDateTime(_lastModified));
            w.Write(_crc);
            w.Write(_compressedSize);
            w.Write(_uncompressedSize);
            w.Write((short)name.Length);
            w.Write((short)0);
            w.Write((short)comment.Length);
            w.Write((short)0);
            w.Write((short)0);
            w.Write(_isDirectory ? 0x10 : 0);
            w.Write((int)_localHeaderOffset);
            w.Write(name);
            w.Write(comment);
            w.Flush();
        }

        private static byte[] ReadBlock(Stream s, int length)
        {
            byte[] block = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = s.Read(block, read, length - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return block;
        }
    }
}
