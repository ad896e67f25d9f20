/*
 * Builds the list of annotation and form-field text runs for a page layout and derives
 * field-related state from them. CollectAnnotations either reuses the cached Annotations list or
 * rebuilds it through an AnnotationFactory, then appends runs from CollectFieldAnnotations and
 * drops runs that ipb rejects. CollectFieldAnnotations sorts each field dictionary by subtype and
 * /FT and hands it to BuildFieldAnnotations, or, for push buttons and stamps, offsets the runs of
 * its /N appearance by the field rectangle. BuildFieldAnnotations and BuildFormXObject turn a
 * single widget into runs. SaveState, ExtractFieldText and RefreshAnnotations keep the layout's
 * saved bounds, Depth and HasDepth fields in step with those runs.
 */
using System.Collections.Generic;
using System;

internal partial class TextLayout : IDisposable
{
    #region Metodi e funzioni
    /// <summary>
    /// Returns the layout's Annotations list, which is also cached on the instance, so later calls
    /// return the same list object. When Alignment is Type4 or Source.fxd is On, the cache is
    /// discarded and starts empty. When no cache exists, it is rebuilt from the factory and then
    /// filtered and re-decoded. In every case field runs may be appended and, when pages exist,
    /// runs failing ipb are removed.
    /// </summary>
    internal List<TextRun2> CollectAnnotations(bool readOnly, bool noView, bool print, ContentStreamTextParser parser = null)
    {
        // Computed before the branches change Annotations: it is true only when a cached list
        // exists and is kept. In that case field runs were already appended on the call that built
        // it, so they are not added again.
        bool reused = this.Annotations != null && !(this.Alignment == FieldType2.Type4 || this.Source.fxd == Toggle2.On);
        // This reset case never calls the factory, so the list afterwards holds only the field
        // runs added below.
        if (this.Alignment == FieldType2.Type4 || this.Source.fxd == Toggle2.On)
        {
            if (this.Annotations != null)
            {
                this.Annotations.Clear();
                this.Annotations = null;
            }
            this.Annotations = new List<TextRun2>();
        }
        else if (this.Annotations == null)
        {
            // hew is set when annotations are shown or printed. hfu gets ivs here and is cleared
            // once the runs have been built.
            AnnotationFactory factory = new AnnotationFactory(this.SourcePath, readOnly, apii, apie, apif, apih, this.OriginX, this.ExtentX,
                                this.OriginY, this.ExtentY, this.HorizontalScale, this.ScaleY, aphy, this.CollapseWhitespace)
            {
                hfu = ivs,
                hew = ShowAnnotations || PrintAnnotations
            };
            // These flags are recorded only when the list is rebuilt, so they describe the
            // arguments that produced the cached runs.
            lastReadOnly = readOnly;
            lastNoView = noView;
            lastPrint = print;
            // The value is false only when LineWrapping is Level1 and Alignment is none of Type1,
            // Type2, Type3, Type8, Type9 or Type10, and Alignment is also not Type11. For example,
            // Level1 with Type6 gives false, so true is passed to hgf below. Level1 with Type11
            // gives true, so false is passed.
            bool unfiltered = !(this.LineWrapping == Severity.Level1 && this.Alignment != FieldType2.Type1 &&
                            this.Alignment != FieldType2.Type8 && this.Alignment != FieldType2.Type9 &&
                            this.Alignment != FieldType2.Type2 && this.Alignment != FieldType2.Type3 &&
                            this.Alignment != FieldType2.Type10) ||
                            this.Alignment == FieldType2.Type11;
            // Source and acroForm are passed by ref, so hgf may replace them on this instance.
            this.Annotations = factory.hgf(ref this.acroForm, ref this.Source, true, !unfiltered, __ne5a562cc9e64373bd411eec8, parser);
            // For these alignments, runs with none of apfg, apfh or hpt set are dropped, and only
            // the flagged runs are kept.
            if (this.Alignment == FieldType2.Type3 || this.Alignment == FieldType2.Type10 ||
                this.Alignment == FieldType2.Type5 || this.Alignment == FieldType2.Type7 ||
                this.Alignment == FieldType2.Type8 || this.Alignment == FieldType2.Type9)
            {
                // The loop runs backwards so that RemoveAt does not shift the items still to be
                // visited.
                for (int index = this.Annotations.Count - 1; index >= 0; index--)
                {
                    TextRun2 run = this.Annotations[index];
                    if (!run.apfg && !run.apfh && !run.hpt)
                        this.Annotations.RemoveAt(index);
                }
            }

            // For any code page other than 28591 (ISO-8859-1), the content of each unflagged run
            // is decoded again from its raw hqp bytes with the layout's code page. The flagged
            // runs keep their text unchanged.
            if (this.CodePage != 28591)
            {
                for (int index = this.Annotations.Count - 1; index >= 0; index--)
                {
                    TextRun2 run = this.Annotations[index];
                    if (!run.apfg && !run.apfh && !run.hpt)
                    {
                        // For runs with apfq, hpk is sent through ASCII first, which turns any
                        // non-ASCII character into '?' before the code-page decode.
                        if (run.apfq)
                            run.hpk = System.Text.Encoding.GetEncoding(this.CodePage).GetString(System.Text.Encoding.ASCII.GetBytes(run.hpk));
                        run.Content = System.Text.Encoding.GetEncoding(this.CodePage).GetString(run.hqp.ToArray());
                    }
                }
            }

            // This drops the factory's reference to the object passed in as hfu when the factory
            // was created.
            factory.hfu = null;
        }
        // Field runs come from the stored fieldDictionaries. A null result, returned when there
        // are no fields, adds nothing.
        List<TextRun2> fieldRuns = reused ? null : this.CollectFieldAnnotations(this.fieldDictionaries);
        if (fieldRuns != null)
        {
            this.Annotations.AddRange(fieldRuns);
            fieldRuns.Clear();
            fieldRuns = null;
        }

        // The ipb check runs only when the layout has pages. It applies to cached, rebuilt and
        // field runs alike.
        if (this.Pages.Count > 0)
        {
            for (int index = this.Annotations.Count - 1; index >= 0; index--)
            {
                TextRun2 run = this.Annotations[index];
                if (!ipb(run))
                {
                    this.Annotations.RemoveAt(index);
                    run = null;
                }
            }
        }

        return this.Annotations;
    }

    /// <summary>
    /// Turns widget and stamp annotation dictionaries into text runs. Widgets are dispatched on /FT
    /// and, for choice and button fields, on the /Ff flags, and each kind of field has its own
    /// builder. Returns null for a null or empty array, and an empty list when nothing matches.
    /// Dictionaries of other subtypes are skipped.
    /// </summary>
    internal List<TextRun2> CollectFieldAnnotations(PdfDictionary2[] fields)
    {
        #region Controllo dei parametri
        if (fields == null || fields.Length == 0)
            return null;
        #endregion

        List<TextRun2> runs = new List<TextRun2>();

        foreach (PdfDictionary2 field in fields)
        {
            // A widget's own /FT and /Ff take priority. The /Parent dictionary, resolved through
            // gbg, supplies them when the widget lacks them.
            if (field.IsSubtype("/Widget"))
            {
                string parentRef = field["/Parent"];
                PdfDictionary2 parent = null;
                if (parentRef != null)
                    parent = this.Source.gbg(parentRef);

                // Widgets with no /FT on themselves or their parent produce no runs.
                if (field["/FT"] != null || parent != null && parent["/FT"] != null)
                {
                    if (field["/FT"] == "/Ch" || parent != null && parent["/FT"] == "/Ch")
                    {
                        // An empty or missing /Ff leaves the flags at 0, which selects a list box.
                        string choiceFlagsText = "";
                        if (field["/Ff"] != null)
                            choiceFlagsText = field["/Ff"];
                        else
                        if (parent != null && parent["/Ff"] != null)
                            choiceFlagsText = parent["/Ff"];
                        int choiceFlags = 0;
                        if (!string.IsNullOrEmpty(choiceFlagsText))
                            PdfValueParser.TryIntParseFast(choiceFlagsText, ref choiceFlags);
                        // Index n in the BitArray is bit n+1 of the PDF field flags. For example,
                        // /Ff 131072 (2^17) sets index 17, the Combo flag, so the field is built
                        // as a combo box.
                        System.Collections.BitArray choiceBits = new System.Collections.BitArray(new[] { choiceFlags });
                        bool combo = choiceBits[17];

                        TextRun2[] choiceRuns = this.BuildFieldAnnotations(field, parent, combo ? Action.ComboBox : Action.ListBox);
                        if (choiceRuns != null && choiceRuns.Length > 0)
                            runs.AddRange(choiceRuns);
                    }
                    else
                    if (field["/FT"] == "/Tx" || parent != null && parent["/FT"] == "/Tx")
                    {
                        TextRun2[] textRuns = this.BuildFieldAnnotations(field, parent, Action.TextBox);
                        if (textRuns != null && textRuns.Length > 0)
                            runs.AddRange(textRuns);
                    }
                    else
                    if (field["/FT"] == "/Sig")
                    {
                        // Unlike the other types, only the widget's own /FT is checked for
                        // signatures, not the parent's.
                        TextRun2[] signatureRuns = this.BuildFieldAnnotations(field, parent, Action.Signature);
                        if (signatureRuns != null && signatureRuns.Length > 0)
                            runs.AddRange(signatureRuns);
                    }
                    else
                    if (field["/FT"] == "/Btn" || parent != null && parent["/FT"] == "/Btn")
                    {
                        string buttonFlagsText = "";
                        if (field["/Ff"] != null)
                            buttonFlagsText = field["/Ff"];
                        else
                        if (parent != null && parent["/Ff"] != null)
                            buttonFlagsText = parent["/Ff"];
                        int buttonFlags = 0;
                        if (!string.IsNullOrEmpty(buttonFlagsText))
                            PdfValueParser.TryIntParseFast(buttonFlagsText, ref buttonFlags);
                        // Index 16 is the Pushbutton flag and index 15 the Radio flag. When
                        // neither is set, the button is treated as a check box. For example, /Ff
                        // 65536 (2^16) makes the field a push button.
                        System.Collections.BitArray buttonBits = new System.Collections.BitArray(new[] { buttonFlags });
                        bool pushButton = buttonBits[16];
                        bool radio = buttonBits[15];
                        bool checkBox = !buttonBits[16] && !buttonBits[15];

                        // -1 means /F is absent. int.Parse throws if /F is present but is not a
                        // plain integer.
                        int annotationFlags = -1;
                        if (field["/F"] != null)
                            annotationFlags = int.Parse(field["/F"]);
                        // Bit value 2 of the annotation flags is Hidden, so a button with /F 6 (6
                        // & 2 = 2) is skipped entirely.
                        if (annotationFlags != -1 && (annotationFlags & 2) == 2)
                            continue;
                        else
                        if (pushButton)
                        {
                            // Push buttons are not built by BuildFieldAnnotations. The runs of
                            // their normal (/N) appearance are used directly, each one moved by
                            // the lower-left corner of /Rect.
                            if (field["/AP"] != null)
                            {
                                string appearanceRef = field["/AP"];
                                PdfDictionary2 appearance = null;
                                appearance = this.Source.gbg(appearanceRef);

                                double[] rect = field["/Rect"] != null ? PdfValueParser.gry(field["/Rect"]) : null;
                                if (appearance.ContainsKey("/N"))
                                {
                                    string normalRef = appearance["/N"];
                                    var groups = this.ipf(normalRef, "");
                                    foreach (var group in groups)
                                    {
                                        foreach (TextRun2 run in group)
                                        {
                                            if (rect != null)
                                            {
                                                // For example, with rect[0] = 100 and rect[1] = 50,
                                                // each run's translation grows by (100, 50). Without
                                                // /Rect the runs keep their appearance-space
                                                // position.
                                                run.apfp.apeg += rect[0];
                                                run.apfp.apeh += rect[1];
                                                if (run.apfh)
                                                {
                                                    foreach (System.Drawing.Drawing2D.GraphicsPath path in run.apfk.ClipPaths)
                                                        path.Transform(new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, (float)(rect[0] * this.HorizontalScale), -(float)(rect[1] * this.ScaleY)));
                                                }
                                            }
                                            runs.Add(run);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        if (checkBox)
                        {
                            TextRun2[] checkBoxRuns = this.BuildFieldAnnotations(field, parent, Action.CheckBox);  // CheckBox
                            if (checkBoxRuns != null && checkBoxRuns.Length > 0)
                                runs.AddRange(checkBoxRuns);
                        }
                        else
                        if (radio)
                        {
                            TextRun2[] radioRuns = this.BuildFieldAnnotations(field, parent, Action.RadioButton);  // RadioBox
                            if (radioRuns != null && radioRuns.Length > 0)
                                runs.AddRange(radioRuns);
                        }
                    }
                }
            }
            else
            if (field.IsSubtype("/Stamp"))
            {
                // Stamps are included only when includeStamps is set and the stamp has an /AP
                // entry.
                if (field["/AP"] != null && this.includeStamps)
                {
                    string stampAppearanceRef = field["/AP"];
                    PdfDictionary2 stampAppearance = null;
                    stampAppearance = this.Source.gbg(stampAppearanceRef);

                    if (stampAppearance.ContainsKey("/N"))
                    {
                        string stampNormalRef = stampAppearance["/N"];
                        var stampGroups = this.ipf(stampNormalRef, "");
                        foreach (var group in stampGroups)
                        {
                            // With /Rect, each run is moved by rect[0] and rect[1], and its [0,0]
                            // and [1,1] entries are replaced by rect[2] and rect[3]. Without
                            // /Rect, the group is added unchanged.
                            if (field.ContainsKey("/Rect"))
                            {
                                double[] rect = PdfValueParser.gry(field["/Rect"]);

                                foreach (TextRun2 run in group)
                                {
                                    run.apfp.apeg += rect[0];
                                    run.apfp[0, 0] = rect[2];

                                    run.apfp.apeh += rect[1];
                                    run.apfp[1, 1] = rect[3];

                                    runs.Add(run);
                                }
                            }
                            else
                                runs.AddRange(group.ToArray());
                        }

                    }
                }
            }
        }

        return runs;
    }

    /// <summary>
    /// Renders a widget's normal appearance form through ContentStreamTextParser and returns its
    /// runs. Returns null when /AP or /N is missing, /N is "null", /BBox is absent or the stream
    /// object's aoyy is null. The offsetY, offsetX and stream arguments do not feed into the
    /// result, because the stream is looked up again from /N.
    /// </summary>
    protected List<TextRun2> BuildFormXObject(PdfDictionary2 widget, double offsetY, double offsetX, PdfDictionary3 stream)
    {
        string appearanceRef = widget["/AP"];

        if (appearanceRef != null)
        {
            string normalRef = appearanceRef;

            PdfDictionary2 form;
            // gsm decides whether the value is an inline dictionary, which is parsed in place, or
            // a reference, whose object number is resolved through Source.
            if (PdfValueParser.gsm(normalRef))
                form = new PdfDictionary2(normalRef);
            else
                form = this.Source.getDictionaryFromID(PdfValueParser.getObjectID(normalRef));
            normalRef = form["/N"];

            if (normalRef == null || normalRef == "null")
                return null;

            if (PdfValueParser.gsm(normalRef))
                form = new PdfDictionary2(normalRef);
            else
                form = this.Source.getDictionaryFromID(PdfValueParser.getObjectID(normalRef));

            AnnotationFactory factory = new AnnotationFactory(this.SourcePath, false, apii, apie, apif, apih, this.OriginX, this.ExtentX,
                                        this.OriginY, this.ExtentY, this.HorizontalScale, this.ScaleY, aphy, false);

            System.Collections.Generic.Dictionary<string, PdfFont> fonts
                                                = AnnotationFactory.hgd(form, ref this.Source, this.SourcePath);
            if (fonts == null)
                fonts = AnnotationFactory.hgd(this.acroForm, ref this.Source, this.SourcePath);

            ContentStreamTextParser parser = new ContentStreamTextParser(ref this.Source, this.SourcePath, fonts, apii, apie, apif, apih, aphy,
                                                this.OriginX, this.ExtentX, this.OriginY, this.ExtentY,
                                                this.HorizontalScale, this.ScaleY, true);

            // An indirect /BBox is resolved through gdh, then normalized by gny before being split
            // into four numbers.
            string bbox = form["/BBox"];
            if (bbox == null)
                return null;
            else if (PdfValueParser.gnk(bbox))
                bbox = this.Source.gdh(bbox).Trim();
            bbox = PdfValueParser.gny(bbox);

            string[] bboxValues = bbox.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // The identity matrix is the default when /Matrix is missing or has two characters or
            // fewer.
            string[] matrixValues = new[] { "1", "0", "0", "1", "0", "0" };
            if (form["/Matrix"] != null)
            {
                string matrixText = form["/Matrix"];
                // This strips the enclosing bracket characters. For example, "[1 0 0 1 5 5]"
                // becomes "1 0 0 1 5 5".
                if (matrixText.Length > 2)
                {
                    matrixText = matrixText.Substring(1, matrixText.Length - 2).Trim();
                    matrixValues = matrixText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            Matrix3 matrix = new Matrix3(matrixValues);

            // The four corners of the bounding box, counter-clockwise from the lower-left, are
            // each mapped through the form matrix by hka.
            PointD[] corners = new[] { new PointD(PdfValueParser.FloatParse(bboxValues[0]), PdfValueParser.FloatParse(bboxValues[1])),
                              new PointD(PdfValueParser.FloatParse(bboxValues[2]), PdfValueParser.FloatParse(bboxValues[1])),
                              new PointD(PdfValueParser.FloatParse(bboxValues[2]), PdfValueParser.FloatParse(bboxValues[3])),
                              new PointD(PdfValueParser.FloatParse(bboxValues[0]), PdfValueParser.FloatParse(bboxValues[3]))
            };
            PointD[] transformed = new[]
            {
                matrix.hka(corners[0]), matrix.hka(corners[1]), matrix.hka(corners[2]), matrix.hka(corners[3])
            };
            // This finds the axis-aligned bounds of the transformed corners. A rotated or flipped
            // matrix can make any corner the minimum, so all four are checked.
            PointD min = transformed[0], max = transformed[2];
            for (int index = 0; index < transformed.Length; index++)
            {
                if (min.X > transformed[index].X)
                    min.X = transformed[index].X;
                if (min.Y > transformed[index].Y)
                    min.Y = transformed[index].Y;
                if (max.X < transformed[index].X)
                    max.X = transformed[index].X;
                if (max.Y < transformed[index].Y)
                    max.Y = transformed[index].Y;
            }

            string rectText = widget["/Rect"];
            if (PdfValueParser.gnk(rectText))
                rectText = this.Source.gdh(rectText).Trim();
            // /Rect must be an array: its first and last characters are dropped before its numbers
            // are split on spaces and newlines.
            rectText = rectText.Substring(1, rectText.Length - 2).Trim();

            string[] rectValues = rectText.Split(new char[] { ' ', '\x0A' }, StringSplitOptions.RemoveEmptyEntries);
            PointD lowerLeft = new PointD(PdfValueParser.FloatParse(rectValues[0]), PdfValueParser.FloatParse(rectValues[1]));
            PointD upperRight = new PointD(PdfValueParser.FloatParse(rectValues[2]), PdfValueParser.FloatParse(rectValues[3]));

            // hkh builds the matrix that maps the transformed bounds (min, max) onto the widget
            // rectangle.
            Matrix3 fit = Matrix3.hkh(min, max, lowerLeft, upperRight);

            // The form matrix's translation is scaled by fit's apei and apej. After the
            // multiplication, the combined translation is set explicitly to the sum of fit's
            // translation and this scaled one. With an identity /Matrix the result's translation
            // is just fit's.
            matrix.apeg = matrix.apeg * fit.apei;
            matrix.apeh = matrix.apeh * fit.apej;

            Matrix3 transform = fit * matrix;

            transform[2, 0] = fit[2, 0] + matrix[2, 0];
            transform[2, 1] = fit[2, 1] + matrix[2, 1];

            // The transform is applied only when its translation is a number. Otherwise the parser
            // keeps its default transform.
            if (!double.IsNaN(transform.apeg))
                parser.SetCurrentTransform(transform);

            if (form["/Resources"] != null)
            {
                string resourcesText = form["/Resources"];
                PdfDictionary2 resources = null;
                int objectNumber = 0;

                // Exactly three space-separated tokens, such as "12 0 R", are read as a reference
                // to object 12. Any other text, or a first token that is not an integer, is parsed
                // as an inline dictionary.
                bool isReference = resourcesText.Split(' ').Length == 3;
                if (isReference && PdfValueParser.TryIntParseFast(resourcesText.Split(new char[] { ' ', '\x0A' })[0], ref objectNumber))
                    resources = this.Source.getDictionaryFromID(objectNumber);
                else
                    resources = new PdfDictionary2(form["/Resources"]);

                if (resources["/ExtGState"] != null)
                    parser.PatternResources = PdfValueParser.nameList(resources["/ExtGState"], ref this.Source);

                if (resources["/Pattern"] != null)
                    parser.NamedPatterns = PdfValueParser.nameList(resources["/Pattern"], ref this.Source);

                if (resources["/Shading"] != null)
                    parser.ShadingResources = PdfValueParser.nameList(resources["/Shading"], ref this.Source);
            }

            List<PdfDictionary3> xObjects = new List<PdfDictionary3>();
            List<PdfDictionary3> images = new List<PdfDictionary3>();

            // Resource names and fonts both fall back to the AcroForm dictionary when the form
            // supplies none.
            List<string> resourceNames = AnnotationFactory.hgc(form, this.Source);
            if (resourceNames == null)
                resourceNames = AnnotationFactory.hgc(this.acroForm, this.Source);

            AnnotationFactory.hfz(ref form, ref this.Source, out images, out xObjects);

            string[] streamRef = normalRef.Split(new char[] { ' ', '\x0A' }, StringSplitOptions.RemoveEmptyEntries);
            // The content stream object is found from the first token of the /N reference.
            stream = this.Source.getObjectFromID(PdfValueParser.IntParseFast(streamRef[0]));

            if (stream.aoyy == null)
                return null;

            // The stream is decoded through its filters into memory, and factory.hgj reads the
            // runs from it.
            System.IO.MemoryStream content = new System.IO.MemoryStream(StreamFilters.DecodeStream(stream, this.Source));

            List<TextRun2> runs =
                factory.hgj(ref content, ref fonts, ref parser, ref xObjects, ref images, ref resourceNames, ref this.Source, true, false, __ne5a562cc9e64373bd411eec8, null);

            // The stream is closed and the temporary collections are emptied. Only the returned
            // runs outlive the call.
            content.Close();

            xObjects.Clear();
            images.Clear();
            fonts.Clear();

            content = null;
            xObjects = null;
            images = null;
            fonts = null;
            parser = null;
            factory = null;

            return runs;
        }

        return null;
    }

    /// <summary>
    /// Reads a font size and a font resource from a default-appearance string. The number just
    /// before the first "Tf" token is written to fontSize, which keeps its old value if there is no
    /// such token. Returns the value of the first key of the fonts dictionary fontsRef that occurs
    /// anywhere in the string, or null if none does. For example, "/Helv 12 Tf 0 g" gives fontSize
    /// 12 and the value stored under /Helv.
    /// </summary>
    private string FindFontResource(string appearance, string fontsRef, ref int fontSize)
    {
        // Any parentheses and spaces around a string-literal DA are removed before tokenizing.
        appearance = appearance.Trim(new char[] { '(', ' ', ')' });

        string[] tokens = appearance.Split();

        for (int index = 0; index < tokens.Length; index++)
        {
            if (tokens[index] == "Tf")
            {
                if (index > 0)
                {
                    PdfValueParser.TryIntParseFast(tokens[index - 1], ref fontSize);
                }
                break;
            }
        }

        PdfDictionary2 fonts = this.Source.gbg(fontsRef);
        string[] keys = new string[fonts.Count];
        fonts.Keys.CopyTo(keys, 0);
        int keyIndex;
        // Keys are tried in the dictionary's enumeration order, and each is matched as a plain
        // substring.
        for (keyIndex = 0; keyIndex < keys.Length; keyIndex++)
        {
            if (appearance.Contains(keys[keyIndex]))
            {
                return fonts[keys[keyIndex]];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the runs for one text, choice, check box, radio button or signature widget. A
    /// signature whose appearance form gives runs returns those. Otherwise, when appearanceState is
    /// not Type4 or Type5 and the widget's appearance yields runs, those are returned, moved into
    /// place and given the field flags. Otherwise one run is built from the value, the /DA font and
    /// size, the /Rect box and the /Ff flags.
    /// </summary>
    private TextRun2[] BuildFieldAnnotations(PdfDictionary2 field, PdfDictionary2 parent, Action kind)
    {
        string fieldAppearance = field["/DA"];
        if (fieldAppearance == null && parent != null)
            fieldAppearance = parent["/DA"];

        string appearance = fieldAppearance;
        string rectText = this.Source.StringReader(field["/Rect"]);
        double[] rect = PdfValueParser.gry(rectText);

        // The position is taken relative to the layout origin. rect[2] and rect[3] are used below
        // as the width and height.
        double left = rect[0] - this.OriginX;
        double bottom = rect[1] - this.OriginY;

        // The margins are added back only when gos returns Sign.Zero for both Margins[0] against
        // OriginX and Margins[1] against OriginY, at tolerance 0.01.
        if (this.Margins != null && PdfValueParser.gos(this.Margins[0], this.OriginX, 0.01) == Sign.Zero &&
            PdfValueParser.gos(this.Margins[1], this.OriginY, 0.01) == Sign.Zero)
        {
            left += this.Margins[0];
            bottom += this.Margins[1];
        }


        int width = (int)Math.Round(rect[2], 0);
        int height = (int)Math.Round(rect[3], 0);

        // State is 1 unless /AS is exactly "/Off". A missing /AS counts as on.
        int state = 1;

        if (field["/AS"] != null)
            if (field["/AS"] == "/Off")
                state = 0;

        // The box height sets the font size, but any height above 12 × FontScale is replaced by 10
        // × FontScale, truncated. For example, with FontScale 1, height 20 gives size 10 and
        // height 11 stays 11. A size found in /DA overrides either value later.
        int fontSize = height;
        if (fontSize > 12 * this.FontScale)
            fontSize = (int)(10 * this.FontScale);

        string value = this.Source.StringReader(field["/V"]);
        var appearanceRuns = null as List<TextRun2>;

        // The fallback order is the widget's /V, then its /DV if /V is blank. If both are null and
        // a parent exists, the parent's /DV is tried, then its /V. The value ends as "" rather
        // than null.
        if (value == null || value.Trim().Length == 0)
            value = this.Source.StringReader(field["/DV"]);
        if (value == null && parent != null)
        {
            value = this.Source.StringReader(parent["/DV"]);
            if (value == null || value.Trim().Length == 0)
                value = this.Source.StringReader(parent["/V"]);
            if (value == null)
                value = "";
        }
        if (value == null)
            value = "";

        string[][] options = null;
        int[] selectedIndices = null;

        string onState = "";

        if (kind == Action.CheckBox || kind == Action.RadioButton || kind == Action.ToggleButton)
        {
            #region Gestisci la selezione della casella di testo (checkbox oppure pulsante di opzione)

            // The string passed to ipe is "/Yes/On" when the field is off and "/Off/No" when it is
            // on.
            System.Text.StringBuilder states = new System.Text.StringBuilder();

            if (state == 0)
                states.Append("/Yes/On");
            else
            if (state == 1)
                states.Append("/Off/No");

            PdfDictionary2 appearanceDictionary = this.Source.gbg(field["/AP"]);
            if (appearanceDictionary != null && appearanceDictionary.ContainsKey("/N"))
            {
                PdfDictionary2 normalAppearance = this.Source.gbg(appearanceDictionary["/N"]);

                System.Collections.IDictionaryEnumerator enumerator = normalAppearance.GetEnumerator();
                // onState becomes the last key of the /N appearance other than /Off, without its
                // slash. For example, keys /Off and /Choice1 give "Choice1". It stays "" when /N
                // is missing.
                foreach (System.Collections.DictionaryEntry entry in normalAppearance)
                {
                    if (entry.Key.ToString() != "/Off")
                        onState = Convert.ToString(entry.Key).TrimStart('/');
                }
            }

            // When the appearance yields no runs, the value is emptied, so the fallback run
            // carries no text.
            appearanceRuns = this.ipe(field["/AP"], states.ToString());
            if (appearanceRuns == null || appearanceRuns.Count == 0)
                value = "";
            #endregion
        }
        else if (kind == Action.TextBox)
        {
            #region Gestisci la trasformazione dell'area di testo
            appearanceRuns = this.ipe(field["/AP"], "");
            #endregion
        }
        else if (kind == Action.Signature)
        {
            // When the form gives no runs, building continues and a plain run is made from the
            // field value.
            List<TextRun2> signatureRuns = this.BuildFormXObject(field, bottom, left, null);
            if (signatureRuns != null && signatureRuns.Count > 0)
                return signatureRuns.ToArray();
        }
        else if (kind == Action.ComboBox || kind == Action.ListBox)
        {
            #region Gestisci ComboBox oppure ListBox

            // The choice value is resolved through gdh and then StringReader. Options and selected indices
            // stay null when /Opt or /I is missing or empty.
            string currentValue = field["/V"];
            if (currentValue != null)
                currentValue = this.Source.StringReader(this.Source.gdh(currentValue));

            string optionsText = field["/Opt"];
            if (!string.IsNullOrEmpty(optionsText))
            {
                optionsText = this.Source.gdh(optionsText);
                options = PdfValueParser.goe(optionsText);
            }

            string indicesText = field["/I"];
            if (!string.IsNullOrEmpty(indicesText))
            {
                indicesText = this.Source.gdh(indicesText);
                selectedIndices = PdfValueParser.goc(indicesText);
            }

            #endregion
        }

        // A radio button with no /T of its own takes its name from its parent field.
        string name = this.Source.StringReader(field["/T"]) ?? string.Empty;
        if (name == string.Empty)
        {
            if (kind == Action.RadioButton)
            {
                string parentRef = field["/Parent"];
                if (parentRef != null)
                {
                    PdfDictionary2 parentField = this.Source.gbg(parentRef);
                    if (parentField != null)
                        name = this.Source.StringReader(parentField["/T"]) ?? string.Empty;
                }

            }
        }

        // Both corners are stored as translation-only matrices. Their vertical difference is the
        // rounded height.
        Matrix3 lowerLeft = new Matrix3();
        lowerLeft.apeg = left;
        lowerLeft.apeh = bottom;

        Matrix3 upperRight = new Matrix3();
        upperRight.apeg = left + width;
        upperRight.apeh = bottom + height;

        double fieldHeight = upperRight.apeh - lowerLeft.apeh;

        DrawState drawState = null;
        drawState = new DrawState();

        string resourcesText;
        resourcesText = this.Source.StringReader(field["/DR"]);
        string fontName = "";

        // The widget's own /DR is used when gsm accepts it as an inline dictionary. Its /Font
        // entry is searched with the DA string first, and fww on the font dictionary is the
        // fallback. Otherwise the document-level aoyn /Font dictionary is searched with DA only.
        if (PdfValueParser.gsm(resourcesText))
        {
            PdfDictionary2 resources = new PdfDictionary2(resourcesText);
            if (resources.Count > 0 && resources.ContainsKey("/Font"))
            {
                string fontsRef = this.Source.gdh(resources["/Font"]);
                if (appearance != null)
                {
                    fontName = this.FindFontResource(appearance, fontsRef, ref fontSize);
                }
                if (fontName == null || fontName == "")
                {
                    PdfDictionary2 fonts = this.Source.gbg(fontsRef);
                    fontName = fonts.fww();
                }
            }
        }
        else
        if (this.Source.aoyn != null && this.Source.aoyn.ContainsKey("/Font"))
        {
            PdfDictionary2 documentFonts = this.Source.gbg(this.Source.aoyn["/Font"]);
            if (appearance != null)
            {
                fontName = this.FindFontResource(appearance, this.Source.aoyn["/Font"], ref fontSize);
            }
        }

        PdfDictionary3 fontDictionary = null;

        int fontObject = -1;
        // Only a font name that isPDFObject accepts as an object reference yields an embedded
        // font. Anything else, including "", falls back to TimesNewRoman.
        if (PdfValueParser.isPDFObject(fontName, out fontObject))
            fontDictionary = this.Source.getObjectFromID(fontObject);

        bool embedded;
        PdfFont font = null;
        if (fontDictionary != null)
        {
            font = new PdfFont(fontDictionary, this.Source, "?");
            embedded = true;
        }
        else
        {
            embedded = false;
            font = PdfFont.ict("TimesNewRoman", this.Source, "?");
        }


        drawState.ScaleX = fontSize;

        List<double> widths = new List<double>();

        // This is the box width shared equally among the characters, or the whole width for an
        // empty value. For example, width 100 and "abcd" give 25.
        double averageWidth;
        if (value.Length == 0)
            averageWidth = (upperRight.apeg - lowerLeft.apeg);
        else
            averageWidth = (upperRight.apeg - lowerLeft.apeg) / value.Length;

        var encoded = null as List<byte>;
        // The embedded font's encoding from icz is used only when its buffer's Offset is above 0.
        // Otherwise the value is converted to ASCII bytes.
        if (embedded)
        {
            ByteBuffer buffer = font.icz(value);
            if (buffer != null && buffer.Offset > 0)
                encoded = new List<byte>(buffer.Data);
        }
        if (encoded == null)
        {
            encoded = new List<byte>(System.Text.Encoding.ASCII.GetBytes(value));
        }

        // Integer division is used, so 4 bytes for 2 characters gives 2 and marks the encoding as
        // two bytes per character.
        bool twoBytes =
            value.Length > 0 && encoded.Count > 0 && encoded.Count / value.Length == 2;

        for (int index = 0; index < encoded.Count; index++)
        {
            double glyphWidth = averageWidth;
            // In two-byte mode the index steps over the first byte of each pair. With 4 bytes,
            // widths are read from bytes 1 and 3, giving one width per character.
            if (twoBytes)
                index++;

            if (font != null)
                glyphWidth = font.icf(new char[] { (char)encoded[index] });
            // Widths are in thousandths of an em, so a glyph width of 500 at font size 10 becomes
            // 5.
            glyphWidth = glyphWidth * fontSize / 1000.0;

            widths.Add(glyphWidth);
        }

        GraphicsState2 graphicsState = new GraphicsState2();

        graphicsState.StrokeColor = System.Drawing.Color.Black;
        graphicsState.FillColor = System.Drawing.Color.Black;

        bool multiline, password,
            fileSelect, doNotSpellCheck, doNotScroll,
            comb, richText, combo, edit, sort,
            multiSelect, commitOnSelChange, noToggleToOff, radio, pushButton, radiosInUnison;
        multiline = password = fileSelect = doNotSpellCheck = doNotScroll = comb = richText = combo = edit = sort =
        multiSelect = commitOnSelChange = noToggleToOff = radio = pushButton = radiosInUnison = false;
        string flagsText = this.Source.StringReader(field["/Ff"]);
        if (flagsText != null)
        {
            int flags = 0;
            if (int.TryParse(flagsText.Trim(), out flags))
            {
                // Each BitArray index is PDF flag bit index+1. For example, /Ff 4096 (2^12) sets
                // index 12, the Multiline flag. A value that does not parse leaves every flag
                // false.
                System.Collections.BitArray bits = new System.Collections.BitArray(new[] { flags });

                multiline = bits[12]; password = bits[13];
                fileSelect = bits[20]; doNotSpellCheck = bits[22]; doNotScroll = bits[23];
                comb = bits[24]; richText = bits[25]; combo = bits[17]; edit = bits[18]; sort = bits[19];
                multiSelect = bits[21]; commitOnSelChange = bits[26]; noToggleToOff = bits[14]; radio = bits[15]; pushButton = bits[16];
                radiosInUnison = bits[25];
            }
        }

        // The same widths list is passed for both width arguments.
        TextRun2 run =
            new TextRun2(lowerLeft, upperRight, value, drawState, graphicsState, font, widths, widths, encoded);

        run.htm(fieldHeight);
        run.hpj = kind;
        run.hpp = selectedIndices;
        run.hpo = options;
        run.hpk = name;
        run.hpm = state;
        run.hpn = onState;

        // Each flag that is set is added to hpl. appearance runs copy hpl from this run below.
        if (multiline) run.hpl |= Permissions.Multiline;
        if (password) run.hpl |= Permissions.Password;
        if (fileSelect) run.hpl |= Permissions.FileSelect;
        if (doNotSpellCheck) run.hpl |= Permissions.DoNotSpellCheck;
        if (doNotScroll) run.hpl |= Permissions.DoNotScroll;
        if (comb) run.hpl |= Permissions.Comb;
        if (richText) run.hpl |= Permissions.RichText;
        if (combo) run.hpl |= Permissions.Combo;
        if (edit) run.hpl |= Permissions.Edit;
        if (sort) run.hpl |= Permissions.Sort;
        if (multiSelect) run.hpl |= Permissions.MultiSelect;
        if (commitOnSelChange) run.hpl |= Permissions.CommitOnSelChange;
        if (noToggleToOff) run.hpl |= Permissions.NoToggleToOff;
        if (radio) run.hpl |= Permissions.Radio;
        if (pushButton) run.hpl |= Permissions.Pushbutton;
        if (radiosInUnison) run.hpl |= Permissions.RadiosInUnison;

        #region Gestisci la trasformazione dell'apparenza della casella di testo, pulsante di opzione oppure checkbox
        // Appearance runs replace the synthesized run except when appearanceState is Type4 or
        // Type5. In those cases, or when ipe found nothing, the single built run is returned.
        if (this.appearanceState != Token2.Type4 &&
            this.appearanceState != Token2.Type5)
        {
            if (appearanceRuns != null && appearanceRuns.Count > 0)
            {
                foreach (TextRun2 appearanceRun in appearanceRuns)
                {
                    // Appearance runs are positioned in widget space, so they are moved by the
                    // same origin-relative left and bottom as the field box.
                    appearanceRun.apfp.apeg += left;
                    appearanceRun.apfp.apeh += bottom;
                    if (appearanceRun.apfo != null)
                    {
                        appearanceRun.apfo.apeg += left;
                        appearanceRun.apfo.apeh += bottom;
                    }
                    appearanceRun.hpl = run.hpl;
                    // Each appearance run gets a new, empty clip path list.
                    appearanceRun.apfk.ClipPaths = new List<System.Drawing.Drawing2D.GraphicsPath>();
                }
                return appearanceRuns.ToArray();
            }
        }
        #endregion

        return new[] { run };
    }

    /// <summary>
    /// Saves the current font, alignment and hidden state, and updates the saved bounds from the
    /// current clip rectangle.
    /// </summary>
    private void SaveState()
    {
        this.savedFontName = this.FontName;
        this.savedFontFamily = this.FontFamily;
        this.savedFontSize = this.FontSize;
        this.savedFieldKind = this.Alignment;
        this.savedIsHidden = this.IsHidden;

        // With Clipping set to Preserve, the saved bounds are kept while the clip rectangle fits
        // inside them grown by 1 unit on each side. For example, saved 0–100 and clip 0.5–100.5
        // fit inside −1–101, so nothing changes. In every other mode the clip rectangle always
        // replaces the saved bounds.
        if (this.Clipping == ClipMode.Preserve)
        {
            System.Drawing.RectangleF savedBounds = new System.Drawing.RectangleF((float)savedMinX, (float)savedMinY, (float)(savedMaxX - savedMinX), (float)(savedMaxY - savedMinY));
            savedBounds.Inflate(1, 1);
            System.Drawing.RectangleF clipBounds = new System.Drawing.RectangleF((float)ClipLeft, (float)ClipBottom, (float)(ClipRight - ClipLeft), (float)(ClipTop - ClipBottom));
            if (!savedBounds.Contains(clipBounds))
            {
                this.savedMinX = this.ClipLeft;
                this.savedMaxX = this.ClipRight;
                this.savedMinY = this.ClipBottom;
                this.savedMaxY = this.ClipTop;
            }
        }
        else
        {
            this.savedMinX = this.ClipLeft;
            this.savedMaxX = this.ClipRight;
            this.savedMinY = this.ClipBottom;
            this.savedMaxY = this.ClipTop;
        }
    }

    /// <summary>
    /// Counts the flagged runs into Depth and sets HasDepth when the remaining text, trimmed and
    /// normalized, is shorter than maxLength. Does nothing when Source.fxd is On or when Depth is
    /// already 0 or more, so it runs once per reset of Depth to −1 or below. The cached Annotations
    /// are used if present. Otherwise runs are built afresh and are not cached.
    /// </summary>
    private void ExtractFieldText()
    {
        if (this.Source.fxd == Toggle2.On) return;

        if (this.Depth > -1) return;

        List<TextRun2> runs = null;
        if (this.Annotations != null) runs = this.Annotations;
        else
        {
            // Depth and HasDepth hold their "not computed" values while the factory runs.
            this.Depth = -1;
            this.HasDepth = false;

            AnnotationFactory factory = new AnnotationFactory(this.SourcePath, true, apii, apie, apif, apih, this.OriginX, this.ExtentX,
                                        this.OriginY, this.ExtentY, this.HorizontalScale, this.ScaleY, aphy, this.CollapseWhitespace);
            factory.hew = ShowAnnotations || PrintAnnotations;

            runs = factory.hgf(ref this.acroForm, ref this.Source, true, (this.LineWrapping == Severity.Level1),
                                        __ne5a562cc9e64373bd411eec8, null);
        }

        // Depth becomes 0 only once the runs are available, which makes later calls return early.
        this.Depth = 0;

        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (TextRun2 run in runs)
        {
            // Runs with hpt, apfg or apfh set count toward Depth and add no text. With apia set,
            // other runs add their text only if apfo's point is above Margins[0] and Margins[1]
            // and apfp's point is below Margins[2] and Margins[3].
            if (run.hpt || run.apfg || run.apfh)
                this.Depth++;
            else
            if (!run.apfh)
                if (!apia ||
                    (apia && run.apfo.apeg > Margins[0] && run.apfo.apeh > Margins[1] &&
                    run.apfp.apeg < Margins[2] && run.apfp.apeh < Margins[3]))
                    text.Append(run.Content);
        }

        // gnx and gss normalize the trimmed text before its length is compared with maxLength.
        string content = text.ToString().Trim();
        content = PdfValueParser.gnx(content);
        content = PdfValueParser.gss(content);

        this.HasDepth = content.Length < this.maxLength;
    }

    /// <summary>
    /// Rebuilds the layout with the given flags and the current ForceMerge setting.
    /// </summary>
    protected void RefreshAnnotations(bool readOnly, bool noView, bool print)
    {
        this.BuildLayout(readOnly, noView, print, this.ForceMerge);
    }
    #endregion
}
