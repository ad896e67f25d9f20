/*
 * Keeps a page's annotations in two parallel forms: typed Annotation objects in a list, and the
 * underlying PDF array of annotation dictionaries. Loading from an existing array parses each
 * dictionary into a typed object by its Subtype, and for widgets by its field type and flag bits.
 * Form-field widgets are also indexed by full name, and those indexes feed BuildAltNames, which
 * assigns normalised alternative names used for name lookup. Add and Remove keep the list, the
 * array, popups and the document's field registry in step. The static merge helpers use the
 * alternative names to detect clashing fields when pages from one document are merged into
 * another, then either join them under a shared parent or rename them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Bytescout.PDF;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;


namespace Bytescout.PDF
{
	/// <summary>
	/// The AnnotationCollections object represents a collection of annotations.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DebuggerDisplay("Count = {Count}")]
	public class AnnotationCollections : IEnumerable<Annotation>
	{
		/// <summary>
		/// The PDF array of annotation dictionaries. Besides each item's dictionary it also holds
		/// popup dictionaries, and while parsing it can hold dictionaries that produce no item, so
		/// array positions do not match positions in items.
		/// </summary>
		readonly global::PdfArray array;

		/// <summary>
		/// Typed wrappers in page order. Popups added by Add are not stored here, so Count and
		/// enumeration skip them.
		/// </summary>
		readonly List<Annotation> items = new List<Annotation>();

		Page page;

		/// <summary>
		/// May be null; Add and Remove register or unregister fields only when it is set.
		/// </summary>
		readonly global::IDocumentAccessor document;
		/// <summary>
		/// Gets an Annotation by the annotation's index.
		/// </summary>
		/// <param name="index">An index. The index is a zero-based number, which means the index of the 1st Annotation is 0.</param>
		/// <returns>An Annotation.</returns>
		public Annotation this[int index]
		{
			get
			{
				return items[index];
			}
		}

		/// <summary>
		/// Gets an Annotation by the annotation's name.
		/// </summary>
		/// <param name="name">The annotation's name. The comparison is case-sensitive.</param>
		/// <returns>An Annotation.</returns>
		public Annotation this[string name]
		{
			// Scans linearly and returns the first Field whose AltName or FullName matches
			// exactly. Non-field annotations are never matched, and null is returned when nothing
			// matches.
			get
			{
				for (int i = 0; i < items.Count; i++)
				{
					Field field = items[i] as Field;
					if (field != null)
					{
						if (field.AltName == name)
						{
							return field;
						}
						if (field.FullName == name)
						{
							return field;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the number of Annotation objects in the current AnnotationCollections object.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

        /// <summary>
        /// Maps each widget's full name to its positions in items; a name shared by several widgets
        /// collects several positions. MergePageFields treats an empty map as "not parsed yet".
        /// </summary>
        Dictionary<string, List<int>> fieldIndexes = new Dictionary<string, List<int>>();
        /// <summary>
        /// For each full name, holds the first position plus any later positions whose field type
        /// was inherited from a Parent dictionary. A count above one therefore means at least one
        /// later widget with that name gets its type from a parent.
        /// </summary>
        Dictionary<string, List<int>> childFieldIndexes = new Dictionary<string, List<int>>();

        /// <summary>
        /// Alt names of Widget annotations.
        /// </summary>
        public Dictionary<string, Annotation> AltWidgeNames = new Dictionary<string, Annotation>();

		/// <summary>
		/// Starts with a new, empty array, so nothing is parsed.
		/// </summary>
		internal AnnotationCollections(global::IDocumentAccessor documentAccessor, Page ownerPage)
		{
			array = new global::PdfArray();
			document = documentAccessor;
			page = ownerPage;
		}

		/// <summary>
		/// Wraps an existing array and parses it at once, which fills items, the name indexes and
		/// AltWidgeNames.
		/// </summary>
		internal AnnotationCollections(global::PdfArray annotationArray, global::IDocumentAccessor documentAccessor, Page ownerPage)
		{
			array = annotationArray;
			document = documentAccessor;
			page = ownerPage;
			ParseAnnotations();
		}

		/// <summary>
		/// Adds an Annotation to the current AnnotationCollections.
		/// </summary>
		/// <param name="annotation">An Annotation to be added to the AnnotationCollections. The Annotation itself can be a CircleAnnotation, a CaretAnnotation, a FileAttachmentAnnotation, ... Or a CheckBox, a RadioButton, a ListBox ...</param>
		public void Add(Annotation annotation)
		{
			// A null argument is rejected before anything is changed.
			if (annotation == null)
			{
				throw new ArgumentNullException();
			}
			// The collection stores a copy bound to this page, never the caller's object. Later
			// changes must therefore be made through this[index], not through the original.
			Annotation copy = annotation.CloneForPage(document, page);
			items.Add(copy);
			// The copy's dictionary is appended to the PDF array in the same step, so the list and
			// the array stay in the same relative order.
			array.Add(copy.BaseDictionary);
			if (annotation is MarkupAnnotation)
			{
				// A markup annotation's popup is cloned as well and linked through the "Popup"
				// entry. Its dictionary follows the annotation's in the array, but the popup is
				// not added to items.
				global::TextAnnotation2 popup = (annotation as MarkupAnnotation).popupAnnot;
				if (popup != null)
				{
					Annotation popupCopy = popup.CloneForPage(document, page);
					(popupCopy as global::TextAnnotation2).ShareDictionary(copy);
					copy.BaseDictionary.Set("Popup", popupCopy.BaseDictionary);
					array.Add(popupCopy.BaseDictionary);
				}
			}
			else if (annotation is Field && (document != null))
			{
				// The document's field registry is updated only for fields, and only when a
				// document accessor exists. Markup annotations take the branch above, so they
				// never reach this call.
				document.AddField((Field)copy);
			}
		}

		/// <summary>
		/// Removes an Annotation at a specified index.
		/// </summary>
		/// <param name="index">An index. The index is a zero-based number, which means the index of the 1st Annotation is 0.</param>
		public void Remove(int index)
		{
			// The range check runs first, so an invalid index leaves the list and the array
			// untouched.
			if (index >= Count || index < 0)
			{
				throw new IndexOutOfRangeException();
			}
            Annotation annot = items[index];

			items.RemoveAt(index);
			// Removal from the array is by reference identity. If the dictionary is not in the
			// array, nothing happens.
			RemoveFromArray(annot.BaseDictionary);
            if (annot is MarkupAnnotation)
            {
                global::TextAnnotation2 popup = (annot as MarkupAnnotation).popupAnnot;
                if (popup != null)
                {
                    RemoveFromArray(popup.BaseDictionary);
                }
                // Follows a chain of descendants: it finds an array entry whose "Parent" is the
                // current dictionary, removes it and its "AP" entry, makes that entry the new
                // parent, and restarts the scan from zero. It stops when a full pass finds no
                // child of the current parent.
                global::PdfDictionary2 parent = annot.BaseDictionary;
                int i = 0;
                while (i < array.Count)
                {
                    global::PdfDictionary2 child = array[i] as global::PdfDictionary2;
                    global::PdfDictionary2 childParent = child["Parent"] as global::PdfDictionary2;
                    if (childParent != null && childParent == parent)
                    {
                        RemoveFromArray(child);
                        global::PdfDictionary2 appearance = child["AP"] as global::PdfDictionary2;
                        if (appearance != null)
                        {
                            RemoveFromArray(appearance);
                        }
                        parent = child;
                        i = 0;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            if (annot is Field && (document != null))
            {
                // Unregisters the original object taken from items, which is the same object Add
                // registered.
                document.RemoveField((Field)annot);
            }
		}

		/// <summary>
		/// Removes all Annotation objects from the current AnnotationCollections.
		/// </summary>
		public void Clear()
		{
			// Count is captured first because each Remove(0) shrinks the list. Removing index 0
			// repeatedly empties the list front to back, and each removal also clears the related
			// array entries and field registrations.
			int count = this.Count;
			for (int i = 0; i < count; i++)
			{
				Remove(0);
			}
		}

		/// <summary>
		/// Returns the live array, not a copy, so changes made by the caller also change this
		/// collection's PDF data.
		/// </summary>
		internal global::PdfArray GetAnnotationArray()
		{
			return array;
		}

		/// <summary>
		/// Builds an empty collection and re-adds every item through Add. Each annotation is cloned
		/// again for ownerPage, popups are duplicated, and fields are registered with
		/// documentAccessor.
		/// </summary>
		internal AnnotationCollections CloneForPage(global::IDocumentAccessor documentAccessor, Page ownerPage)
		{
			AnnotationCollections result = new AnnotationCollections(documentAccessor, page);
			result.page = ownerPage;
			for (int i = 0; i < items.Count; i++)
			{
				result.Add(items[i]);
			}
			return result;
		}

		/// <summary>
		/// Removes only the first entry that is the same object reference; later duplicates stay.
		/// </summary>
		void RemoveFromArray(global::PdfDictionary2 dictionary)
		{
			for (int i = 0; i < array.Count; i++)
			{
				if (array[i] == dictionary)
				{
					array.RemoveAt(i);
					break;
				}
			}
		}

		void ParseAnnotations()
		{
			// Only items is reset here. The name indexes and AltWidgeNames keep any entries they
			// already hold.
			items.Clear();
			for (int i = 0; i < array.Count; i++)
			{
				global::PdfDictionary2 dict = array[i] as global::PdfDictionary2;
				if (dict != null)
				{
					// Dictionaries with "Kids" are skipped, so only terminal entries become
					// annotations. Entries that are not dictionaries, have no name-typed Subtype,
					// or have an unlisted subtype are skipped as well.
					if (dict["Kids"] == null)
					{
						global::PdfName2 subtype = dict["Subtype"] as global::PdfName2;
						if (subtype != null)
						{
							Annotation annotation = null;
							string subtypeName;
							subtypeName = subtype.GetValue();
							switch (subtypeName)
							{
								case "Text":
									annotation = new TextAnnotation(dict, document);
                                    break;
								case "Link":
									annotation = new LinkAnnotation(dict, document);
                                    break;
								case "FreeText":
									annotation = new FreeTextAnnotation(dict, document);
                                    break;
								case "Line":
									annotation = new LineAnnotation(dict, document);
                                    break;
								case "Square":
									annotation = new SquareAnnotation(dict, document);
                                    break;
								case "Circle":
									annotation = new CircleAnnotation(dict, document);
                                    break;
								case "Polygon":
									annotation = new PolygonAnnotation(dict, document);
                                    break;
								case "Polyline":
									annotation = new PolylineAnnotation(dict, document);
                                    break;
								case "Highlight":
									annotation = new HighlightAnnotation(dict, document);
                                    break;
								case "Underline":
									annotation = new UnderlineAnnotation(dict, document);
                                    break;
								case "Squiggly":
									annotation = new SquigglyAnnotation(dict, document);
                                    break;
								case "StrikeOut":
									annotation = new StrikeOutAnnotation(dict, document);
                                    break;
								case "Stamp":
									annotation = new RubberStampAnnotation(dict, document);
                                    break;
								case "Caret":
									annotation = new CaretAnnotation(dict, document);
                                    break;
								case "Ink":
									annotation = new InkAnnotation(dict, document);
                                    break;
								case "FileAttachment":
									annotation = new FileAttachmentAnnotation(dict, document);
                                    break;
								case "Sound":
									annotation = new SoundAnnotation(dict, document);
                                    break;
								case "Movie":
									annotation = new MovieAnnotation(dict, document);
                                    break;
								case "Screen":
									annotation = new ScreenAnnotation(dict, document);
                                    break;
								case "3D":
									annotation = new ThreeDAnnotation(dict, document);
                                    break;
								case "Widget":
									// A widget with no own "FT" takes its type from its direct
									// "Parent" dictionary, if there is one. hasParent records that
									// this inheritance happened, which later decides whether the
									// position goes into childFieldIndexes.
									global::PdfName2 ft = dict["FT"] as global::PdfName2;
									bool hasParent = false;
                                    if (ft == null)
                                    {
                                        global::PdfDictionary2 parentDict = dict["Parent"] as global::PdfDictionary2;
                                        if (parentDict != null)
                                        {
                                            ft = parentDict["FT"] as global::PdfName2;
                                            hasParent = true;
                                        }
                                    }
									if (ft != null)
									{
										string text = ft.GetValue();
										// Only "Tx", "Ch" and "Btn" produce a field. Any other
										// type leaves annotation null, and the widget is skipped.
										switch (text)
										{
											case "Tx":
												annotation = new EditBox(dict, document);
												break;
											case "Ch":
                                            	{
												uint value = GetFieldFlags(dict);
												// With zero-based bit 17 of the flags set, the
												// choice field becomes a ComboBox; otherwise it
												// becomes a ListBox. For example, flags 131072 (1 <<
												// 17) shift to 1, which is odd, so the result is
												// ComboBox.
												if (((value >> 17) % 2 != 0) ? true : false)
												{
													annotation = new ComboBox(dict, document);
                                                    break;
												}
												annotation = new ListBox(dict, document);
												break;
                                            	}
											case "Btn":
                                            	{
												uint value2 = GetFieldFlags(dict);
												// Bit 16 is tested before bit 15, so a flag value
												// with both set yields a PushButton. A value with
												// neither set yields a CheckBox.
												if (((value2 >> 16) % 2 != 0) ? true : false)
												{
													annotation = new PushButton(dict, document);
												}
												else if (((value2 >> 15) % 2 != 0) ? true : false)
												{
													annotation = new RadioButton(dict, document);
												}
												else
												{
													annotation = new CheckBox(dict, document);
												}
												break;
                                            	}
										}
										if (annotation != null)
										{
											Field field = annotation as Field;
                                            string fullname = field.FullName;
                                            // The position is taken before the item is appended
                                            // below, so it equals the index the field will have in
                                            // items.
                                            int pos = this.items.Count;

                                            // The first widget with a name goes into both maps. A
                                            // later widget goes into fieldIndexes every time, but
                                            // into childFieldIndexes only when its type came from
                                            // its parent.
                                            if (this.fieldIndexes.ContainsKey(fullname))
                                            {
                                                if (hasParent)
                                                    childFieldIndexes[fullname].Add(pos);
                                                fieldIndexes[fullname].Add(pos);
                                            }
                                            else
                                            {
                                                fieldIndexes.Add(fullname, new List<int>() { pos });
                                                childFieldIndexes.Add(fullname, new List<int>() { pos });
                                            }
										}
									}
                                    break;
							}
							if (annotation != null)
							{
								// The page is attached before the annotation joins the list. The
								// false argument is passed through unchanged to SetPage.
								annotation.SetPage(page, false);
								items.Add(annotation);
							}
						}
					}
				}
			}
            // Runs after all items are in place, because alt names are built from positions in
            // items.
            BuildAltNames();
		}

        static string AltNormalise(string Value)
        {
            var altname = Value.TrimEnd('.');
            
            StringBuilder builder = new StringBuilder(altname.Length);
            for (int i = 0; i < altname.Length; ++i) {
                char currentChar = altname[i];
                if (Char.IsWhiteSpace(currentChar)) {
                    builder.Append(' ');
                }
                else if (currentChar == '\u2212' || Char.IsPunctuation(currentChar)
                    && Char.GetUnicodeCategory(currentChar) == UnicodeCategory.DashPunctuation) {
                    builder.Append('-');
                }
                else {
                    builder.Append(currentChar);
                }
            }
            altname = builder.ToString();
            return altname;
        }

        /// <summary>
        /// Gives every indexed field an AltName and registers it in AltWidgeNames. Names with a
        /// single widget register only if the name is still free. Names with several widgets
        /// register every widget, adding ".0", ".1", and so on to the key on a clash.
        /// </summary>
        void BuildAltNames()
        {
            foreach(KeyValuePair<string, List<int>> pair in fieldIndexes)
            {
                string NormalizeName = AltNormalise(pair.Key);
                if (pair.Value.Count > 1)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        Field annot = items[pair.Value[i]] as Field;
                        bool HasParent = false;
                        if (childFieldIndexes.ContainsKey(pair.Key))
                        {
                            // A widget counts as having a parent only if its position is in
                            // childFieldIndexes and that list holds more than one position.
                            if (childFieldIndexes[pair.Key].Count > 1 && global::ListUtils.Contains<int>(childFieldIndexes[pair.Key], pair.Value[i], null))
                            {
                                HasParent = true;
                            }
                        }
                        // Check boxes that share a name and inherit their type are told apart by
                        // an appearance state name. The name comes from the "D" sub-dictionary if
                        // it is non-empty, otherwise from "N", and is the first of the first two
                        // keys that is not "Off". If neither key qualifies, the loop index is
                        // used. Example: keys ["Off","Yes"] with NormalizeName "Opt" give
                        // "Opt.Yes".
                        if (HasParent && items[pair.Value[i]] is CheckBox)
                        {
                            string text = i.ToString();
                            CheckBox cb = items[pair.Value[i]] as CheckBox;
                            global::PdfDictionary2 n = cb.BaseDictionary["AP"] as global::PdfDictionary2;
                            global::PdfDictionary2 d = n["D"] as global::PdfDictionary2;
                            global::PdfDictionary2 no = n["N"] as global::PdfDictionary2;
                            string[] a = null;
                            if (d != null && d.Count > 0)
                            {
                                a = d.GetKeys();
                            }
                            else if (no != null && no.Count > 0)
                            {
                                a = no.GetKeys();
                            }

                            if (a.Length != 0 && a[0] != "Off")
                                text = a[0];
                            else if (a.Length > 1 && a[1] != "Off")
                                text = a[1];
                             
                            annot.AltName = NormalizeName + "." + text;
                        }
                        else
                            annot.AltName = NormalizeName;

                        if (!AltWidgeNames.ContainsKey(annot.AltName))
                        {
                            AltWidgeNames.Add(annot.AltName, annot);
                        }
                        else
                        {
                            // On a clash only the dictionary key gets a numeric suffix; the
                            // field's AltName stays unsuffixed. Example: "Opt" already taken gives
                            // key "Opt.0", and "Opt.1" if that is taken too.
                            int x = 0;
                            string s = annot.AltName + "." + x.ToString();
                            while (AltWidgeNames.ContainsKey(s))
                            {
                                x++;
                                s = annot.AltName + "." + x.ToString();
                            }
                            AltWidgeNames.Add(s, annot);
                        }
                    }
                }
                else if (pair.Value.Count == 1)
                {
                    Field annot = items[pair.Value[0]] as Field;
                    annot.AltName = NormalizeName;
                    if (!AltWidgeNames.ContainsKey(annot.AltName))
                        AltWidgeNames.Add(annot.AltName, annot);
                }
            }
        }

		/// <summary>
		/// Returns without doing anything if either collection is null or the source has no pages.
		/// Otherwise it resolves every source field whose normalised name already exists among the
		/// target's alt names.
		/// </summary>
		internal static void MergePageFields(PageCollection targetPages, PageCollection sourcePages, global::AcroFormManager form, bool mergeSameFields)
		{
            if (targetPages == null || sourcePages == null || sourcePages.Count == 0)
            {
                return;                
            }
            Dictionary<string, Annotation> names;
            if (targetPages.Count > 0)
            {
                // Pages with an empty index are parsed on demand. On a name clash between target
                // pages, the earlier page's entry is kept.
                if (targetPages[0].Annotations.fieldIndexes.Count == 0)
                {
                    targetPages[0].Annotations.ParseAnnotations();
                }
                names = new Dictionary<string, Annotation>(targetPages[0].Annotations.AltWidgeNames);
            }
            else
            {
                names = new Dictionary<string, Annotation>();
            }
            for (int i = 1; i < targetPages.Count; i++)
            {
                if (targetPages[i].Annotations.fieldIndexes.Count == 0)
                {
                    targetPages[i].Annotations.ParseAnnotations();
                }
                foreach (var pair in targetPages[i].Annotations.AltWidgeNames)
                {
                    if (!names.ContainsKey(pair.Key))
                        names.Add(pair.Key, pair.Value);
                }
            }
            List<KeyValuePair<string, Annotation>> sourceFields = new List<KeyValuePair<string, Annotation>>();
            for(int k = 0; k < sourcePages.Count; k++)
            {
                if (sourcePages[k].Annotations.fieldIndexes.Count == 0)
                {
                    sourcePages[k].Annotations.ParseAnnotations();
                }
                foreach(var kvp in sourcePages[k].Annotations.fieldIndexes)
                {
                    // Each source field's AltName is reset to its normalised full name, with no
                    // suffix. Several source fields can therefore share one key, and each is
                    // checked against the target names separately.
                    string NormalizeName = AltNormalise(kvp.Key);
                    for (int p = 0; p < kvp.Value.Count; p++)
                    {
                        Field field = sourcePages[k].Annotations.items[kvp.Value[p]] as Field;
                        field.AltName = NormalizeName;
                        sourceFields.Add(new KeyValuePair<string, Annotation>(field.AltName, field));
                    }
                }
            }

            foreach (var pair in sourceFields)
            {
                // Source fields whose name is not already taken need no action here.
                if (names.ContainsKey(pair.Key))
                {
                    Field field1 = names[pair.Key] as Field;
                    // The value test uses "as PdfString", so a "V" of any other PDF type counts as
                    // no value in the branching below.
                    global::PdfString value1 = field1.BaseDictionary["V"] as global::PdfString;
                    string fieldType1 = field1.BaseDictionary["FT"] != null ? field1.BaseDictionary["FT"].ToString() : "";
                    global::PdfDictionary2 p1 = field1.BaseDictionary["Parent"] as global::PdfDictionary2;
                    // The field type is the first "FT" found on the widget or, walking up, on its
                    // chain of "Parent" dictionaries. It stays empty if none is found. p1 is then
                    // reset to the direct parent for the tests that follow.
                    while (fieldType1 == "" && p1 != null)
                    {
                        if (p1["FT"] != null)
                        {
                            fieldType1 = p1["FT"].ToString();
                        }
                        p1 = p1["Parent"] as global::PdfDictionary2;
                    }
                    p1 = field1.BaseDictionary["Parent"] as global::PdfDictionary2;
                    Field field2 = pair.Value as Field;
                    global::PdfString value2 = field2.BaseDictionary["V"] as global::PdfString;
                    string fieldType2 = field2.BaseDictionary["FT"] != null ? field2.BaseDictionary["FT"].ToString() : "";
                    global::PdfDictionary2 p2 = field2.BaseDictionary["Parent"] as global::PdfDictionary2;
                    while(fieldType2 == "" && p2 != null)
                    {
                        if (p2["FT"] != null)
                        {
                            fieldType2 = p2["FT"].ToString();
                        }
                        p2 = p2["Parent"] as global::PdfDictionary2;
                    }
                    p2 = field2.BaseDictionary["Parent"] as global::PdfDictionary2;
                    // Cases: both fields have no string value and both have parents; only the
                    // target field qualifies; only the source field qualifies; or neither. Merging
                    // happens only when mergeSameFields is set and the resolved types are equal;
                    // otherwise the source field is renamed.
                    if (value1 == null && p1 != null && value2 == null && p2 != null)
                    {
                        if (mergeSameFields && fieldType1 == fieldType2)
                        {
                            MergeWidgetValues(field1, field2, p1, p2);
                        }
                        else
                        {
                            // Renaming here happens only when the key matches the source field's
                            // full name, with or without a trailing dot. Example: key "Name" with
                            // "Name" and "Name0" taken gives full name "Name1." and alt name
                            // "Name1". A radio button with an export value gets the target field's
                            // export value appended instead of the trimmed name.
                            if (pair.Key == field2.FullName || pair.Key == field2.FullName.TrimEnd('.'))
                            {
                                string newkeysubname = pair.Key;
                                int row = 0;
                                while (names.ContainsKey(newkeysubname) || names.ContainsKey(newkeysubname.TrimEnd('.')))
                                {
                                    if (pair.Key.EndsWith("."))
                                    {
                                        newkeysubname = pair.Key.TrimEnd('.') + row.ToString() + ".";
                                    }
                                    else
                                        newkeysubname = pair.Key + row.ToString() + ".";
                                    row++;
                                }
                                field2.FullName = newkeysubname;
                                if (field2 is RadioButton && (field2 as RadioButton).ExportValue != "")
                                    field2.AltName = newkeysubname + (field1 as RadioButton).ExportValue;
                                else
                                    field2.AltName = newkeysubname.TrimEnd('.');
                                names.Add(field2.AltName, pair.Value);
                            }
                        }
                    }
                    else if (value1 == null && p1 != null)
                    {
                        if (mergeSameFields && fieldType1 == fieldType2)
                        {
                            MergeWidgetValues(field1, field2, p1, null);
                        }
                        else
                        {
                            RenameDuplicateField(pair, field1, field2, names);
                        }
                    }
                    else if (value2 == null && p2 != null)
                    {
                        if (mergeSameFields && fieldType1 == fieldType2)
                        {
                            MergeWidgetValues(field2, field1, p2, null);
                        }
                        else
                        {
                            RenameDuplicateField(pair, field1, field2, names);
                        }
                    }
                    else
                    {
                        // Both fields are joined under a new parent dictionary. Shared entries
                        // move from field1 to the parent and are dropped from field2, and the two
                        // widget dictionaries become its "Kids".
                        if (mergeSameFields && fieldType1 == fieldType2)
                        {
                            global::PdfDictionary2 parentDict = new global::PdfDictionary2();
                            if (field1.BaseDictionary["DA"] != null)
                            {
                                parentDict.Set("DA", field1.BaseDictionary["DA"]);
                                field1.BaseDictionary.Remove("DA");
                                field2.BaseDictionary.Remove("DA");
                            }
                            if (field1.BaseDictionary["V"] != null)
                            {
                                parentDict.Set("V", field1.BaseDictionary["V"]);
                                field1.BaseDictionary.Remove("V");
                                field2.BaseDictionary.Remove("V");
                            }
                            if (field1.BaseDictionary["TU"] != null)
                            {
                                parentDict.Set("TU", field1.BaseDictionary["TU"]);
                                field1.BaseDictionary.Remove("TU");
                                field2.BaseDictionary.Remove("TU");
                            }
                            if (field1.BaseDictionary["Ff"] != null)
                            {
                                parentDict.Set("Ff", field1.BaseDictionary["Ff"]);
                                field1.BaseDictionary.Remove("Ff");
                                field2.BaseDictionary.Remove("Ff");
                            }
                            {
                                global::PdfArray kidsArray = new global::PdfArray();
                                kidsArray.Add(field1.BaseDictionary);
                                kidsArray.Add(field2.BaseDictionary);
                                parentDict.Set("Kids", kidsArray);
                            }

                            Field newField = null;

                            // The wrapper type is chosen from field1's own "FT" while it is still
                            // present, using the button or choice flags already parsed into
                            // field1. A type outside "Btn", "Tx", "Ch" and "Sig" leaves newField
                            // null.
                            string fieldType = field1.BaseDictionary["FT"].ToString();
                            switch (fieldType)
                            {
                                case "Btn":
                                    ButtonField bt = (ButtonField)field1;
                                    if (bt.PushButton2)
                                        newField = new PushButton(parentDict, targetPages.Context);
                                    else if (bt.Radio)
                                        newField = new RadioButton(parentDict, targetPages.Context);
                                    else
                                        newField = new CheckBox(parentDict, targetPages.Context);
                                    break;
                                case "Tx":
                                    newField = new EditBox(parentDict, targetPages.Context);
                                    break;
                                case "Ch":
                                    ChoiceField ch = (ChoiceField)field1;
                                    if (ch.Combo)
                                        newField = new ComboBox(parentDict, targetPages.Context);
                                    else
                                        newField = new ListBox(parentDict, targetPages.Context);
                                    break;
                                case "Sig":
                                    newField = new MarkedField(parentDict, targetPages.Context);
                                    break;
                            }
                            // "FT" and "DR" move to the parent only after the wrapper has been
                            // built, so the switch above can still read field1's own "FT".
                            if (field1.BaseDictionary["FT"] != null)
                            {
                                parentDict.Set("FT", field1.BaseDictionary["FT"]);
                                field1.BaseDictionary.Remove("FT");
                                field2.BaseDictionary.Remove("FT");
                            }
                            if (field1.BaseDictionary["DR"] != null)
                            {
                                parentDict.Set("DR", field1.BaseDictionary["DR"]);
                                field1.BaseDictionary.Remove("DR");
                                field2.BaseDictionary.Remove("DR");
                            }
                            // The new parent field is registered with the form before both widgets
                            // are pointed at parentDict through "Parent".
                            form.RegisterField(newField);
                            field1.BaseDictionary.Set("Parent", parentDict);
                            field2.BaseDictionary.Set("Parent", parentDict);
                        }
                        else
                        {
                            RenameDuplicateField(pair, field1, field2, names);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Makes SourceField share state with HostField. It copies one entry from host to source,
		/// then adds the source's kids or the source widget to the host parent's kid array. An
		/// already present kid is not added twice. All dictionary keys come from StringLookup.
		/// </summary>
		internal static void MergeWidgetValues(Field HostField, Field SourceField, global::PdfDictionary2 HostParent, global::PdfDictionary2 SourceParent)
		{
			string copiedKey = global::StringLookup.Get("", 61251);
			SourceField.BaseDictionary.Set(copiedKey, HostField.BaseDictionary[global::StringLookup.Get("", 61251)]);
			global::PdfArray kids = HostParent[global::StringLookup.Get("", 61000)] as global::PdfArray;
			// If the host parent has no array under that key, no kids are merged, but the other
			// steps still run.
			if (kids != null)
			{
				if (SourceParent != null && SourceParent[global::StringLookup.Get("", 61000)] != null)
				{
					global::PdfArray sourceKids = SourceParent[global::StringLookup.Get("", 61000)] as global::PdfArray;
					for (int i = 0; i < sourceKids.Count; i++)
					{
						if (kids.IndexOf(sourceKids[i]) < 0)
						{
							kids.Add(sourceKids[i]);
						}
					}
				}
				else
				{
					kids.Add(SourceField.BaseDictionary);
				}
			}
			// When the host has an empty Name and the source has a non-empty one, two entries are
			// removed from the source dictionary.
			if (HostField.Name == "" && SourceField.Name != "")
			{
				SourceField.BaseDictionary.Remove(global::StringLookup.Get("", 63362));
				SourceField.BaseDictionary.Remove(global::StringLookup.Get("", 59048));
			}
			if (HostField is EditBox && SourceField is EditBox && HostParent[global::StringLookup.Get("", 62955)] != null)
			{
				EditBox editBox = SourceField as EditBox;
				global::PdfString value = HostParent[global::StringLookup.Get("", 62955)] as global::PdfString;
				// Only when both fields are edit boxes and the host parent holds the looked-up
				// entry. A non-string entry sets the text to an empty string.
				editBox.Text = value == null ? "" : value.GetText();
			}
		}

        /// <summary>
        /// Finds a free name by appending 0, 1, 2, and so on to the key, then sets FullName and
        /// AltName and reserves the AltName in names, so a later clash with it is detected.
        /// </summary>
        internal static void RenameDuplicateField(KeyValuePair<string, Annotation> pair, Field existingField, Field newField, Dictionary<string, Annotation> names)
        {
            int row = 0;
            string pkey;
            string pkey_alt;
            if (newField is RadioButton)
            {
                pkey = pair.Key;
                if ((pair.Value as RadioButton).ExportValue != "")
                    pkey_alt = pkey + (existingField as RadioButton).ExportValue;
                else
                    pkey_alt = pkey;
                while (names.ContainsKey(pkey) || names.ContainsKey(pkey_alt))
                {
                    pkey = pair.Key + row.ToString();
                    row++;
                    if (newField is RadioButton && (newField as RadioButton).ExportValue != "")
                        pkey_alt = pkey + (existingField as RadioButton).ExportValue;
                    else
                        pkey_alt = pkey;
                }
                newField.FullName = pkey;
                newField.AltName = pkey_alt;
            }
            else
            {
                pkey = pair.Key;
                while (names.ContainsKey(pkey))
                {
                    pkey = pair.Key + row.ToString();
                    row++;
                }
                newField.FullName = pkey;
                newField.AltName = pkey;
            }
            names.Add(newField.AltName, pair.Value);
        }

        /// <summary>
        /// Reads a number under one looked-up key. If it is absent, it falls back to the same key
        /// in a dictionary stored under a second looked-up key. Returns 0 when neither holds a
        /// number, which the widget switch reads as a ListBox or a CheckBox.
        /// </summary>
        uint GetFieldFlags(global::PdfDictionary2 r)
        {
            global::PdfNumber flags = r[global::StringLookup.Get("", 62798)] as global::PdfNumber;
            if (flags == null)
            {
                global::PdfDictionary2 parent = r[global::StringLookup.Get("", 58062)] as global::PdfDictionary2;
                if (parent != null)
                    flags = (parent[global::StringLookup.Get("", 62798)] as global::PdfNumber);
            }
            uint result = 0;
            if (flags != null)
                result = (uint)flags.GetValue();
            return result;
        }

		[ComVisible(false)]
		public IEnumerator<Annotation> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
