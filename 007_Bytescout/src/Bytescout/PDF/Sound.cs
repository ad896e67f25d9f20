/*
 * Reads audio from a file or stream into a PdfStream, storing sampling rate, channel count, sample
 * size and encoding as dictionary entries and the sample bytes as the stream's data, and reads
 * those entries back with defaults. LoadStream checks a four-byte tag at the start and passes the
 * open stream to one of three loaders, and the AIFF path branches again on a second tag. The
 * loaders read fields at fixed offsets and chunk by chunk, so the order of Read calls and Position
 * jumps defines the layout each accepts. Any unmatched tag throws
 * PDFUnsupportedSoundFormatException. Big-endian multi-byte fields are reversed with Swap before
 * BitConverter reads them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	///     Represents a sound that can be embedded into the document.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Sound
	{
		/// <summary>
		///     Gets the sampling rate in samples per second.
		/// </summary>
		public float SamplingRate
		{
			get
			{
				// Falls back to 8000 samples per second when the entry is missing or is not a
				// PdfNumber.
				PdfNumber pdfNumber = this.sound_.Dictionary[StringLookup.Get("", 58849)] as PdfNumber;
				bool missing = pdfNumber == null;
				float result;
				if (missing)
				{
					result = 8000f;
				}
				else
				{
					result = (float)pdfNumber.GetValue();
				}
				return result;
			}
			internal set
			{
				this.sound_.Dictionary.Set(StringLookup.Get("", 58846), new PdfNumber(value));
			}
		}

		/// <summary>
		///     Gets the number of sound channels.
		/// </summary>
		public int Channels
		{
			get
			{
				// Returns 1 when the entry is missing or is not a PdfNumber.
				PdfNumber pdfNumber = this.sound_.Dictionary[StringLookup.Get("", 62567)] as PdfNumber;
				bool missing = pdfNumber == null;
				int result;
				if (missing)
				{
					result = 1;
				}
				else
				{
					result = (int)pdfNumber.GetValue();
				}
				return result;
			}
			internal set
			{
				this.sound_.Dictionary.Set(StringLookup.Get("", 57408), new PdfNumber(value));
			}
		}

		/// <summary>
		///     Gets the number of bits per sample value per channel.
		/// </summary>
		public int BitsPerSample
		{
			get
			{
				// Returns 8 when the entry is missing or is not a PdfNumber.
				PdfNumber pdfNumber = this.sound_.Dictionary[StringLookup.Get("", 59039)] as PdfNumber;
				bool missing = pdfNumber == null;
				int result;
				if (missing)
				{
					result = 8;
				}
				else
				{
					result = (int)pdfNumber.GetValue();
				}
				return result;
			}
			internal set
			{
				this.sound_.Dictionary.Set(StringLookup.Get("", 57837), new PdfNumber(value));
			}
		}

		/// <summary>
		///     Gets the sound samples encoding.
		/// </summary>
		public SoundEncoding Encoding
		{
			get
			{
				// Passes null to the mapper when the entry is missing or is not a name;
				// PdfEnumMapper decides what that yields.
				return PdfEnumMapper.PdfNameToSoundEncoding(this.sound_.Dictionary[StringLookup.Get("", 60941)] as PdfName2);
			}
		}

		/// <summary>
		///     Loads sound from file.
		/// </summary>
		/// <param name="filename">Path to the file.</param>
		public Sound(string filename)
		{
			// FileMode.Open requires the file to exist; the file is closed after LoadStream
			// returns.
			FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			this.sound_ = new PdfStream();
			this.LoadStream(fileStream, this.sound_);
			fileStream.Close();
		}

		/// <summary>
		///     Loads sound from stream.
		/// </summary>
		/// <param name="stream">Stream that can be readed.</param>
		public Sound(Stream stream)
		{
			this.sound_ = new PdfStream();
			// Rewinds so the format tag is read from byte 0 even if the caller already read from
			// the stream; the stream must be seekable, and it is left open for the caller.
			stream.Position = 0L;
			this.LoadStream(stream, this.sound_);
		}

		/// <summary>
		/// Wraps an existing PdfStream without reading or checking it, so the getters fall back to
		/// their defaults for absent entries.
		/// </summary>
		internal Sound(PdfStream sound)
		{
			this.sound_ = sound;
		}

		/// <summary>
		/// Returns the same PdfStream instance the getters read, not a copy.
		/// </summary>
		internal PdfStream GetSoundData()
		{
			return this.sound_;
		}

		private void LoadStream(Stream stm, PdfStream sound)
		{
			// The first four bytes are compared as a string with three looked-up tags; the stream
			// stays just after them, where LoadAIFF carries on, while the other two loaders seek
			// to absolute offsets.
			byte[] array = new byte[4];
			stm.Read(array, 0, array.Length);
			string text = ByteStringConverter.GetString(array);
			if (text == StringLookup.Get("", 59485))
			{
				this.LoadRIFF(stm, sound);
				return;
			}
			if (text == StringLookup.Get("", 57571))
			{
				this.LoadWAV(stm, sound);
				return;
			}
			if (!(text == StringLookup.Get("", 62747)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			this.LoadAIFF(stm, sound);
		}

		private void LoadAIFF(Stream stm, PdfStream sound)
		{
			// Four bytes are read and discarded, then the next four form the tag that chooses
			// LoadAIFC or LoadAIFFChunks.
			byte[] array = new byte[4];
			stm.Read(array, 0, array.Length);
			stm.Read(array, 0, array.Length);
			string text = ByteStringConverter.GetString(array);
			if (text == StringLookup.Get("", 58607))
			{
				this.LoadAIFC(stm, sound);
				return;
			}
			if (!(text == StringLookup.Get("", 59991)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			this.LoadAIFFChunks(stm, sound);
		}

		private void LoadAIFC(Stream stm, PdfStream sound)
		{
			byte[] array = new byte[4];
			// This entry is set before any check, so it is already on the PdfStream if a later
			// check throws.
			sound.Dictionary.Set(StringLookup.Get("", 61169), new PdfName2(StringLookup.Get("", 62655)));
			stm.Read(array, 0, array.Length);
			if (!(ByteStringConverter.GetString(array) == StringLookup.Get("", 61564)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			// Skips a 4-byte field; the 2-byte value after it is big-endian, so Swap reverses it,
			// e.g. bytes 00 02 become 02 00 and BitConverter reads 2 on a little-endian machine.
			stm.Position += 4L;
			byte[] valueBytes = new byte[2];
			stm.Read(valueBytes, 0, valueBytes.Length);
			this.Swap(valueBytes);
			sound.Dictionary.Set(StringLookup.Get("", 57903), new PdfNumber(BitConverter.ToInt16(valueBytes, 0)));
			stm.Position += 4L;
			stm.Read(valueBytes, 0, valueBytes.Length);
			this.Swap(valueBytes);
			int bits = BitConverter.ToInt16(valueBytes, 0);
			sound.Dictionary.Set(StringLookup.Get("", 57773), new PdfNumber(bits));
			valueBytes = new byte[10];
			stm.Read(valueBytes, 0, valueBytes.Length);
			sound.Dictionary.Set(StringLookup.Get("", 63679), new PdfNumber((float)BigEndianConverter.ToDouble(valueBytes)));
			stm.Read(array, 0, array.Length);
			if (!(ByteStringConverter.GetString(array) == StringLookup.Get("", 61189)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			// Length and offset are big-endian Int32 values; four more bytes are read and dropped,
			// then offset bytes are skipped before the copied data starts.
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int length = BitConverter.ToInt32(array, 0);
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int offset = BitConverter.ToInt32(array, 0);
			stm.Read(array, 0, array.Length);
			stm.Position += offset;
			// ReadableLength caps the copy at what is left in the stream, so an oversized length
			// copies only the remainder and a negative one throws.
			byte[] data = new byte[ReadableLength(stm, length)];
			stm.Read(data, 0, data.Length);
			sound.GetStream().Write(data, 0, data.Length);
		}

		private void LoadAIFFChunks(Stream stm, PdfStream sound)
		{
			byte[] array = new byte[4];
			stm.Read(array, 0, array.Length);
			if (!(ByteStringConverter.GetString(array) == StringLookup.Get("", 62666)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			// The size is counted from just after the size field: a size of 18 read when Position
			// is 20 gives chunkEnd 38, and seeking there later skips any fields not read here.
			long chunkEnd = BitConverter.ToInt32(array, 0) + stm.Position;
			byte[] valueBytes = new byte[2];
			stm.Read(valueBytes, 0, valueBytes.Length);
			this.Swap(valueBytes);
			int channels = BitConverter.ToInt16(valueBytes, 0);
			sound.Dictionary.Set(StringLookup.Get("", 57909), new PdfNumber(channels));
			stm.Position += 4L;
			stm.Read(valueBytes, 0, valueBytes.Length);
			this.Swap(valueBytes);
			int bits = BitConverter.ToInt16(valueBytes, 0);
			sound.Dictionary.Set(StringLookup.Get("", 59391), new PdfNumber(bits));
			valueBytes = new byte[10];
			stm.Read(valueBytes, 0, valueBytes.Length);
			sound.Dictionary.Set(StringLookup.Get("", 62702), new PdfNumber((float)BigEndianConverter.ToDouble(valueBytes)));
			stm.Read(array, 0, array.Length);
			// The four bytes after the rate are compared with three tags that all set the same
			// entry; the first applies only with two or more channels, and no match leaves the
			// entry unset.
			if (ByteStringConverter.GetString(array) == StringLookup.Get("", 63000) && channels >= 2)
			{
				sound.Dictionary.Set(StringLookup.Get("", 59489), new PdfName2(StringLookup.Get("", 57694)));
			}
			if (ByteStringConverter.GetString(array) == StringLookup.Get("", 63311))
			{
				sound.Dictionary.Set(StringLookup.Get("", 59489), new PdfName2(StringLookup.Get("", 59859)));
			}
			if (ByteStringConverter.GetString(array) == StringLookup.Get("", 61985))
			{
				sound.Dictionary.Set(StringLookup.Get("", 59489), new PdfName2(StringLookup.Get("", 61542)));
			}
			stm.Position = chunkEnd;
			stm.Read(array, 0, array.Length);
			// The next chunk must begin exactly at chunkEnd with the expected tag, otherwise the
			// input is rejected.
			if (!(ByteStringConverter.GetString(array) == StringLookup.Get("", 63492)))
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int length = BitConverter.ToInt32(array, 0);
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int offset = BitConverter.ToInt32(array, 0);
			stm.Read(array, 0, array.Length);
			stm.Position += offset;
			byte[] data = new byte[ReadableLength(stm, length)];
			stm.Read(data, 0, data.Length);
			sound.GetStream().Write(data, 0, data.Length);
		}

		private void LoadWAV(Stream stm, PdfStream sound)
		{
			byte[] array = new byte[4];
			// Seeks to absolute offset 12 regardless of where LoadStream stopped, then reads three
			// big-endian Int32 values in a row.
			stm.Position = 12L;
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int num = BitConverter.ToInt32(array, 0);
			// Only the codes 0, 1 and 27 set the entry; any other code leaves it absent.
			if (num == 0)
			{
				sound.Dictionary.Set(StringLookup.Get("", 62346), new PdfName2(StringLookup.Get("", 62154)));
			}
			else if (num == 1)
			{
				sound.Dictionary.Set(StringLookup.Get("", 62346), new PdfName2(StringLookup.Get("", 62923)));
			}
			else if (num == 27)
			{
				sound.Dictionary.Set(StringLookup.Get("", 62346), new PdfName2(StringLookup.Get("", 63618)));
			}
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			sound.Dictionary.Set(StringLookup.Get("", 63510), new PdfNumber(BitConverter.ToInt32(array, 0)));
			stm.Read(array, 0, array.Length);
			this.Swap(array);
			int num2 = BitConverter.ToInt32(array, 0);
			sound.Dictionary.Set(StringLookup.Get("", 61862), new PdfNumber(num2));
			// The sound data is sized to the whole input length, and the input from the current
			// position onward is read straight into its buffer without byte reordering.
			sound.GetStream().SetLength(stm.Length);
			stm.Read(sound.GetStream().GetBuffer(), 0, sound.GetStream().GetBuffer().Length);
		}

		private void LoadRIFF(Stream stm, PdfStream sound)
		{
			byte[] array = new byte[4];
			// Stays 8 if a data chunk comes before the format chunk, so that data is copied
			// unchanged.
			int bitsPerSample = 8;
			// Scanning starts at byte 12 and stops after two matched chunks or at end of input; an
			// unrecognised tag is not skipped by size, so the loop moves on four bytes at a time.
			stm.Position = 12L;
			int chunks = 0;
			while (chunks < 2 && stm.Position < stm.Length)
			{
				stm.Read(array, 0, array.Length);
				string text = ByteStringConverter.GetString(array);
				if (text == StringLookup.Get("", 57487))
				{
					stm.Read(array, 0, array.Length);
					// Sizes in this loader are read without Swap, so they are taken in
					// little-endian order; chunkEnd is measured from just after the size field.
					long chunkEnd = stm.Position + BitConverter.ToInt32(array, 0);
					stm.Read(array, 0, array.Length);
					// One 4-byte read carries two 16-bit fields: the format in bytes 0–1 and the
					// channel count in bytes 2–3.
					int format = BitConverter.ToInt16(array, 0);
					int channels = BitConverter.ToInt16(array, 2);
					sound.Dictionary.Set(StringLookup.Get("", 57878), new PdfNumber(channels));
					stm.Read(array, 0, array.Length);
					sound.Dictionary.Set(StringLookup.Get("", 58051), new PdfNumber(BitConverter.ToInt32(array, 0)));
					// A 4-byte field is skipped; the sample size is taken from bytes 2–3 of the
					// next four.
					stm.Read(array, 0, array.Length);
					stm.Read(array, 0, array.Length);
					bitsPerSample = BitConverter.ToInt16(array, 2);
					sound.Dictionary.Set(StringLookup.Get("", 57677), new PdfNumber(bitsPerSample));
					// Format codes 6 and 7 each pick an encoding name, and code 1 does so only
					// with two or more channels; other combinations leave the entry unset.
					if (format == 6)
					{
						sound.Dictionary.Set(StringLookup.Get("", 60508), new PdfName2(StringLookup.Get("", 60052)));
					}
					if (format == 7)
					{
						sound.Dictionary.Set(StringLookup.Get("", 60508), new PdfName2(StringLookup.Get("", 57540)));
					}
					if (format == 1 && channels >= 2)
					{
						sound.Dictionary.Set(StringLookup.Get("", 60508), new PdfName2(StringLookup.Get("", 58742)));
					}
					stm.Position = chunkEnd;
					chunks++;
				}
				else if (text == StringLookup.Get("", 61842))
				{
					stm.Read(array, 0, array.Length);
					long chunkEnd = stm.Position + BitConverter.ToInt32(array, 0);
					byte[] data = new byte[ReadableLength(stm, BitConverter.ToInt32(array, 0))];
					stm.Read(data, 0, data.Length);
					// Samples wider than 8 bits have their bytes reversed one sample at a time,
					// e.g. a 16-bit sample stored 34 12 is written 12 34; bytes after the last
					// whole sample are dropped.
					if (bitsPerSample > 8)
					{
						int bytesPerSample = bitsPerSample / 8;
						for (int i = 0; i + bytesPerSample <= data.Length; i += bytesPerSample)
						{
							for (int j = 0; j < bytesPerSample; j++)
							{
								sound.GetStream().WriteByte(data[i + bytesPerSample - 1 - j]);
							}
						}
					}
					else
					{
						sound.GetStream().Write(data, 0, data.Length);
					}
					// The counter counts matches, not kinds, so two data chunks or two format
					// chunks also pass the check below.
					chunks++;
					stm.Position = chunkEnd;
				}
			}
			if (chunks != 2)
			{
				throw new PDFUnsupportedSoundFormatException();
			}
		}

		private static int ReadableLength(Stream stm, int length)
		{
			// Rejects negative lengths and clamps to the bytes left: length 1000 with Length 600
			// and Position 100 gives 500, and a Position past the end gives 0.
			if (length < 0)
			{
				throw new PDFUnsupportedSoundFormatException();
			}
			long remaining = Math.Max(0L, stm.Length - stm.Position);
			return (int)Math.Min(length, remaining);
		}

		/// <summary>
		/// Reverses the array in place; an odd-length array keeps its middle byte where it is.
		/// </summary>
		private void Swap(byte[] value)
		{
			int i = 0;
			while (i < value.Length / 2)
			{
				byte b = value[i];
				value[i] = value[value.Length - i - 1];
				value[value.Length - i - 1] = b;
				i++;
			}
		}

		/// <summary>
		/// Holds both the format entries and the sample bytes; being readonly, each instance stays
		/// bound to one PdfStream.
		/// </summary>
		private readonly PdfStream sound_;
	}
}
