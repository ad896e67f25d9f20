/*
 * Reads and rewrites a compound file. StreamRead parses the header, the FAT, the optional MiniFAT,
 * the directory tree and the root entry's mini stream from BaseStream, all under a lock on that
 * stream. A save builds a fresh header and lets the directory assign each stream to the mini
 * stream or to regular sectors. It then writes the mini stream, the MiniFAT, large streams, the
 * directory and the FAT after a 512-byte placeholder. Last, it overwrites the placeholder with the
 * header, which by then holds every sector position. Header, Fat, MiniFat and Directory are shared
 * by both paths, and both save methods use Directory without a null check, so it must be loaded
 * first.
 */
using System;
using System.IO;

namespace Bytescout.MSCompoundFile
{
	public class CompoundFile
	{
		/// <summary>
		/// File stream.
		/// </summary>
		internal Stream BaseStream;
		/// <summary>
		/// Stream for Root.Entry
		/// </summary>
		internal Stream RootStreamBuffer;

		/// <summary>
		/// Header.
		/// </summary>
		internal CompoundFileHeader Header;
		/// <summary>
		/// FAT.
		/// </summary>
		internal SectorTable Fat;
		/// <summary>
		/// DirectoryTree.
		/// </summary>
		internal DirectoryTree Directory;
		/// <summary>
		/// MiniFAT.
		/// </summary>
		internal FatTable MiniFat;

		/// <summary>
		/// True if new document.
		/// </summary>
		protected bool NewDocument;

		/// <summary>
		/// Construct compound file.
		/// </summary>
		/// <param name="stream">Stream with compound file.</param>
		internal CompoundFile(Stream stream, bool New)
		{
			// Nothing is parsed here; the stream is read only when StreamRead runs, and the flag
			// is kept in NewDocument.
			BaseStream = stream;
			this.NewDocument = New;
		}

		protected void StreamRead()
		{
			// The lock covers the whole parse, since every step below reads from the same
			// BaseStream.
			lock (BaseStream)
			{
				//read file header
				Header = new CompoundFileHeader(BaseStream);
				//construct fat
				Fat = new SectorTable(BaseStream, Header);
				//construct minifat
				if (Header.FirstMiniFatSector != 0xFFFFFFFE)
				{
					// 0xFFFFFFFE is the end-of-chain marker, so a file without a MiniFAT leaves
					// MiniFat null.
					MiniFat = new FatTable(new BlockChainStream(BaseStream, Fat, Header.SectorSize, Header.FirstMiniFatSector));
				}
				//construct directory storage
				Directory = new DirectoryTree(BaseStream, Fat, Header.SectorSize, Header.FirstDirectorySector);

				//construct root storage
				if (Directory.RootEntry.StartSector != uint.MaxValue && Directory.RootEntry.StreamSizeLow > 0)
				{
					DirectoryEntry root = Directory.RootEntry;
					// The root entry's chain is the mini stream that holds small streams. It is
					// read fully into memory so WriteToFile2 can pull small streams out of it
					// through MiniFat. An unused start sector (uint.MaxValue) or a zero size
					// leaves RootStreamBuffer null.
					RootStreamBuffer = new MemoryStream(new BlockChainStream(BaseStream, Fat, Header.SectorSize, root.StartSector).ReadBlockChain());
				}
			}
		}

		internal void SaveToStream(Stream New)
		{
			Stream output;
			// A seekable, writable target is written in place. Anything else gets a MemoryStream
			// buffer, because the header is written last after seeking back to offset 0, and the
			// buffer is copied out at the end.
			if (New.CanSeek && New.CanWrite)
				output = New;
			else
				output = new MemoryStream();

			//clear the output
			if (output.Length > 0)
			{
				// Truncating drops bytes of an earlier, longer file that would otherwise trail the
				// new content.
				output.SetLength(0L);
				output.Flush();
			}

			//reserve the header
			output.Write(new byte[512], 0, 512);

			// The fresh header supplies the sector size, the mini sector size and the cutoff for
			// the layout. Its sector-position fields are filled in by WriteDataSectors and
			// WriteFAT.
			Header = new CompoundFileHeader();
			Directory.AllocateStreamSectors(ref MiniFat, Header.MiniStreamCutoff, (ushort)Header.MiniSectorSize);
			WriteDataSectors(output);
			WriteFAT(output);

			//write new header
			output.Seek(0L, SeekOrigin.Begin);
			// This overwrites the 512-byte placeholder; every sector index written elsewhere
			// counts from just after it.
			output.Write(Header.ToBytes(), 0, 512);
			output.Flush();

			if (!(New.CanSeek && New.CanWrite))
			{
				//Write it to new
				output.Seek(0L, SeekOrigin.Begin);
				for (long pos = 0; pos < output.Length; pos++)
					New.WriteByte((byte)output.ReadByte());
			}
		}

		public void WriteToFile2(Stream astream)
		{
			Stream output;
			if (astream.CanSeek && astream.CanWrite)
				output = astream;
			else
				output = new MemoryStream();

			//clear the output
			if (output.Length > 0)
			{
				output.SetLength(0L);
				output.Flush();
			}

			//reserve the header
			output.Write(new byte[512], 0, 512);

			Header = new CompoundFileHeader();

			//load the data of streams which were not loaded yet
			for (int ii = 1; ii < Directory.Entries.Count; ii++)
			{
				// Entry 0 is the root, so it is skipped. Unread stream bodies are loaded now,
				// while StartSector still points at their old location; WriteDataSectors later
				// overwrites StartSector.
				DirectoryEntry entry = Directory.Entries[ii];
				if (entry.ObjectType == StateKind.Stream && entry.content == null)
				{
					// Streams below the cutoff are read through MiniFat from RootStreamBuffer, and
					// larger ones through Fat from BaseStream.
					if (entry.StreamSizeLow < Header.MiniStreamCutoff)
						entry.content = new BlockChainStream(RootStreamBuffer, MiniFat, Header.MiniSectorSize, entry.StartSector);
					else
						entry.content = new BlockChainStream(BaseStream, Fat, Header.SectorSize, entry.StartSector);

					// Only the first StreamSizeLow bytes of the chain's data are cached, so the
					// saved stream keeps its recorded size.
					byte[] data = new byte[entry.StreamSizeLow];
					Array.Copy(entry.content.ReadAllData(), data, (int)entry.StreamSizeLow);
					entry.content.SetCachedData(data);
				}
			}

			Directory.AllocateStreamSectors(ref MiniFat, Header.MiniStreamCutoff, (ushort)Header.MiniSectorSize);
			WriteDataSectors(output);
			WriteFAT(output);

			//write new header
			output.Seek(0L, SeekOrigin.Begin);
			output.Write(Header.ToBytes(), 0, 512);

			if (!(astream.CanSeek && astream.CanWrite))
			{
				output.Seek(0L, SeekOrigin.Begin);
				for (long pos = 0; pos < output.Length; pos++)
					astream.WriteByte((byte)output.ReadByte());
			}
		}

		private void WriteDataSectors(Stream output)
		{
			// Counts sectors written after the header, starting at 0, and gives each chain its
			// start index.
			int sector = 0;

			if (Fat != null)
				Fat.Flush();
			else
				Fat = new SectorTable();

			//write the ministream of the root entry and the minifat
			DirectoryEntry root = Directory.Entries[0];
			// The root content is the mini stream. It and the MiniFAT are laid out only when it
			// has data.
			if (root.content != null && root.content.Length > 0)
			{
				int len = root.content.Length;
				output.Write(root.content.ReadAllData(), 0, len);

				if (len % Header.SectorSize != 0)
				{
					// Pads to a sector boundary: 1300 bytes in 512-byte sectors get 236 zero
					// bytes, ending at 1536.
					for (int jj = 0; jj < Header.SectorSize - (len % Header.SectorSize); jj++)
					{
						output.WriteByte(0);
					}
				}

				root.StartSector = (uint)sector;
				root.StreamSizeLow = (uint)len;
				int count = MathHelper.CeilingDivide(len, (int)Header.SectorSize);
				// Each FAT entry names the next sector of the chain, and the last one gets
				// end-of-chain. For 3 sectors starting at 0, this appends 1, 2, 0xFFFFFFFE. This
				// relies on the FAT's next index matching sector.
				for (int jj = 0; jj < count - 1; jj++)
					Fat.Add((uint)(sector + jj + 1));
				//end of chain
				Fat.Add(0xFFFFFFFE);
				sector += count;

				// Each MiniFAT entry takes 4 bytes.
				len = MiniFat.GetSectorCount() * 4;
				output.Write(MiniFat.ToBytes(), 0, len);

				if (len % Header.SectorSize != 0)
				{
					for (int jj = 0; jj < Header.SectorSize - (len % Header.SectorSize); jj++)
					{
						output.WriteByte(0);
					}
				}

				count = MathHelper.CeilingDivide(len, (int)Header.SectorSize);
				Header.FirstMiniFatSector = (uint)sector;
				Header.MiniFatSectorCount = (uint)count;
				for (int jj = 0; jj < count - 1; jj++)
					Fat.Add((uint)(sector + jj + 1));
				Fat.Add(0xFFFFFFFE);
				sector += count;
			}

			//write streams stored in the FAT
			for (int ii = 1; ii < Directory.Entries.Count; ii++)
			{
				DirectoryEntry entry = Directory.Entries[ii];
				// Only streams at or above the cutoff get regular sectors here. Their StartSector
				// and size are then rewritten to the new layout.
				if (entry.ObjectType == StateKind.Stream && entry.content != null
					&& entry.content.Length >= Header.MiniStreamCutoff)
				{
					int size = entry.content.Length;
					output.Write(entry.content.ReadAllData(), 0, size);

					if (size % Header.SectorSize != 0)
					{
						for (int jj = 0; jj < Header.SectorSize - (size % Header.SectorSize); jj++)
						{
							output.WriteByte(0);
						}
					}

					entry.StartSector = (uint)sector;
					entry.StreamSizeLow = (uint)size;
					int count = MathHelper.CeilingDivide(size, (int)Header.SectorSize);
					for (int jj = 0; jj < count - 1; jj++)
						Fat.Add((uint)(sector + jj + 1));
					Fat.Add(0xFFFFFFFE);
					sector += count;
				}
			}

			//write directories
			int dirLength = 0;
			for (int ii = 0; ii < Directory.Entries.Count; ii++)
			{
				// Each directory entry takes 128 bytes, so four fit in a 512-byte sector.
				output.Write(Directory.Entries[ii].ToBytes(), 0, 128);
				dirLength += 128;
			}
			//pad stream to sectorlength
			if (dirLength % Header.SectorSize != 0)
			{
				for (int jj = 0; jj < Header.SectorSize - (dirLength % Header.SectorSize); jj++)
				{
					output.WriteByte(0);
				}
			}

			int dirSectors = MathHelper.CeilingDivide(dirLength, (int)Header.SectorSize);
			for (int jj = 0; jj < dirSectors - 1; jj++)
				Fat.Add((uint)(sector + jj + 1));
			Fat.Add(0xFFFFFFFE);

			// sector is not advanced past the directory; WriteFAT takes its start from the output
			// length instead.
			Header.FirstDirectorySector = (uint)sector;
		}

		private void WriteFAT(Stream output)
		{
			//index of the next sector, the header excluded
			int firstFatSector = (int)(output.Length / Header.SectorSize - 1L);
			// The header counts as one sector in output.Length, hence the minus one: a header plus
			// 10 sectors is 5632 bytes, and 5632/512 - 1 = 10. Each FAT sector holds 128 entries,
			// and the FAT sectors need entries of their own. With 256 entries, 2 sectors are
			// filled exactly, so a third is added. With 300 entries, the 3 sectors fit in the 84
			// free slots of the last one.
			int fatSectors = MathHelper.CeilingDivide(Fat.Count(), 128);

			//the FAT sectors need entries of their own
			if (fatSectors > 128 - Fat.Count() % 128)
				fatSectors += MathHelper.CeilingDivide(fatSectors - 128 + Fat.Count() % 128, 128);
			else if (Fat.Count() % 128 == 0)
				fatSectors += MathHelper.CeilingDivide(fatSectors, 128);

			//mark the FAT sectors
			for (int ii = 0; ii < fatSectors; ii++)
				Fat.Set(firstFatSector + ii, 0xFFFFFFFD);

			// The header holds 109 DIFAT slots. Any further FAT sectors are listed in DIFAT
			// sectors, 127 per sector, plus a link to the next one.
			if (fatSectors > 109)
			{
				// For example, 300 FAT sectors leave 191 to list, which needs 2 DIFAT sectors.
				int difatSectors = MathHelper.CeilingDivide(fatSectors - 109, 127);
				if (difatSectors > Fat.Count() % 128)
				{
					// Extra FAT sectors are marked right after the counted ones and added to
					// fatSectors, so the DIFAT sectors are placed after them.
					int extraSectors = MathHelper.CeilingDivide(difatSectors - Fat.Count() % 128, 128);
					for (int ii = 0; ii < extraSectors; ii++)
						Fat.Set(firstFatSector + fatSectors + ii, 0xFFFFFFFD);
					fatSectors += extraSectors;
				}

				//mark the DIFAT sectors
				for (int ii = 0; ii < difatSectors; ii++)
					Fat.Set(firstFatSector + fatSectors + ii, 0xFFFFFFFC);

				// The count is taken again now that all marker entries are in, so the DIFAT loop
				// lists every FAT sector.
				fatSectors = MathHelper.CeilingDivide(Fat.Count(), 128);

				byte[] fatBytes = Fat.ToByteArray();
				output.Write(fatBytes, 0, fatBytes.Length);

				// The first 109 FAT sectors are listed in the header.
				for (int ii = 0; ii < 109; ii++)
					Header.SetDifat(ii, (uint)(firstFatSector + ii));

				// Padding with 0xFF makes any unused trailing entries read as 0xFFFFFFFF.
				if (fatBytes.Length % Header.SectorSize != 0)
				{
					for (int jj = 0; jj < Header.SectorSize - (fatBytes.Length % Header.SectorSize); jj++)
					{
						output.WriteByte(255);
					}
				}

				//write the DIFAT sectors
				int firstDifatSector = (int)(output.Length / Header.SectorSize - 1L);
				// The DIFAT begins at the sector right after the padded FAT, again derived from
				// the output length.
				int entriesInSector = 0;
				int nextDifat = 1;
				for (int ii = 109; ii < fatSectors; ii++)
				{
					// After 127 entries, the next 4 bytes link to the following DIFAT sector,
					// numbered from firstDifatSector.
					if (entriesInSector == 127)
					{
						//link to the next DIFAT sector
						output.Write(BitConverter.GetBytes((uint)(firstDifatSector + nextDifat)), 0, 4);
						nextDifat++;
						entriesInSector = 0;
					}
					output.Write(BitConverter.GetBytes((uint)(firstFatSector + ii)), 0, 4);
					entriesInSector++;
				}

				long length = output.Length;
				if (length % Header.SectorSize != 0)
				{
					for (int jj = 0; jj < Header.SectorSize - (length % Header.SectorSize); jj++)
					{
						output.WriteByte(255);
					}
				}

				Header.FirstDifatSector = (uint)firstDifatSector;
				Header.DifatSectorCount = (uint)difatSectors;
			}
			else
			{
				byte[] fatBytes = Fat.ToByteArray();
				output.Write(fatBytes, 0, fatBytes.Length);

				// With at most 109 FAT sectors, every one is listed in the header and no DIFAT
				// sector is written.
				for (int ii = 0; ii < fatSectors; ii++)
					Header.SetDifat(ii, (uint)(firstFatSector + ii));

				if (fatBytes.Length % Header.SectorSize != 0)
				{
					for (int jj = 0; jj < Header.SectorSize - (fatBytes.Length % Header.SectorSize); jj++)
					{
						output.WriteByte(255);
					}
				}
			}

			Header.FatSectorCount = (uint)fatSectors;
		}
	}
}
