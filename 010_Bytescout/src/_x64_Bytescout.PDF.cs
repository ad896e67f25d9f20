/*
 * Reads sound data from a file or stream into a PdfStream, and defines the sound, circle and
 * square annotations that keep their state in a PDF dictionary. SoundFile's constructors pick a
 * reader from the first four bytes. Each reader fills the stream dictionary with numeric and name
 * entries and copies sample bytes into the stream data, throwing InvalidSoundFormatException on a
 * layout it does not accept. SoundAnnotation puts that same PdfStream into its dictionary and
 * rebuilds a SoundFile from it on demand. ShapeAnnotation supplies the bounds, border and lazily
 * created action and trigger shared by CircleAnnotation and SquareAnnotation. The Width, Height,
 * Border, Bounds and Contents2 setters call InvalidateAppearance, which removes one dictionary
 * entry; Left and Top do not call it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Bytescout.PDF;

/// <summary>
/// Wraps one PdfStream whose dictionary holds the sound's numeric and name entries and whose data
/// holds the samples; every property reads or writes that dictionary directly, so no value is kept
/// in a separate field.
/// </summary>
internal class SoundFile
{
	/// <summary>
	/// Set once by a constructor; GetStore hands out this same object, so the annotation's
	/// dictionary and this class work on one stream.
	/// </summary>
	private readonly PdfStream store;

	/// <summary>
	/// Falls back to 8000 when the entry is absent or is not a PdfNumber.
	/// </summary>
	public float SampleRate
	{
		get
		{
			if (store.Dictionary[StringDecryptor.DecryptString("", 61060)] is PdfNumber number)
			{
				return (float)number.GetValue();
			}
			return 8000f;
		}
		internal set
		{
			store.Dictionary.SetItem(StringDecryptor.DecryptString("", 58617), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Falls back to 1 when the entry is absent or is not a PdfNumber.
	/// </summary>
	public int Channels
	{
		get
		{
			if (store.Dictionary[StringDecryptor.DecryptString("", 57684)] is PdfNumber number)
			{
				return (int)number.GetValue();
			}
			return 1;
		}
		internal set
		{
			store.Dictionary.SetItem(StringDecryptor.DecryptString("", 60660), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Falls back to 8 when the entry is absent or is not a PdfNumber.
	/// </summary>
	public int BitsPerSample
	{
		get
		{
			if (store.Dictionary[StringDecryptor.DecryptString("", 59692)] is PdfNumber number)
			{
				return (int)number.GetValue();
			}
			return 8;
		}
		internal set
		{
			store.Dictionary.SetItem(StringDecryptor.DecryptString("", 62064), new PdfNumber(value));
		}
	}

	/// <summary>
	/// The entry is cast with as, so a missing or non-name entry reaches NameToLayoutFlag as null.
	/// </summary>
	public SoundCodec Codec => PdfEnumMapper.NameToLayoutFlag(store.Dictionary[StringDecryptor.DecryptString("", 58195)] as PdfName);

	/// <summary>
	/// Opens the file read-only and closes it in finally, so the handle is released even when a
	/// reader throws InvalidSoundFormatException.
	/// </summary>
	public SoundFile(string fileName)
	{
		FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
		try
		{
			store = new PdfStream();
			ReadSound(fileStream, store);
		}
		finally
		{
			fileStream.Close();
		}
	}

	public SoundFile(Stream input)
	{
		store = new PdfStream();
		// Rewinds first because ReadSound expects the signature at offset 0 and the readers seek
		// to absolute offsets, so the stream must support seeking.
		input.Position = 0L;
		ReadSound(input, store);
	}

	/// <summary>
	/// Wraps an existing stream without parsing it; SoundAnnotation.LoadSound uses this to rebuild
	/// a SoundFile from a loaded dictionary.
	/// </summary>
	internal SoundFile(PdfStream stream)
	{
		store = stream;
	}

	internal PdfStream GetStore()
	{
		return store;
	}

	/// <summary>
	/// Dispatches on the first four bytes: a match hands the stream, now at offset 4, to the
	/// matching reader, and anything else throws InvalidSoundFormatException.
	/// </summary>
	private void ReadSound(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		input.Read(array, 0, array.Length);
		string signature = ByteDecoder.GetString(array);
		if (signature == StringDecryptor.DecryptString("", 63567))
		{
			ReadWave(input, target);
		}
		else if (signature == StringDecryptor.DecryptString("", 58917))
		{
			ReadAu(input, target);
		}
		else if (signature == StringDecryptor.DecryptString("", 57657))
		{
			ReadForm(input, target);
		}
		else
		{
			throw new InvalidSoundFormatException();
		}
	}

	/// <summary>
	/// Skips the four-byte size field after the signature, then reads a four-byte form type that
	/// selects ReadAifc or ReadAiff; any other type throws.
	/// </summary>
	private void ReadForm(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		input.Read(array, 0, array.Length);
		string formType = ByteDecoder.GetString(array);
		if (formType == StringDecryptor.DecryptString("", 62637))
		{
			ReadAifc(input, target);
		}
		else if (formType == StringDecryptor.DecryptString("", 58722))
		{
			ReadAiff(input, target);
		}
		else
		{
			throw new InvalidSoundFormatException();
		}
	}

	/// <summary>
	/// Expects a fixed order: a checked chunk id, a skipped size, a two-byte value, a skipped
	/// four-byte field, a second two-byte value and a 10-byte extended float, immediately followed
	/// by the sample chunk. Multi-byte fields are passed through ReverseBytes before BitConverter.
	/// </summary>
	private void ReadAifc(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61774), new PdfName(StringDecryptor.DecryptString("", 57365)));
		input.Read(array, 0, array.Length);
		if (ByteDecoder.GetString(array) != StringDecryptor.DecryptString("", 59234))
		{
			throw new InvalidSoundFormatException();
		}
		// The end of this first chunk is not tracked, unlike in ReadAiff, so the sample chunk must
		// start right after the fields read here.
		input.Position += 4L;
		byte[] array2 = new byte[2];
		input.Read(array2, 0, array2.Length);
		ReverseBytes(array2);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 59966), new PdfNumber(BitConverter.ToInt16(array2, 0)));
		input.Position += 4L;
		input.Read(array2, 0, array2.Length);
		ReverseBytes(array2);
		int num2 = BitConverter.ToInt16(array2, 0);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 58297), new PdfNumber(num2));
		array2 = new byte[10];
		input.Read(array2, 0, array2.Length);
		// FromExtended decodes the 10-byte field, and the result is cast to float before it is
		// stored.
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61156), new PdfNumber((float)ByteConverter2.FromExtended(array2)));
		input.Read(array, 0, array.Length);
		if (ByteDecoder.GetString(array) != StringDecryptor.DecryptString("", 58040))
		{
			throw new InvalidSoundFormatException();
		}
		// The sample chunk gives a size and then an offset; the next four bytes are read and
		// skipped, and the offset is then added to reach the first sample byte.
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int size = BitConverter.ToInt32(array, 0);
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int offset = BitConverter.ToInt32(array, 0);
		input.Read(array, 0, array.Length);
		input.Position += offset;
		// GetChunkLength clamps the size to the bytes left, so a truncated file yields shorter
		// data rather than a short read; a negative size throws.
		byte[] array3 = new byte[GetChunkLength(input, size)];
		input.Read(array3, 0, array3.Length);
		target.GetData().Write(array3, 0, array3.Length);
	}

	/// <summary>
	/// Follows the same steps as ReadAifc but records where the first chunk ends, so extra bytes in
	/// that chunk are skipped by the later jump to that position.
	/// </summary>
	private void ReadAiff(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		input.Read(array, 0, array.Length);
		if (ByteDecoder.GetString(array) != StringDecryptor.DecryptString("", 58487))
		{
			throw new InvalidSoundFormatException();
		}
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		// End of the first chunk is the size plus the position just after the size field. Example:
		// after 12 header bytes, a 4-byte id and a 4-byte size, Position is 20, so a size of 18
		// gives 38.
		long num2 = BitConverter.ToInt32(array, 0) + input.Position;
		byte[] array2 = new byte[2];
		input.Read(array2, 0, array2.Length);
		ReverseBytes(array2);
		int num3 = BitConverter.ToInt16(array2, 0);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 58520), new PdfNumber(num3));
		input.Position += 4L;
		input.Read(array2, 0, array2.Length);
		ReverseBytes(array2);
		int num4 = BitConverter.ToInt16(array2, 0);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 58225), new PdfNumber(num4));
		array2 = new byte[10];
		input.Read(array2, 0, array2.Length);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 63361), new PdfNumber((float)ByteConverter2.FromExtended(array2)));
		input.Read(array, 0, array.Length);
		// The four bytes after the extended float choose the name entry; the first match also
		// needs the first two-byte value, num3, to be at least 2, and if none of the three
		// matches, the entry stays unset.
		if (ByteDecoder.GetString(array) == StringDecryptor.DecryptString("", 58848) && num3 >= 2)
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 59004), new PdfName(StringDecryptor.DecryptString("", 57473)));
		}
		if (ByteDecoder.GetString(array) == StringDecryptor.DecryptString("", 61963))
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 59004), new PdfName(StringDecryptor.DecryptString("", 60686)));
		}
		if (ByteDecoder.GetString(array) == StringDecryptor.DecryptString("", 60067))
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 59004), new PdfName(StringDecryptor.DecryptString("", 57766)));
		}
		// Jumps to the recorded chunk end regardless of how many bytes the fields above consumed.
		input.Position = num2;
		input.Read(array, 0, array.Length);
		if (ByteDecoder.GetString(array) != StringDecryptor.DecryptString("", 62130))
		{
			throw new InvalidSoundFormatException();
		}
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int num5 = BitConverter.ToInt32(array, 0);
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int num6 = BitConverter.ToInt32(array, 0);
		input.Read(array, 0, array.Length);
		input.Position += num6;
		byte[] array3 = new byte[GetChunkLength(input, num5)];
		input.Read(array3, 0, array3.Length);
		target.GetData().Write(array3, 0, array3.Length);
	}

	/// <summary>
	/// Header fields sit at fixed big-endian offsets: a code at 12, then two 32-bit values at 16
	/// and 20.
	/// </summary>
	private void ReadAu(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		input.Position = 12L;
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int num = BitConverter.ToInt32(array, 0);
		// Only codes 0, 1 and 27 set the name entry; any other code leaves it absent and reading
		// continues.
		if (num == 0)
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61073), new PdfName(StringDecryptor.DecryptString("", 57636)));
		}
		else if (num == 1)
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61073), new PdfName(StringDecryptor.DecryptString("", 58765)));
		}
		else if (num == 27)
		{
			target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61073), new PdfName(StringDecryptor.DecryptString("", 58516)));
		}
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 60818), new PdfNumber(BitConverter.ToInt32(array, 0)));
		input.Read(array, 0, array.Length);
		ReverseBytes(array);
		int num2 = BitConverter.ToInt32(array, 0);
		target.Dictionary.SetItem(StringDecryptor.DecryptString("", 62192), new PdfNumber(num2));
		// The data is sized to the whole input's length and then read from the current position,
		// offset 24, into the start of its buffer.
		target.GetData().SetLength(input.Length);
		byte[] buffer = target.GetData().GetBuffer();
		input.Read(buffer, 0, buffer.Length);
	}

	/// <summary>
	/// Walks chunks from offset 12 until two recognised chunks have been read or the input ends,
	/// and throws unless the count reached 2. Fields are read without ReverseBytes, in the host
	/// order BitConverter uses.
	/// </summary>
	private void ReadWave(Stream input, PdfStream target)
	{
		byte[] array = new byte[4];
		input.Position = 12L;
		// Sample width in bits, 8 until the first chunk branch sets it; the data branch reads it,
		// so if the data chunk comes first its bytes are copied unchanged.
		int num = 8;
		// Counts recognised chunks; a repeated chunk id counts again, so two of the same kind also
		// end the loop.
		int num2 = 0;
		while (num2 < 2 && input.Position < input.Length)
		{
			input.Read(array, 0, array.Length);
			string chunkId = ByteDecoder.GetString(array);
			if (chunkId == StringDecryptor.DecryptString("", 58887))
			{
				input.Read(array, 0, array.Length);
				// Chunk end is the position after the size field plus the size, used below to skip
				// fields this branch does not read.
				long num3 = input.Position + BitConverter.ToInt32(array, 0);
				input.Read(array, 0, array.Length);
				// One four-byte read holds two 16-bit values: a code at bytes 0–1 and a count at
				// bytes 2–3.
				short num4 = BitConverter.ToInt16(array, 0);
				short num5 = BitConverter.ToInt16(array, 2);
				target.Dictionary.SetItem(StringDecryptor.DecryptString("", 57345), new PdfNumber(num5));
				input.Read(array, 0, array.Length);
				target.Dictionary.SetItem(StringDecryptor.DecryptString("", 60430), new PdfNumber(BitConverter.ToInt32(array, 0)));
				// These four bytes are skipped; of the next four, only bytes 2–3 are kept, as the
				// sample width in bits.
				input.Read(array, 0, array.Length);
				input.Read(array, 0, array.Length);
				num = BitConverter.ToInt16(array, 2);
				target.Dictionary.SetItem(StringDecryptor.DecryptString("", 60895), new PdfNumber(num));
				// The code picks the name entry: 6 and 7 each set one, and 1 sets one only when
				// the count is at least 2; any other code leaves it unset.
				if (num4 == 6)
				{
					target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61923), new PdfName(StringDecryptor.DecryptString("", 63680)));
				}
				if (num4 == 7)
				{
					target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61923), new PdfName(StringDecryptor.DecryptString("", 63251)));
				}
				if (num4 == 1 && num5 >= 2)
				{
					target.Dictionary.SetItem(StringDecryptor.DecryptString("", 61923), new PdfName(StringDecryptor.DecryptString("", 62804)));
				}
				input.Position = num3;
				num2++;
			}
			else if (chunkId == StringDecryptor.DecryptString("", 63041))
			{
				input.Read(array, 0, array.Length);
				long num6 = input.Position + BitConverter.ToInt32(array, 0);
				byte[] array3 = new byte[GetChunkLength(input, BitConverter.ToInt32(array, 0))];
				input.Read(array3, 0, array3.Length);
				// Wider samples have their bytes reversed one sample at a time. Example: 16 bits
				// gives num7 = 2, so bytes a b c d are written as b a d c; with 24 bits and 10
				// bytes, three samples are written and the last byte is dropped.
				if (num > 8)
				{
					int num7 = num / 8;
					for (int i = 0; i + num7 <= array3.Length; i += num7)
					{
						for (int j = 0; j < num7; j++)
						{
							target.GetData().WriteByte(array3[i + num7 - 1 - j]);
						}
					}
				}
				else
				{
					target.GetData().Write(array3, 0, array3.Length);
				}
				num2++;
				// Position moves to the end computed before the read, so a clamped short read
				// still leaves it at the declared chunk end.
				input.Position = num6;
			}
		}
		if (num2 != 2)
		{
			throw new InvalidSoundFormatException();
		}
	}

	/// <summary>
	/// Returns size clamped to the bytes remaining and never below 0. Example: size 1000 with 600
	/// bytes left returns 600; with Position past the end it returns 0.
	/// </summary>
	private static int GetChunkLength(Stream input, int size)
	{
		if (size < 0)
		{
			throw new InvalidSoundFormatException();
		}
		long remaining = Math.Max(0L, input.Length - input.Position);
		return (int)Math.Min(size, remaining);
	}

	/// <summary>
	/// Reverses the array in place, leaving the middle byte of an odd length where it is; on a
	/// little-endian host this turns a big-endian field into the order BitConverter reads.
	/// </summary>
	private void ReverseBytes(byte[] data)
	{
		for (int i = 0; i < data.Length / 2; i++)
		{
			byte b = data[i];
			data[i] = data[data.Length - i - 1];
			data[data.Length - i - 1] = b;
		}
	}
}
/// <summary>
/// Annotation whose dictionary holds a sound stream; its SoundFile is either the one passed in or
/// rebuilt lazily from that stream.
/// </summary>
internal class SoundAnnotation : AnnotationBase
{
	/// <summary>
	/// Null until set by a public constructor or by LoadSound on the first read of Sound.
	/// </summary>
	private SoundFile sound;

	public override AnnotationType Type => AnnotationType.Sound;

	/// <summary>
	/// Left and Top only store the value; unlike Width and Height, they do not call
	/// InvalidateAppearance.
	/// </summary>
	public float Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
		}
	}

	public float Top
	{
		get
		{
			return top;
		}
		set
		{
			top = value;
		}
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
			InvalidateAppearance();
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
			InvalidateAppearance();
		}
	}

	/// <summary>
	/// PdfEnumMapper converts between BooleanFlag and a PdfName; a missing or non-name entry
	/// reaches NameToBooleanFlag as null.
	/// </summary>
	public BooleanFlag Contents2
	{
		get
		{
			return PdfEnumMapper.NameToBooleanFlag(dictionary[StringDecryptor.DecryptString("", 60840)] as PdfName);
		}
		set
		{
			dictionary.SetItem(StringDecryptor.DecryptString("", 60730), PdfEnumMapper.BooleanFlagToName(value));
			InvalidateAppearance();
		}
	}

	/// <summary>
	/// When LoadSound finds no stream, sound stays null, Sound returns null, and the lookup is
	/// retried on the next read.
	/// </summary>
	public SoundFile Sound
	{
		get
		{
			if (sound == null)
			{
				LoadSound();
			}
			return sound;
		}
	}

	/// <summary>
	/// A null soundFile throws before the dictionary is touched. The sound's own PdfStream is
	/// stored in the dictionary, so the annotation and soundFile share one stream; the stroke color
	/// starts as green.
	/// </summary>
	public SoundAnnotation(SoundFile soundFile, float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		if (soundFile == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 57652));
		}
		dictionary.SetItem(StringDecryptor.DecryptString("", 61651), new PdfName(StringDecryptor.DecryptString("", 58519)));
		sound = soundFile;
		dictionary.SetItem(StringDecryptor.DecryptString("", 58519), sound.GetStore());
		StrokeColor = new RgbColor(0, 255, 0);
	}

	public SoundAnnotation(SoundFile soundFile, RectangleF bounds)
		: this(soundFile, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal SoundAnnotation(PdfDictionary source, PdfDocument2 document)
		: base(source, document)
	{
	}

	/// <summary>
	/// With a page already set, the dictionary is copied and the new annotation is attached to the
	/// old page with false and to targetPage with true; without a page, this instance is
	/// reparented, attached and returned itself.
	/// </summary>
	internal override Annotation Clone(PdfDocument2 document, PdfPage targetPage)
	{
		if (page != null)
		{
			PdfDictionary copy = DictionaryCloner.Clone(dictionary);
			AnnotationCopier.CopyCommonEntries(dictionary, copy);
			PdfObject pdfObject = dictionary[StringDecryptor.DecryptString("", 61894)];
			if (pdfObject != null)
			{
				copy.SetItem(StringDecryptor.DecryptString("", 61894), pdfObject.Clone());
			}
			// This entry goes into the copy as the same object rather than a clone, so the copy
			// and the source share it; the entry above is cloned.
			PdfObject pdfObject2 = dictionary[StringDecryptor.DecryptString("", 58277)];
			if (pdfObject2 != null)
			{
				copy.SetItem(StringDecryptor.DecryptString("", 58277), pdfObject2);
			}
			SoundAnnotation annotation = new SoundAnnotation(copy, document);
			annotation.AttachToPage(page, false);
			annotation.AttachToPage(targetPage, true);
			return annotation;
		}
		SetParent(document);
		AttachToPage(targetPage, true);
		return this;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		owner = document;
	}

	internal override void InvalidateAppearance()
	{
		dictionary.Remove(StringDecryptor.DecryptString("", 62705));
	}

	/// <summary>
	/// Leaves sound null when the entry is missing or is not a PdfStream.
	/// </summary>
	private void LoadSound()
	{
		if (!(dictionary[StringDecryptor.DecryptString("", 61375)] is PdfStream stream))
		{
			return;
		}
		sound = new SoundFile(stream);
	}
}
/// <summary>
/// Circle shape that adds its own name entry, its Clone and the entry its InvalidateAppearance
/// removes; bounds, border, action and trigger come from ShapeAnnotation.
/// </summary>
internal class CircleAnnotation : ShapeAnnotation
{
	public override AnnotationType Type => AnnotationType.Circle;

	internal CircleAnnotation(PdfDictionary source, PdfDocument2 document)
		: base(source, document)
	{
	}

	public CircleAnnotation(float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		dictionary.SetItem(StringDecryptor.DecryptString("", 60871), new PdfName(StringDecryptor.DecryptString("", 58353)));
	}

	public CircleAnnotation(RectangleF bounds)
		: this(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	/// <summary>
	/// Uses the same page logic as SoundAnnotation.Clone, but copies the shape entries through
	/// ShapeAnnotation.CopyProperties.
	/// </summary>
	internal override Annotation Clone(PdfDocument2 document, PdfPage targetPage)
	{
		if (page != null)
		{
			PdfDictionary copy = DictionaryCloner.Clone(dictionary);
			AnnotationCopier.CopyCommonEntries(dictionary, copy);
			ShapeAnnotation.CopyProperties(dictionary, copy);
			CircleAnnotation annotation = new CircleAnnotation(copy, document);
			annotation.AttachToPage(page, false);
			annotation.AttachToPage(targetPage, true);
			return annotation;
		}
		SetParent(document);
		AttachToPage(targetPage, true);
		return this;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		owner = document;
	}

	internal override void InvalidateAppearance()
	{
		dictionary.Remove(StringDecryptor.DecryptString("", 60666));
	}
}
/// <summary>
/// Base for circle and square annotations: stores bounds as an inset array and a color entry, and
/// creates action and trigger objects lazily; their change events invalidate the appearance.
/// </summary>
internal abstract class ShapeAnnotation : AnnotationBase
{
	/// <summary>
	/// Created on the first read of Action and subscribed once, because LoadAction runs only while
	/// this field is null; trigger follows the same rule.
	/// </summary>
	private FormFieldState action;

	private DocumentState trigger;

	public float Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
		}
	}

	public float Top
	{
		get
		{
			return top;
		}
		set
		{
			top = value;
		}
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
			InvalidateAppearance();
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
			InvalidateAppearance();
		}
	}

	/// <summary>
	/// The getter returns null when the entry is absent. In the setter, null removes the entry; any
	/// other value is stored as an array through PdfEnumMapper.
	/// </summary>
	public Brush2 Border
	{
		get
		{
			if (dictionary[StringDecryptor.DecryptString("", 60047)] == null)
			{
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(dictionary[StringDecryptor.DecryptString("", 60047)] as PdfArray);
		}
		set
		{
			if (value == null)
			{
				dictionary.Remove(StringDecryptor.DecryptString("", 57458));
			}
			else
			{
				dictionary.SetItem(StringDecryptor.DecryptString("", 57458), PdfEnumMapper.PdfColorToArray(value));
			}
			InvalidateAppearance();
		}
	}

	public FormFieldState Action
	{
		get
		{
			if (action == null)
			{
				LoadAction();
			}
			return action;
		}
	}

	public DocumentState Trigger
	{
		get
		{
			if (trigger == null)
			{
				LoadTrigger();
			}
			return trigger;
		}
	}

	/// <summary>
	/// Stored as four insets from the annotation's edges: left, top, right gap and bottom gap.
	/// Example: with Width 100 and Height 50, bounds (10, 5, 80, 40) store 10, 5, 10, 5, and the
	/// getter rebuilds width 100-10-10 = 80 and height 50-5-5 = 40.
	/// </summary>
	[ComVisible(false)]
	public RectangleF Bounds
	{
		get
		{
			if (dictionary[StringDecryptor.DecryptString("", 58348)] is PdfArray array)
			{
				// Any exception while reading the four elements, such as a failed PdfNumber cast,
				// is swallowed, and the full-size rectangle below is returned.
				try
				{
					return new RectangleF((float)((PdfNumber)array[0]).GetValue(), (float)((PdfNumber)array[1]).GetValue(), Width - (float)((PdfNumber)array[2]).GetValue() - (float)((PdfNumber)array[0]).GetValue(), Height - (float)((PdfNumber)array[3]).GetValue() - (float)((PdfNumber)array[1]).GetValue());
				}
				catch
				{
				}
			}
			return new RectangleF(0f, 0f, Width, Height);
		}
		set
		{
			PdfArray array = new PdfArray();
			array.Add(new PdfNumber(value.Left));
			array.Add(new PdfNumber(value.Top));
			array.Add(new PdfNumber(Width - (value.Left + value.Width)));
			array.Add(new PdfNumber(Height - value.Bottom));
			dictionary.SetItem(StringDecryptor.DecryptString("", 59044), array);
			InvalidateAppearance();
		}
	}

	internal ShapeAnnotation(float left, float top, float width, float height, PdfDocument2 document)
		: base(left, top, width, height, document)
	{
		// Shapes built by this constructor start with a blue stroke color.
		StrokeColor = new RgbColor(0, 0, 255);
	}

	internal ShapeAnnotation(PdfDictionary source, PdfDocument2 document)
		: base(source, document)
	{
	}

	/// <summary>
	/// Clones each of three entries when present, leaving absent ones untouched in target, and
	/// passes one nested dictionary through FormFieldState.CopyEntries.
	/// </summary>
	internal static void CopyProperties(PdfDictionary source, PdfDictionary target)
	{
		string[] array = new string[3]
		{
			StringDecryptor.DecryptString("", 58463),
			StringDecryptor.DecryptString("", 60228),
			StringDecryptor.DecryptString("", 61849)
		};
		string[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			PdfObject pdfObject = source[array2[i]];
			if (pdfObject != null)
			{
				target.SetItem(array2[i], pdfObject.Clone());
			}
		}
		if (source[StringDecryptor.DecryptString("", 61124)] is PdfDictionary entries)
		{
			target.SetItem(StringDecryptor.DecryptString("", 61124), FormFieldState.CopyEntries(entries));
		}
	}

	/// <summary>
	/// Wraps the existing dictionary entry, or creates a FormFieldState and stores its dictionary
	/// so later edits land in the annotation; in both cases Modified is hooked to invalidate the
	/// appearance.
	/// </summary>
	private void LoadAction()
	{
		if (dictionary[StringDecryptor.DecryptString("", 59489)] is PdfDictionary store)
		{
			action = new FormFieldState(store);
		}
		else
		{
			action = new FormFieldState();
			dictionary.SetItem(StringDecryptor.DecryptString("", 59489), action.GetStore());
		}
		action.Modified += OnActionModified;
	}

	/// <summary>
	/// Follows the same pattern as LoadAction, using DocumentState and its Changed event.
	/// </summary>
	private void LoadTrigger()
	{
		if (dictionary[StringDecryptor.DecryptString("", 59416)] is PdfDictionary store)
		{
			trigger = new DocumentState(store);
		}
		else
		{
			trigger = new DocumentState();
			dictionary.SetItem(StringDecryptor.DecryptString("", 59416), trigger.GetStore());
		}
		trigger.Changed += OnTriggerChanged;
	}

	private void OnTriggerChanged(object sender)
	{
		InvalidateAppearance();
	}

	private void OnActionModified(object sender)
	{
		InvalidateAppearance();
	}
}
/// <summary>
/// Square shape built and cloned the same way as CircleAnnotation.
/// </summary>
internal class SquareAnnotation : ShapeAnnotation
{
	public override AnnotationType Type => AnnotationType.Square;

	public SquareAnnotation(float left, float top, float width, float height)
		: base(left, top, width, height, null)
	{
		dictionary.SetItem(StringDecryptor.DecryptString("", 60935), new PdfName(StringDecryptor.DecryptString("", 57881)));
	}

	public SquareAnnotation(RectangleF bounds)
		: this(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal SquareAnnotation(PdfDictionary source, PdfDocument2 document)
		: base(source, document)
	{
	}

	internal override Annotation Clone(PdfDocument2 document, PdfPage targetPage)
	{
		if (page != null)
		{
			PdfDictionary copy = DictionaryCloner.Clone(dictionary);
			AnnotationCopier.CopyCommonEntries(dictionary, copy);
			ShapeAnnotation.CopyProperties(dictionary, copy);
			SquareAnnotation annotation = new SquareAnnotation(copy, document);
			annotation.AttachToPage(page, false);
			annotation.AttachToPage(targetPage, true);
			return annotation;
		}
		SetParent(document);
		AttachToPage(targetPage, true);
		return this;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		owner = document;
	}

	internal override void InvalidateAppearance()
	{
		dictionary.Remove(StringDecryptor.DecryptString("", 57827));
	}
}
