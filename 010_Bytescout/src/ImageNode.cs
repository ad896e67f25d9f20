/*
 * Wraps a PdfDictionary2 as a sound-type action. Boolean and numeric properties read typed entries
 * and fall back to defaults when an entry is missing or has another type. Image is cached: the
 * public constructor stores the given Sound, and an action read from a document rebuilds it from a
 * stream entry on first access. CloneFor builds a fresh dictionary for another document, copying a
 * fixed set of entries and carrying over the Next actions when a marker key is present.
 */
using System;
namespace Bytescout.PDF
{

public class SoundAction : Action
{
	private readonly PdfDictionary2 dictionary;
	private Sound image;

	public override ActionType Type { get { return ActionType.Sound; } }

	public Sound Image
	{
		get
		{
			if (image == null)
			{
				// When LoadImage finds no stream, image stays null, so Image returns null and
				// every later read tries the load again.
				LoadImage();
			}
			return image;
		}
	}

	public float Opacity
	{
		get
		{
			PdfNumber number = dictionary[StringLookup.Get("", 59568)] as PdfNumber;
			// A missing or non-number entry reads as full opacity, 1.
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			// The range is -1 to 1 inclusive: 1.5 throws PDFVolumeException before anything is
			// written, while -1 is stored.
			if (value < -1f || value > 1f) throw new PDFVolumeException();
			dictionary.Set(StringLookup.Get("", 57588), new PdfNumber(value));
		}
	}

	public bool Flipped
	{
		get
		{
			PdfBoolean flag = dictionary[StringLookup.Get("", 60171)] as PdfBoolean;
			// A missing or non-boolean entry reads as false. Bordered and Smooth follow the same
			// pattern.
			if (flag == null)
			{
				return false;
			}
			return flag.GetValue();
		}
		set { dictionary.Set(StringLookup.Get("", 63519), new PdfBoolean(value)); }
	}

	public bool Bordered
	{
		get
		{
			PdfBoolean flag = dictionary[StringLookup.Get("", 60705)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.GetValue();
		}
		set { dictionary.Set(StringLookup.Get("", 59586), new PdfBoolean(value)); }
	}

	public bool Smooth
	{
		get
		{
			PdfBoolean flag = dictionary[StringLookup.Get("", 60021)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.GetValue();
		}
		set { dictionary.Set(StringLookup.Get("", 60922), new PdfBoolean(value)); }
	}

	public SoundAction(Sound image) : base(null)
	{
		// A null sound throws. The sound's data goes into the dictionary, and the Sound object is
		// kept so Image does not need to rebuild it.
		if (image == null) throw new System.ArgumentNullException();
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.Get("", 60403), new PdfName2(StringLookup.Get("", 61687)));
		dictionary.Set(StringLookup.Get("", 61920), new PdfName2(StringLookup.Get("", 63680)));
		dictionary.Set(StringLookup.Get("", 63680), image.GetSoundData());
		this.image = image;
	}

	/// <summary>
	/// Leaves image null, so the first Image read builds it from the dictionary's stream.
	/// </summary>
	internal SoundAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document) { this.dictionary = dictionary; }

	internal override Action CloneFor(IDocumentAccessor document)
	{
		PdfDictionary2 w = new PdfDictionary2();
		w.Set(StringLookup.Get("", 60540), new PdfName2(StringLookup.Get("", 58569)));
		w.Set(StringLookup.Get("", 57735), new PdfName2(StringLookup.Get("", 62488)));
		IChainNode content = dictionary[StringLookup.Get("", 62488)];
		// The content entry is shared without Clone; the keys in the loop below are cloned.
		if (content != null) w.Set(StringLookup.Get("", 62488), content);
		string[] keys = new string[]
		{
			StringLookup.Get("", 63168),
			StringLookup.Get("", 59586),
			StringLookup.Get("", 63083),
			StringLookup.Get("", 57714)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			IChainNode value = dictionary[keys[k]];
			// Only entries present in the source are copied, and each one is cloned.
			if (value != null) w.Set(keys[k], value.Clone());
		}
		SoundAction ul = new SoundAction(w, document);
		// Next actions are added only when the marker key exists, and the same action objects are
		// added.
		if (dictionary[StringLookup.Get("", 61233)] != null)
		{
			for (int iq = 0; iq < Next.Count; iq++)
				ul.Next.Add(Next[iq]);
		}
		return ul;
	}

	internal override PdfDictionary2 GetDictionary() { return dictionary; }

	private void LoadImage()
	{
		PdfStream c = dictionary[StringLookup.Get("", 59751)] as PdfStream;
		// A missing entry, or one that is not a stream, leaves image null.
		if (c == null) return;
		image = new Sound(c);
	}
}

}
