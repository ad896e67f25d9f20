using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  /// <summary>
  /// Represents an action that executes an action not specified in the action.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class NamedAction : Action
  {
    readonly PdfDictionary2 _dictionary;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.Named; }
    }

    /// <summary>
    /// The action to execute.
    /// </summary>
    public NamedActions Action
    {
      get { return PdfEnumMapper.PdfNameToNamedAction(_dictionary[StringLookup.GetString("", 60828)] as PdfName2); }
      set { _dictionary.Set(StringLookup.GetString("", 63091), PdfEnumMapper.NamedActionToPdfName(value)); }
    }

    /// <summary>
    /// Initializes a new instance of the NamedAction class with the specified action.
    /// </summary>
		/// <param name="action">The action to execute.</param>
		public NamedAction(NamedActions action) : base(null)
    {
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 58003), new PdfName2(StringLookup.GetString("", 60636)));
      _dictionary.Set(StringLookup.GetString("", 61803), new PdfName2(StringLookup.GetString("", 59689)));
      this.Action = action;
    }

    internal NamedAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 63740), new PdfName2(StringLookup.GetString("", 57462)));
      clone.Set(StringLookup.GetString("", 62398), new PdfName2(StringLookup.GetString("", 60180)));
      if (_dictionary[StringLookup.GetString("", 62974)] is IChainNode name)
        clone.Set(StringLookup.GetString("", 62974), name.Clone());
      var result = new NamedAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 61332)];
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
