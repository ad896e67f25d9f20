/*
 * Keeps a PdfDictionary2 of resources grouped into one sub-dictionary per ScaleLevel category.
 * Adding a value gives it a generated unique name, or returns a name TryGetKey already finds for
 * it. Every constructor either starts an empty root or wraps a caller's dictionary, can write a
 * proc set array, and scans one sub-dictionary for image streams so Images is ready at once.
 * AddResource keeps that image list current for XObject streams with a matching subtype. Clone
 * wraps a cloned root without writing a new proc set.
 */
using System;
using System.Collections.Generic;

class AcroFormState :System. ICloneable {
	private System.Collections.Generic.List<Bytescout.PDF.Image>images;
	private readonly PdfDictionary2 root;
	/// <summary>
	/// Only changes the Font prefix chosen by GetNamePrefix, so set it before adding fonts; names
	/// already handed out keep their old prefix.
	/// </summary>
	public bool HideAnnotations { set { hideAnnotations=value; } }
	public PdfDictionary2 Dictionary { get { return root; } }

	public System.Collections.ObjectModel.ReadOnlyCollection<Bytescout.PDF.Image> Images {
		get {
			// Every constructor already fills the list, so this lazy rebuild only runs if images
			// was cleared to null elsewhere.
			if (images == null)
				LoadImages();
			return images.AsReadOnly();
		}
	}

	public AcroFormState() : this(true) { }
	private bool hideAnnotations=false;
	public AcroFormState(bool addProcSet) {
		root=new PdfDictionary2();

		if (addProcSet) {
			AddProcSet();
		}
		LoadImages();
	}

	public AcroFormState(PdfDictionary2 dictionary) : this(dictionary, true) { }

	public AcroFormState(PdfDictionary2 dictionary, bool addProcSet) {
		// The given dictionary is used by reference, so resources added later also appear in the
		// caller's dictionary.
		if (dictionary == null) throw new System.ArgumentNullException();
		root=dictionary;
		LoadImages();
		if (addProcSet) {

			AddProcSet();
		}
	}
	/// <summary>
	/// Finds the category for kind, creating it if absent. If TryGetKey yields a name for value,
	/// that name is returned and nothing is stored or tracked. Otherwise the value is stored under
	/// a fresh name from GetUniqueName, and an XObject stream whose subtype matches is also
	/// appended to images.
	/// </summary>
	public string AddResource(ScaleLevel kind,IChainNode value) {
		var categoryKey = GetCategoryKey(kind);
		EnsureCategory(categoryKey);
		var category = (root[categoryKey] as PdfDictionary2);
		string name;
		if (category.TryGetKey(value, out name)) return name;
		name = GetUniqueName(category, kind);
		category.Set(name, value);
		if (kind == ScaleLevel.XObject) {
			var stream = value as PdfStream;
			if (stream != null) {
				var subtype = stream.Dictionary[StringLookup.Get("", 57897)] as PdfName2;
				if (subtype != null && subtype.GetValue() == StringLookup.Get("", 60950)) {
					images.Add(new Bytescout.PDF.Image(stream));
				}
			}
		}
		return name;
	}
	/// <summary>
	/// Never creates the category; returns null when either the category or the entry under name is
	/// missing.
	/// </summary>
	public IChainNode GetResource(string name,ScaleLevel kind) {
		var category = (root[GetCategoryKey(kind)] as PdfDictionary2);
		if (category != null) {
			return category[name];
		}
		return null;
	}

	/// <summary>
	/// Kinds outside the seven handled cases map to the empty string.
	/// </summary>
	private string GetCategoryKey(ScaleLevel kind) { 
		switch (kind) {
			case ScaleLevel.ExtGState: return StringLookup.Get("", 59832);
			case ScaleLevel.ColorSpace: return StringLookup.Get("", 57735);
			case ScaleLevel.Font: return StringLookup.Get("", 63732);
			case ScaleLevel.Pattern: return StringLookup.Get("", 61346);
			case ScaleLevel.Shading: return StringLookup.Get("", 60300);
			case ScaleLevel.Properties: return StringLookup.Get("", 59331);
			case ScaleLevel.XObject: return StringLookup.Get("", 57617);
			default: return "";
		}
	}

	private string GetNamePrefix(ScaleLevel kind) {
		switch (kind) {
			case ScaleLevel.ExtGState: return StringLookup.Get("", 59978);
			case ScaleLevel.ColorSpace: return StringLookup.Get("", 63564);
			case ScaleLevel.Font: return hideAnnotations ? StringLookup.Get("", 60132) : StringLookup.Get("", 63496);
			case ScaleLevel.Pattern: return StringLookup.Get("", 61168);
			case ScaleLevel.Shading: return StringLookup.Get("", 63559);
			case ScaleLevel.Properties: return StringLookup.Get("", 59709);
			case ScaleLevel.XObject: return StringLookup.Get("", 63244);
			default: return "";
		}
	}

	/// <summary>
	/// Tries prefix plus 0, 1, and so on up to 9999 and returns the first unused name; with P0 and
	/// P1 present, it returns P2. If all 10000 are taken, the empty string is returned.
	/// </summary>
	private string GetUniqueName(PdfDictionary2 category,ScaleLevel kind) {
		var prefix = GetNamePrefix(kind);
		for (int index = 0; index < 10000; index++) if (category[prefix + index] == null) return prefix + index;
		return "";
	}

	/// <summary>
	/// Builds a new array of five names and stores it on root under a fixed key.
	/// </summary>
	private void AddProcSet() {
		var procSet = new PdfArray();
		procSet.Add(new PdfName2(StringLookup.Get("", 63631)));
		procSet.Add(new PdfName2(StringLookup.Get("", 63258)));
		procSet.Add(new PdfName2(StringLookup.Get("", 59032)));
		procSet.Add(new PdfName2(StringLookup.Get("", 61362)));
		procSet.Add(new PdfName2(StringLookup.Get("", 59323)));
		root.Set(StringLookup.Get("", 60727), procSet);
	}

	public object Clone() {
		// addProcSet is false, so no new proc set array is written onto the clone; the new
		// instance builds its own image list from the cloned root.
		var clone = DictionaryCloner.Clone(root);
		var value = new AcroFormState(clone, false);
		return value;
	}

	private void EnsureCategory(string key) {
		if (root[key] == null) {
			var category = new PdfDictionary2();
			root.Set(key, category);
		}
	}

	/// <summary>
	/// Rebuilds images from scratch: each stream in the scanned sub-dictionary whose subtype name
	/// matches is wrapped in an Image. Non-stream values, streams without that name, and streams
	/// whose Image constructor throws are skipped silently.
	/// </summary>
	private void LoadImages() {
		images = new System.Collections.Generic.List<Bytescout.PDF.Image>();
		var objects = (root[StringLookup.Get("", 63276)] as PdfDictionary2);
		if (objects != null) {
			var keys = objects.GetKeys();
			for (int i = 0; i < keys.Length; i++) {
				var stream = (objects[keys[i]] as PdfStream);
				if (stream != null) {
					var subtype = (stream.Dictionary[StringLookup.Get("", 57370)] as PdfName2);
					if (subtype != null) {
						if (subtype.GetValue() == StringLookup.Get("", 57752)) {
							try {
								images.Add(new Bytescout.PDF.Image(stream));
							}
							catch (Exception) {

							}
						}
					}
				}
			}
		}

	}
}
