/*
 * Keeps a page's annotations as typed wrapper objects in step with the PDF array that stores them.
 * LoadAnnotations turns each dictionary in the array into a class picked by its subtype, and Add
 * and RemoveItemAt change the list and the array together. Form fields found while loading are
 * grouped by qualified name in fieldIndices and childFieldIndices, and BuildNamedItems turns those
 * groups into unique captions in NamedItems. The static Merge reads the same maps on target and
 * source pages to find fields whose normalized names clash. It then either joins each clashing
 * pair under a shared parent or renames the incoming field through ResolveConflict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Enumeration follows the order in which items were loaded or added. Popup dictionaries added
/// along with their parent annotation are stored only in the array and never appear in the list.
/// </summary>
class AnnotationCollection : IEnumerable<Annotation>, IEnumerable {
    /// <summary>
    /// Wrapper objects, indexed in the same order used by fieldIndices and childFieldIndices, so an
    /// index stored there is a position in this list.
    /// </summary>
    private readonly List<Annotation> items = new List<Annotation>();
    /// <summary>
    /// The underlying array of annotation dictionaries. It can also hold popup and child
    /// dictionaries that have no wrapper in items.
    /// </summary>
    private readonly PdfArray annotsArray;
    /// <summary>
    /// Not readonly because CopyWith swaps in the target page after construction, before any item
    /// is cloned.
    /// </summary>
    private PdfPage page;
    private readonly PdfDocument2 document;
    /// <summary>
    /// Maps each field's qualified name to every items position that has it. LoadAnnotations fills
    /// it, and Merge treats an empty map as a sign that loading has not run yet.
    /// </summary>
    private Dictionary<string, List<int>> fieldIndices = new Dictionary<string, List<int>>();
    /// <summary>
    /// For each qualified name, holds the first position seen plus any later positions whose field
    /// type came from the parent dictionary. BuildNamedItems uses it to decide which duplicate
    /// check boxes get a state suffix.
    /// </summary>
    private Dictionary<string, List<int>> childFieldIndices = new Dictionary<string, List<int>>();
    /// <summary>
    /// Caption-to-field map built by BuildNamedItems. Each key is unique because clashing captions
    /// get a separator and a counter appended.
    /// </summary>
    public Dictionary<string, Annotation> NamedItems = new Dictionary<string, Annotation>();
    public Annotation this[int index] {
        get {
            return items[index];
        }
    }
    /// <summary>
    /// Linear search over items in order that skips any annotation that is not a ConnectorShape.
    /// Caption is compared before QualifiedName for each field, so the first field matching either
    /// one wins, and null is returned when nothing matches.
    /// </summary>
    public Annotation this[string name] {
        get {
            foreach(Annotation annotation in items) {
                ConnectorShape field = annotation as ConnectorShape;
                if(field != null) {
                    if(field.Caption == name) return field;
                    if(field.QualifiedName == name) return field;
                }
            }
            return null;
        }
    }
    public int Count {
        get {
            return items.Count;
        }
    }
    /// <summary>
    /// Starts with a fresh empty array. It is used by CopyWith, so no existing annotations are
    /// read.
    /// </summary>
    internal AnnotationCollection(PdfDocument2 document, PdfPage page) {
        annotsArray = new PdfArray();
        this.document = document;
        this.page = page;
    }
    /// <summary>
    /// Wraps an existing array and loads it at once, so items, the index maps and NamedItems are
    /// ready as soon as the constructor returns.
    /// </summary>
    internal AnnotationCollection(PdfArray array, PdfDocument2 document, PdfPage page) {
        annotsArray = array; this.document = document;
        this.page = page; LoadAnnotations();
    }
    /// <summary>
    /// Stores a clone bound to this collection's document and page, never the caller's object. The
    /// type checks below look at the original annotation. NamedItems and the index maps are filled
    /// only by LoadAnnotations, so an item added here can be found through the string indexer but
    /// not through NamedItems.
    /// </summary>
    public void Add(Annotation annotation) {
        if(annotation == null) throw new ArgumentNullException();
        Annotation copy = annotation.Clone(document, page);
        items.Add(copy);
        annotsArray.Add(copy.Dictionary);
        // An AnnotationBase returns early, so it is never registered as a field even if it is also
        // a ConnectorShape.
        if(annotation is AnnotationBase) {
            ReferenceTarget popup = (annotation as AnnotationBase).Popup;
            if(popup != null) {
                // The popup is cloned separately and linked both ways: its parent is set to the
                // copy, and the copy's dictionary points at the popup's dictionary. The popup
                // dictionary is then added to the array right after its owner.
                Annotation popupCopy = popup.Clone(document, page);
                (popupCopy as ReferenceTarget).SetParent(copy);
                copy.Dictionary.Set(StringDecryptor.DecryptString("", 63369), popupCopy.Dictionary);
                annotsArray.Add(popupCopy.Dictionary);
            }
            return;
        }
        // Fields are registered with the document only when the collection has one. A collection
        // built with a null document still stores the field.
        if(annotation is ConnectorShape) {
            if(document != null) {
                document.RegisterField(copy as ConnectorShape);
            }
            return;
        }
    }
    /// <summary>
    /// Removal mirrors Add: the wrapper, its dictionary, its popup and any dictionaries chained to
    /// it through a parent entry are removed from the array, and a field is unregistered from the
    /// document.
    /// </summary>
    public void RemoveItemAt(int index) {
        if(index < 0 || index >= Count) throw new IndexOutOfRangeException();
        Annotation removed = items[index];
        items.RemoveAt(index);
        RemoveFromArray(removed.Dictionary);
        if(removed is AnnotationBase) {
            ReferenceTarget popup = (removed as AnnotationBase).Popup;
            if(popup != null) RemoveFromArray(popup.Dictionary);
            PdfDictionary target = removed.Dictionary;
            // The scan restarts at 0 after every match, and the matched entry becomes the new
            // target. This removes a whole chain: A, then the entry whose parent is A, then the
            // entry whose parent is that one, and so on. Each removed entry's popup dictionary is
            // removed with it.
            int position = 0;
            while(position < annotsArray.Count) {
                PdfDictionary entry = annotsArray[position] as PdfDictionary;
                PdfDictionary parent = entry[StringDecryptor.DecryptString("", 57961)] as PdfDictionary;
                if(parent != null && parent == target) {
                    RemoveFromArray(entry);
                    PdfDictionary popupEntry = entry[StringDecryptor.DecryptString("", 61877)] as PdfDictionary;
                    if(popupEntry != null) RemoveFromArray(popupEntry); target = entry; position = 0;
                }
                else position++;
            }
        }
        if(removed is ConnectorShape && document != null) {
            document.UnregisterField(removed as ConnectorShape);
        }
    }
    /// <summary>
    /// Count is read once because every RemoveItemAt(0) shrinks the list. Always removing index 0
    /// empties it through the same path as single removals, so popups, chained entries and field
    /// registrations are all cleaned up.
    /// </summary>
    public void Clear() {
        int count = Count;
        for(int i = 0; i < count; i++) {
            RemoveItemAt(0);
        }
    }
    /// <summary>
    /// Returns the live array held by this collection, so changes made by the caller affect this
    /// collection directly.
    /// </summary>
    internal PdfArray GetNodes() {
        return annotsArray;
    }
    /// <summary>
    /// The page is replaced before the loop, so Add clones each item against targetDocument and
    /// targetPage. Popups are re-cloned and fields re-registered with the target document the same
    /// way.
    /// </summary>
    internal AnnotationCollection CopyWith(PdfDocument2 targetDocument, PdfPage targetPage) {
        AnnotationCollection copy = new AnnotationCollection(targetDocument, page);
        copy.page = targetPage;
        for(int i = 0; i < items.Count; i++) copy.Add(items[i]);
        return copy;
    }
    /// <summary>
    /// Compares by reference and removes only the first match. A dictionary that is not in the
    /// array is ignored.
    /// </summary>
    private void RemoveFromArray(PdfDictionary dictionary) {
        for(int i = 0; i < annotsArray.Count; i++) {
            if(annotsArray[i] == dictionary) { annotsArray.RemoveAt(i); break; }
        }
    }
    /// <summary>
    /// Rebuilds items from the array. A dictionary is skipped when it is not a dictionary, when it
    /// has the entry checked first, when its subtype is not a name, or when its subtype has no
    /// matching class. Each kept annotation is bound to this page and appended, then NamedItems is
    /// rebuilt from the field index maps.
    /// </summary>
    private void LoadAnnotations() {
        items.Clear();
        for(int index = 0; index < annotsArray.Count; index++) {
            PdfDictionary dictionary = annotsArray[index] as PdfDictionary;
            if(dictionary != null) {
                if(dictionary[StringDecryptor.DecryptString("", 58903)] == null) {
                    PdfName subtype = dictionary[StringDecryptor.DecryptString("", 57861)] as PdfName;
                    if(subtype != null) {
                        Annotation annotation = null;
                        string subtypeName = subtype.GetValue();
                        // Switches on a hash of the subtype name, then confirms with an exact
                        // string comparison, so two names with the same hash never pick the wrong
                        // class.
                        switch(Fnv1aHasher.ComputeFnv1aHash(subtypeName)) {
                            case 57943887U:
                            if(subtypeName == StringDecryptor.DecryptString("", 58075)) {
                                annotation = new InkAnnotation(dictionary, document);
                            }

                            break;
                            case 447952502U:
                            if(subtypeName == StringDecryptor.DecryptString("", 61630)) {
                                annotation = new SubtypeAnnotation3(dictionary, document);
                            }

                            break;
                            case 468690802U:
                            if(subtypeName == StringDecryptor.DecryptString("", 63158)) {
                                annotation = new U3DAnnotation(dictionary, document);
                            }

                            break;
                            case 486403108U:
                            if(subtypeName == StringDecryptor.DecryptString("", 57562)) {
                                annotation = new SubtypeAnnotation1(dictionary, document);
                            }

                            break;
                            case 589623624U:
                            if(subtypeName == StringDecryptor.DecryptString("", 62260)) {
                                annotation = new CaretAnnotation(dictionary, document);
                            }

                            break;
                            case 733215905U:
                            if(subtypeName == StringDecryptor.DecryptString("", 63556)) {
                                annotation = new SubtypeAnnotation4(dictionary, document);
                            }

                            break;
                            case 1001580974U:
                            if(subtypeName == StringDecryptor.DecryptString("", 62965)) {
                                annotation = new FileAttachmentAnnotation(dictionary, document);
                            }

                            break;
                            case 1041509726U:
                            if(subtypeName == StringDecryptor.DecryptString("", 57351)) {
                                annotation = new SubtypeAnnotation6(dictionary, document);
                            }

                            break;
                            case 2166834857U:
                            if(subtypeName == StringDecryptor.DecryptString("", 58844)) {
                                annotation = new CircleAnnotation(dictionary, document);
                            }

                            break;
                            case 2204665967U:
                            if(subtypeName == StringDecryptor.DecryptString("", 61587)) {
                                annotation = new ColorSource(dictionary, document);
                            }

                            break;
                            case 2382947721U:
                            if(subtypeName == StringDecryptor.DecryptString("", 62574)) {
                                annotation = new LinkAnnotation(dictionary, document);
                            }

                            break;
                            case 2386032169U:
                            if(subtypeName == StringDecryptor.DecryptString("", 60341)) {
                                annotation = new PolygonAnnotation(dictionary, document);
                            }

                            break;
                            case 2550723911U:
                            if(subtypeName == StringDecryptor.DecryptString("", 58388)) {
                                annotation = new LineAnnotation(dictionary, document);
                            }

                            break;
                            case 2592407839U:
                            if(subtypeName == StringDecryptor.DecryptString("", 62148)) {
                                annotation = new SubtypeAnnotation5(dictionary, document);
                            }

                            break;
                            case 2614674993U:
                            if(subtypeName == StringDecryptor.DecryptString("", 61774)) {
                                annotation = new ScreenAnnotation(dictionary, document);
                            }

                            break;
                            case 2624127084U:
                            if(subtypeName == StringDecryptor.DecryptString("", 63383)) {
                                annotation = new FreeTextAnnotation(dictionary, document);
                            }

                            break;
                            case 3016399412U:
                            if(subtypeName == StringDecryptor.DecryptString("", 62402)) {
                                annotation = new SoundAnnotation(dictionary, document);
                            }

                            break;
                            case 3881286101U:
                            if(subtypeName == StringDecryptor.DecryptString("", 57500)) {
                                annotation = new PolyLineAnnotation(dictionary, document);
                            }

                            break;
                            case 3941664199U:
                            if(subtypeName == StringDecryptor.DecryptString("", 58328)) {
                                annotation = new SubtypeAnnotation2(dictionary, document);
                            }

                            break;
                            case 4019534117U:
                            if(subtypeName == StringDecryptor.DecryptString("", 60179)) {
                                // The field type is read from the widget's own dictionary first
                                // and otherwise from its direct parent, one level only. Taking it
                                // from the parent marks the field as inherited for
                                // childFieldIndices.
                                PdfName fieldType = dictionary[StringDecryptor.DecryptString("", 62118)] as PdfName;
                                bool inherited = false;
                                if(fieldType == null) {
                                    PdfDictionary parent = dictionary[StringDecryptor.DecryptString("", 62213)] as PdfDictionary;
                                    if(parent != null) {
                                        fieldType = parent[StringDecryptor.DecryptString("", 62118)] as PdfName;
                                        inherited = true;
                                    }
                                }

                                if(fieldType != null) {
                                    string fieldTypeName = fieldType.GetValue();
                                    if(fieldTypeName == StringDecryptor.DecryptString("", 57661)) {
                                        annotation = new EditBoxAnnotation(dictionary, document);
                                    }
                                    else if(fieldTypeName == StringDecryptor.DecryptString("", 63614)) {
                                        // Button kinds are chosen by flag bits counted from 0: bit
                                        // 16 (65536) gives a push button, else bit 15 (32768)
                                        // gives a radio button, else a check box. For example,
                                        // flags 49152 have bit 15 set but not bit 16, so the
                                        // result is a radio button.
                                        uint buttonFlags = GetFieldFlags(dictionary);
                                        if((buttonFlags >> 16) % 2 != 0) annotation = new PushButtonAnnotation(dictionary, document);
                                        else if((buttonFlags >> 15) % 2 != 0) annotation = new RadioButtonAnnotation(dictionary, document);
                                        else annotation = new CheckBoxAnnotation(dictionary, document);
                                    }
                                    else if(fieldTypeName == StringDecryptor.DecryptString("", 59508)) {
                                        // Bit 17 (131072) selects a combo box, and any other
                                        // choice field becomes a list box.
                                        uint choiceFlags = GetFieldFlags(dictionary);
                                        if((choiceFlags >> 17) % 2 != 0) annotation = new ComboBoxAnnotation(dictionary, document);
                                        else annotation = new ListBoxAnnotation(dictionary, document);
                                    }
                                    // A field whose type matches none of the three names leaves
                                    // annotation null and is neither indexed nor added.
                                    if(annotation != null) {
                                        ConnectorShape field = annotation as ConnectorShape;
                                        string qualifiedName = field.QualifiedName;
                                        // items.Count here equals the index this annotation
                                        // receives at the Add below, which keeps the stored
                                        // positions valid.
                                        int position = items.Count;
                                        // The first position for a name always goes into both
                                        // maps. Later positions go into fieldIndices every time,
                                        // but into childFieldIndices only when the type was
                                        // inherited.
                                        if(fieldIndices.ContainsKey(qualifiedName)) {
                                            if(inherited) childFieldIndices[qualifiedName].Add(position);
                                            fieldIndices[qualifiedName].Add(position);
                                        }
                                        else {
                                            fieldIndices.Add(qualifiedName, new List<int>() { position });
                                            childFieldIndices.Add(qualifiedName, new List<int>() { position });
                                        }
                                    }
                                }
                            }

                            break;
                            case 4207512678U:
                            if(subtypeName == StringDecryptor.DecryptString("", 63467)) {
                                annotation = new SquareAnnotation(dictionary, document);
                            }

                            break;
                        }

                        if(annotation != null) {
                            annotation.SetPage(page, false);
                            items.Add(annotation);
                        }
                    }
                }
            }
        }

        BuildNamedItems();
    }
    /// <summary>
    /// Trims trailing dots, turns every whitespace character into a space, and turns character code
    /// 8722 and any dash punctuation into '-'. For example, "Total\t–Sum.." becomes "Total -Sum".
    /// </summary>
    private static string NormalizeName(string name) {
        string trimmed = name.TrimEnd('.');
        StringBuilder builder = new StringBuilder(trimmed.Length);
        for(int i = 0; i < trimmed.Length; i++) {
            char character = trimmed[i]; bool isWhiteSpace = char.IsWhiteSpace(character);
            if(isWhiteSpace) builder.Append(' ');
            else if(character == 8722 || (char.IsPunctuation(character) && char.GetUnicodeCategory(character) == System.Globalization.UnicodeCategory.DashPunctuation)) builder.Append('-');
            else builder.Append(character);
        }

        return builder.ToString();
    }
    /// <summary>
    /// Assigns a caption to every field recorded in fieldIndices and adds it to NamedItems. Every
    /// field under a duplicated name gets a key: a clashing caption is made unique with a separator
    /// and a counter. A single field is added only if its caption is still free.
    /// </summary>
    private void BuildNamedItems() {
        foreach(KeyValuePair<string, List<int>> entry in fieldIndices) {
            string name = NormalizeName(entry.Key);
            if(entry.Value.Count > 1) {
                for(int i = 0; i < entry.Value.Count; i++) {
                    ConnectorShape field = items[entry.Value[i]] as ConnectorShape;
                    bool inherited = false;
                    if(childFieldIndices.ContainsKey(entry.Key)) {
                        // The first position is always in the child list, so a count above 1 means
                        // at least one later duplicate inherited its type. In that case the first
                        // field is also treated as inherited.
                        if(childFieldIndices[entry.Key].Count > 1 && ListUtil.Contains<int>(childFieldIndices[entry.Key], entry.Value[i], null)) {
                            inherited = true;
                        }
                    }

                    // An inherited check box gets name, separator and a suffix. The suffix is the
                    // first appearance-state key that differs from the excluded state string, or
                    // else the second key. When neither key qualifies, it stays the loop position
                    // i, for example "0" for the first field in the group.
                    if(inherited && items[entry.Value[i]] is CheckBoxAnnotation) {
                        string suffix = i.ToString();
                        CheckBoxAnnotation checkBox = items[entry.Value[i]] as CheckBoxAnnotation; PdfDictionary appearance = checkBox.Dictionary[StringDecryptor.DecryptString("", 61022)] as PdfDictionary;
                        PdfDictionary normalAppearance = appearance != null ? appearance[StringDecryptor.DecryptString("", 58164)] as PdfDictionary : null;
                        PdfDictionary downAppearance = appearance != null ? appearance[StringDecryptor.DecryptString("", 62819)] as PdfDictionary : null;
                        string[] states = null;
                        // Keys come from the normal appearance when it has any entries, otherwise
                        // from the down appearance.
                        if(normalAppearance != null && normalAppearance.Count > 0) {
                            states = normalAppearance.GetKeys();
                        }
                        else if(downAppearance != null && downAppearance.Count > 0) {
                            states = downAppearance.GetKeys();
                        }

                        if(states != null && states.Length != 0 && states[0] != StringDecryptor.DecryptString("", 61339)) suffix = states[0];
                        else if(states != null && states.Length > 1 && states[1] != StringDecryptor.DecryptString("", 61339)) suffix = states[1];
                        field.Caption = name + StringDecryptor.DecryptString("", 60387) + suffix;
                    }
                    else {
                        field.Caption = name;
                    }

                    if(!NamedItems.ContainsKey(field.Caption)) {
                        NamedItems.Add(field.Caption, field);
                    }
                    else {
                        // Counters start at 0 and climb until the key is free. For example, if
                        // "Name" and "Name" plus separator and "0" are both taken, the field is
                        // stored under "Name" plus separator and "1", while its Caption stays
                        // unchanged.
                        int counter = 0; string uniqueName = field.Caption + StringDecryptor.DecryptString("", 60387) + counter.ToString();
                        while(NamedItems.ContainsKey(uniqueName)) {
                            counter++; uniqueName = field.Caption + StringDecryptor.DecryptString("", 60387) + counter.ToString();
                        }

                        NamedItems.Add(uniqueName, field);
                    }
                }
            }
            else if(entry.Value.Count == 1) {
                // A lone field's caption is the normalized name. If another group already claimed
                // that caption, the field is left out of NamedItems.
                ConnectorShape single = items[entry.Value[0]] as ConnectorShape; single.Caption = name;
                if(!NamedItems.ContainsKey(single.Caption)) NamedItems.Add(single.Caption, single);
            }
        }
    }
    /// <summary>
    /// Nothing happens when either page list is null or the source has no pages. Pages whose
    /// fieldIndices is empty are loaded first so their maps and NamedItems exist. Every incoming
    /// field whose normalized name is already in the existing map is then either merged or renamed.
    /// </summary>
    internal static void Merge(PageList targetPages, PageList sourcePages, DocumentCatalog catalog, bool mergeFields) {
        if(targetPages == null) return;
        if(sourcePages == null) return;
        if(sourcePages.Count == 0) return;
        Dictionary<string, Annotation> existing;
        if(targetPages.Count > 0) {
            if(targetPages[0].Annotations.fieldIndices.Count == 0) targetPages[0].Annotations.LoadAnnotations();
            // The first target page's NamedItems are copied, and later pages add only keys not
            // seen yet, so the earliest page wins for a repeated caption.
            existing = new Dictionary<string, Annotation>(targetPages[0].Annotations.NamedItems);
        }
        else existing = new Dictionary<string, Annotation>();
        for(int pageIndex = 1; pageIndex < targetPages.Count; pageIndex++) {
            if(targetPages[pageIndex].Annotations.fieldIndices.Count == 0) targetPages[pageIndex].Annotations.LoadAnnotations();
            foreach(var named in targetPages[pageIndex].Annotations.NamedItems) {
                if(!existing.ContainsKey(named.Key)) existing.Add(named.Key, named.Value);
            }
        }

        // Every source field is listed with its normalized name as its caption, including
        // duplicates. A field whose name is not already in existing is left untouched by the loop
        // below.
        var incoming = new List<KeyValuePair<string, Annotation>>();
        for(int sourceIndex = 0; sourceIndex < sourcePages.Count; sourceIndex++) {
            if(sourcePages[sourceIndex].Annotations.fieldIndices.Count == 0) sourcePages[sourceIndex].Annotations.LoadAnnotations();
            foreach(var group in sourcePages[sourceIndex].Annotations.fieldIndices) {
                string name = NormalizeName(group.Key);
                for(int i = 0; i < group.Value.Count; i++) {
                    ConnectorShape field = sourcePages[sourceIndex].Annotations.items[group.Value[i]] as ConnectorShape;
                    field.Caption = name;
                    incoming.Add(new KeyValuePair<string, Annotation>(field.Caption, field));
                }
            }
        }

        foreach(var pair in incoming) {
            if(existing.ContainsKey(pair.Key)) {
                // A field's value entry and parent entry decide the branch below. The type is read
                // from the field itself or, when it is missing, from the nearest ancestor up the
                // parent chain that has it.
                ConnectorShape existingField = existing[pair.Key] as ConnectorShape; PdfString existingValue = existingField.Dictionary[StringDecryptor.DecryptString("", 61844)] as PdfString;
                string existingType = existingField.Dictionary[StringDecryptor.DecryptString("", 63294)] != null ? existingField.Dictionary[StringDecryptor.DecryptString("", 63294)].ToString() : "";
                PdfDictionary existingParent = existingField.Dictionary[StringDecryptor.DecryptString("", 61422)] as PdfDictionary;
                while(existingType == "" && existingParent != null) {
                    if(existingParent[StringDecryptor.DecryptString("", 63294)] != null) existingType = existingParent[StringDecryptor.DecryptString("", 63294)].ToString();
                    existingParent = existingParent[StringDecryptor.DecryptString("", 61422)] as PdfDictionary;
                }

                // The parent variable was walked up the chain to find the type, so it is reset
                // here to the direct parent before the branch tests use it.
                existingParent = existingField.Dictionary[StringDecryptor.DecryptString("", 61422)] as PdfDictionary; ConnectorShape incomingField = pair.Value as ConnectorShape; PdfString incomingValue = incomingField.Dictionary[StringDecryptor.DecryptString("", 61844)] as PdfString;
                string incomingType = incomingField.Dictionary[StringDecryptor.DecryptString("", 63294)] != null ? incomingField.Dictionary[StringDecryptor.DecryptString("", 63294)].ToString() : "";
                PdfDictionary incomingParent = incomingField.Dictionary[StringDecryptor.DecryptString("", 61422)] as PdfDictionary;
                while(incomingType == "" && incomingParent != null) {
                    if(incomingParent[StringDecryptor.DecryptString("", 63294)] != null) incomingType = incomingParent[StringDecryptor.DecryptString("", 63294)].ToString();
                    incomingParent = incomingParent[StringDecryptor.DecryptString("", 61422)] as PdfDictionary;
                }

                incomingParent = incomingField.Dictionary[StringDecryptor.DecryptString("", 61422)] as PdfDictionary;
                // When both fields lack a value and both have parents, they are merged if
                // mergeFields is set and their types match. Otherwise they are renamed, but only
                // when the key equals the incoming qualified name, with or without trailing dots.
                if(existingValue == null && existingParent != null && incomingValue == null && incomingParent != null) {
                    if(mergeFields && existingType == incomingType) {
                        MergeAttributes(existingField, incomingField, existingParent, incomingParent);
                    }
                    else {
                        if(pair.Key == incomingField.QualifiedName || pair.Key == incomingField.QualifiedName.TrimEnd('.')) {
                            string uniqueName = pair.Key; int suffix = 0;
                            // The loop always runs at least once because pair.Key is already in
                            // existing. Candidates are key plus suffix 0, 1, and so on, plus the
                            // appended string. When the key already ends with that string,
                            // trailing dots are trimmed first, so the key is not doubled.
                            while(existing.ContainsKey(uniqueName) || existing.ContainsKey(uniqueName.TrimEnd('.'))) {
                                if(pair.Key.EndsWith(StringDecryptor.DecryptString("", 57527))) {
                                    uniqueName = pair.Key.TrimEnd('.') + suffix.ToString() + StringDecryptor.DecryptString("", 57527);
                                }
                                else uniqueName = pair.Key + suffix.ToString() + StringDecryptor.DecryptString("", 57527);
                                suffix++;
                            }

                            // A radio button with an export value gets a caption made from the new
                            // name plus the existing field's export value. Any other field gets
                            // the name with trailing dots trimmed. The new caption is then added
                            // to existing so later clashes see it.
                            incomingField.QualifiedName = uniqueName; if(incomingField is RadioButtonAnnotation && (incomingField as RadioButtonAnnotation).ExportValue != "") incomingField.Caption = uniqueName + (existingField as RadioButtonAnnotation).ExportValue;
                            else incomingField.Caption = uniqueName.TrimEnd('.');
                            existing.Add(incomingField.Caption, pair.Value);
                        }
                    }
                }
                else if(existingValue == null && existingParent != null) {
                    if(mergeFields && existingType == incomingType) {
                        MergeAttributes(existingField, incomingField, existingParent, null);
                    }
                    else {
                        ResolveConflict(pair, existingField, incomingField, existing);
                    }
                }
                else if(incomingValue == null && incomingParent != null) {
                    if(mergeFields && existingType == incomingType) {
                        MergeAttributes(incomingField, existingField, incomingParent, null);
                    }
                    else {
                        ResolveConflict(pair, existingField, incomingField, existing);
                    }
                }
                else {
                    // Neither field fits the parent-without-value pattern, so when merging a new
                    // parent dictionary is built. Shared entries are moved from the existing field
                    // into it and removed from both fields, both dictionaries become its kids, and
                    // each field points back to it.
                    if(mergeFields && existingType == incomingType) {
                        PdfDictionary mergedParent = new PdfDictionary();
                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 63208)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 63208), existingField.Dictionary[StringDecryptor.DecryptString("", 63208)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 63208)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 63208));
                        }

                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 61844)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 61844), existingField.Dictionary[StringDecryptor.DecryptString("", 61844)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 61844)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 61844));
                        }

                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 59595)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 59595), existingField.Dictionary[StringDecryptor.DecryptString("", 59595)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 59595)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 59595));
                        }

                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 61833)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 61833), existingField.Dictionary[StringDecryptor.DecryptString("", 61833)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 61833)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 61833));
                        }

                        PdfArray kids = new PdfArray(); kids.Add(existingField.Dictionary);
                        kids.Add(incomingField.Dictionary);
                        mergedParent.Set(StringDecryptor.DecryptString("", 59308), kids); ConnectorShape parentField = null;
                        // The type must be read here, before the entries moved below take it off
                        // the existing field's dictionary.
                        string fieldType = existingField.Dictionary[StringDecryptor.DecryptString("", 63294)].ToString();
                        if(fieldType == StringDecryptor.DecryptString("", 62362)) {
                            // The parent's button class follows the existing field's NoZoomFlag
                            // and PrintFlag properties, checked in that order.
                            FlaggedAnnotation flagged = existingField as FlaggedAnnotation;
                            if(flagged.NoZoomFlag) parentField = new PushButtonAnnotation(mergedParent, targetPages.Document);
                            else if(flagged.PrintFlag) parentField = new RadioButtonAnnotation(mergedParent, targetPages.Document);
                            else parentField = new CheckBoxAnnotation(mergedParent, targetPages.Document);
                        }
                        else if(fieldType == StringDecryptor.DecryptString("", 60965)) {
                            parentField = new EditBoxAnnotation(mergedParent, targetPages.Document);
                        }
                        else if(fieldType == StringDecryptor.DecryptString("", 61775)) {
                            TextElement textElement = existingField as TextElement;
                            // IsHidden on the existing field chooses a combo box, and otherwise a
                            // list box wraps the new parent.
                            if(textElement.IsHidden) parentField = new ComboBoxAnnotation(mergedParent, targetPages.Document);
                            else parentField = new ListBoxAnnotation(mergedParent, targetPages.Document);
                        }
                        else if(fieldType == StringDecryptor.DecryptString("", 60979)) {
                            parentField = new SignatureAnnotation(mergedParent, targetPages.Document);
                        }

                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 63294)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 63294), existingField.Dictionary[StringDecryptor.DecryptString("", 63294)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 63294)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 63294));
                        }

                        if(existingField.Dictionary[StringDecryptor.DecryptString("", 59849)] != null) {
                            mergedParent.Set(StringDecryptor.DecryptString("", 59849), existingField.Dictionary[StringDecryptor.DecryptString("", 59849)]);
                            existingField.Dictionary.Remove(StringDecryptor.DecryptString("", 59849)); incomingField.Dictionary.Remove(StringDecryptor.DecryptString("", 59849));
                        }

                        // The parent wrapper is registered with the catalog before both children
                        // are pointed at the shared dictionary.
                        catalog.AddField(parentField);
                        existingField.Dictionary.Set(StringDecryptor.DecryptString("", 61422), mergedParent);
                        incomingField.Dictionary.Set(StringDecryptor.DecryptString("", 61422), mergedParent);
                    }
                    else {
                        ResolveConflict(pair, existingField, incomingField, existing);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Makes target part of source's group. One entry is copied from source onto target even when
    /// source lacks it. Two entries are dropped from target when only target has a Name. An edit
    /// box takes its text from sourceParent. sourceParent must not be null, since it is read
    /// without a check.
    /// </summary>
    internal static void MergeAttributes(ConnectorShape source, ConnectorShape target, PdfDictionary sourceParent, PdfDictionary targetParent) {
        PdfDictionary targetDictionary = target.Dictionary;
        targetDictionary.Set(StringDecryptor.DecryptString("", 61081), source.Dictionary[StringDecryptor.DecryptString("", 61081)]);

        if(source.Name == "" && target.Name != "") {
            target.Dictionary.Remove(StringDecryptor.DecryptString("", 63196));
            target.Dictionary.Remove(StringDecryptor.DecryptString("", 60585));
        }

        // The text is decoded from sourceParent's entry. A value that is not a PdfString leaves
        // the target's Text2 empty.
        if(source is EditBoxAnnotation && target is EditBoxAnnotation && sourceParent[StringDecryptor.DecryptString("", 57492)] != null) {
            EditBoxAnnotation editBox = target as EditBoxAnnotation; PdfString parentText = sourceParent[StringDecryptor.DecryptString("", 57492)] as PdfString;
            string text = parentText == null ? "" : parentText.DecodeText(); editBox.Text2 = text;
        }

        // When the source parent has a kids array, either the target parent's kids not yet in it
        // are appended, or, without usable target kids, the target's own dictionary is appended.
        // Without a kids array on the source parent, nothing is linked.
        PdfArray kids = sourceParent[StringDecryptor.DecryptString("", 61236)] as PdfArray;
        if(kids != null) {
            if(targetParent != null && targetParent[StringDecryptor.DecryptString("", 61236)] != null) {
                PdfArray targetKids = targetParent[StringDecryptor.DecryptString("", 61236)] as PdfArray;
                for(int i = 0; i < targetKids.Count; i++) {
                    if(kids.IndexOf(targetKids[i]) < 0) kids.Add(targetKids[i]);
                }
            }
            else kids.Add(target.Dictionary);
        }
    }
    /// <summary>
    /// Finds a free name by appending 0, 1, and so on to the original key, never to the last
    /// attempt. For example, with "A" and "A0" taken, the result is "A1". A radio button with an
    /// export value has it appended to its caption, and both forms must be free. The caption is
    /// then added to names so later incoming fields see it.
    /// </summary>
    internal static void ResolveConflict(KeyValuePair<string, Annotation> entry, ConnectorShape existingField, ConnectorShape incomingField, Dictionary<string, Annotation> names) {
        int counter = 0;
        string qualifiedName = entry.Key, caption;
        if(incomingField is RadioButtonAnnotation && (incomingField as RadioButtonAnnotation).ExportValue != "") caption = qualifiedName + (existingField as RadioButtonAnnotation).ExportValue;
        else caption = qualifiedName;
        while(names.ContainsKey(qualifiedName) || names.ContainsKey(caption)) {
            qualifiedName = entry.Key + counter.ToString();
            counter++;
            if(incomingField is RadioButtonAnnotation && (incomingField as RadioButtonAnnotation).ExportValue != "") caption = qualifiedName + (existingField as RadioButtonAnnotation).ExportValue;
            else caption = qualifiedName;
        }

        incomingField.QualifiedName = qualifiedName; incomingField.Caption = caption;
        names.Add(incomingField.Caption, entry.Value);
    }
    /// <summary>
    /// Reads the flags number from the field and falls back to its direct parent only. It returns 0
    /// when neither has one, so a missing flags entry selects a check box or a list box in
    /// LoadAnnotations.
    /// </summary>
    private uint GetFieldFlags(PdfDictionary dictionary) {
        PdfNumber flags = dictionary[StringDecryptor.DecryptString("", 59466)] as PdfNumber;
        if(flags == null) {
            PdfDictionary parent = dictionary[StringDecryptor.DecryptString("", 61779)] as PdfDictionary; if(parent != null) flags = parent[StringDecryptor.DecryptString("", 59466)] as PdfNumber;
        }

        uint value = 0;
        if(flags != null) {
            value = (uint)flags.IntValue();
        }

        return value;
    }
    /// <summary>
    /// Returns the list's own enumerator, so changing the collection during a foreach throws
    /// InvalidOperationException.
    /// </summary>
    [ComVisible(false)]public IEnumerator<Annotation> GetEnumerator() {
        return items.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
