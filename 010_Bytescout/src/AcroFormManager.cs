using System;
using System.Collections.Generic;

class AcroFormManager :System. ICloneable {
	private ItemList<ImageSaver>widgets;
	private readonly PdfDictionary root;
	public bool HideAnnotations { set { hideAnnotations=value; } }
	public PdfDictionary Root { get { return root; } }

	public ItemList<ImageSaver> Widgets {
		get {
			if (widgets == null)
				LoadWidgets();
			return widgets;
		}
	}

	public AcroFormManager() : this(true) { }
	private bool hideAnnotations=false;
	public AcroFormManager(bool addProcSet) {
		root=new PdfDictionary();

		if (addProcSet) {
			AddProcSet();
		}
		LoadWidgets();
	}

	public AcroFormManager(PdfDictionary dictionary) : this(dictionary, true) { }

	public AcroFormManager(PdfDictionary dictionary, bool addProcSet) {
		if (dictionary == null) throw new InvalidMatrixException();
		root=dictionary;
		LoadWidgets();
		if (addProcSet) {

			AddProcSet();
		}
	}
	public string AddObject(ResourceKind kind,PdfObject value) {
		var categoryKey = GetCategoryKey(kind);
		EnsureCategory(categoryKey);
		var category = (root[categoryKey] as PdfDictionary);
		string name;
		if (category.TryFindKey(value, out name)) return name;
		name = GetUniqueName(category, kind);
		category.Set(name, value);
		if (kind == ResourceKind.PrintScaling) {
			var stream = value as PdfStream;
			if (stream != null) {
				var subtype = stream.Dictionary[StringDecryptor.DecryptString("", 57897)] as PdfName;
				if (subtype != null && subtype.GetValue() == StringDecryptor.DecryptString("", 60950)) {
					widgets.Add(new ImageSaver(stream));
				}
			}
		}
		return name;
	}
	public PdfObject GetObject(string name,ResourceKind kind) {
		var category = (root[GetCategoryKey(kind)] as PdfDictionary);
		if (category != null) {
			return category[name];
		}
		return null;
	}

	private string GetCategoryKey(ResourceKind kind) { 
		switch (kind) {
			case ResourceKind.Dests: return StringDecryptor.DecryptString("", 59832);
			case ResourceKind.Names: return StringDecryptor.DecryptString("", 57735);
			case ResourceKind.StructTreeRoot: return StringDecryptor.DecryptString("", 63732);
			case ResourceKind.Outlines: return StringDecryptor.DecryptString("", 61346);
			case ResourceKind.Pages: return StringDecryptor.DecryptString("", 60300);
			case ResourceKind.OutputIntents: return StringDecryptor.DecryptString("", 59331);
			case ResourceKind.PrintScaling: return StringDecryptor.DecryptString("", 57617);
			default: return "";
		}
	}

	private string GetNamePrefix(ResourceKind kind) {
		switch (kind) {
			case ResourceKind.Dests: return StringDecryptor.DecryptString("", 59978);
			case ResourceKind.Names: return StringDecryptor.DecryptString("", 63564);
			case ResourceKind.StructTreeRoot: return hideAnnotations ? StringDecryptor.DecryptString("", 60132) : StringDecryptor.DecryptString("", 63496);
			case ResourceKind.Outlines: return StringDecryptor.DecryptString("", 61168);
			case ResourceKind.Pages: return StringDecryptor.DecryptString("", 63559);
			case ResourceKind.OutputIntents: return StringDecryptor.DecryptString("", 59709);
			case ResourceKind.PrintScaling: return StringDecryptor.DecryptString("", 63244);
			default: return "";
		}
	}

	private string GetUniqueName(PdfDictionary category,ResourceKind kind) {
		var prefix = GetNamePrefix(kind);
		for (int index = 0; index < 10000; index++) if (category[prefix + index] == null) return prefix + index;
		return "";
	}

	private void AddProcSet() {
		var procSet = new PdfArray();
		procSet.Add(new PdfName(StringDecryptor.DecryptString("", 63631)));
		procSet.Add(new PdfName(StringDecryptor.DecryptString("", 63258)));
		procSet.Add(new PdfName(StringDecryptor.DecryptString("", 59032)));
		procSet.Add(new PdfName(StringDecryptor.DecryptString("", 61362)));
		procSet.Add(new PdfName(StringDecryptor.DecryptString("", 59323)));
		root.Set(StringDecryptor.DecryptString("", 60727), procSet);
	}

	public object Clone() {
		var clone = PdfCloner.CloneDictionary(root);
		var value = new AcroFormManager(clone, false);
		return value;
	}

	private void EnsureCategory(string key) {
		if (root[key] == null) {
			var category = new PdfDictionary();
			root.Set(key, category);
		}
	}

	private void LoadWidgets() {
		widgets = new ItemList<ImageSaver>();
		var objects = (root[StringDecryptor.DecryptString("", 63276)] as PdfDictionary);
		if (objects != null) {
			var keys = objects.GetKeys();
			for (int i = 0; i < keys.Length; i++) {
				var stream = (objects[keys[i]] as PdfStream);
				if (stream != null) {
					var subtype = (stream.Dictionary[StringDecryptor.DecryptString("", 57370)] as PdfName);
					if (subtype != null) {
						if (subtype.GetValue() == StringDecryptor.DecryptString("", 57752)) {
							try {
								widgets.Add(new ImageSaver(stream));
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
