using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  /// <summary>
  /// Represents an action that resets interactive form fields to their default values.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class ResetFormAction : Action
  {
    readonly PdfDictionary2 _dictionary;
    FieldCollection _fields;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.ResetForm; }
    }

    /// <summary>
    /// Gets or sets whether to include (True) or exclude (False) the fields specified in the <see cref="Fields">Fields</see> collection.
    /// </summary>
    public bool Include
    {
      get
      {
	      var flags = _dictionary[StringLookup.GetString("", 62093)] as PdfNumber;
				if (flags == null || flags.GetValue() == 0)
          return false;
        return true;
      }
      set
      {
        if (value)
          _dictionary.Set(StringLookup.GetString("", 59398), new PdfNumber(1));
        else
          _dictionary.Set(StringLookup.GetString("", 59398), new PdfNumber(0));
      }
    }

    /// <summary>
    /// The collection of fields (identified by name) to reset (or to exclude from resetting)
    /// </summary>
    public FieldCollection Fields
    {
      get
      {
				if (_fields == null)
	        _fields = new FieldCollection(_dictionary[StringLookup.GetString("", 58619)], Document, _dictionary, StringLookup.GetString("", 58619));
        return _fields;
      }
    }

    /// <summary>
    /// Initializes a new instance of the ResetFormAction class.
    /// </summary>
    public ResetFormAction() : base(null)
    {
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 63124), new PdfName2(StringLookup.GetString("", 63441)));
      _dictionary.Set(StringLookup.GetString("", 59356), new PdfName2(StringLookup.GetString("", 60667)));
    }

    internal ResetFormAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 59378), new PdfName2(StringLookup.GetString("", 63103)));
      clone.Set(StringLookup.GetString("", 63133), new PdfName2(StringLookup.GetString("", 60502)));
      var keys = new string[] {StringLookup.GetString("", 60909), StringLookup.GetString("", 62178)};
      for (int i = 0; i < keys.Length; i++)
      {
        var value = _dictionary[keys[i]];
        if (value != null)
          clone.Set(keys[i], value.Clone());
      }
      var result = new ResetFormAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 58789)];
      if (next != null)
      {
        for (int i = 0; i < Next.Count; i++)
          result.Next.Add(Next[i]);
      }

      return result;
    }

		internal override void PropagateDocument(IDocumentAccessor target)
		{
			base.PropagateDocument(target);
			if (_fields != null)
	      _fields.Document = target;
		}

    internal override PdfDictionary2 GetDictionary()
    {
      return _dictionary;
    }
  }
}
