/*
 * Wraps an existing rendition action dictionary. It has only the internal constructor, so every
 * instance comes from a dictionary already tied to a document. CloneFor writes two fixed name
 * entries into a new dictionary, clones up to four optional entries, and passes the target
 * document to the copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDF
{
  /// <summary>
	/// Represents an action that terminates the playing of sounds and the display of movies, artwork, or 3D annotations.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class RenditionAction : Action
  {
    readonly PdfDictionary2 _dictionary;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.Rendition; }
    }

    internal RenditionAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 60056), new PdfName2(StringLookup.GetString("", 62779)));
      clone.Set(StringLookup.GetString("", 57580), new PdfName2(StringLookup.GetString("", 62574)));
			// Each of these entries is cloned only if present; absent keys stay absent in the copy
			// rather than being set to null.
			var keys = new string[] {StringLookup.GetString("", 58158), StringLookup.GetString("", 61010), StringLookup.GetString("", 61932), StringLookup.GetString("", 60987)};
      for (int i = 0; i < keys.Length; i++)
      {
        var value = _dictionary[keys[i]];
        if (value != null)
          clone.Set(keys[i], value.Clone());
      }

      var result = new RenditionAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 63182)];
      // Chained actions are carried over only when the source dictionary has the chaining entry.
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
