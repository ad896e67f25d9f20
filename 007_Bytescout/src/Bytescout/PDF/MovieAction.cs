using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Represents an action that interacts with a movie annotation.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MovieAction : Action
  {
    readonly PdfDictionary2 _dictionary;

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    public override ActionType Type
    {
      get { return ActionType.Movie; }
    }

    /// <summary>
    /// The operation to be performed.
    /// </summary>
    public MovieOperation Operation
    {
      get { return PdfEnumMapper.PdfNameToMovieOperation(_dictionary[StringLookup.GetString("", 57668)] as PdfName2); }
      set { _dictionary.Set(StringLookup.GetString("", 61840), PdfEnumMapper.MovieOperationToPdfName(value)); }
    }

    /// <summary>
    /// Initializes a new instance of the MovieAction class with the specified movie annotation and operation.
    /// </summary>
    /// <param name="annotation">The movie annotation to be operated on.</param>
    /// <param name="operation">The operation to be performed on the movie annotation.</param>
    public MovieAction(MovieAnnotation annotation, MovieOperation operation) : base(null)
    {
      if (annotation == null)
        throw new System.ArgumentNullException(StringLookup.GetString("", 58189));
      _dictionary = new PdfDictionary2();
      _dictionary.Set(StringLookup.GetString("", 61276), new PdfName2(StringLookup.GetString("", 61484)));
      _dictionary.Set(StringLookup.GetString("", 58037), new PdfName2(StringLookup.GetString("", 60288)));
      _dictionary.Set(StringLookup.GetString("", 59658), annotation.BaseDictionary);
      Operation = operation;
    }

    internal MovieAction(PdfDictionary2 dictionary, IDocumentAccessor document) : base(document)
    {
      _dictionary = dictionary;
    }

    internal override Action CloneFor(IDocumentAccessor target)
    {
      var clone = new PdfDictionary2();
      clone.Set(StringLookup.GetString("", 57937), new PdfName2(StringLookup.GetString("", 60189)));
      clone.Set(StringLookup.GetString("", 60566), new PdfName2(StringLookup.GetString("", 62091)));
      if (_dictionary[StringLookup.GetString("", 59139)] is PdfDictionary2 annotationDictionary)
        clone.Set(StringLookup.GetString("", 59139), annotationDictionary);
      var keys = new string[] {StringLookup.GetString("", 61633), StringLookup.GetString("", 57769)};
      for (int i = 0; i < keys.Length; i++)
      {
        var value = _dictionary[keys[i]];
        if (value != null)
          clone.Set(keys[i], value.Clone());
      }
      var result = new MovieAction(clone, target);

      // next
      var next = _dictionary[StringLookup.GetString("", 62021)];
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
