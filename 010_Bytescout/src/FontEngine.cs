/*
 * Abstract base for font back-ends that measure text, check glyphs, select fonts and convert
 * between strings and PdfString. Each back-end holds a PdfDictionary that is handed out as its PDF
 * resource. Create chooses the back-end for a dictionary: it reuses an engine already kept in the
 * dictionary's Tag, and otherwise builds a CidFontEngine or SimpleFontEngine based on one name
 * entry.
 */
using System.Drawing;

internal abstract class FontEngine
{
	private readonly PdfDictionary _dictionary;

	internal abstract string Name { get; }

	internal abstract bool IsBold { get; }

	internal abstract bool IsItalic { get; }

	internal abstract Rectangle Bounds { get; }

	internal abstract float GetLineHeight(float fontSize);

	internal abstract float MeasureString(string text, float fontSize);

	internal abstract float MeasureString(PdfString text, float fontSize);

	internal abstract float MeasureChar(char ch, float fontSize);

	internal abstract bool HasGlyph(char c);

	internal abstract void Reset();

	internal abstract void SelectFont(string text);

	internal abstract PdfString ParseText(string text);

	internal abstract string ToText(PdfString entity);

	/// <summary>
	/// Starts with a new empty dictionary that subclasses fill in.
	/// </summary>
	internal FontEngine()
	{
		this._dictionary = new PdfDictionary();
	}

	internal FontEngine(PdfDictionary obj)
	{
		this._dictionary = obj;
	}

	internal static FontEngine Create(PdfDictionary attribs)
	{
		// Create never stores a new engine in Tag itself. Without a Tag set elsewhere, each call
		// builds a fresh engine.
		if (attribs.Tag is FontEngine)
			return attribs.Tag as FontEngine;

		PdfName typeAttr = attribs[StringDecryptor.DecryptString("", 59767)] as PdfName;
		// A missing entry, or one that is not a PdfName, leads to SimpleFontEngine.
		if (typeAttr != null && typeAttr.amve() == StringDecryptor.DecryptString("", 60431))
			return new CidFontEngine(attribs);
		else
			return new SimpleFontEngine(attribs);
	}

	internal PdfDictionary GetResource()
	{
		return _dictionary;
	}
}
