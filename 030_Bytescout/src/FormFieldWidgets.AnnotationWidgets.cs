/*
 * Builds the list of content items that stand for form fields and annotations on a page, and
 * derives text counts from it. GetWidgets either keeps the cached Widgets list or builds it
 * through AppearanceBuilder, then filters it and re-decodes its text, and appends the items that
 * BuildWidgets makes from AnnotationDicts. BuildWidgets sorts each annotation by its /FT and /Ff
 * values and hands it to BuildFieldWidgets; stamps and push buttons instead have their /N
 * appearance parsed by hyc. Signature fields go through RenderAppearance, which fits a form's BBox
 * onto the annotation's /Rect before parsing its stream. RefreshText fills VisibleCount and
 * IsTruncated only while VisibleCount is below zero, and CopyBounds snapshots the current label,
 * mode and clip box into the Cached fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

internal partial class FormFieldWidgets : IDisposable
{
    /// <summary>
    /// Passes the three flags to LayoutWords unchanged and adds the current UseDefaults value as
    /// the fourth argument.
    /// </summary>
    protected void Regenerate(bool firstFlag, bool onlyVisible, bool skipHidden)
    {
        LayoutWords(firstFlag, onlyVisible, skipHidden, UseDefaults);
    }

    internal List<ContentItem> GetWidgets(bool firstFlag, bool onlyVisible, bool skipHidden, ContentStreamParser parser = null)
    {
        // Taken before Widgets is reassigned, so it reflects the state on entry. When a list was
        // already built in a normal mode, the annotation widgets are not appended again, and
        // repeat calls do not grow the list.
        bool reuseCached = Widgets != null && Mode != FieldKind.Fourth && Document.documentType != DocumentState.ImageOnly;
        // In Fourth mode or for image-only documents the list is emptied on every call, and
        // reuseCached is false, so the result holds only the items built from AnnotationDicts.
        if (Mode == FieldKind.Fourth || Document.documentType == DocumentState.ImageOnly)
        {
            if (Widgets != null)
            {
                Widgets.Clear();
            }

            Widgets = new List<ContentItem>();
        }
        else if (Widgets == null)
        {
            AppearanceBuilder builder = new AppearanceBuilder(DocumentName, firstFlag, aloe, aloa, alob, alod, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, alnw, KeepAppearance);
            builder.gpi = AddSpacing;
            // gok is set when either flag asks for it, and gpi is cleared again once the list has
            // been built.
            builder.gok = ForceRegenerate || PreserveOriginal;
            // Records the arguments the list was built with. Later calls reuse the list even when
            // they pass different flags.
            CachedFlagOne = firstFlag;
            CachedOnlyVisible = onlyVisible;
            CachedSkipHidden = skipHidden;
            // With AppearanceSetting Full and Mode Fifth the inner test is true, so includeAll is
            // false and gpt receives true. With Mode First, or with any setting other than Full,
            // includeAll is true and gpt receives false. Eleventh always counts as includeAll.
            bool includeAll = !(AppearanceSetting == AppearanceMode.Full && Mode != FieldKind.First && Mode != FieldKind.Eighth && Mode != FieldKind.Ninth && Mode != FieldKind.Second && Mode != FieldKind.Third && Mode != FieldKind.Tenth) || Mode == FieldKind.Eleventh;
            Widgets = builder.gpt(ref DefaultResources, ref Document, true, !includeAll, __n7fa057a15d0b388fa82a71dc, parser);
            // In these modes only items with allh, alli or gzh set survive. The loop walks
            // backwards so that RemoveAt never shifts an index the loop has yet to visit.
            if (Mode == FieldKind.Third || Mode == FieldKind.Tenth || Mode == FieldKind.Fifth || Mode == FieldKind.Seventh || Mode == FieldKind.Eighth || Mode == FieldKind.Ninth)
            {
                for (int i = Widgets.Count - 1; i >= 0; i--)
                {
                    ContentItem widget = Widgets[i];
                    if (!widget.allh && !widget.alli && !widget.gzh)
                    {
                        Widgets.RemoveAt(i);
                    }
                }
            }

            // Code page 28591 is Latin-1, whose bytes map one to one onto chars, so decoding again
            // would change nothing.
            if (CodePage != 28591)
            {
                for (int j = Widgets.Count - 1; j >= 0; j--)
                {
                    ContentItem widget = Widgets[j];
                    if (!widget.allh && !widget.alli && !widget.gzh)
                    {
                        if (widget.allr)
                        {
                            // gyy is turned back into its raw bytes through Latin-1, so each char
                            // keeps its byte value before the code-page decoding.
                            widget.gyy = Encoding.GetEncoding(CodePage).GetString(Encoding.GetEncoding(28591).GetBytes(widget.gyy));
                        }

                        // The item's text is rebuilt from its stored bytes (had) with the
                        // document's code page, replacing the earlier decoding.
                        widget.alkw = Encoding.GetEncoding(CodePage).GetString(widget.had.ToArray());
                    }
                }
            }

            builder.gpi = null;
        }

        // BuildWidgets returns null for a missing or empty AnnotationDicts array, and the null
        // check below then skips the append.
        List<ContentItem> annotationWidgets = reuseCached ? null : BuildWidgets(AnnotationDicts);
        if (annotationWidgets != null)
        {
            Widgets.AddRange(annotationWidgets);
            // Only the temporary list is cleared. AddRange has already copied its references into
            // Widgets.
            annotationWidgets.Clear();
        }

        // With pending items present, every widget for which hxy is false is dropped, again
        // walking backwards so the removals don't skip entries.
        if (PendingItems.Count > 0)
        {
            for (int k = Widgets.Count - 1; k >= 0; k--)
            {
                ContentItem widget = Widgets[k];
                if (!hxy(widget))
                {
                    Widgets.RemoveAt(k);
                }
            }
        }

        // The same list instance is kept in Widgets and returned, so callers see later changes
        // made to the field.
        return Widgets;
    }

    /// <summary>
    /// Turns raw annotation dictionaries into content items. Returns null for no input, otherwise a
    /// list that may be empty. Field type and flags fall back to the /Parent dictionary when the
    /// widget lacks them.
    /// </summary>
    internal List<ContentItem> BuildWidgets(PdfDictionary[] annotations)
    {
        if (annotations == null || annotations.Length == 0)
        {
            return null;
        }

        List<ContentItem> list = new List<ContentItem>();
        foreach (PdfDictionary annotation in annotations)
        {
            // Among non-widget annotations only stamps add items, and only when they have /AP, the
            // hot flag is set and the appearance has an /N entry. Every other kind is skipped.
            if (!annotation.fgm("/Widget"))
            {
                if (annotation.fgm("/Stamp") && annotation["/AP"] != null && hot)
                {
                    string appearanceRef = annotation["/AP"];
                    PdfDictionary appearance = Document.ResolveDictionary(appearanceRef);
                    if (appearance.ContainsKey("/N"))
                    {
                        string normalRef = appearance["/N"];
                        List<List<ContentItem>> groups = hyc(normalRef, "");
                        foreach (List<ContentItem> group in groups)
                        {
                            list.AddRange(group.ToArray());
                        }
                    }
                }

                continue;
            }

            string parentRef = annotation["/Parent"];
            PdfDictionary parent = null;
            if (parentRef != null)
            {
                parent = Document.ResolveDictionary(parentRef);
            }

            // A widget with no /FT of its own or on its parent is not a typed field and yields
            // nothing.
            if (annotation["/FT"] == null && (parent == null || parent["/FT"] == null))
            {
                continue;
            }

            if (annotation["/FT"] == "/Ch" || (parent != null && parent["/FT"] == "/Ch"))
            {
                // /Ff is read from the widget first and from the parent only when the widget has
                // none. Missing text leaves flags at 0, so a choice field then counts as a list
                // box.
                string flagsText = "";
                if (annotation["/Ff"] != null)
                {
                    flagsText = annotation["/Ff"];
                }
                else if (parent != null && parent["/Ff"] != null)
                {
                    flagsText = parent["/Ff"];
                }

                int flags = 0;
                if (!string.IsNullOrEmpty(flagsText))
                {
                    PdfUtil.fxf(flagsText, ref flags);
                }

                // BitArray built from an int puts bit value 1<<n at index n, so bits[17] tests
                // 131072. A flags value of 131072 therefore selects ComboBox.
                BitArray bits = new BitArray(new int[1] { flags });
                bool isCombo = bits[17];
                ContentItem[] choiceItems = BuildFieldWidgets(annotation, parent, isCombo ? Alignment.ComboBox : Alignment.ListBox);
                if (choiceItems != null && choiceItems.Length != 0)
                {
                    list.AddRange(choiceItems);
                }

                continue;
            }

            if (annotation["/FT"] == "/Tx" || (parent != null && parent["/FT"] == "/Tx"))
            {
                ContentItem[] textItems = BuildFieldWidgets(annotation, parent, Alignment.TextBox);
                if (textItems != null && textItems.Length != 0)
                {
                    list.AddRange(textItems);
                }

                continue;
            }

            // Unlike the other types, /Sig is matched only on the widget's own /FT, not on the
            // parent's.
            if (annotation["/FT"] == "/Sig")
            {
                ContentItem[] signatureItems = BuildFieldWidgets(annotation, parent, Alignment.Signature);
                if (signatureItems != null && signatureItems.Length != 0)
                {
                    list.AddRange(signatureItems);
                }

                continue;
            }

            if (!(annotation["/FT"] == "/Btn") && (parent == null || parent["/FT"] != "/Btn"))
            {
                continue;
            }

            string buttonFlagsText = "";
            if (annotation["/Ff"] != null)
            {
                buttonFlagsText = annotation["/Ff"];
            }
            else if (parent != null && parent["/Ff"] != null)
            {
                buttonFlagsText = parent["/Ff"];
            }

            int buttonFlags = 0;
            if (!string.IsNullOrEmpty(buttonFlagsText))
            {
                PdfUtil.fxf(buttonFlagsText, ref buttonFlags);
            }

            // Index 16 tests 65536 and index 15 tests 32768. A button with neither bit set is
            // handled as a check box. If both are set, the push-button branch runs first and wins.
            BitArray buttonBits = new BitArray(new int[1] { buttonFlags });
            bool isPushButton = buttonBits[16];
            bool isRadio = buttonBits[15];
            bool isCheckBox = !buttonBits[16] && !buttonBits[15];
            // -1 marks a missing /F entry. int.Parse throws if the entry holds text that is not an
            // integer.
            int annotationFlags = -1;
            if (annotation["/F"] != null)
            {
                annotationFlags = int.Parse(annotation["/F"]);
            }

            // Bit value 2 of /F drops the widget: /F 6 is skipped because 6 & 2 == 2, while /F 4
            // is kept.
            if (annotationFlags != -1 && (annotationFlags & 2) == 2)
            {
                continue;
            }

            // A push button without /AP, or whose appearance has no /N entry, contributes no
            // items.
            if (isPushButton)
            {
                if (annotation["/AP"] != null)
                {
                    string appearanceRef = annotation["/AP"];
                    PdfDictionary appearance = Document.ResolveDictionary(appearanceRef);
                    double[] rect = ((annotation["/Rect"] != null) ? PdfUtil.gbk(annotation["/Rect"]) : null);
                    if (!appearance.ContainsKey("/N"))
                    {
                        continue;
                    }

                    string normalRef = appearance["/N"];
                    List<List<ContentItem>> groups = hyc(normalRef, "");
                    foreach (List<ContentItem> group in groups)
                    {
                        foreach (ContentItem item in group)
                        {
                            if (rect != null)
                            {
                                // Appearance items come out relative to the form's origin, so they
                                // are moved by the /Rect lower-left corner. When /Rect is missing
                                // they stay where they are.
                                item.allq.alkh += rect[0];
                                item.allq.alki += rect[1];
                                if (item.alli)
                                {
                                    foreach (GraphicsPath path in item.alll.grs)
                                    {
                                        Matrix translation = new Matrix();
                                        // Vector paths are moved in scaled units, with y negated.
                                        // For example, rect = [100, 50, …] with ScaleX = ScaleY =
                                        // 2 moves each path by (200, -100).
                                        translation.Translate((float)(rect[0] * ScaleX), -(float)(rect[1] * ScaleY));
                                        path.Transform(translation);
                                    }
                                }
                            }

                            list.Add(item);
                        }
                    }
                }
            }
            else if (isCheckBox)
            {
                ContentItem[] checkBoxItems = BuildFieldWidgets(annotation, parent, Alignment.CheckBox);
                if (checkBoxItems != null && checkBoxItems.Length != 0)
                {
                    list.AddRange(checkBoxItems);
                }
            }
            else if (isRadio)
            {
                ContentItem[] radioItems = BuildFieldWidgets(annotation, parent, Alignment.RadioButton);
                if (radioItems != null && radioItems.Length != 0)
                {
                    list.AddRange(radioItems);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Parses a widget's normal appearance stream into content items placed on the page. Returns
    /// null when there is no /N entry, no /BBox, or no stream data. Only the annotation and the
    /// document are read: stream is replaced before it is used.
    /// </summary>
    protected List<ContentItem> RenderAppearance(PdfDictionary annotation, double offsetY, double offsetX, PdfObject stream)
    {
        string reference = annotation["/AP"];
        PdfDictionary appearance = null;
        // If PdfUtil.gby holds for the /AP text, a dictionary is built directly from that text.
        // Otherwise it is fetched by the number that fwz returns. /N below is resolved the same
        // way.
        if (PdfUtil.gby(reference))
        {
            appearance = new PdfDictionary(reference);
        }
        else
        {
            appearance = Document.GetDictionary(PdfUtil.fwz(reference));
        }

        reference = appearance["/N"];
        // Besides a missing entry, the literal text "null" also means there is no normal
        // appearance.
        if (reference == null || reference == "null")
        {
            return null;
        }

        if (PdfUtil.gby(reference))
        {
            appearance = new PdfDictionary(reference);
        }
        else
        {
            appearance = Document.GetDictionary(PdfUtil.fwz(reference));
        }

        AppearanceBuilder builder = new AppearanceBuilder(DocumentName, false, aloe, aloa, alob, alod, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, alnw, false);
        // Fonts come from the appearance's own resources, and from DefaultResources when gpr finds
        // none there.
        Dictionary<string, FontInfo> fonts = AppearanceBuilder.gpr(appearance, ref Document, DocumentName);
        if (fonts == null)
        {
            fonts = AppearanceBuilder.gpr(DefaultResources, ref Document, DocumentName);
        }

        ContentStreamParser parser = new ContentStreamParser(ref Document, DocumentName, fonts, aloe, aloa, alob, alod, alnw, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, true);
        string boxText = appearance["/BBox"];
        if (boxText == null)
        {
            return null;
        }

        if (PdfUtil.fww(boxText))
        {
            boxText = Document.ResolveReference(boxText).Trim();
        }

        boxText = PdfUtil.fxk(boxText);
        string[] box = boxText.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Without /Matrix the identity [1 0 0 1 0 0] is used. When present, its first and last
        // chars, the brackets, are stripped before the six numbers are split out.
        string[] matrixValues = new string[6] { "1", "0", "0", "1", "0", "0" };
        if (appearance["/Matrix"] != null)
        {
            string matrixText = appearance["/Matrix"];
            matrixText = matrixText.Substring(1, matrixText.Length - 2).Trim();
            matrixValues = matrixText.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        Matrix2 formMatrix = new Matrix2(matrixValues);
        // All four BBox corners are transformed, because after a rotating or flipping matrix
        // corners[0] and corners[2] need not be the extremes. The loop then keeps the smallest and
        // largest x and y as lower and upper.
        PdfPoint[] corners = new PdfPoint[4];
        corners[0] = formMatrix.gto(new PdfPoint(PdfUtil.fyh(box[0]), PdfUtil.fyh(box[1])));
        corners[1] = formMatrix.gto(new PdfPoint(PdfUtil.fyh(box[2]), PdfUtil.fyh(box[1])));
        corners[2] = formMatrix.gto(new PdfPoint(PdfUtil.fyh(box[2]), PdfUtil.fyh(box[3])));
        corners[3] = formMatrix.gto(new PdfPoint(PdfUtil.fyh(box[0]), PdfUtil.fyh(box[3])));
        PdfPoint lower = corners[0];
        PdfPoint upper = corners[2];
        for (int i = 0; i < corners.Length; i++)
        {
            if (lower.allx > corners[i].allx)
            {
                lower.allx = corners[i].allx;
            }

            if (lower.ally > corners[i].ally)
            {
                lower.ally = corners[i].ally;
            }

            if (upper.allx < corners[i].allx)
            {
                upper.allx = corners[i].allx;
            }

            if (upper.ally < corners[i].ally)
            {
                upper.ally = corners[i].ally;
            }
        }

        // /Rect may be an indirect reference. It is resolved first, then its brackets are
        // stripped, and it is split on spaces and newlines into x1 y1 x2 y2.
        string rectText = annotation["/Rect"];
        if (PdfUtil.fww(rectText))
        {
            rectText = Document.ResolveReference(rectText).Trim();
        }

        rectText = rectText.Substring(1, rectText.Length - 2).Trim();
        string[] rect = rectText.Split(new char[2] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        PdfPoint rectLower = new PdfPoint(PdfUtil.fyh(rect[0]), PdfUtil.fyh(rect[1]));
        PdfPoint rectUpper = new PdfPoint(PdfUtil.fyh(rect[2]), PdfUtil.fyh(rect[3]));
        // gtv receives the transformed box and the /Rect corners. formMatrix's alkh and alki are
        // scaled by transform's alkj and alkk before the two are multiplied into one matrix for
        // the parser.
        Matrix2 transform = Matrix2.gtv(lower, upper, rectLower, rectUpper);
        formMatrix.alkh = formMatrix.alkh * transform.alkj;
        formMatrix.alki = formMatrix.alki * transform.alkk;
        transform *= formMatrix;
        // If the combined matrix carries NaN in alkh, the parser keeps its current matrix rather
        // than receiving it.
        if (!double.IsNaN(transform.alkh))
        {
            parser.SetCurrentMatrix(transform);
        }

        if (appearance["/Resources"] != null)
        {
            string resourcesText = appearance["/Resources"];
            PdfDictionary resources = null;
            int objectNumber = 0;
            // Text with three space-separated tokens and a numeric first token, such as "12 0 R",
            // is treated as a reference to object 12. Anything else is parsed as an inline
            // dictionary.
            if (resourcesText.Split(' ').Length == 3 && PdfUtil.fxf(resourcesText.Split(new char[2] { ' ', '\n' })[0], ref objectNumber))
            {
                resources = Document.GetDictionary(objectNumber);
            }
            else
            {
                resources = new PdfDictionary(appearance["/Resources"]);
            }

            // Only the ExtGState, Pattern and Shading maps present in the resources are handed to
            // the parser. Absent ones leave the parser's own values.
            if (resources["/ExtGState"] != null)
            {
                parser.ExtGStatesByName = PdfUtil.fwt(resources["/ExtGState"], ref Document);
            }

            if (resources["/Pattern"] != null)
            {
                parser.PatternsByName = PdfUtil.fwt(resources["/Pattern"], ref Document);
            }

            if (resources["/Shading"] != null)
            {
                parser.ShadingsByName = PdfUtil.fwt(resources["/Shading"], ref Document);
            }
        }

        List<PdfObject> resourceObjects;
        List<PdfObject> extraObjects;
        // Falls back to DefaultResources when the appearance yields no name list, just as the
        // fonts did.
        List<string> names = AppearanceBuilder.gpq(appearance, Document);
        if (names == null)
        {
            names = AppearanceBuilder.gpq(DefaultResources, Document);
        }

        AppearanceBuilder.gpn(ref appearance, ref Document, out extraObjects, out resourceObjects);
        // The stream object number is taken from the first token of the /N reference text.
        stream = Document.GetObject(PdfUtil.fxd(reference.Split(new char[2] { ' ', '\n' })[0]));
        if (stream.alez == null)
        {
            return null;
        }

        // The raw stream bytes pass through its filters before parsing, so gpx sees decoded
        // content.
        MemoryStream content = new MemoryStream(StreamFilters.ApplyFilters(stream, Document));
        List<ContentItem> items = builder.gpx(ref content, ref fonts, ref parser, ref resourceObjects, ref extraObjects, ref names, ref Document, true, false, __n7fa057a15d0b388fa82a71dc, null);
        // The temporary lists and the font map are cleared after parsing. The returned items are a
        // separate list.
        content.Close();
        resourceObjects.Clear();
        extraObjects.Clear();
        fonts.Clear();
        return items;
    }

    /// <summary>
    /// Builds the items for one field widget. When the widget's appearance stream yields items,
    /// those are returned, moved to the widget's position and carrying its flags. Otherwise a
    /// single text item is built from the field's value, font and /Ff flags.
    /// </summary>
    private ContentItem[] BuildFieldWidgets(PdfDictionary widget, PdfDictionary parent, Alignment kind)
    {
        string rectText = Document.DecodeText(widget["/Rect"]);
        double[] rect = PdfUtil.gbk(rectText);
        // left and bottom are the /Rect origin relative to OffsetX and OffsetY. The rounded
        // rect[2] and rect[3] serve as the box width and height.
        double left = rect[0] - OffsetX;
        double bottom = rect[1] - OffsetY;
        int boxWidth = (int)Math.Round(rect[2], 0);
        int boxHeight = (int)Math.Round(rect[3], 0);
        // Any /AS other than /Off, or a missing /AS, leaves the state at 1.
        int checkState = 1;
        if (widget["/AS"] != null && widget["/AS"] == "/Off")
        {
            checkState = 0;
        }

        // The box height is the font size up to 12 × FontScaleFactor, and above that it drops to
        // 10 × FontScaleFactor. With a factor of 1, a height of 11 gives 11 and a height of 20
        // gives 10.
        int fontSize = boxHeight;
        if (fontSize > (int)(12.0 * FontScaleFactor))
        {
            fontSize = (int)(10.0 * FontScaleFactor);
        }

        string value = Document.DecodeText(widget["/V"]);
        List<ContentItem> appearanceItems = null;
        // The value falls back in this order: widget /V, widget /DV, parent /V, then parent /DV.
        // The parent is consulted only when the widget gives null, not an empty string.
        if (value == null || value.Trim().Length == 0)
        {
            value = Document.DecodeText(widget["/DV"]);
        }

        if (value == null && parent != null)
        {
            value = Document.DecodeText(parent["/V"]);
            if (value == null || value.Trim().Length == 0)
            {
                value = Document.DecodeText(parent["/DV"]);
            }

            if (value == null)
            {
                value = "";
            }
        }

        // Ensures value is never null from here on.
        if (value == null)
        {
            value = "";
        }

        string[][] options = null;
        int[] selectedIndices = null;
        string exportValue = "";
        // The state-name string passed to hyb is chosen from checkState. The export value is the
        // last key of the /N dictionary that is not /Off, with its slash removed, so /Yes gives
        // "Yes".
        if (kind == Alignment.CheckBox || kind == Alignment.RadioButton || kind == Alignment.PushButton)
        {
            StringBuilder stateNames = new StringBuilder();
            if (checkState == 0)
            {
                stateNames.Append("/Yes/On");
            }
            else if (checkState == 1)
            {
                stateNames.Append("/Off/No");
            }

            PdfDictionary appearance = Document.ResolveDictionary(widget["/AP"]);
            if (appearance != null && appearance.ContainsKey("/N"))
            {
                PdfDictionary normalAppearance = Document.ResolveDictionary(appearance["/N"]);
                foreach (DictionaryEntry entry in normalAppearance)
                {
                    if (entry.Key.ToString() != "/Off")
                    {
                        exportValue = Convert.ToString(entry.Key).TrimStart('/');
                    }
                }
            }

            appearanceItems = hyb(widget["/AP"], stateNames.ToString());
            // If the appearance yields no items, the value is cleared and the single fallback item
            // carries no text.
            if (appearanceItems == null || appearanceItems.Count == 0)
            {
                value = "";
            }
        }
        else if (kind == Alignment.TextBox)
        {
            appearanceItems = hyb(widget["/AP"], "");
        }
        else if (kind == Alignment.Signature)
        {
            // A signature with a rendered appearance returns those items at once. Otherwise it
            // falls through to the plain fallback item.
            List<ContentItem> signatureItems = RenderAppearance(widget, bottom, left, null);
            if (signatureItems != null && signatureItems.Count > 0)
            {
                return signatureItems.ToArray();
            }
        }
        else if (kind == Alignment.ComboBox || kind == Alignment.ListBox)
        {
            // Choice options and selected indices are read only from the widget itself, not from
            // the parent.
            string optionsText = widget["/Opt"];
            if (!string.IsNullOrEmpty(optionsText))
            {
                optionsText = Document.ResolveReference(optionsText);
                options = PdfUtil.fxq(optionsText);
            }

            string indicesText = widget["/I"];
            if (!string.IsNullOrEmpty(indicesText))
            {
                indicesText = Document.ResolveReference(indicesText);
                selectedIndices = PdfUtil.fxo(indicesText);
            }
        }

        // A radio button with no /T of its own takes the name from its /Parent, and stays empty if
        // neither has one.
        string fieldName = Document.DecodeText(widget["/T"]) ?? string.Empty;
        if (fieldName == string.Empty && kind == Alignment.RadioButton)
        {
            string parentRef = widget["/Parent"];
            if (parentRef != null)
            {
                PdfDictionary parentField = Document.ResolveDictionary(parentRef);
                if (parentField != null)
                {
                    fieldName = Document.DecodeText(parentField["/T"]) ?? string.Empty;
                }
            }
        }

        // The two Matrix2 values are used only as corner points, with alkh as x and alki as y.
        // lineHeight is their vertical distance, which equals boxHeight.
        Matrix2 lowerLeft = new Matrix2();
        lowerLeft.alkh = left;
        lowerLeft.alki = bottom;
        Matrix2 upperRight = new Matrix2();
        upperRight.alkh = left + (double)boxWidth;
        upperRight.alki = bottom + (double)boxHeight;
        double lineHeight = upperRight.alki - lowerLeft.alki;
        GraphicsState3 textState = new GraphicsState3();
        // A font reference is looked for only when /DR parses as a dictionary with a /Font entry,
        // and fgs picks the entry to use.
        string resourcesText = Document.DecodeText(widget["/DR"]);
        string fontReference = "";
        if (PdfUtil.gby(resourcesText))
        {
            PdfDictionary resources = new PdfDictionary(resourcesText);
            if (resources.Count > 0 && resources.ContainsKey("/Font"))
            {
                string fontsRef = Document.ResolveReference(resources["/Font"]);
                PdfDictionary fonts = Document.ResolveDictionary(fontsRef);
                fontReference = fonts.fgs();
            }
        }

        PdfObject fontObject = null;
        int objectNumber = -1;
        // When the reference gives an object number, that object backs the font and counts as
        // embedded. Otherwise a TimesNewRoman FontInfo is used.
        if (PdfUtil.fwx(fontReference, out objectNumber))
        {
            fontObject = Document.GetObject(objectNumber);
        }

        bool hasEmbeddedFont = false;
        FontInfo font = null;
        if (fontObject != null)
        {
            font = new FontInfo(fontObject, Document, "?");
            hasEmbeddedFont = true;
        }
        else
        {
            font = FontInfo.hmb("TimesNewRoman", Document, "?");
        }

        textState.ScaleX = fontSize;
        List<double> widths = new List<double>();
        // This is used only if font is null. Each width is the box width split evenly over the
        // chars, so 100 units over "abcd" gives 25.
        double averageWidth = (upperRight.alkh - lowerLeft.alkh) / (double)value.Length;
        List<byte> bytes = null;
        if (hasEmbeddedFont)
        {
            ByteSnapshot encoded = font.hmh(value);
            // The font's encoding is used only when its Offset is above zero. Otherwise, or
            // without an embedded font, the bytes are the value's ASCII encoding.
            if (encoded != null && encoded.Offset > 0)
            {
                bytes = new List<byte>(encoded.Bytes);
            }
        }

        if (bytes == null)
        {
            bytes = new List<byte>(Encoding.ASCII.GetBytes(value));
        }

        // Integer division: "ab" encoded as 4 or 5 bytes gives 2 and counts as double-byte. Each
        // loop pass then skips one byte and measures the second of the pair, so [0, 65, 0, 66]
        // measures 65 and then 66.
        bool isDoubleByte = value.Length > 0 && bytes.Count > 0 && bytes.Count / value.Length == 2;
        for (int i = 0; i < bytes.Count; i++)
        {
            double charWidth = averageWidth;
            if (isDoubleByte)
            {
                i++;
            }

            if (font != null)
            {
                charWidth = font.hlp(new char[1] { (char)bytes[i] });
            }

            // Glyph widths come per 1000 text units. A width of 500 at font size 10 gives 5.
            charWidth = charWidth * (double)fontSize / 1000.0;
            widths.Add(charWidth);
        }

        GraphicsState2 graphics = new GraphicsState2();
        graphics.grz = Color.Black;
        graphics.gsa = Color.Black;
        bool multiline = false;
        bool password = false;
        bool fileSelect = false;
        bool doNotSpellCheck = false;
        bool doNotScroll = false;
        bool comb = false;
        bool richText = false;
        bool combo = false;
        bool edit = false;
        bool sort = false;
        bool multiSelect = false;
        bool commitOnSelChange = false;
        bool noToggleToOff = false;
        bool radio = false;
        bool pushButton = false;
        bool radiosInUnison = false;
        // /Ff is read only from the widget here, not from its parent, and text that is not an
        // integer leaves every flag false. Each index n tests bit value 1<<n, e.g. bits[12] is
        // 4096 and bits[13] is 8192.
        string flagsText = Document.DecodeText(widget["/Ff"]);
        if (flagsText != null)
        {
            int flags = 0;
            if (int.TryParse(flagsText.Trim(), out flags))
            {
                BitArray bits = new BitArray(new int[1] { flags });
                multiline = bits[12];
                password = bits[13];
                fileSelect = bits[20];
                doNotSpellCheck = bits[22];
                doNotScroll = bits[23];
                comb = bits[24];
                richText = bits[25];
                combo = bits[17];
                edit = bits[18];
                sort = bits[19];
                multiSelect = bits[21];
                commitOnSelChange = bits[26];
                noToggleToOff = bits[14];
                radio = bits[15];
                pushButton = bits[16];
                radiosInUnison = bits[25];
            }
        }

        // The same widths list is passed for both width arguments.
        ContentItem item = new ContentItem(lowerLeft, upperRight, value, textState, graphics, font, widths, widths, bytes);
        item.hda(lineHeight);
        item.gyx = kind;
        item.gzd = selectedIndices;
        item.gzc = options;
        item.gyy = fieldName;
        item.gza = checkState;
        item.gzb = exportValue;
        if (multiline)
        {
            item.gyz |= AnnotationFlags.Multiline;
        }

        if (password)
        {
            item.gyz |= AnnotationFlags.Password;
        }

        if (fileSelect)
        {
            item.gyz |= AnnotationFlags.FileSelect;
        }

        if (doNotSpellCheck)
        {
            item.gyz |= AnnotationFlags.DoNotSpellCheck;
        }

        if (doNotScroll)
        {
            item.gyz |= AnnotationFlags.DoNotScroll;
        }

        if (comb)
        {
            item.gyz |= AnnotationFlags.Comb;
        }

        if (richText)
        {
            item.gyz |= AnnotationFlags.RichText;
        }

        if (combo)
        {
            item.gyz |= AnnotationFlags.Combo;
        }

        if (edit)
        {
            item.gyz |= AnnotationFlags.Edit;
        }

        if (sort)
        {
            item.gyz |= AnnotationFlags.Sort;
        }

        if (multiSelect)
        {
            item.gyz |= AnnotationFlags.MultiSelect;
        }

        if (commitOnSelChange)
        {
            item.gyz |= AnnotationFlags.CommitOnSelChange;
        }

        if (noToggleToOff)
        {
            item.gyz |= AnnotationFlags.NoToggleToOff;
        }

        if (radio)
        {
            item.gyz |= AnnotationFlags.Radio;
        }

        if (pushButton)
        {
            item.gyz |= AnnotationFlags.Pushbutton;
        }

        if (radiosInUnison)
        {
            item.gyz |= AnnotationFlags.RadiosInUnison;
        }

        // Appearance items replace the single item. They are shifted by the widget's left and
        // bottom corner, given the field's flags, and have their vector paths emptied.
        if (appearanceItems != null && appearanceItems.Count > 0)
        {
            foreach (ContentItem part in appearanceItems)
            {
                part.allq.alkh += left;
                part.allq.alki += bottom;
                if (part.allp != null)
                {
                    part.allp.alkh += left;
                    part.allp.alki += bottom;
                }

                part.gyz = item.gyz;
                part.alll.grs = new List<GraphicsPath>();
            }

            return appearanceItems.ToArray();
        }

        return new ContentItem[1] { item };
    }

    /// <summary>
    /// Stores the current label, help, scale, mode and check state. Under Preserve layout the
    /// cached box is kept unless the clip box no longer fits inside it.
    /// </summary>
    private void CopyBounds()
    {
        CachedLabel = LabelText;
        CachedHelp = HelpText;
        CachedScale = LineScale;
        CachedWidgetKind = Mode;
        CachedChecked = IsChecked;
        if (Layout == LayoutMode2.Preserve)
        {
            RectangleF cachedRect = new RectangleF((float)CachedLeft, (float)CachedTop, (float)(CachedRight - CachedLeft), (float)(CachedBottom - CachedTop));
            // Inflating by 1 on each side allows small differences: a cached box 0..100 still
            // holds a clip box 0.5..100.5, so the cached bounds are kept.
            cachedRect.Inflate(1f, 1f);
            RectangleF clipRect = new RectangleF((float)ClipLeft, (float)ClipBottom, (float)(ClipRight - ClipLeft), (float)(ClipTop - ClipBottom));
            if (!cachedRect.Contains(clipRect))
            {
                CachedLeft = ClipLeft;
                CachedRight = ClipRight;
                // Top takes ClipBottom and Bottom takes ClipTop in both branches, so the cached
                // box keeps the same orientation wherever it is set.
                CachedTop = ClipBottom;
                CachedBottom = ClipTop;
            }

            return;
        }

        CachedLeft = ClipLeft;
        CachedRight = ClipRight;
        CachedTop = ClipBottom;
        CachedBottom = ClipTop;
    }

    private void RefreshText()
    {
        if (Document.documentType == DocumentState.ImageOnly)
        {
            return;
        }

        // A VisibleCount of 0 or more means the counts were already computed, so nothing is done.
        if (VisibleCount > -1)
        {
            return;
        }

        List<ContentItem> list = null;
        // With no cached Widgets a separate list is built just for counting. It is not stored in
        // Widgets.
        if (Widgets == null)
        {
            VisibleCount = -1;
            IsTruncated = false;
            AppearanceBuilder builder = new AppearanceBuilder(DocumentName, true, aloe, aloa, alob, alod, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, alnw, KeepAppearance);
            builder.gok = ForceRegenerate || PreserveOriginal;
            if (Document.documentType == DocumentState.ImageOnly)
            {
                list = new List<ContentItem>();
            }
            else
            {
                bool fullAppearance = AppearanceSetting == AppearanceMode.Full;
                list = builder.gpt(ref DefaultResources, ref Document, true, fullAppearance, __n7fa057a15d0b388fa82a71dc, null);
            }
        }
        else
        {
            list = Widgets;
        }

        // Items with gzh, allh or alli set are only counted. Every other item adds its text, and
        // when alny is set, only if it lies inside ClipBounds.
        VisibleCount = 0;
        StringBuilder stringBuilder = new StringBuilder();
        foreach (ContentItem item in list)
        {
            if (item.gzh || item.allh || item.alli)
            {
                VisibleCount++;
            }
            else if (!item.alli && (!alny || (alny && item.allp.alkh > ClipBounds[0] && item.allp.alki > ClipBounds[1] && item.allq.alkh < ClipBounds[2] && item.allq.alki < ClipBounds[3])))
            {
                stringBuilder.Append(item.alkw);
            }
        }

        // The joined text is trimmed and passed through fxj and gce before its length is measured.
        string text = stringBuilder.ToString().Trim();
        text = PdfUtil.fxj(text);
        text = PdfUtil.gce(text);
        // IsTruncated is true when the processed text is shorter than MaxLength. An empty page
        // gives 0, so it is true for any positive MaxLength.
        IsTruncated = text.Length < MaxLength;
    }
}
