using System;
using System.Text;
namespace Bytescout.PDF
{

public class URIAction : Action
{
	private readonly PdfDictionary2 dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override ActionType Type
	{
		get
		{
			return ActionType.URI;
		}
	}

	/// <summary>
	/// Gets or sets the text value of this object.
	/// </summary>
	public string Value
	{
		get
		{
			PdfString text = dictionary[StringLookup.Get("KTSVU QUKKKW", 58314)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return "";
		}
		set
		{
			if ((object)value == null)
			{
				value = "";
			}
			dictionary.Set(StringLookup.Get("PRQPWTQTPQPPTU ", 61085), new PdfString(EscapeUri(value), false));
		}
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="nameUri">
	/// The URI value.
	/// </param>
	public URIAction(Uri nameUri)
		: base(null)
	{
		if (nameUri == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.Get("KRQPWT ", 61370), new PdfName2(StringLookup.Get("KRQPWQ", 62007)));
		dictionary.Set(StringLookup.Get("KQX", 57874), new PdfName2(StringLookup.Get("KRQPWQ\\[", 61551)));
		dictionary.Set(StringLookup.Get("KRQPWQ\\[", 61551), new PdfString(Encoding.ASCII.GetBytes(nameUri.AbsoluteUri), false));
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="nameString">
	/// The string value.
	/// </param>
	public URIAction(string nameString)
		: base(null)
	{
		if ((object)nameString == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.Get("POQPY", 60597), new PdfName2(StringLookup.Get("KRQPWP", 59873)));
		dictionary.Set(StringLookup.Get("KQX\tKQ\n", 62665), new PdfName2(StringLookup.Get("KRQPWR", 62815)));
		dictionary.Set(StringLookup.Get("KRQPWR", 62815), new PdfString(EscapeUri(nameString), false));
	}

	internal URIAction(PdfDictionary2 dictionary, IDocumentAccessor document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override Action CloneFor(IDocumentAccessor document)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(StringLookup.Get("ORR\\S", 63313), new PdfName2(StringLookup.Get("KP\n\nTVR", 62746)));
		copy.Set(StringLookup.Get("PUPV\n", 58128), new PdfName2(StringLookup.Get("KP\n\nUVP", 62132)));
		string[] array = new string[2]
		{
			StringLookup.Get("KP\n\nUVP", 62132),
			StringLookup.Get("ORR`Y", 61630)
		};
		foreach (string text in array)
		{
			IChainNode entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		URIAction field = new URIAction(copy, document);
		IChainNode children = dictionary[StringLookup.Get("KRQPWU ", 62863)];
		if (children != null)
		{
			for (int j = 0; j < Next.Count; j++)
			{
				field.Next.Add(Next[j]);
			}
		}
		return field;
	}

	internal override PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	// A URI is written in 7-bit ASCII: a character outside it becomes the escaped bytes of its
	// UTF-8 form, as Uri.AbsoluteUri gives them for the Uri constructor.
	private static byte[] EscapeUri(string text)
	{
		StringBuilder uri = new StringBuilder();
		foreach (byte b in Encoding.UTF8.GetBytes(text))
		{
			if (b < 128)
			{
				uri.Append((char)b);
			}
			else
			{
				uri.Append('%').Append(b.ToString("X2"));
			}
		}
		return Encoding.ASCII.GetBytes(uri.ToString());
	}
}

}
