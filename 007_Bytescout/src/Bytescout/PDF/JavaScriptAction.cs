/*
 * Wraps a PDF action dictionary whose script is read back from either a text string or a filtered
 * stream. The public constructor builds a new dictionary with no document. The internal one wraps
 * an existing dictionary for a given document. CloneFor rebuilds the dictionary for another
 * document and re-adds the chained actions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDF
{
  /// <summary>
  /// Represents an action that runs a JavaScript script.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class JavaScriptAction : Action
  {
    readonly PdfDictionary2 _dictionary;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.JavaScript; }
    }

    /// <summary>
    /// A JavaScript script.
    /// </summary>
    public string Script
    {
      get
      {
	      // The script entry may be a string or a stream; any other value, or no entry at all,
	      // yields an empty string.
	      var value = _dictionary[StringLookup.GetString("", 61872)];
				if (value is PdfString text)
          return text.GetText();
        if (value is PdfStream stream)
        {
          // Filters are applied first so the bytes read below are decoded content, and reading
          // starts at position 0 to take the whole stream.
          stream.ApplyFilters();
          var data = stream.GetStream();
          data.Position = 0;
          var bytes = new byte[data.Length];
          data.Read(bytes, 0, bytes.Length);
          // A leading FE FF marks big-endian UTF-16: the bytes FE FF 00 41 give "A", with the two
          // marker bytes skipped.
          bool hasByteOrderMark = bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF;
          if (hasByteOrderMark)
            return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
          return ByteStringConverter.GetString(bytes);
        }
        return "";
      }
      set
      {
        // Null is stored as an empty string, so the constructor given a null script still writes
        // an entry.
        if (value == null)
          value = "";
        _dictionary.Set(StringLookup.GetString("", 58189), new PdfString(value, false));
      }
    }

    /// <summary>
    /// Initializes a new instance of the JavaScriptAction class with the specified script.
    /// </summary>
		/// <param name="script">A JavaScript script.</param>
		public JavaScriptAction(string script) : base(null)
    {
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 57958), new PdfName2(StringLookup.GetString("", 59958)));
      _dictionary.Set(StringLookup.GetString("", 61610), new PdfName2(StringLookup.GetString("", 58993)));
      Script = script;
    }

    internal JavaScriptAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 57495), new PdfName2(StringLookup.GetString("", 59821)));
      clone.Set(StringLookup.GetString("", 63320), new PdfName2(StringLookup.GetString("", 57473)));
			// The script entry is copied only when it implements IChainNode, and the copy is a
			// clone rather than the same node.
			if (_dictionary[StringLookup.GetString("", 59531)] is IChainNode script)
        clone.Set(StringLookup.GetString("", 59531), script.Clone());
      var result = new JavaScriptAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 58398)];
      // When the source dictionary holds the chaining entry, each action in this instance's Next
      // list is added to the clone's list.
      if (next != null)
      {
        for (int i = 0; i < Next.Count; i++)
          result.Next.Add(Next[i]);
      }

      return result;
    }

    internal override PdfDictionary2 GetDictionary()
    {
      return _dictionary;
    }
	}
}
