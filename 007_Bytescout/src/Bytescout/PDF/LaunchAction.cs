using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  /// <summary>
  /// Represents an action that launches an application, usually to open a file.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class LaunchAction : Action
  {
    readonly PdfDictionary2 _dictionary;
    PdfDictionary _fileSpecification;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.Launch; }
    }

    /// <summary>
		/// The full path of the application or document to be launched.
    /// </summary>
    public string FilePath
    {
      get
      {
	      if (_fileSpecification == null)
				{
				  LoadFileSpecification();

          if (_fileSpecification == null)
            return "";
        }
        return _fileSpecification.Title;
      }
    }

    /// <summary>
    /// <b>True</b> to open a new window for the target; otherwise, <b>false</b>.
    /// </summary>
    public bool NewWindow
    {
      get
      {
				var newWindow = _dictionary[StringLookup.GetString("", 58074)] as PdfBoolean;
				if (newWindow == null)
          return false;
        return newWindow.GetValue();
      }
      set
      {
        _dictionary.Set(StringLookup.GetString("", 60272), new PdfBoolean(value));
      }
    }

    /// <summary>
    /// Initializes a new instance of the LaunchAction class with the specified file name.
    /// </summary>
		/// <param name="fileName">The file or application to launch.</param>
		public LaunchAction(string fileName) : base(null)
    {
      if (fileName == null)
        fileName = "";
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 58278), new PdfName2(StringLookup.GetString("", 62901)));
      _dictionary.Set(StringLookup.GetString("", 58960), new PdfName2(StringLookup.GetString("", 60198)));
      _fileSpecification = new NamedDictionary(fileName);
      _dictionary.Set(StringLookup.GetString("", 62529), _fileSpecification.GetDictionary());
    }

    internal LaunchAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 59414), new PdfName2(StringLookup.GetString("", 61102)));
      clone.Set(StringLookup.GetString("", 61655), new PdfName2(StringLookup.GetString("", 60075)));
      if (_dictionary[StringLookup.GetString("", 61760)] is PdfDictionary2 fileDictionary)
        clone.Set(StringLookup.GetString("", 61760), fileDictionary);
      var keys = new string[] {StringLookup.GetString("", 61336), StringLookup.GetString("", 60495), StringLookup.GetString("", 59706), StringLookup.GetString("", 63238)};
      for (int i = 0; i < keys.Length; i++)
      {
        var value = _dictionary[keys[i]];
        if (value != null)
          clone.Set(keys[i], value.Clone());
      }
      var result = new LaunchAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 63087)];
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

    void LoadFileSpecification()
    {
      var fileDictionary = _dictionary[StringLookup.GetString("", 63737)] as PdfDictionary2;
      if (fileDictionary == null)
        return;
      _fileSpecification = new PdfDictionary(fileDictionary);
    }
  }
}
