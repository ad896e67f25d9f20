/*
 * Implements IDocumentAccessor by forwarding each call to a DocumentCatalog. Page lookups go to
 * its page collection and name lookups to its name tree. Field, font and file-id calls go to the
 * object exposed as Destinations, where font calls reach its AcroForm state and may create that
 * state on first use.
 */
using System;

class PageAccessor : IDocumentAccessor {
  private readonly DocumentCatalog catalog;

  internal PageAccessor(DocumentCatalog documentCatalog) {
    catalog = documentCatalog;
  }

  public Bytescout.PDF.Page GetPage(PdfDictionary2 pageDictionary) {
    return catalog.Pages.FindPage(pageDictionary);
  }

  public Bytescout.PDF.Page GetPage(int index) {
    // Out-of-range indexes give null instead of an exception.
    if(index < 0 || index >= catalog.Pages.Count)
      return null;

    return catalog.Pages[index];
  }

  public int PageCount {
    get {
      return catalog.Pages.Count;
    }
  }

  public PdfArray GetAnnotation(string name) {
    IChainNode node = catalog.Names.NameTree.Lookup(name);

    // Runs at most once: an array result is returned as is, a dictionary yields the array under
    // one key (null if that entry is absent or not an array), and anything else gives null.
    while(node != null) {
      if(node is PdfArray)
        return node as PdfArray;

      if(node is PdfDictionary2)
        return (node as PdfDictionary2)[StringLookup.agku("", 63122)] as PdfArray;

      break;
    }

    return null;
  }

  public bool IsEncrypted() {
    // A null catalog gives false.
    if(catalog != null)
      return catalog.IsDirty;

    return false;
  }

  public void AddField(Bytescout.PDF.Field field) {
    catalog.Destinations.RegisterField(field);
  }

  public void RemoveField(Bytescout.PDF.Field field) {
    catalog.Destinations.UnregisterField(field.BaseDictionary);
  }

  public string RegisterFont(Bytescout.PDF.Font font) {
    // Adds the font's dictionary as a font resource and returns the name that AddResource assigns
    // to it.
    return catalog.Destinations.AcroForm.AddResource(ScaleLevel.Font, font.Backend.GetDictionary());
  }

  public PdfDictionary2 FindPage(string name) {
    // Reads a font resource by name; a result that is missing or not a dictionary gives null.
    return catalog.Destinations.AcroForm.GetResource(name, ScaleLevel.Font) as PdfDictionary2;
  }

  public PdfString GetForm() {
    return catalog.Destinations.FileId;
  }
}
