using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  /// <summary>
  /// Represents an action that imports field values and update annotations using FDF file.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class ImportDataAction : Action
  {
    readonly PdfDictionary2 _dictionary;
    PdfDictionary _fileSpecification;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.ImportData; }
    }

    /// <summary>
		/// The full path of the file containing an FDF from which to import named field values.
    /// </summary>
    public string FileName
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
    /// Initializes a new instance of the ImportDataAction class with the specified FDF file name.
    /// </summary>
		/// <param name="fileName">The full path of the file containing an FDF from which to import named field values.</param>
		public ImportDataAction(string fileName) : base(null)
    {
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 60081), new PdfName2(StringLookup.GetString("", 59433)));
      _dictionary.Set(StringLookup.GetString("", 59745), new PdfName2(StringLookup.GetString("", 59343)));

      if (fileName == null)
        fileName = "";
      _fileSpecification = new NamedDictionary(fileName);
      _dictionary.Set(StringLookup.GetString("", 63230), _fileSpecification.GetDictionary());
    }

    internal ImportDataAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 57443), new PdfName2(StringLookup.GetString("", 58875)));
      clone.Set(StringLookup.GetString("", 57730), new PdfName2(StringLookup.GetString("", 60123)));
      if (_dictionary[StringLookup.GetString("", 61089)] is PdfDictionary2 fileDictionary)
        clone.Set(StringLookup.GetString("", 61089), fileDictionary);
      var result = new ImportDataAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 58805)];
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
			var fileDictionary = _dictionary[StringLookup.GetString("", 61017)] as PdfDictionary2;
			if (fileDictionary == null)
				return;
      _fileSpecification = new PdfDictionary(fileDictionary);
    }
	}
}
