/*
 * Turns a page's annotations and parsed content into rendering snapshots and prepares them for
 * text extraction. ParseControls classifies widget annotations by field type and flags. It builds
 * each control through CreateControlObjectSnapshotFromDict or, for push buttons and stamps with
 * appearance streams, parses the appearance forms and shifts them with MoveFormSnapshot.
 * ParseObjects takes the snapshots from Parse, rewrites text using glyph adjustments, separates
 * images from text, drops text covered by table separator rectangles, merges, sorts and removes
 * duplicates, and caches the result keyed on its four arguments. OCRIsRecommended counts images
 * and measures text on the page, reusing parsedpageobjects only while ParseObjects has not yet
 * cleared it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PDFCore.Rendering;
using PDFCore.Utils;
using PDFCore.Font;
using PDFCore;
namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    { 
        /// <summary>
        /// Returns null, not an empty list, for a null or empty array. Otherwise snapshots are
        /// added in input order, and annotations that are neither widgets nor stamps contribute
        /// nothing.
        /// </summary>
        internal List<PDFRenderingSnapshot> ParseControls(PDFDictionary[] inAnnots)
        {
            if (inAnnots == null || inAnnots.Length == 0)
            {
                return null;
            }

            List<PDFRenderingSnapshot> retvar = new List<PDFRenderingSnapshot>();
            foreach (PDFDictionary annot in inAnnots)
            {
                if (annot.IsSubtype("/Widget"))
                {
                    // /Parent is resolved so that /FT, /Ff, /V and /Opt missing on a widget can be
                    // read from its parent field.
                    string parentobj = annot["/Parent"];
                    PDFDictionary parentobjDict = null;
                    if (parentobj != null)
                    {
                        parentobjDict = doc.getDictionaryFromString(parentobj);
                    }
                    // Widgets with no /FT on themselves or on their parent are skipped entirely.
                    if (annot["/FT"] != null || (parentobjDict != null && parentobjDict["/FT"] != null))
                    {
                        // The tests run /Ch, then /Tx, then /Btn, and each accepts the type from
                        // either the widget or its parent, so a widget typed /Tx whose parent says
                        // /Ch becomes a combobox.
                        if (annot["/FT"] == "/Ch" || (parentobjDict != null && parentobjDict["/FT"] == "/Ch"))
                        {
                            PDFRenderingSnapshot montex = CreateControlObjectSnapshotFromDict(annot, parentobjDict, SnapshotSourceType.PDFControlCombobox);
                            if (montex != null)
                            {
                                retvar.Add(montex);
                            }
                        }

                        else if ((annot["/FT"] == "/Tx") || (parentobjDict != null && parentobjDict["/FT"] == "/Tx"))
                        {
                            PDFRenderingSnapshot montex = CreateControlObjectSnapshotFromDict(annot, parentobjDict, SnapshotSourceType.PDFControlTextField);
                            if (montex != null)
                            {
                                retvar.Add(montex);
                            }
                        }
                        else if ((annot["/FT"] == "/Btn") || (parentobjDict != null && parentobjDict["/FT"] == "/Btn"))
                        {
                            // checkbox or radio box or pushbutton

                            string ffObj = "";
                            // The widget's own /Ff takes precedence over the parent's; ffObj stays
                            // empty when neither has one.
                            if (annot["/Ff"] != null)
                            {
                                ffObj = annot["/Ff"];
                            }
                            else if (parentobjDict != null && parentobjDict["/Ff"] != null)
                            {
                                ffObj = parentobjDict["/Ff"];
                            }
                            // -1 marks flags that are missing or fail to parse; such buttons are
                            // treated as checkboxes below.
                            int ffValue = -1;
                            if (!string.IsNullOrEmpty(ffObj))
                            {
                                try
                                {
                                    ffValue = PDFUtils.IntParseFast(ffObj);
                                }
                                catch { ffValue = -1; }
                            }

                            // A value or option list on the widget or its parent, or unknown
                            // flags, makes the button a checkbox. Only buttons with neither /V nor
                            // /Opt and a parsed /Ff reach the push-button and radio tests.
                            if ((annot["/V"] != null) || (annot["/Opt"] != null) || ((parentobjDict != null) && ((parentobjDict["/V"] != null) || (parentobjDict["/Opt"] != null))) || (ffValue == -1))
                            {
                                PDFRenderingSnapshot montex = CreateControlObjectSnapshotFromDict(annot, parentobjDict, SnapshotSourceType.PDFControlCheckBox);
                                if (montex != null)
                                {
                                    retvar.Add(montex);
                                }
                            }
                            else if (ffValue > -1)
                            {
                                // 65536 is 1 << 16, the same bit
                                // CreateControlObjectSnapshotFromDict reads as the push-button
                                // flag. Example: /Ff 65536 takes this branch, while /Ff 32768 or
                                // /Ff 0 falls to the radio branch.
                                if ((ffValue > -1) && ((ffValue & 65536) != 0)) // pushbutton
                                {
                                    // check if it has AP arrangement with forms


                                    if (annot["/AP"] != null)
                                    {
                                        // A push button with an appearance dictionary is not built
                                        // as a control; its appearance streams are parsed into
                                        // ordinary snapshots instead.
                                        string apObj = annot["/AP"];
                                        PDFDictionary apobjDAnnotAP = null;
                                        apobjDAnnotAP = doc.getDictionaryFromString(apObj);
                                        {



                                            // Without /Rect the form snapshots are added at their
                                            // own coordinates, unshifted.
                                            double[] rectDimAnnotAP = annot["/Rect"] != null ? PDFUtils.ReadPDFRectangle(annot["/Rect"]) : null;


                                            // Every entry of the appearance dictionary is parsed,
                                            // so each appearance stream it names adds its own
                                            // snapshots to the result.
                                            foreach (DictionaryEntry xobjectEntry in apobjDAnnotAP)
                                            {

                                                string xobjectStreamObjectRef = apobjDAnnotAP[(string)xobjectEntry.Key];
                                                // The result is a list of snapshot groups; all
                                                // groups are flattened into retvar after shifting.
                                                List<List<PDFRenderingSnapshot>> listofSnapshots = parseFormIntoSnapshotsList(xobjectStreamObjectRef, "");


                                                foreach (List<PDFRenderingSnapshot> allsnapshotsinformArrangement in listofSnapshots)
                                                {
                                                    foreach (PDFRenderingSnapshot formArrangementSnapshot in allsnapshotsinformArrangement)
                                                    {
                                                        if (rectDimAnnotAP != null)
                                                            MoveFormSnapshot(formArrangementSnapshot, rectDimAnnotAP);

                                                        retvar.Add(formArrangementSnapshot);
                                                    }
                                                }

                                            }

                                        }
                                    }
                                    else
                                    {
                                        // Without /AP the push button is built from its field
                                        // dictionary like the other controls.
                                        PDFRenderingSnapshot montex = CreateControlObjectSnapshotFromDict(annot, parentobjDict, SnapshotSourceType.PDFControlPushButton);
                                        retvar.Add(montex);
                                    }


                                }
                                else
                                {
                                    // Any parsed /Ff without the push-button bit, including 0, is
                                    // built as a radio box.
                                    PDFRenderingSnapshot montex = CreateControlObjectSnapshotFromDict(annot, parentobjDict, SnapshotSourceType.PDFControlRadioBox);
                                    if (montex != null)
                                    {
                                        retvar.Add(montex);
                                    }
                                }
                            } // radio group or single radio button

                        }

                    }
                }
                else if (annot.IsSubtype("/Stamp"))
                {
                    // process AP like in widget above but since this is a stamp
                    if (annot["/AP"] != null && _normalizedPageObjects)
                    {
                        // Reached only when the stamp has /AP and _normalizedPageObjects is true.
                        // Stamps are never built as controls, only as the snapshots of their
                        // appearance forms.
                        string apObj = annot["/AP"];
                        PDFDictionary apobjDAnnotAP = null;
                        apobjDAnnotAP = doc.getDictionaryFromString(apObj);
                        {
                            foreach (DictionaryEntry xobjectEntry in apobjDAnnotAP)
                            {

                                string xobjectStreamObjectRef = apobjDAnnotAP[(string)xobjectEntry.Key];
                                List<List<PDFRenderingSnapshot>> listofSnapshots = parseFormIntoSnapshotsList(xobjectStreamObjectRef, "");


                                // Here /Rect is read once per appearance entry, and each group is
                                // shifted before being appended whole with AddRange.
                                double[] rectDimAnnotAP = annot["/Rect"] != null ? PDFUtils.ReadPDFRectangle(annot["/Rect"]) : null;
                                foreach (List<PDFRenderingSnapshot> allsnapshotsinformArrangement in listofSnapshots)
                                {
                                    if (rectDimAnnotAP != null)
                                    {
                                        foreach (PDFRenderingSnapshot formArrangementSnapshot in allsnapshotsinformArrangement)
                                            MoveFormSnapshot(formArrangementSnapshot, rectDimAnnotAP);
                                    }
                                    retvar.AddRange(allsnapshotsinformArrangement.ToArray());
                                }
                            }

                        }




                    }

                }

            }

            return retvar;
        }

        // Moves a snapshot of an annotation's appearance form by the lower-left corner of its /Rect.
        private void MoveFormSnapshot(PDFRenderingSnapshot formArrangementSnapshot, double[] rectDimAnnotAP)
        {
            // End is optional on snapshots and is skipped when null; Start and End are offset in
            // PDF units.
            formArrangementSnapshot.Start.X += rectDimAnnotAP[0];
            formArrangementSnapshot.Start.Y += rectDimAnnotAP[1];
            if (formArrangementSnapshot.End != null)
            {
                formArrangementSnapshot.End.X += rectDimAnnotAP[0];
                formArrangementSnapshot.End.Y += rectDimAnnotAP[1];
            }
            // Clipping paths of vector snapshots are in scaled device coordinates, so the same
            // offset is multiplied by coordinatescalex and coordinatescaley. Example: a rect
            // starting at (100, 50) with both scales 2 moves each path by 200 in x and -100 in y.
            if (formArrangementSnapshot.IsVector)
            {
                foreach (GraphicsPath clippingPath in formArrangementSnapshot.GraphicsState.clippingpaths)
                {
                    Matrix trm = new Matrix();
                    trm.Translate((float)(rectDimAnnotAP[0] * coordinatescalex), -(float)(rectDimAnnotAP[1] * coordinatescaley)); // minus means shifting down
                    clippingPath.Transform(trm);
                }
            }
        }

        /// <summary>
        /// Builds one control snapshot from a widget dictionary and, for the displayed value, its
        /// optional parent. The result carries geometry, displayed text, per-glyph widths, the
        /// encoded bytes, list options, field name, on/off state and field flags.
        /// </summary>
        private PDFRenderingSnapshot CreateControlObjectSnapshotFromDict(PDFDictionary objDict, PDFDictionary parentObjDict, SnapshotSourceType controlType)
        {
            string fFontSize = objDict["/DA"];
            if (fFontSize == null && parentObjDict != null)
            {
                fFontSize = parentObjDict["/DA"];
            }
            // /Rect is resolved through StringReader before parsing. Start is its first point
            // relative to the page bounding origin, while wid and hei are its third and fourth
            // values rounded to whole numbers.
            string fRect = doc.StringReader(objDict["/Rect"]);
            double[] rect = PDFUtils.ReadPDFRectangle(fRect);
            double x0 = rect[0] - boundingx0;
            double y0 = rect[1] - boundingy0;
            int wid = (int)Math.Round(rect[2], 0);
            int hei = (int)Math.Round(rect[3], 0);

            // State defaults to 1; only an /AS of exactly /Off gives 0, so a missing /AS counts as
            // on.
            int checkboxstate = 1;
            if (objDict["/AS"] != null)
            {
                if (objDict["/AS"] == "/Off")
                {
                    checkboxstate = 0;
                }

            }

            // Font size follows the field height but is capped: any height above 12 * fontscale
            // becomes 10 * fontscale. Example with fontscale 1: height 11 keeps 11, height 12
            // keeps 12, height 30 becomes 10.
            int fontSize = hei;
            if (fontSize > (int)(12 * fontscale))
            {
                fontSize = (int)(10 * fontscale);
            }
            // /V is preferred; a null or whitespace-only value falls back to /DV.
            string contentValue = doc.StringReader(objDict["/V"]);
            if ((contentValue == null) || contentValue.Trim().Length == 0)
            {
                contentValue = doc.StringReader(objDict["/DV"]);
            }

            // The parent is read in the order /V then /DV, the same order used for the
            // widget itself.
            if (contentValue == null && parentObjDict != null)
            {
                // The parent is consulted only when the widget yielded null. A whitespace-only
                // widget /V whose /DV is also whitespace keeps that whitespace and skips the
                // parent.
                contentValue = doc.StringReader(parentObjDict["/V"]);
                if ((contentValue == null) || contentValue.Trim().Length == 0)
                {
                    contentValue = doc.StringReader(parentObjDict["/DV"]);
                }
                if (contentValue == null)
                {
                    contentValue = "";
                }
            }

            // From here on contentValue is non-null, which the later Length uses rely on.
            if (contentValue == null)
            {
                contentValue = "";
            }

            string[] listSnapshotValues = null;
            int[] listSnapshotSelectedValues = null;

            // For buttons the displayed value comes from the appearance dictionary, not /V. The
            // names passed to parseAP depend on the state: off (0) passes "/Yes/On", on (1) passes
            // "/Off/No".
            if ((controlType == SnapshotSourceType.PDFControlCheckBox) || (controlType == SnapshotSourceType.PDFControlRadioBox) || (controlType == SnapshotSourceType.PDFControlPushButton))
            {
                StringBuilder acceptedValues = new StringBuilder();
                if (checkboxstate == 0)
                {
                    acceptedValues.Append("/Yes/On");
                }


                else if (checkboxstate == 1)
                {
                    acceptedValues.Append("/Off/No");
                }
                contentValue = parseAP(objDict["/AP"], acceptedValues.ToString());

                // A checkbox whose parsed appearance value is one character long shows a single
                // space instead.
                if (controlType == SnapshotSourceType.PDFControlCheckBox && contentValue.Length == 1)
                {
                    contentValue = " ";
                }

            }
            else if (controlType == SnapshotSourceType.PDFControlCombobox || controlType == SnapshotSourceType.PDFControlListbox)
            {
                // check for the stuff that user selected
                string preselSnapshot = objDict["/V"];
                if (preselSnapshot != null)
                {
                    preselSnapshot = doc.StringReader(doc.getObjectAsStringFromString(preselSnapshot));
                }
                // /Opt and /I are resolved when indirect and turned into the option strings and
                // the selected indexes; either stays null when its key is missing or empty.
                string valuesSnapshot = objDict["/Opt"];

                if (!string.IsNullOrEmpty(valuesSnapshot))
                {
                    valuesSnapshot = doc.getObjectAsStringFromString(valuesSnapshot);
                    listSnapshotValues = PDFUtils.PDFArrayToStringArray(valuesSnapshot);
                }

                string selectedSnapshotIdx = objDict["/I"];
                if (!string.IsNullOrEmpty(selectedSnapshotIdx))
                {
                    selectedSnapshotIdx = doc.getObjectAsStringFromString(selectedSnapshotIdx);
                    listSnapshotSelectedValues = PDFUtils.PDFArrayToIntArray(selectedSnapshotIdx);
                }
            }


            // /T is read only from the widget and defaults to an empty string.
            string fieldName = doc.StringReader(objDict["/T"]);
            if (fieldName == null)
            {
                fieldName = "";
            }
            PDFMatrix start = new PDFMatrix();
            start.X = x0;
            start.Y = y0;
            PDFMatrix end = new PDFMatrix();
            end.X = x0 + wid;
            end.Y = y0 + hei;
            // The field height is later handed to cachedFontUnscaledHeightForceOverride, once the
            // snapshot exists.
            double unscaledheightforceoverride = (end.Y - start.Y);
            PDFRenderingState trs = new PDFRenderingState();
            // Only the widget's own /DR is examined, and only when it is an inline dictionary. The
            // first entry of its /Font dictionary picks the font, and fontresourcesobjectstr stays
            // empty otherwise.
            string fontresref = doc.StringReader(objDict["/DR"]);
            string fontresourcesobjectstr = "";

            if (PDFUtils.isDictionary(fontresref))
            {
                PDFDictionary myResources = new PDFDictionary(fontresref);
                if ((myResources.Count > 0) && myResources.ContainsKey("/Font"))
                {
                    string fonts = doc.getObjectAsStringFromString(myResources["/Font"]);
                    PDFDictionary fontsDict = doc.getDictionaryFromString(fonts);
                    fontresourcesobjectstr = fontsDict.GetFirstOrDefaultValue();
                }

            }
            PDFObject fontobj = null;

            int val = -1;
            // The font entry must be an object reference whose number is looked up. Anything else
            // leaves fontobj null and selects the base-14 TimesNewRoman font.
            if (PDFUtils.isPDFObject(fontresourcesobjectstr, out val))
            {
                fontobj = doc.getObjectFromID(val);
            }

            // usedfont records whether the resource font was found; only then is the text encoded
            // through the font instead of as ASCII.
            bool usedfont = false;
            PDFFont font = null;
            if (fontobj != null)
            {
                font = new PDFFont(fontobj, doc, "?");
                usedfont = true;
            }
            else
            {
                font = PDFFont.CreateBase14Font("TimesNewRoman", doc, "?");
            }

            trs.Tfs = fontSize;

            List<double> stringwidths = new List<double>();

            // Fallback per-character width: the field width divided evenly by the text length. For
            // empty text this double division gives infinity or NaN rather than throwing, and no
            // bytes exist that would use it.
            double charwidth = (end.X - start.X) / contentValue.Length;
            List<byte> bytes = null;
            if (usedfont)
            {
                FontDecode decoding = font.Encode(contentValue);
                if (decoding != null && decoding.Charcount > 0)
                {
                    bytes = new List<byte>(decoding.Bytes);
                }
            }
            // When no resource font was used, or encoding produced no characters, ASCII bytes are
            // used; Encoding.ASCII turns each non-ASCII character into '?'.
            if (bytes == null)
            {
                bytes = new List<byte>(Encoding.ASCII.GetBytes(contentValue));
            }

            // Two-byte encoding is inferred by integer division of byte count by character count.
            // Example: "AB" as 4 bytes gives 4 / 2 = 2, so the loop reads bytes 1 and 3 and yields
            // two widths; as 2 bytes it gives 1 and every byte is read.
            bool usingunicode = contentValue.Length > 0 && bytes.Count > 0 && (bytes.Count / contentValue.Length == 2);
            for (int i = 0; i < bytes.Count; i++)
            {
                double stringwidth = charwidth;
                if (usingunicode)
                    i++; // skip every even byte (i.e., zero) in unicode encoding 
                if (font != null)
                {
                    stringwidth = font.getCharWidth((char)bytes[i]);
                }

                // Glyph widths are in thousandths of the font size. Example: width 500 at font
                // size 10 gives 5.
                stringwidth = stringwidth * fontSize / 1000;
                stringwidths.Add(stringwidth);
            }


            // Control text is drawn with black fill and stroke colours.
            PDFGraphicsState gstate = new PDFGraphicsState();
            gstate.scn = Color.Black;
            gstate.SCN = Color.Black;
            bool code6 = false;
            bool code7 = false;

            bool code13 = false;

            bool code21 = false;
            bool code23 = false;
            bool code24 = false;
            bool code25 = false;
            bool code26 = false;
            bool code18 = false;
            bool code19 = false;
            bool code20 = false;
            bool code22 = false;

            bool code27b = false;

            bool code14 = false;
            bool code15 = false;
            bool code16 = false;
            // Flags are read only from the widget's own /Ff, not the parent's. A value that is not
            // an integer leaves every flag false.
            string ff = doc.StringReader(objDict["/Ff"]);
            if (ff != null)
            {
                int ffAsInteger = 0;
                if (int.TryParse(ff.Trim(), out ffAsInteger))
                {

                    // A BitArray built from one int maps index n to the bit with value 1 << n.
                    // Example: /Ff 4096 sets only index 12, the multiline flag; /Ff 65536 sets
                    // index 16, the push-button flag.
                    System.Collections.BitArray bitflags = new System.Collections.BitArray(new int[] { ffAsInteger });

                    code6 = bitflags[12]; // 13 bit - text field is multiliine
                    code7 = bitflags[13]; // 14 bit - text field is password
                    code13 = bitflags[20]; // 21 bit - text field is file select
                    code21 = bitflags[22]; // 23 bit - text field is do not spell check
                    code23 = bitflags[23]; // 24 bit - text field is do not scroll
                    code24 = bitflags[24]; // 25 bit - text field is comb
                    code25 = bitflags[25]; // 26 bit - text field is rich text
                    code18 = bitflags[17]; // 18 bit - combobox
                    code19 = bitflags[18]; // 19 bit - combobox is editable
                    code20 = bitflags[19]; // 20 bit - combobox is sorted
                    code22 = bitflags[21]; // 22 bit - listbox multiselect enabled
                    code26 = bitflags[26]; // 27 bit - combobox commit on selection change
                    code14 = bitflags[14]; // 15 bit - button - no toggle to off
                    code15 = bitflags[15]; // radio
                    code16 = bitflags[16]; // pushbutton
                    code27b = bitflags[25]; // 26 1<<25 Radios In Unison
                }

            }

            // The snapshot is built from the computed geometry, text state, colours, font, widths
            // and bytes; control-specific properties are attached afterwards.
            PDFRenderingSnapshot snapshot = new PDFRenderingSnapshot(start, end, contentValue, trs, gstate, font, stringwidths, bytes);
            snapshot.cachedFontUnscaledHeightForceOverride(unscaledheightforceoverride);
            snapshot.SourceType = controlType;

            snapshot.ControlListSelectedIndexes = listSnapshotSelectedValues;
            snapshot.ControlListValues = listSnapshotValues;
            snapshot.ControlName = fieldName;
            // ControlState carries the /AS-derived state: 0 for /Off, 1 otherwise.
            snapshot.ControlState = checkboxstate;
            // Each decoded flag is ORed into ControlFlags on top of whatever the constructor set;
            // no flag is cleared here.
            if (code6)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsMultiline;
            }
            if (code7)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsPassword;
            }
            if (code13)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsFileSelect;
            }
            if (code21)
            {
                snapshot.ControlFlags |= ControlFlags.IsDoNotSpellCheck;
            }
            if (code23)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsDoNotScroll;
            }

            if (code24)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsComb;
            }

            if (code25)
            {
                snapshot.ControlFlags |= ControlFlags.TextIsRichText;
            }

            if (code18)
            {
                snapshot.ControlFlags |= ControlFlags.IsCombobox;
            }

            if (code19)
            {
                snapshot.ControlFlags |= ControlFlags.ComboboxIsEditable;
            }
            if (code20)
            {
                snapshot.ControlFlags |= ControlFlags.ListSortOptions;
            }

            if (code22)
            {
                snapshot.ControlFlags |= ControlFlags.AllowMultiselect;
            }

            if (code26)
            {
                snapshot.ControlFlags |= ControlFlags.ComboboxCommitOnSelChange;
            }

            if (code14)
            {
                snapshot.ControlFlags |= ControlFlags.ButtonNoToggleOnOff;
            }

            if (code15)
            {
                snapshot.ControlFlags |= ControlFlags.IsRadio;
            }
            if (code16)
            {
                snapshot.ControlFlags |= ControlFlags.IsPushButton;
            }

            if (code27b)
            {
                snapshot.ControlFlags |= ControlFlags.IsRadiosInUnision;
            }


            return snapshot;
        }
        /// <summary>
        /// Copies the current OCR language, resolution, mode and rotation settings into their Prev
        /// fields and records the extraction area used.
        /// </summary>
        private void OCRSaveCurrentState()
        {
            OCRLanguageDataFolderPrev = OCRLanguageDataFolder;
            OCRLanguagePrev = OCRLanguage;
            OCRResolutionPrev = OCRResolution;
            OCRModePrev = OCRModeToUse;
            OCRDetectPageRotationPrev = OCRDetectPageRotation;
            // In WholePage cache mode the previous area, enlarged by 1 on every side, is kept when
            // it already contains the new one. Example: a previous 0..100 square inflates to
            // -1..101, so a new area 0.5..100.5 fits and the previous values stay, while 0..150
            // replaces them.
            if (OCRCacheMode == OCRCacheMode.WholePage)
            {
                RectangleF currExtraction = new RectangleF((float)OCRextractionx0Prev, (float)OCRextractiony0Prev, (float)(OCRextractionx1Prev - OCRextractionx0Prev), (float)(OCRextractiony1Prev - OCRextractiony0Prev));

                currExtraction.Inflate(1.0f, 1.0f);
                RectangleF newToCheck = new RectangleF((float)extractionx0, (float)extractiony0, (float)(extractionx1 - extractionx0), (float)(extractiony1 - extractiony0));
                if (!currExtraction.Contains(newToCheck))
                {
                    OCRextractionx0Prev = extractionx0;
                    OCRextractionx1Prev = extractionx1;
                    OCRextractiony0Prev = extractiony0;
                    OCRextractiony1Prev = extractiony1;
                }
            }
            else
            {
                // In every other cache mode the new extraction area always replaces the saved one.
                OCRextractionx0Prev = extractionx0;
                OCRextractionx1Prev = extractionx1;
                OCRextractiony0Prev = extractiony0;
                OCRextractiony1Prev = extractiony1;
            }
        }
        /// <summary>
        /// Fills OCR_NumberOfRasterOrVectorImageFoundOnPage and
        /// OCR_IsPageContainingSmallAmountOfText for the current page, measuring at most once while
        /// the counter stays non-negative.
        /// </summary>
        private void OCRCheckPageParametersToSeeIfOCRIsRecommended()
        {
            if (doc.DocumentType == DocumentType.Image)
                return;

            // -1 means not yet measured; once counted (0 or more), later calls return at once with
            // the stored results.
            if (OCR_NumberOfRasterOrVectorImageFoundOnPage > -1)
                return;

            List<PDFRenderingSnapshot> pageobjectscontent = null;
            // parsedpageobjects is reused when still present. After ParseObjects has cleared it,
            // the page content stream is parsed again here, with a fresh parser configured from
            // this converter's geometry and scaling.
            if (parsedpageobjects == null)
            {
                OCR_NumberOfRasterOrVectorImageFoundOnPage = -1;
                OCR_IsPageContainingSmallAmountOfText = false;

                PDFContentStreamParser parser = new PDFContentStreamParser(unknownchar, true, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                // Forms are rasterized when either the raster or the vector image layer is
                // enabled.
                parser.rasterizeforms = EnableImagesLayer || EnableVectorImagesLayer;

                if (doc.DocumentType == DocumentType.Image)
                    pageobjectscontent = new List<PDFRenderingSnapshot>();
                else
                {
                    bool performContentGroupsIdentification = ColumnDetectionMode == ColumnDetectionMode.ContentGroups;
                    pageobjectscontent = parser.Parse(ref dict, ref doc, true, performContentGroupsIdentification, processEmbeddedForm);
                }

            }
            else
                pageobjectscontent = parsedpageobjects;

            // Setting the counter to 0 here marks the page as measured even if no image is found.
            OCR_NumberOfRasterOrVectorImageFoundOnPage = 0;
            StringBuilder pageobjectscontentSB = new StringBuilder();
            foreach (PDFRenderingSnapshot snapshot in pageobjectscontent)
            {
                // Form images, raster images and vectors are counted; every other snapshot
                // contributes its text.
                if (snapshot.isformimage || snapshot.IsImage || snapshot.IsVector)
                {
                    OCR_NumberOfRasterOrVectorImageFoundOnPage++;
                }
                else if (!snapshot.IsVector)
                {
                    pageobjectscontentSB.Append(snapshot.Content);
                }
            }

            string pagecontent = pageobjectscontentSB.ToString().Trim();
            // convert many double spaces to single spaces, so that text like "a   a" is counted as 3 characters
            // otherwise pages containing only absence of text + scan will be denied the right to be OCRed
            pagecontent = PDFUtils.RemoveDoubleSpaces(pagecontent);
            pagecontent = PDFUtils.ContentCleanedFromControlChars(pagecontent);
            // The page counts as having little text when its cleaned length is below
            // OCR_AutoModeMinExistingTextLength. Example: with a minimum of 20, a page whose text
            // reduces to "a a" (3 characters) qualifies.
            OCR_IsPageContainingSmallAmountOfText = pagecontent.Length < OCR_AutoModeMinExistingTextLength;

        }
        /// <summary>
        /// Passes the ExtractShadowLikeText setting as the fourth argument.
        /// </summary>
        protected void ParseObjects(bool tcspace, bool sortmiddle, bool SeparateTextObjects)
        {
            ParseObjects(tcspace, sortmiddle, SeparateTextObjects, ExtractShadowLikeText);
        }
        /// <summary>
        /// Fills normalizedtextobjects, normalizedimageobjects and normalizedpageobjects from
        /// Parse. The four arguments form the cache key: a call with the same values as the
        /// previous one returns without work, and any change rebuilds everything.
        /// </summary>
        protected void ParseObjects(bool tcspace, bool sortmiddle, bool SplitAndMergeTextObjectsBasedOnDistance, bool DoExtractShadowLikeText)
        {
            if (normalizedpageobjects != null)
            {
                // OCRShouldRunAgain returns false, so the outcome here depends on
                // OCRShouldRemoveOCRGeneratedTextObjects. When that is true, the text-search copy
                // is dropped along with the page objects.
                if (OCRShouldRunAgain() || OCRShouldRemoveOCRGeneratedTextObjects())
                {
                    normalizedpageobjects.Clear();
                    normalizedpageobjects = null;
                    normalizedpageobjectsSavedForTextSearch.Clear();
                    normalizedpageobjectsSavedForTextSearch = null;
                }
                else //if OCR need not be started again, normalized page objects have already been parsed
                {
                    if (Cached_tcspace != tcspace || Cached_sortmiddle != sortmiddle || Cached_SeparateTextObjects != SplitAndMergeTextObjectsBasedOnDistance || Cached_DoExtractShadowLikeText != DoExtractShadowLikeText)
                    {
                        // cache invalidation has occured; remove the cached snapshots
                        normalizedpageobjects.Clear();
                        normalizedpageobjects = null;
                        // now store the new 'configuration' in the cache
                        Cached_tcspace = tcspace;
                        Cached_sortmiddle = sortmiddle;
                        Cached_SeparateTextObjects = SplitAndMergeTextObjectsBasedOnDistance;
                        Cached_DoExtractShadowLikeText = DoExtractShadowLikeText;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // Parse produces the raw snapshot list that the rest of this method rewrites, filters
            // and orders.
            List<PDFRenderingSnapshot> parsed = Parse(tcspace, sortmiddle, SplitAndMergeTextObjectsBasedOnDistance);
            if (normalizedtextobjects != null)
            {
                normalizedtextobjects.Clear();
                normalizedtextobjects = null;
            }
            if (normalizedimageobjects != null)
            {
                normalizedimageobjects.Clear();
                normalizedimageobjects = null;
            }


            normalizedtextobjects = new List<PDFRenderingSnapshot>();
            normalizedimageobjects = new List<PDFRenderingSnapshot>();

            PDFRenderingSnapshot snapshot = null;
            for (int i = 0; i < parsed.Count; i++)
            {

                // Progress is reported every 200 snapshots and maps the loop onto 20 to 40
                // percent. Example: i = 200 of 400 reports 20 + 0.5 * 100 * 0.2 = 30.
                if (i % 200 == 0)
                {
                    ReportProgressAndCheckCancellation(20 + ((float)i / (float)parsed.Count * 100f * 0.2));
                }
                snapshot = parsed[i];
                // Adjustment rewriting runs only when there is exactly one adjustment per glyph
                // width. It rebuilds Content and stringwidths, inserting spaces where a gap is
                // wide enough.
                if (snapshot != null && snapshot.adjustments != null && snapshot.adjustments.Count == snapshot.stringwidths.Count) // adjustments handling (M735)
                {
                    double offset = 0;
                    List<double> newstringwidths = new List<double>();
                    StringBuilder sb = new StringBuilder();
                    // Font units per text-space unit come from the font matrix; an entry of 0.001
                    // gives 1000. Tc is an average glyph width at the current size and horizontal
                    // scale. spacewidth is the font's space width, e.g. 250 / 1000 * 1 * 12 = 3 at
                    // size 12 and Th 100.
                    double unscaledheight = Math.Round(1 / snapshot.Font.fontmatrix[0, 0], 4);
                    double Tc = snapshot.TextState.Tfs * (snapshot.Font.AverageWidth / unscaledheight) * (snapshot.TextState.Th / 100);
                    double spacewidth = Math.Abs((snapshot.Font.SpaceWidth / unscaledheight) * (snapshot.TextState.Th / 100) * snapshot.TextState.Tfs);
                    PDFMatrix end = new PDFMatrix();
                    PDFMatrix current = snapshot.Start.newCopy();
                    // Whether the text already contains spaces chooses which gap test is applied
                    // below.
                    bool textContainsSpaces = false;
                    for (int k = 0; k < snapshot.Content.Length; k++)
                    {
                        if (snapshot.Content[k] == ' ')
                        {
                            textContainsSpaces = true;
                            break;
                        }
                    }
                    for (int j = 0; j < snapshot.stringwidths.Count; j++)
                    {
                        // The text state's space width, scaled by Th, is mapped through the
                        // current position to a horizontal distance, and 45% of it is the
                        // reference gap. A non-positive result becomes double.MaxValue so the
                        // ratio test cannot pass.
                        double _spacewidth = (snapshot.TextState.spacewidth) * (snapshot.TextState.Th / 100);
                        PDFMatrix spaceend = current.updateMatrix(_spacewidth);
                        _spacewidth = spaceend.XDifference(current);
                        double minimumspacewidth = _spacewidth * 0.45f;
                        if (minimumspacewidth <= 0)
                        {
                            minimumspacewidth = double.MaxValue;
                        }
                        // The last glyph's adjustment is never folded into a width or into offset.
                        double lastAdjustment = j < snapshot.stringwidths.Count - 1 ? snapshot.adjustments[j] : 0;
                        // A negative adjustment moves the pen forward by its magnitude. The gap
                        // becomes a space when the text has spaces and the distance exceeds 1.5
                        // reference gaps, or when the text has none and the gap is over 0.4 space
                        // widths. Example: space width 3 and adjustment -1.5 give 0.5, so a space
                        // of width 1.5 is inserted.
                        if (snapshot.adjustments[j] < 0) // check if negative indeed
                        {
                            PDFMatrix newPos = current.updateMatrix(-snapshot.adjustments[j]);
                            end = end.updateMatrix(-snapshot.adjustments[j]);
                            double dist = newPos.XDifference(current);
                            if ((textContainsSpaces && dist / minimumspacewidth > 1.5) ||
                            (!textContainsSpaces && -snapshot.adjustments[j] / spacewidth > 0.4))
                            {
                                // The glyph keeps its width, the gap becomes the inserted space's
                                // width, and charcount grows by one for the extra character.
                                newstringwidths.Add(snapshot.stringwidths[j]);
                                sb.Append(snapshot.Content[j]);
                                newstringwidths.Add(-snapshot.adjustments[j]);
                                sb.Append(' ');
                                snapshot.TextState.charcount++;
                            }
                            else
                            {
                                // A gap too small for a space is added to the glyph's own width,
                                // since subtracting a negative adjustment widens it.
                                newstringwidths.Add(snapshot.stringwidths[j] - lastAdjustment);
                                sb.Append(snapshot.Content[j]);

                            }
                            current = newPos.newCopy();
                        }
                        else if (snapshot.adjustments[j] > 0) // check if positive
                        {
                            // A positive adjustment moves the pen backward. deltavalue is the
                            // width with horizontal scaling removed, and its sign decides the new
                            // width: positive narrows the glyph by the adjustment, zero gives 1
                            // minus the adjustment, negative keeps the width.
                            double deltavalue = snapshot.stringwidths[j] * 100 / snapshot.TextState.Th;
                            end = end.updateMatrix(-snapshot.adjustments[j]);
                            current = current.updateMatrix(-snapshot.adjustments[j]);
                            if (deltavalue > 0)
                            {
                                newstringwidths.Add(snapshot.stringwidths[j] - lastAdjustment);
                            }
                            else if (deltavalue == 0)
                            {
                                newstringwidths.Add(1 - snapshot.adjustments[j]);
                            }
                            else
                            {
                                newstringwidths.Add(snapshot.stringwidths[j]);
                            }
                            sb.Append(snapshot.Content[j]);
                        }
                        else
                        {
                            newstringwidths.Add(snapshot.stringwidths[j]);
                            sb.Append(snapshot.Content[j]);
                        }
                        // This applies when the text state's character spacing exceeds 30% of the
                        // average-width estimate. A glyph whose advance beyond its font width,
                        // less its adjustment, is more than spacewidth / 1.1 is then followed by a
                        // space of width Tc * Th / 100.
                        if (snapshot.Content[j] != ' ' && (snapshot.TextState.Tc > (Tc * 0.3f)))
                        {
                            double charwidth = (snapshot.Font.getCharWidth(snapshot.Content[j]) / unscaledheight) * (snapshot.TextState.Th / 100) * snapshot.TextState.Tfs;
                            if ((snapshot.stringwidths[j] - charwidth) / 1 - snapshot.adjustments[j] > spacewidth / 1.1)
                            {
                                sb.Append(' ');
                                newstringwidths.Add(snapshot.TextState.Tc * snapshot.TextState.Th / 100);
                            }

                        }

                        // offset sums the folded adjustments, and End is moved by its negation
                        // after the loop, using the same sign convention as the per-glyph moves.
                        offset += lastAdjustment;
                    }

                    snapshot.stringwidths = newstringwidths;
                    snapshot.Content = sb.ToString();
                    snapshot.End = snapshot.End.updateMatrix(-offset);
                }
                // Every snapshot receives the converter's comparison tolerances before being
                // routed.
                snapshot.XCoordinateComparisionTolerance = XCoordinateComparisionTolerance;
                snapshot.YCoordinateComparisionTolerance = YCoordinateComparisionTolerance;
                snapshot.TableYMinIntersectionRequiredInPercents = TableYMinIntersectionRequiredInPercents;
                if (snapshot.IsImage)
                {
                    // Images with an ID get a Content built from the document file name,
                    // ".object", the ID, a dot and the name of the imagetype value; images without
                    // an ID keep their Content.
                    if (snapshot.ImageID != -1)
                    {
                        snapshot.Content = doc.filename + ".object" + snapshot.ImageID + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
                    }
                    normalizedimageobjects.Add(snapshot);
                    snapshot = null;
                }
                else if (snapshot.IsControlSourceType && !EnableControlObjectsMerging)  // handling controls types - merge might result in mixing "fake" and "real" controls- as in text fake textarea & real dropdown
                {
                    normalizedtextobjects.Add(snapshot);
                    snapshot = null;
                }
                else
                {
                    // use split/merge only when rendering is off
                    // Otherwise we can affect absolute coordinates of individual text objects in nodes that need those for correctly marking tables
                    if (!IsRendering && SplitAndMergeTextObjectsBasedOnDistance)
                    {
                        // Splitting at spaces here, and merging later, happens only for extraction
                        // with the split-and-merge option; rendering keeps snapshots whole.
                        List<PDFRenderingSnapshot> splitInto = SplitTextRenderingSnapshotsIntoMultipleBySpace(snapshot);
                        normalizedtextobjects.AddRange(splitInto.ToArray());
                    }
                    else
                    {
                        normalizedtextobjects.Add(snapshot);
                    }
                }
            }
            // The raw parse lists are released. OCRCheckPageParametersToSeeIfOCRIsRecommended will
            // reparse the content stream if it runs after this without having measured the page.
            parsedpageobjects.Clear();
            parsed.Clear();
            parsed = null;
            parsedpageobjects = null;
            // if we have a list of table cell dimensions, we can remove content objects that belong to table elements that we have horizontal/vertical  
            // rectangles for
            if (!IsRendering && DoExtractShadowLikeText == false)
            {
                // Removal runs only when not rendering, not extracting shadow-like text, and at
                // least one primary separator list exists. The Other lists are added when present.
                if (tableSeparatorHorizontalRectangles != null || tableSeparatorVerticalRectangles != null)
                {
                    List<RectangleF> snapshotRectangles = new List<System.Drawing.RectangleF>();
                    List<int> origIndexes = new List<int>();
                    List<CellDimensions> fieldRectangles = new List<CellDimensions>();
                    if (tableSeparatorHorizontalRectangles != null)
                    {
                        fieldRectangles.AddRange(tableSeparatorHorizontalRectangles);
                    }
                    if (tableSeparatorHorizontalRectanglesOther != null)
                    {
                        fieldRectangles.AddRange(tableSeparatorHorizontalRectanglesOther);
                    }
                    if (tableSeparatorVerticalRectangles != null)
                    {
                        fieldRectangles.AddRange(tableSeparatorVerticalRectangles);
                    }
                    if (tableSeparatorVerticalRectanglesOther != null)
                    {
                        fieldRectangles.AddRange(tableSeparatorVerticalRectanglesOther);
                    }
                    for (int k = 0; k < normalizedtextobjects.Count; k++)     // iterate normalized text objects vs. all table rectangles unique and different lines 
                    {
                        PDFRenderingSnapshot snapshotToCheck = normalizedtextobjects[k];

                        // Each text object's cell rectangle is corrected for AutoRotateAngle
                        // corner by corner and rebuilt, so snapshotRectangles stays index-aligned
                        // with normalizedtextobjects and origIndexes.
                        RectangleF rect = getCellDimensionsForSnapshot(snapshotToCheck, false).AsRectangle;
                        // since we are filtering based on likely cell boundaries, consider 'content overflow' factor.
                        double snapshotRectx0 = rect.X;
                        double snapshotRecty0 = rect.Y;
                        double snapshotRectx1 = rect.Right;
                        double snapshotRecty1 = rect.Bottom;
                        adjustXY(AutoRotateAngle, snapshotToCheck, ref snapshotRectx0, ref snapshotRecty0);
                        adjustXY(AutoRotateAngle, snapshotToCheck, ref snapshotRectx1, ref snapshotRecty1);
                        rect = new RectangleF((float)snapshotRectx0, (float)snapshotRecty0, (float)(snapshotRectx1 - snapshotRectx0), (float)(snapshotRecty1 - snapshotRecty0));

                        snapshotRectangles.Add(rect);

                        origIndexes.Add(snapshotToCheck.OriginalVisualOrderIndex);

                    }

                    if (snapshotRectangles.Count > 0)
                    {
                        bool[] skipFlags = new bool[normalizedtextobjects.Count];

                        for (int idx = 0; idx < snapshotRectangles.Count; idx++)
                        {
                            RectangleF rf = snapshotRectangles[idx];
                            for (int ik = 0; ik < fieldRectangles.Count; ik++)
                            {
                                CellDimensions ftr = fieldRectangles[ik];
                                RectangleF r = ftr.AsRectangle;
                                // A text rectangle is removed when a separator covers it by more
                                // than 95 in width and more than 50 in height, as measured by the
                                // PDFUtils overlap helpers. A separator whose Tag holds an index
                                // lower than the text's OriginalVisualOrderIndex is ignored, and
                                // the next separator is tried.
                                if (PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByWidth(rf, r) > 95 && PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByHeight(rf, r) > 50)
                                {
                                    if (ftr.Tag != null)
                                    {
                                        // Tag is expected to be an object array whose first
                                        // element is an int.
                                        int tagValue = (int)((object[])ftr.Tag)[0];
                                        if (tagValue < origIndexes[idx])
                                            continue;
                                    }
                                    skipFlags[idx] = true;
                                    break;
                                }
                            }
                        }
                        // Removal runs from the end so earlier indexes stay valid while items are
                        // deleted.
                        for (int k = skipFlags.Length - 1; k >= 0; k--)
                        {
                            if (skipFlags[k])
                                normalizedtextobjects.RemoveAt(k);
                        }
                    }
                }
            }



            if (!IsRendering && SplitAndMergeTextObjectsBasedOnDistance == true)
            {
                // for rendering purposes, we don't want to split
                // we need the old positioning untouched by the routine
                normalizedtextobjects = MergeNearestTextSnapshots(normalizedtextobjects, false);
            }
            // Sort uses the snapshots' own comparison; when sortmiddle is false, the order is left
            // as produced.
            if (sortmiddle)
            {
                normalizedtextobjects.Sort();
            }

            if (!IsRendering)
            {
                // need to remove duplicate text?
                // conclusion - remove duplicates on layout analysis
                bool[] skipFlags = new bool[normalizedtextobjects.Count];
                // Each unmarked snapshot is compared with every other unmarked one, and those
                // IsDuplicatedTextSnapshot reports as its duplicates are marked. A marked snapshot
                // is not used as a reference again, and all marked ones are removed afterwards
                // from the end.
                for (int i = 0; i < normalizedtextobjects.Count; i++)
                {
                    if (skipFlags[i])
                        continue;
                    PDFRenderingSnapshot first = normalizedtextobjects[i];
                    for (int k = 0; k < normalizedtextobjects.Count; k++)
                    {
                        if (i == k || skipFlags[k])
                            continue;
                        PDFRenderingSnapshot second = normalizedtextobjects[k];
                        if (second.IsDuplicatedTextSnapshot(first))
                        {
                            skipFlags[k] = true;
                        }
                    }
                }
                for (int i = normalizedtextobjects.Count - 1; i >= 0; i--)
                {
                    if (skipFlags[i])
                    {
                        normalizedtextobjects.RemoveAt(i);
                    }
                }
            }
            if (!IsRendering && SplitAndMergeTextObjectsBasedOnDistance == true)
            {
                // though we want to split the snapshots here
                // actually both forced split and forced merge lead to the same thing, which is same thing as MergeNearestSnapshots call
                normalizedtextobjects = MergeNearestTextSnapshots(normalizedtextobjects, true);
            }
            // The final page list holds all text objects followed by all images, and
            // normalizedpageobjects refers to that same list. The cache key is saved last, so the
            // next call with equal arguments returns early.
            contentstreamobjects = new List<PDFRenderingSnapshot>();
            contentstreamobjects.AddRange(normalizedtextobjects);
            contentstreamobjects.AddRange(normalizedimageobjects);
            normalizedpageobjects = contentstreamobjects;
            Cached_tcspace = tcspace;
            Cached_sortmiddle = sortmiddle;
            Cached_SeparateTextObjects = SplitAndMergeTextObjectsBasedOnDistance;
            Cached_DoExtractShadowLikeText = DoExtractShadowLikeText;
        }
        /// <summary>
        /// Returns false unconditionally, so ParseObjects never discards its cache because of this
        /// check.
        /// </summary>
        private bool OCRShouldRunAgain()
        {
            return false;
        }
        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        private bool OCRCurrentStateWasChanged()
        {
            return false;
        }
       
        /// <summary>
        /// Image documents are always recommended. For other documents the page is measured once,
        /// and OCR is recommended only when it has little text and at least one raster, form or
        /// vector image.
        /// </summary>
        internal bool OCRIsRecommended
        {
            get {
                if (doc.DocumentType == DocumentType.Image)
                    return true;
                // check if page is text scan
 
                OCRCheckPageParametersToSeeIfOCRIsRecommended();
                return OCR_IsPageContainingSmallAmountOfText && OCR_NumberOfRasterOrVectorImageFoundOnPage > 0;


            }
        } // returns flag saying if OCR is recommended (for text extraction)


    }


}
