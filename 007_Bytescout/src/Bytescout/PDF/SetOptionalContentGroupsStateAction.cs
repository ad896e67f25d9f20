/*
 * Wraps an existing dictionary for an action that sets optional content group state. It has only
 * an internal constructor, so instances wrap a dictionary already bound to a document. CloneFor
 * builds a new dictionary with two fixed name entries and cloned copies of two optional entries,
 * then binds it to the target document.
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  /// <summary>
	/// Sets the state of one or more optional content groups.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class SetOptionalContentGroupsStateAction : Action
  {
    readonly PdfDictionary2 _dictionary;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.SetOCGState; }
    }

    internal SetOptionalContentGroupsStateAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 63612), new PdfName2(StringLookup.GetString("", 63409)));
      clone.Set(StringLookup.GetString("", 61344), new PdfName2(StringLookup.GetString("", 61868)));
      // Only these two entries are carried over; a key missing from the source is skipped, not
      // written as empty.
      var keys = new string[] {StringLookup.GetString("", 58277), StringLookup.GetString("", 57709)};
      for (int i = 0; i < keys.Length; i++)
      {
        var value = _dictionary[keys[i]];
        if (value != null)
          clone.Set(keys[i], value.Clone());
      }
      var result = new SetOptionalContentGroupsStateAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 57798)];
      // Chained actions are copied into the clone's Next list only when the chaining entry exists
      // in the source dictionary.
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
