/*
 * Models a combo box form widget on top of a PDF dictionary. It reads and writes the widget's
 * selection and redraws its appearance streams. Each selection property first checks whether the
 * widget's own dictionary lacks a key while holding a link key. If so, it walks the linked
 * dictionaries until one holds that key and works there; otherwise it works on the widget's own
 * dictionary and its Lines. SelectedText and SelectedIndex hand matched choices to Value. Value
 * and DisplayValue store the index and text, rewrite or create the appearance entry, can update
 * same-named combo boxes in the linked case, and finish with RebuildAppearance. DrawContent and
 * DrawText turn the current text into AppearanceBuilder calls, whose output RebuildAppearance and
 * DrawDropButton store back into the dictionary.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using Bytescout.PDF;

internal class ComboBoxAnnotation : TextElement
{
	public override AnnotationType Type { get { return AnnotationType.ComboBox; } }
	/// <summary>
	/// Direct alias for IsLocked; DrawContent uses it to choose between SelectedText and the label
	/// part of DisplayValue.
	/// </summary>
	public bool IsEditable
	{
		get { return IsLocked; }
		set { IsLocked = value; }
	}
	public string SelectedText
	{
		get
		{
			// Reads the widget's own dictionary unless it lacks the first key and has the link
			// key, in which case the chain of linked dictionaries is searched instead.
			var dv = dictionary[StringDecryptor.DecryptString("zwGCkzv6Swo=", 62260)];
			if (dv == null && dictionary[StringDecryptor.DecryptString("zwGCkzv3S1T3x4R90g6a", 59544)] != null)
			{
				// Inherited from field
				PdfDictionary field = (dictionary[StringDecryptor.DecryptString("zwGCkzv3S1T3x4R90g6a", 59544)] as PdfDictionary);
				// Climbs link by link until a dictionary holds the looked-up key or has no further
				// link; the last dictionary reached is read even if it lacks the key.
				while (field[StringDecryptor.DecryptString("zwGCkzv6Swo=", 62260)] == null && field[StringDecryptor.DecryptString("zwGCkzv3S1T3x4R90g6a", 59544)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzv3S1T3x4R90g6a", 59544)] as PdfDictionary);
				PdfString value = (field[StringDecryptor.DecryptString("zwGCkzf3fI1s", 61817)] as PdfString);
				// A missing or non-string entry yields an empty string rather than null.
				return (value != null) ? value.DecodeText() : "";
			}
			PdfString sa = (dictionary[StringDecryptor.DecryptString("zwGCkzf3fI1s", 61817)] as PdfString);
			return (sa != null) ? sa.DecodeText() : "";
		}
		set
		{
			// Null becomes the empty string, so the matching below and the stored PdfString never
			// see null.
			if (value == null)
				value = "";
			if (dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9f4ev", 57499)] == null && dictionary[StringDecryptor.DecryptString("zwGCkzf3j2vr", 58308)] != null)
			{
				var field = (dictionary[StringDecryptor.DecryptString("zwGCkzf3j2vr", 58308)] as PdfDictionary);
				while(field[StringDecryptor.DecryptString("zwGCkzf6Aok9f4ev", 57499)] == null && field[StringDecryptor.DecryptString("zwGCkzf3j2vr", 58308)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzf3j2vr", 58308)] as PdfDictionary);
				var options = (field[StringDecryptor.DecryptString("zwGCkxz2RQ==", 59292)] as PdfArray);
				var coptions = new TextLineCollection(options);
				if (coptions != null)
				{
					int index = -1;
					for (int i = 0; i < coptions.Count; i++)
					{
						// An option matches through an id made of its line text, a fixed separator
						// and its index. For example, with options A, B, C and a value equal to
						// B's line text joined to the separator and 1, index becomes 1 and value
						// is replaced by B's plain line text.
						string id = coptions.GetLineText(i) + StringDecryptor.DecryptString("zSFaky4f", 60490) + i.ToString();
						if (id == value)
						{
							index = i;
							value = coptions.GetLineText(i);
							break ;
						}
					}
					// This second pass runs only when no id matched; it compares against exact
					// option text and keeps value unchanged.
					if (index == -1)
					{
						for (int i = 0; i < coptions.Count; i++)
						{
							if (coptions[i] == value)
							{
								index = i;
								break ;
							}
						}
					}

					// A matched option is handed to Value, which writes the index, the text and
					// the appearance; the rest of this setter is skipped.
					if (index > -1)
					{
						Value = value;
						return ;
					}
				}

				// Reached only for text matching no option, which is stored as free text on the
				// dictionary at the end of the link chain.
				field.Set(StringDecryptor.DecryptString("zwGCkzz7czvrwq4b", 62058), new PdfString(value, false));
			}
			else
			{
				int index = -1;
				for (int i = 0; i < Lines.Count; i++)
				{
					string id = Lines.GetLineText(i) + StringDecryptor.DecryptString("zSFaky4f", 60490) + i.ToString();
					if (id == value)
					{
						index = i;
						value = Lines.GetLineText(i);
						break ;
					}
				}
				if (index == -1)
				{
					for (int i = 0; i < Lines.Count; i++)
					{
						if (Lines[i] == value)
						{
							index = i;
							break ;
						}
					}
				}
				if (index > -1)
				{
            		Value = value;
            		return ;
				}

				// Unmatched text on an unlinked widget is written under two keys of the widget's
				// own dictionary.
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzz7czvrwq4b", 62058), new PdfString(value, false));
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzz7czvfS1T3", 57648), new PdfString(value, false));
			}

            // Runs only for text that matched no option, because both match branches return before
            // reaching this line.
            base.Font.Engine.__n3f15e80ae00d018fddd50ecb(value);
		}
	}
	/// <summary>
	/// A widget built this way has no document and starts hidden; AssignPage later supplies the
	/// document.
	/// </summary>
	public ComboBoxAnnotation(float x, float y, float width, float height, string name) : base(x, y, width, height, name, (PdfDocument2)null)
	{ IsHidden = true; }
	public ComboBoxAnnotation(RectangleF rect, string name) : this(rect.Left, rect.Top, rect.Width, rect.Height, name) {}
	/// <summary>
	/// Wraps an existing dictionary as loaded; no defaults such as IsHidden are applied here.
	/// </summary>
	internal ComboBoxAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {}

	public int SelectedIndex
	{
		get
		{
			// The else branch below is taken whenever the widget holds this key itself or has no
			// link.
			var dv = dictionary[StringDecryptor.DecryptString("zwGCkzX3X3T3w3ev", 62010)];
			if (dv == null && dictionary[StringDecryptor.DecryptString("zwGCkzz7RXfFozY4+Sk=", 62628)] != null)
			{
				// Inherited from field
				PdfDictionary field = (dictionary[StringDecryptor.DecryptString("zwGCkzz7RXfFozY4+Sk=", 62628)] as PdfDictionary);
				while (field[StringDecryptor.DecryptString("zwGCkzX3X3T3w3ev", 62010)] == null && field[StringDecryptor.DecryptString("zwGCkzz7RXfFozY4+Sk=", 62628)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzz7RXfFozY4+Sk=", 62628)] as PdfDictionary);
				PdfObject dvo = field[StringDecryptor.DecryptString("zwGCkzf8Tg5sckA9Gz7YZw==", 58685)];
				if (dvo != null && dvo is PdfArray)
				{
					PdfArray t = (dvo as PdfArray);
					// atya must be positive before element 0 is read.
					if (t.atya > 0)
						return (int)(t[0] as PdfNumber).GetValue();
				}
			}
			else if (dictionary[StringDecryptor.DecryptString("zwGCkzf8Tg5sckA9Gz7YZw==", 58685)] is PdfArray)
			{
				PdfArray t = (dictionary[StringDecryptor.DecryptString("zwGCkzf8Tg5sckA9Gz7YZw==", 58685)] as PdfArray);
				if (t.atya > 0)
					return (int)(t[0] as PdfNumber).GetValue();
			}
			// 0 is returned both for a stored index of 0 and when no array or element exists, so
			// the two cases look the same to callers.
			return 0;
		}
		set
		{
			var dv = dictionary[StringDecryptor.DecryptString("zwGCkzW2knvl1qWJBbxF", 60554)];
			// Linked case: the index is not stored directly but turned into an option text and
			// passed to Value.
			if (dv == null && dictionary[StringDecryptor.DecryptString("zwGCkzj54YJxlnU4", 58180)] != null)
			{
				// Inherited from field
				PdfDictionary field = (dictionary[StringDecryptor.DecryptString("zwGCkzj54YJxlnU4", 58180)] as PdfDictionary);
				while (field[StringDecryptor.DecryptString("zwGCkzW2knvl1qWJBbxF", 60554)] == null && field[StringDecryptor.DecryptString("zwGCkzj54YJxlnU4", 58180)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzj54YJxlnU4", 58180)] as PdfDictionary);
				var options = (field[StringDecryptor.DecryptString("zwGCkzy3SF94sw==", 58496)] as PdfArray);
				var coptions = new TextLineCollection(options);
				if (coptions != null)
				{
					// Out-of-range indexes are ignored here; nothing is written, and the setter
					// returns either way.
					if (value >= 0 && value < coptions.Count)
						Value = coptions[value];
				}
				return ;
			}
			// On an unlinked widget the index array is written first, even when out of range; for
			// example, 5 with three Lines stores 5 but leaves Value unchanged.
			var dvarr2 = new PdfArray();
			dvarr2.Add(new PdfNumber(value));
			dictionary.Set(StringDecryptor.DecryptString("zwGCkzN/fyvYzpQB", 60388), dvarr2);
			if (value >= 0 && value < Lines.Count)
				Value = Lines[value];
		}
	}

	public string Value
	{
		get
		{
			var deVal = dictionary[StringDecryptor.DecryptString("zwGCkzU+123k0pw4", 58671)];
			if (deVal == null && dictionary[StringDecryptor.DecryptString("zwGCkzU+124Ec=", 60448)] != null)
			{
				PdfDictionary field = dictionary[StringDecryptor.DecryptString("zwGCkzU+124Ec=", 60448)] as PdfDictionary;
				while (field[StringDecryptor.DecryptString("zwGCkzU+123k0pw4", 58671)] == null && field[StringDecryptor.DecryptString("zwGCkzU+124Ec=", 60448)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzU+124Ec=", 60448)] as PdfDictionary);
				PdfObject dv = field[StringDecryptor.DecryptString("zwGCkzU+124Ud8uug==", 59545)];
				if (dv != null && dv is PdfArray)
				{	
					PdfArray t = (dv as PdfArray);
					if (t.atya > 0)
					{
						PdfArray options = field[StringDecryptor.DecryptString("zwGCkzU+123Qww", 57574)] as PdfArray;
						TextLineCollection copts = new TextLineCollection(options);
						// The stored index is used only after the range check against the linked
						// options; every other case falls through to the empty string.
						int i = (int)(t[0] as PdfNumber).GetValue();
						if (i >= 0 && i < copts.Count)
							return copts[i];
					}
				}
			}
			else
			{
				var ownVal = dictionary[StringDecryptor.DecryptString("zwGCkzU+124Ud8uug==", 59545)];
				if (ownVal != null && ownVal is PdfArray)
				{
					PdfArray p = (ownVal as PdfArray);
					if (p.atya > 0)
					{
						int i = (int)(p[0] as PdfNumber).GetValue();
						if (i >= 0 && i < Lines.Count)
							return Lines[i];
					}
				}
			}
			return "";
		}
		set
		{
			// Linked case: the match, the storage and the appearance rewrite all happen on the
			// dictionary at the end of the link chain.
			var dv = dictionary[StringDecryptor.DecryptString("zwGCkzU8Ww==", 60073)];
			if (dv == null && dictionary[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] != null)
			{
				// Inherited from field
				PdfDictionary field = (dictionary[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] as PdfDictionary);
				while (field[StringDecryptor.DecryptString("zwGCkzU8Ww==", 60073)] == null && field[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] as PdfDictionary);
				var options = (field[StringDecryptor.DecryptString("zwGCkzQ9+Ag=", 63241)] as PdfArray);
				var coptions = new TextLineCollection(options);
				if (coptions != null)
				{
					int index = -1;
					for (int i = 0; i < coptions.Count; i++)
					{
						// Same two-pass match as in SelectedText. An id of line text, separator
						// and index wins and turns value into the plain line text; otherwise exact
						// option text is searched.
						string id = coptions.GetLineText(i) + StringDecryptor.DecryptString("FQEU", 62099) + i.ToString();
						if (id == value)
						{
							index = i;
							value = coptions.GetLineText(i);
							break ;
						}
					}
					if (index == -1)
					{
						for (int i = 0; i < coptions.Count; i++)
						{
							if (coptions[i] == value)
							{
								index = i;
								break ;
							}
						}
					}
					// Only a matched option is stored; an unmatched value leaves every dictionary
					// unchanged.
					if (index > -1)
					{
						// options exporting
						PdfArray dvarr = new PdfArray();
						// The index array and the text go to the dictionary at the end of the link
						// chain, not to the widget itself.
						dvarr.Add(new PdfNumber(index));
						field.Set(StringDecryptor.DecryptString("zwGCkzU+125Q", 63526), dvarr);
						field.Set(StringDecryptor.DecryptString("zwGCkzQ9Ag==", 62621), new PdfString(value, false));
						
						var kid = (PdfDictionary)dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 60013)];
						if (kid != null)
						{
							var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 59340)];
							if (ap is PdfStream)
							{
								// regenerating the contents
								PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
								apn.amuu();
								System.IO.MemoryStream memstr = apn.amuv();
								string ss = Encoding.Default.GetString(memstr.ToArray());
								if (!ss.Contains(StringDecryptor.DecryptString("zwGCkxoE", 60147)))
									DrawDropButton();
								TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
							}
						}
						else
						{
							// With no existing entry, a new one is built whose stream holds only
							// the drawn text, and it is attached to the widget.
							kid = new PdfDictionary();
							AppearanceBuilder writer = new AppearanceBuilder(base.Width, base.Height);
							writer.agxu();
							writer.agxq(1, 0, 0, 1, 0, base.Height);
							DrawText(value, writer);
							writer.agxv();
							kid.Set(StringDecryptor.DecryptString("zwGCkA==", 59340), writer.aios());
							dictionary.Set(StringDecryptor.DecryptString("zwGCkzf6Aok9", 60013), kid);
						}
						// setting other options
						if (field[StringDecryptor.DecryptString("zwGCkzY9eTf2Pw==", 61754)] != null && asoq is DocumentContext)
						{
							DocumentContext ce = (DocumentContext)asoq;
							for (int widx = 0; widx < ce.asky; widx++)
							{
								var page = ce.__n876f3919e19ca9bbad33e883(widx);
								for (int wkidx = 0; wkidx < page.Annotations.asot; wkidx++)
								{
									if (page.Annotations[wkidx] is ComboBoxAnnotation)
									{
										ComboBoxAnnotation w = (ComboBoxAnnotation)page.Annotations[wkidx];
										if (w.QualifiedName == QualifiedName)
										{
											// Only widgets that also defer to a linked dictionary
											// are updated; field and dvarr are reused for each of
											// them.
											if (w.dictionary[StringDecryptor.DecryptString("zwGCkzU8Ww==", 60073)] == null && w.dictionary[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] != null)
											{
												field = (w.dictionary[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] as PdfDictionary);
												while (field[StringDecryptor.DecryptString("zwGCkzU8Ww==", 60073)] == null && field[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] != null)
													field = (field[StringDecryptor.DecryptString("zwGCkzQ9+A==", 57522)] as PdfDictionary);
												dvarr = new PdfArray();
												dvarr.Add(new PdfNumber(index));
												field.Set(StringDecryptor.DecryptString("zwGCkzU+125Q", 63526), dvarr);
												field.Set(StringDecryptor.DecryptString("zwGCkzQ9Ag==", 62621), new PdfString(value, false));
												kid = (PdfDictionary)w.dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 60013)];
												if (kid != null)
												{
													var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 59340)];
													if (ap is PdfStream)
													{
														// regenerating the contents
														PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
														apn.amuu();
														System.IO.MemoryStream memstr = apn.amuv();
														string ss = Encoding.Default.GetString(memstr.ToArray());
														if (!ss.Contains(StringDecryptor.DecryptString("zwGCkxoE", 60147)))
															DrawDropButton();
														TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
													}
												}
												else
												{
													kid = new PdfDictionary();
													AppearanceBuilder writer = new AppearanceBuilder(w.Width, w.Height);
													writer.agxu();
													writer.agxq(1, 0, 0, 1, 0, w.Height);
													// Sizes come from w, so each widget's new stream
													// matches that widget's own rectangle.
													w.DrawText(value, writer);
													writer.agxv();
													kid.Set(StringDecryptor.DecryptString("zwGCkA==", 59340), writer.aios());
													w.dictionary.Set(StringDecryptor.DecryptString("zwGCkzf6Aok9", 60013), kid);
												}
											}
										}
									}
								}
							}
						}
						// Rebuilt last so the normal appearance reflects the value just stored.
						RebuildAppearance();
					}
				}
				return ;
			}
			// An unlinked widget matches against its own Lines with the same two passes.
			int ix = -1;
			for (int i = 0; i < Lines.Count; i++)
			{
				string id = Lines.GetLineText(i) + StringDecryptor.DecryptString("FQEU", 62099) + i.ToString();
				if (id == value)
				{
					ix = i;
					value = Lines.GetLineText(i);
					break ;
				}
			}
			if (ix == -1)
			{
				for (int i = 0; i < Lines.Count; i++)
				{
					if (Lines[i] == value)
					{
						ix = i;
						break ;
					}
				}
			}
			if (ix > -1)
			{
				// options exporting
				PdfArray dvarr = new PdfArray();
				dvarr.Add(new PdfNumber(ix));
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzU+125Q", 63526), dvarr);
				// The stored text is Lines[ix], while the appearance stream below is rewritten
				// with value.
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzQ9Ag==", 62621), new PdfString(Lines[ix], false));
				var kid = (PdfDictionary)dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 60013)];
				if (kid != null)
				{
					var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 59340)];
					if (ap is PdfStream)
					{
						// regenerating the contents
						PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
						apn.amuu();
						System.IO.MemoryStream memstr = apn.amuv();
						string ss = Encoding.Default.GetString(memstr.ToArray());
						if (!ss.Contains(StringDecryptor.DecryptString("zwGCkxoE", 60147)))
							DrawDropButton();
						TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
					}
				}
				// Unlike the linked case, no new appearance entry is created and no other widgets
				// are touched.
				RebuildAppearance();
			}
			return ;
		}
	}

	public string DisplayValue
	{
		get
		{
			// Builds line text, separator and index from the stored index array. For example,
			// index 2 whose option equals SelectedText gives that option's line text, the
			// separator and 2.
			var deVal = dictionary[StringDecryptor.DecryptString("zwGCkzb3hYY=", 57475)];
			if (deVal == null && dictionary[StringDecryptor.DecryptString("zwGCkzb3hYPe", 63186)] != null)
			{
				PdfDictionary field = dictionary[StringDecryptor.DecryptString("zwGCkzb3hYPe", 63186)] as PdfDictionary;
				while (field[StringDecryptor.DecryptString("zwGCkzb3hYY=", 57475)] == null && field[StringDecryptor.DecryptString("zwGCkzb3hYPe", 63186)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzb3hYPe", 63186)] as PdfDictionary);
				PdfObject dv = field[StringDecryptor.DecryptString("zwGCkzb3hYSA68iQ==", 59920)];
				if (dv != null && dv is PdfArray)
				{
					PdfArray t = (dv as PdfArray);
					if (t.atya > 0)
					{
						var tmp = field[StringDecryptor.DecryptString("zwGCkzb3hYSQ3w==", 63716)] as PdfArray;
						var tmpArr = new TextLineCollection(tmp);
						int i = (int)(t[0] as PdfNumber).GetValue();
						if (i >= 0 && i < tmpArr.Count && (tmpArr.GetLineText(i) == SelectedText || tmpArr[i] == SelectedText))
							return tmpArr.GetLineText(i) + StringDecryptor.DecryptString("yqqO", 63091) + i.ToString();
						// When the option does not match SelectedText, SelectedText is used with
						// the stored index instead. The same happens when the index is out of
						// range, so an index is always appended once the array has an element.
						return SelectedText + StringDecryptor.DecryptString("yqqO", 63091) + i.ToString();
					}
				}
			}
			else
			{
				var ownVal = dictionary[StringDecryptor.DecryptString("zwGCkzb3hYSA68iQ==", 59920)];
				if (ownVal != null && ownVal is PdfArray)
				{
					PdfArray p = (ownVal as PdfArray);
					if (p.atya > 0)
					{
						int i = (int)(p[0] as PdfNumber).GetValue();
						if (i >= 0 && i < Lines.Count && (Lines.GetLineText(i) == SelectedText || Lines[i] == SelectedText))
							return Lines.GetLineText(i) + StringDecryptor.DecryptString("yqqO", 63091) + i.ToString();
						return SelectedText + StringDecryptor.DecryptString("yqqO", 63091) + i.ToString();
					}
				}
			}
			// Empty when there is no index array or it has no element.
			return "";
		}
		set
		{
			var dv = dictionary[StringDecryptor.DecryptString("zwGCkzvxf+s5boo=", 62052)];
			if (dv == null && dictionary[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] != null)
			{
				// Inherited from field
				PdfDictionary field = (dictionary[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] as PdfDictionary);
				while (field[StringDecryptor.DecryptString("zwGCkzvxf+s5boo=", 62052)] == null && field[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] != null)
					field = (field[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] as PdfDictionary);
				var options = (field[StringDecryptor.DecryptString("zwGCkzvxf+ljlSU=", 63612)] as PdfArray);
				var coptions = new TextLineCollection(options);
				if (coptions != null)
				{
					int index = -1;
					for (int i = 0; i < coptions.Count; i++)
					{
						// Only the id form (line text, separator, index) is accepted here; unlike
						// Value, there is no fallback to plain option text.
						string id = coptions.GetLineText(i) + StringDecryptor.DecryptString("yqqO", 62973) + i.ToString();
						if (id == value)
						{
							index = i;
							value = coptions.GetLineText(i);
							break ;
						}
					}

					if (index > -1)
					{
						// options exporting
						PdfArray dvarr = new PdfArray();
						dvarr.Add(new PdfNumber(index));
						field.Set(StringDecryptor.DecryptString("zwGCkzb3hYQ=", 57949), dvarr);
						// This widget's linked dictionary receives coptions[index], while the
						// other widgets updated below receive the line text held in value.
						field.Set(StringDecryptor.DecryptString("zwGCkzf3dRs=", 58229), new PdfString(coptions[index], false));
						
						var kid = (PdfDictionary)dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 62752)];
						if (kid != null)
						{
							var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 61390)];
							if (ap is PdfStream)
							{
								// regenerating the contents
								PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
								apn.amuu();
								System.IO.MemoryStream memstr = apn.amuv();
								string ss = Encoding.Default.GetString(memstr.ToArray());
								if (!ss.Contains(StringDecryptor.DecryptString("zwGCkzYf", 60182)))
									DrawDropButton();
								TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
							}
						}
						else
						{
							kid = new PdfDictionary();
							AppearanceBuilder writer = new AppearanceBuilder(base.Width, base.Height);
							writer.agxu();
							writer.agxq(1, 0, 0, 1, 0, base.Height);
							DrawText(value, writer);
							writer.agxv();
							kid.Set(StringDecryptor.DecryptString("zwGCkA==", 61390), writer.aios());
							dictionary.Set(StringDecryptor.DecryptString("zwGCkzf6Aok9", 62752), kid);
						}
						// setting other options
						if (field[StringDecryptor.DecryptString("zwGCkzb3hYSQKw==", 60862)] != null && asoq is DocumentContext)
						{
							DocumentContext ce = (DocumentContext)asoq;
							for (int widx = 0; widx < ce.asky; widx++)
							{
								var page = ce.__n876f3919e19ca9bbad33e883(widx);
								for (int wkidx = 0; wkidx < page.Annotations.asot; wkidx++)
								{
									if (page.Annotations[wkidx] is ComboBoxAnnotation)
									{
										ComboBoxAnnotation w = (ComboBoxAnnotation)page.Annotations[wkidx];
										if (w.QualifiedName == QualifiedName)
										{
											if (w.dictionary[StringDecryptor.DecryptString("zwGCkzvxf+s5boo=", 62052)] == null && w.dictionary[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] != null)
											{
												field = (w.dictionary[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] as PdfDictionary);
												while (field[StringDecryptor.DecryptString("zwGCkzvxf+s5boo=", 62052)] == null && field[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] != null)
													field = (field[StringDecryptor.DecryptString("zwGCkzvxf+k=", 61200)] as PdfDictionary);
												dvarr = new PdfArray();
												dvarr.Add(new PdfNumber(index));
												field.Set(StringDecryptor.DecryptString("zwGCkzb3hYQ=", 57949), dvarr);
												field.Set(StringDecryptor.DecryptString("zwGCkzf3dRs=", 58229), new PdfString(value, false));
												kid = (PdfDictionary)w.dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 62752)];
												if (kid != null)
												{
													var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 61390)];
													if (ap is PdfStream)
													{
														// regenerating the contents
														PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
														apn.amuu();
														System.IO.MemoryStream memstr = apn.amuv();
														string ss = Encoding.Default.GetString(memstr.ToArray());
														if (!ss.Contains(StringDecryptor.DecryptString("zwGCkzYf", 60182)))
															DrawDropButton();
														TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
													}
												}
												else
												{
													kid = new PdfDictionary();
													AppearanceBuilder writer = new AppearanceBuilder(w.Width, w.Height);
													writer.agxu();
													writer.agxq(1, 0, 0, 1, 0, w.Height);
													w.DrawText(value, writer);
													writer.agxv();
													kid.Set(StringDecryptor.DecryptString("zwGCkA==", 61390), writer.aios());
													w.dictionary.Set(StringDecryptor.DecryptString("zwGCkzf6Aok9", 62752), kid);
												}
											}
										}
									}
								}
							}	
						}
						RebuildAppearance();
					}
				}
				return ;
			}
			// An unlinked widget accepts only the id form, matched against its own Lines.
			int ix = -1;
			for (int i = 0; i < Lines.Count; i++)
			{
				string id = Lines.GetLineText(i) + StringDecryptor.DecryptString("yqqO", 62973) + i.ToString();
				if (id == value)
				{
					ix = i;
					value = Lines.GetLineText(i);
					break ;
				}
			}
			if (ix > -1)
			{
				// options exporting
				PdfArray dvarr = new PdfArray();
				dvarr.Add(new PdfNumber(ix));
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzb3hYQ=", 57949), dvarr);
				dictionary.Set(StringDecryptor.DecryptString("zwGCkzf3dRs=", 58229), new PdfString(Lines[ix], false));
				var kid = (PdfDictionary)dictionary[StringDecryptor.DecryptString("zwGCkzf6Aok9", 62752)];
				if (kid != null)
				{
					var ap = kid[StringDecryptor.DecryptString("zwGCkA==", 61390)];
					if (ap is PdfStream)
					{
						// regenerating the contents
						PdfStream apn = (PdfStream)(ap as PdfStream).Clone();
						apn.amuu();
						System.IO.MemoryStream memstr = apn.amuv();
						string ss = Encoding.Default.GetString(memstr.ToArray());
						if (!ss.Contains(StringDecryptor.DecryptString("zwGCkzYf", 60182)))
							DrawDropButton();
						TextHelpers.RewriteDocument(ap as PdfStream, value, 0, -1);
					}
				}
				// No new appearance entry is created and no other widgets are touched on this
				// path.
				RebuildAppearance();
			}
			return ;
		}
	}

    /// <summary>
    /// A widget tied to a page is duplicated. Its dictionary is cloned, standard and shape
    /// properties are copied, the copy is given the old page and then the new one, and the font and
    /// colour are reapplied. A widget with no linked page is itself assigned to the document and
    /// page and returned.
    /// </summary>
    internal override Annotation CreateCopy(PdfDocument2 document, PdfPage page)
    {
        if (base.linkedPage != null)
        {
            PdfDictionary wdg = DictionaryCloner.Clone(this.dictionary);
			ConnectorShape.CopyPropertiesTo(this.dictionary, wdg);
			TextElement.CopyStandardEntries(this.dictionary, wdg);
			ComboBoxAnnotation comboBox = new ComboBoxAnnotation(wdg, document);
			// The copy first receives the source's linked page with false, then the target page
			// with true.
			comboBox.SetPage(this.linkedPage, false);
			comboBox.SetPage(page, true);
			comboBox.ApplyStyle(this.Font, this.Color);
			ConnectorShape.CopyFrom(this, comboBox);
			return comboBox;
        }
        this.AssignPage(document);
        this.SetPage(page, true);
        return this;
    }

	/// <summary>
	/// Stores the document in asoq, which Value and DisplayValue check before updating same-named
	/// widgets. It then reapplies the current font and colour and passes the document to each
	/// non-null appearance, anchor and AppearanceStream.
	/// </summary>
	internal override void AssignPage(PdfDocument2 document)
	{
		this.asoq = document;

		// Font and Color are read before ApplyStyle, so the same style is reapplied after asoq
		// changes.
		var fnt = this.Font;
		var clr = this.Color;

		base.ApplyStyle(fnt, clr);

		if (this.NormalAppearance != null)
			this.NormalAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (this.HoverAppearance != null)
			this.HoverAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (PressedAppearance != null)
			PressedAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (DisabledAppearance != null)
			DisabledAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (ActiveAppearance != null)
			ActiveAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (FocusAppearance != null)
			FocusAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (CheckedAppearance != null)
			CheckedAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (UncheckedAppearance != null)
			UncheckedAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (IndeterminateAppearance != null)
			IndeterminateAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (PressedCheckAppearance != null)
			PressedCheckAppearance.__nd4d44a453e70ae12f50ac1c5(document);
		if (this.LeftAnchor != null)
			this.LeftAnchor.__nd4d44a453e70ae12f50ac1c5(document);
		if (this.TopAnchor != null)
			this.TopAnchor.__nd4d44a453e70ae12f50ac1c5(document);
		if (RightAnchor != null)
			RightAnchor.__nd4d44a453e70ae12f50ac1c5(document);
		if (BottomAnchor != null)
			BottomAnchor.__nd4d44a453e70ae12f50ac1c5(document);

		if (this.AppearanceStream != null)
			this.AppearanceStream.__nd4d44a453e70ae12f50ac1c5(document);
	}

    /// <summary>
    /// Replaces the whole appearance dictionary with one holding a single freshly drawn stream, so
    /// any other entries previously under that key are dropped.
    /// </summary>
    internal override void RebuildAppearance()
    {
        PdfDictionary appDict = new PdfDictionary();

        var bcp = new AppearanceBuilder(base.Width, base.Height);
        AppearanceBuilder bcv = bcp;
        DrawContent(bcv);
        appDict.Set(StringDecryptor.DecryptString("zwGCkzr1g19X2Z8IrQ==", 60919), bcp.aios());
        this.dictionary.Set(StringDecryptor.DecryptString("zwGCkzr0ykA=", 58303), appDict);
    }

	private void DrawContent(AppearanceBuilder writer)
	{
		// Draws nothing when SelectedText is empty, leaving an empty stream.
		if (!string.IsNullOrEmpty(SelectedText))
		{
			writer.agxu();
			writer.agxq(1, 0, 0, 1, 0, base.Height);
			// Non-editable widgets show DisplayValue up to the last occurrence of a separator; for
			// example, line text, separator and index gives just the line text. When the separator
			// is absent, the length is 0, so an empty string is drawn.
			string toWrite = IsEditable ? this.SelectedText : this.DisplayValue.Substring(0, (this.DisplayValue.LastIndexOf(StringDecryptor.DecryptString("Yg==", 62001)) < 0 ? 0 : this.DisplayValue.LastIndexOf(StringDecryptor.DecryptString("Yg==", 62001))));
			DrawText(toWrite, writer);
			writer.agxv();
		}
	}
	private void DrawText(string toWrite, AppearanceBuilder cp)
	{
		// Border inset: twice asox, doubled again for Beveled and Inset, so asox 1 gives 2, or 4
		// for those styles.
		float linew = this.Border.asox *2; // normalize border size
		if (this.Border.asoy == BorderStyle2.Beveled || this.Border.asoy == BorderStyle2.Inset)
			linew *= 2;
		// A size of 0 starts a search from 12, stepping down by 0.5 while the text is wider than
		// the integer width and the size is above 4.5, so the smallest result is 4.5. Writing
		// Font.Size makes later calls skip this search.
		if (Font.Size == 0) // FontSize == 0 -> autoresize font
		{
			var wdt = (int)base.Width;
			var found = new Font2(Font.Name, 12, Font.Bold, Font.Italic, Font.Embedded, Font.Subset);
			float prec = 0.5f;
			while (found.MeasureString(toWrite) > wdt && found.Size > 4 + prec)
				found.Size -= prec;
			Font.Size = found.Size;

			// clearing DA
            if (dictionary[StringDecryptor.DecryptString("zwGCkzz7RUs=", 61958)] != null)
                dictionary.Remove(StringDecryptor.DecryptString("zwGCkzz7RUs=", 61958));
		}
		var f = new Settings();
		f.Fill = VerticalAlignment.Middle;
		// Vertical start centres one line: height 20 and line height 10 give y = 5.
		float y = (base.Height / 2 - Font.GetLineHeight() / 2);
		// Each alignment falls back to left placement at x = linew when the text is too wide; an
		// ExtraData value other than these three draws nothing.
		if (this.ExtraData == TextAlignment.None)
		{
			f.Direction = HorizontalAlignment.Left;
			cp.agvk(toWrite, Font, new TintedColor((ColorSpace)Color), linew, y, f);
		}
		else if (this.ExtraData == TextAlignment.WithGap)
		{
			// The text fits when it is no wider than the width minus four insets plus 1: width 100
			// and linew 2 allow up to 93.
			if (Font.MeasureString(toWrite) <= base.Width - 4*linew + 1)
			{
				f.Direction = HorizontalAlignment.Center;
				// Centred text uses the full rectangle, while justified text below is inset by
				// linew on each side.
				cp.agvn(toWrite, Font, new TintedColor((ColorSpace)Color), new RectangleF(0, 0, base.Width, base.Height), f);
			}
			else
			{
				f.Direction = HorizontalAlignment.Left;
				cp.agvk(toWrite, Font, new TintedColor((ColorSpace)Color), linew, y, f);
			}
		}
		else if (this.ExtraData == TextAlignment.WithoutGap)
		{
			if (Font.MeasureString(toWrite) <= base.Width - 4*linew + 1)
			{
				f.Direction = HorizontalAlignment.Justify;
				cp.agvn(toWrite, Font, new TintedColor((ColorSpace)Color), new RectangleF(linew, 0, base.Width - 2*linew, base.Height), f);
			}
			else
			{
				f.Direction = HorizontalAlignment.Left;
				cp.agvk(toWrite, Font, new TintedColor((ColorSpace)Color), linew, y, f);
			}
		}	
	}
	/// <summary>
	/// Stores a stream holding the current content with a fixed string drawn over it, inside a new
	/// dictionary under another key. Value and DisplayValue call this when the existing stream
	/// lacks their marker.
	/// </summary>
	internal void DrawDropButton()
	{
		PdfDictionary caAppDict = new PdfDictionary();
		AppearanceBuilder caWriter = new AppearanceBuilder(base.Width, base.Height);
		AppearanceBuilder cp = caWriter;
		DrawContent(cp);
		caWriter.agxu();
		caWriter.agxq(1, 0, 0, 1, 0, base.Height);
		DrawText(StringDecryptor.DecryptString("zwGCkxp4mloper5364U8niE=", 58675), caWriter);
		caWriter.agxv();
		caAppDict.Set(StringDecryptor.DecryptString("zwGCkzfcMfIneVI=", 61001), caWriter.aios());
        this.dictionary.Set(StringDecryptor.DecryptString("zwGCkzv7VnnGGfpj", 63231), caAppDict);
	}
}
