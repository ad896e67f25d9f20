/*
 * Converts between the library's enums and colour types and the PDF objects that store them:
 * PdfName2 names, PdfNumber values, PdfArray colour arrays, PdfString strings and plain strings.
 * None of the name converters holds a literal name; each one fetches its text from
 * StringLookup.Get using a numeric key. The read and write sides of a pair use different keys, so
 * a pair round-trips only while those keys return matching strings. Readers compare the stored
 * text with ordinal string equality, take the first match, and fall back to one fixed member on
 * null or unmatched input; writers send unlisted enum values through a default branch. Readers
 * with long member lists switch on NameHasher.Compute first and then confirm the match with an
 * exact string comparison.
 */
using Bytescout.PDF;

/// <summary>
/// Holds no fields. Each method's result depends only on its arguments and on what StringLookup.Get
/// returns for the keys written in it, so calls can be made in any order.
/// </summary>
internal static class PdfEnumMapper
{
    /// <summary>
    /// Writes one of five numbering styles as a name. None, and any value outside the five listed,
    /// goes to the default branch.
    /// </summary>
    public static PdfName2 PageNumberingStyleToPdfName(PageNumberingStyle style)
    {
        PageNumberingStyle pageNumberingStyle = style;
        switch (pageNumberingStyle)
        {
            case PageNumberingStyle.DecimalArabic:
            {
                return new PdfName2(StringLookup.Get("", 62893));
            }
            case PageNumberingStyle.UppercaseRoman:
            {
                return new PdfName2(StringLookup.Get("", 62900));
            }
            case PageNumberingStyle.LowercaseRoman:
            {
                return new PdfName2(StringLookup.Get("", 58310));
            }
            case PageNumberingStyle.UppercaseLetters:
            {
                return new PdfName2(StringLookup.Get("", 62167));
            }
            case PageNumberingStyle.LowercaseLetters:
            {
                return new PdfName2(StringLookup.Get("", 63246));
            }
            default:
            {
                // This is the only PdfName2 in the class built from an empty literal rather than
                // from StringLookup.Get.
                return new PdfName2("");
            }
        }
    }

    /// <summary>
    /// Reads a numbering style by testing the name's text against five lookups in turn. A null
    /// name, or text matching none of them, yields None, which is also the member the writer sends
    /// through its default branch.
    /// </summary>
    public static PageNumberingStyle PdfNameToPageNumberingStyle(PdfName2 value)
    {
        if (value != null)
        {
            // GetValue is read once and reused for every comparison below. The tests run top to
            // bottom and the first equal string decides the result.
            string a = value.GetValue();
            if (a == StringLookup.Get("", 60334))
            {
                return PageNumberingStyle.DecimalArabic;
            }
            if (a == StringLookup.Get("", 63442))
            {
                return PageNumberingStyle.UppercaseRoman;
            }
            if (a == StringLookup.Get("", 59591))
            {
                return PageNumberingStyle.LowercaseRoman;
            }
            if (a == StringLookup.Get("", 58848))
            {
                return PageNumberingStyle.UppercaseLetters;
            }
            if (a == StringLookup.Get("", 57388))
            {
                return PageNumberingStyle.LowercaseLetters;
            }
        }
        return PageNumberingStyle.None;
    }

    /// <summary>
    /// Off and Unchanged get their own keys. On, and any value not listed, share the default key
    /// 57792.
    /// </summary>
    public static PdfName2 OptionalContentStateToPdfName(OptionalContentState state)
    {
        OptionalContentState optionalContentState = state;
        switch (optionalContentState)
        {
            case OptionalContentState.Off:
            {
                return new PdfName2(StringLookup.Get("", 58537));
            }
            case OptionalContentState.Unchanged:
            {
                return new PdfName2(StringLookup.Get("", 59015));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 57792));
            }
        }
    }

    /// <summary>
    /// Null or unmatched input reads as On, which mirrors the writer, where On is the default
    /// branch. Off is tested before Unchanged, but the two lookups use distinct keys, so the order
    /// only matters if they return the same text.
    /// </summary>
    public static OptionalContentState PdfNameToOptionalContentState(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 59402))
            {
                return OptionalContentState.Off;
            }
            if (a == StringLookup.Get("", 62672))
            {
                return OptionalContentState.Unchanged;
            }
        }
        return OptionalContentState.On;
    }

    /// <summary>
    /// Graph, Paperclip and Tag are tested in that order. PushPin is never matched explicitly; it
    /// is returned for a null name or for any other text.
    /// </summary>
    public static FileAttachmentAnnotationIcon PdfNameToFileAttachmentIcon(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 57490))
            {
                return FileAttachmentAnnotationIcon.Graph;
            }
            if (a == StringLookup.Get("", 59742))
            {
                return FileAttachmentAnnotationIcon.Paperclip;
            }
            if (a == StringLookup.Get("", 61518))
            {
                return FileAttachmentAnnotationIcon.Tag;
            }
        }
        return FileAttachmentAnnotationIcon.PushPin;
    }

    /// <summary>
    /// PushPin and any unlisted icon take the default key 62184, which lines up with the reader's
    /// PushPin fallback.
    /// </summary>
    public static PdfName2 FileAttachmentIconToPdfName(FileAttachmentAnnotationIcon icon)
    {
        FileAttachmentAnnotationIcon fileAttachmentAnnotationIcon = icon;
        switch (fileAttachmentAnnotationIcon)
        {
            case FileAttachmentAnnotationIcon.Graph:
            {
                return new PdfName2(StringLookup.Get("", 63252));
            }
            case FileAttachmentAnnotationIcon.Paperclip:
            {
                return new PdfName2(StringLookup.Get("", 60563));
            }
            case FileAttachmentAnnotationIcon.Tag:
            {
                return new PdfName2(StringLookup.Get("", 60791));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 62184));
            }
        }
    }

    /// <summary>
    /// For a null name the left side of the comparison is null, so the result is None unless the
    /// lookup itself returned null. Only text equal to the key 59700 string yields Paragraph.
    /// </summary>
    public static CaretSymbol PdfNameToCaretSymbol(PdfName2 value)
    {
        if ((value != null ? value.GetValue() : null) == StringLookup.Get("", 59700))
        {
            return CaretSymbol.Paragraph;
        }
        else
        {
            return CaretSymbol.None;
        }
    }

    /// <summary>
    /// Only Paragraph has a dedicated key. None and any other value write the key 58448 string.
    /// </summary>
    public static PdfName2 CaretSymbolToPdfName(CaretSymbol symbol)
    {
        if (symbol == CaretSymbol.Paragraph)
        {
            return new PdfName2(StringLookup.Get("", 60230));
        }
        else
        {
            return new PdfName2(StringLookup.Get("", 58448));
        }
    }

    /// <summary>
    /// Ear is tested, then Mic. Speaker is the fallback for a null name and for any text that
    /// matches neither.
    /// </summary>
    public static SoundAnnotationIcon PdfNameToSoundAnnotationIcon(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 62208))
            {
                return SoundAnnotationIcon.Ear;
            }
            if (a == StringLookup.Get("", 63612))
            {
                return SoundAnnotationIcon.Mic;
            }
        }
        return SoundAnnotationIcon.Speaker;
    }

    /// <summary>
    /// Speaker and unlisted icons share the default key 59858, which matches the reader's Speaker
    /// fallback.
    /// </summary>
    public static PdfName2 SoundAnnotationIconToPdfName(SoundAnnotationIcon icon)
    {
        SoundAnnotationIcon soundAnnotationIcon = icon;
        switch (soundAnnotationIcon)
        {
            case SoundAnnotationIcon.Ear:
            {
                return new PdfName2(StringLookup.Get("", 60983));
            }
            case SoundAnnotationIcon.Mic:
            {
                return new PdfName2(StringLookup.Get("", 60406));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 59858));
            }
        }
    }

    /// <summary>
    /// Only the reading direction exists here for sound encodings. MuLaw, ALaw and Signed are
    /// tested in turn, and Raw covers a null name and unmatched text.
    /// </summary>
    public static SoundEncoding PdfNameToSoundEncoding(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 58733))
            {
                return SoundEncoding.MuLaw;
            }
            if (a == StringLookup.Get("", 60994))
            {
                return SoundEncoding.ALaw;
            }
            if (a == StringLookup.Get("", 58093))
            {
                return SoundEncoding.Signed;
            }
        }
        return SoundEncoding.Raw;
    }

    /// <summary>
    /// Fourteen stamps have cases, Draft among them with key 63442. The reader recognises thirteen
    /// of them by string and returns Draft for everything else.
    /// </summary>
    public static PdfName2 RubberStampIconToPdfName(RubberStampAnnotationIcon icon)
    {
        RubberStampAnnotationIcon rubberStampAnnotationIcon = icon;
        switch (rubberStampAnnotationIcon)
        {
            case RubberStampAnnotationIcon.Approved:
            {
                return new PdfName2(StringLookup.Get("", 58008));
            }
            case RubberStampAnnotationIcon.AsIs:
            {
                return new PdfName2(StringLookup.Get("", 62200));
            }
            case RubberStampAnnotationIcon.Confidential:
            {
                return new PdfName2(StringLookup.Get("", 62019));
            }
            case RubberStampAnnotationIcon.Departmental:
            {
                return new PdfName2(StringLookup.Get("", 62763));
            }
            case RubberStampAnnotationIcon.Draft:
            {
                return new PdfName2(StringLookup.Get("", 63442));
            }
            case RubberStampAnnotationIcon.Experimental:
            {
                return new PdfName2(StringLookup.Get("", 62822));
            }
            case RubberStampAnnotationIcon.Expired:
            {
                return new PdfName2(StringLookup.Get("", 59497));
            }
            case RubberStampAnnotationIcon.Final:
            {
                return new PdfName2(StringLookup.Get("", 62902));
            }
            case RubberStampAnnotationIcon.ForComment:
            {
                return new PdfName2(StringLookup.Get("", 61460));
            }
            case RubberStampAnnotationIcon.ForPublicRelease:
            {
                return new PdfName2(StringLookup.Get("", 60544));
            }
            case RubberStampAnnotationIcon.NotApproved:
            {
                return new PdfName2(StringLookup.Get("", 63646));
            }
            case RubberStampAnnotationIcon.NotForPublicRelease:
            {
                return new PdfName2(StringLookup.Get("", 59929));
            }
            case RubberStampAnnotationIcon.Sold:
            {
                return new PdfName2(StringLookup.Get("", 63073));
            }
            case RubberStampAnnotationIcon.TopSecret:
            {
                return new PdfName2(StringLookup.Get("", 57612));
            }
            default:
            {
                // This reuses the Draft key 63442, so once written, an unlisted stamp value cannot
                // be told apart from Draft.
                return new PdfName2(StringLookup.Get("", 63442));
            }
        }
    }

    /// <summary>
    /// Thirteen stamps are recognised. Draft has no case of its own and is returned for a null
    /// name, for unmatched text, and for a hash hit whose string does not match.
    /// </summary>
    public static RubberStampAnnotationIcon PdfNameToRubberStampIcon(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            // The hash only narrows the input to one candidate per case label. The string test
            // inside each case makes the decision, because distinct strings can share a hash; a
            // failed test breaks out of the switch to the Draft fallback.
            switch (NameHasher.Compute(a))
            {
                case 225218807u:
                {
                    if (a == StringLookup.Get("", 63031))
                    {
                        return RubberStampAnnotationIcon.Confidential;
                    }
                    break;
                }

                case 155391893u:
                {
                    if (a == StringLookup.Get("", 59677))
                    {
                        return RubberStampAnnotationIcon.ForComment;
                    }
                    break;
                }

                case 771504585u:
                {
                    if (a == StringLookup.Get("", 61300))
                    {
                        return RubberStampAnnotationIcon.NotForPublicRelease;
                    }
                    break;
                }

                case 1957275477u:
                {
                    if (a == StringLookup.Get("", 59505))
                    {
                        return RubberStampAnnotationIcon.NotApproved;
                    }
                    break;
                }

                case 1620019519u:
                {
                    if (a == StringLookup.Get("", 58105))
                    {
                        return RubberStampAnnotationIcon.Sold;
                    }
                    break;
                }

                case 2339444034u:
                {
                    if (a == StringLookup.Get("", 59319))
                    {
                        return RubberStampAnnotationIcon.ForPublicRelease;
                    }
                    break;
                }

                case 2620041805u:
                {
                    if (a == StringLookup.Get("", 60037))
                    {
                        return RubberStampAnnotationIcon.AsIs;
                    }
                    break;
                }

                case 2761573946u:
                {
                    if (a == StringLookup.Get("", 59360))
                    {
                        return RubberStampAnnotationIcon.Departmental;
                    }
                    break;
                }

                case 3142988887u:
                {
                    if (a == StringLookup.Get("", 59894))
                    {
                        return RubberStampAnnotationIcon.Final;
                    }
                    break;
                }

                case 3165254610u:
                {
                    if (a == StringLookup.Get("", 59028))
                    {
                        return RubberStampAnnotationIcon.Expired;
                    }
                    break;
                }

                case 3331920026u:
                {
                    if (a == StringLookup.Get("", 57434))
                    {
                        return RubberStampAnnotationIcon.Approved;
                    }
                    break;
                }

                case 3729365343u:
                {
                    if (a == StringLookup.Get("", 59431))
                    {
                        return RubberStampAnnotationIcon.Experimental;
                    }
                    break;
                }

                case 3859950144u:
                {
                    if (a == StringLookup.Get("", 61663))
                    {
                        return RubberStampAnnotationIcon.TopSecret;
                    }
                    break;
                }
            }
        }
        return RubberStampAnnotationIcon.Draft;
    }

    /// <summary>
    /// Pause, Resume and Stop are tested in turn. Play is the fallback for a null name or any other
    /// text.
    /// </summary>
    public static MovieOperation PdfNameToMovieOperation(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 63704))
            {
                return MovieOperation.Pause;
            }
            if (a == StringLookup.Get("", 60138))
            {
                return MovieOperation.Resume;
            }
            if (a == StringLookup.Get("", 63177))
            {
                return MovieOperation.Stop;
            }
        }
        return MovieOperation.Play;
    }

    /// <summary>
    /// Play and unlisted operations share the default key 61841, which is consistent with the
    /// reader's Play fallback.
    /// </summary>
    public static PdfName2 MovieOperationToPdfName(MovieOperation operation)
    {
        MovieOperation movieOperation = operation;
        switch (movieOperation)
        {
            case MovieOperation.Pause:
            {
                return new PdfName2(StringLookup.Get("", 63182));
            }
            case MovieOperation.Resume:
            {
                return new PdfName2(StringLookup.Get("", 61940));
            }
            case MovieOperation.Stop:
            {
                return new PdfName2(StringLookup.Get("", 58554));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 61841));
            }
        }
    }

    /// <summary>
    /// Four actions have cases. Unlisted values go to the default branch.
    /// </summary>
    public static PdfName2 NamedActionToPdfName(NamedActions action)
    {
        NamedActions namedActions = action;
        switch (namedActions)
        {
            case NamedActions.FirstPage:
            {
                return new PdfName2(StringLookup.Get("", 61329));
            }
            case NamedActions.LastPage:
            {
                return new PdfName2(StringLookup.Get("", 60480));
            }
            case NamedActions.NextPage:
            {
                return new PdfName2(StringLookup.Get("", 60421));
            }
            case NamedActions.PreviousPage:
            {
                return new PdfName2(StringLookup.Get("", 59736));
            }
            default:
            {
                // This is the same key 60421 as the NextPage case, so any unlisted action is
                // written exactly as NextPage.
                return new PdfName2(StringLookup.Get("", 60421));
            }
        }
    }

    /// <summary>
    /// Four actions are tested. Null or unmatched text gives NextPage, which agrees with the
    /// writer's default branch.
    /// </summary>
    public static NamedActions PdfNameToNamedAction(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 62940))
            {
                return NamedActions.FirstPage;
            }
            if (a == StringLookup.Get("", 63700))
            {
                return NamedActions.LastPage;
            }
            if (a == StringLookup.Get("", 63488))
            {
                return NamedActions.NextPage;
            }
            if (a == StringLookup.Get("", 62007))
            {
                return NamedActions.PreviousPage;
            }
        }
        return NamedActions.NextPage;
    }

    /// <summary>
    /// Returns a plain string, not a PdfName2. Five states have keys, and any other value returns
    /// an empty string.
    /// </summary>
    public static string StreamKindToString(LoadState value)
    {
        LoadState loadState = value;
        switch (loadState)
        {
            case LoadState.PreviousPage:
            {
                return StringLookup.Get("", 59786);
            }
            case LoadState.FirstPage:
            {
                return StringLookup.Get("", 59656);
            }
            case LoadState.NextPage:
            {
                return StringLookup.Get("", 59880);
            }
            case LoadState.LastPage:
            {
                return StringLookup.Get("", 59289);
            }
            case LoadState.Go:
            {
                return StringLookup.Get("", 60290);
            }
            default:
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Takes a raw string and has no null check. A null argument is only compared, never
    /// dereferenced, so it ends up at the PreviousPage fallback like unmatched text. PreviousPage
    /// has no test of its own, although the writer gives it key 59786.
    /// </summary>
    public static LoadState StringToStreamKind(string value)
    {
        string a = value;
        if (a == StringLookup.Get("", 61515))
        {
            return LoadState.FirstPage;
        }
        if (a == StringLookup.Get("", 62261))
        {
            return LoadState.NextPage;
        }
        if (a == StringLookup.Get("", 62568))
        {
            return LoadState.LastPage;
        }
        if (a == StringLookup.Get("", 60533))
        {
            return LoadState.Go;
        }
        return LoadState.PreviousPage;
    }

    /// <summary>
    /// Once is both the first test and the fallback. A null name, unmatched text and the Once
    /// string therefore all return Once.
    /// </summary>
    public static MoviePlayMode PdfNameToMoviePlayMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 61193))
            {
                return MoviePlayMode.Once;
            }
            if (a == StringLookup.Get("", 60786))
            {
                return MoviePlayMode.Open;
            }
            if (a == StringLookup.Get("", 57683))
            {
                return MoviePlayMode.Repeat;
            }
            if (a == StringLookup.Get("", 60064))
            {
                return MoviePlayMode.Palindrome;
            }
        }
        return MoviePlayMode.Once;
    }

    /// <summary>
    /// Four modes have cases. The default branch reuses the Once key 62793, so unlisted values are
    /// written as Once.
    /// </summary>
    public static PdfName2 MoviePlayModeToPdfName(MoviePlayMode mode)
    {
        MoviePlayMode moviePlayMode = mode;
        switch (moviePlayMode)
        {
            case MoviePlayMode.Once:
            {
                return new PdfName2(StringLookup.Get("", 62793));
            }
            case MoviePlayMode.Open:
            {
                return new PdfName2(StringLookup.Get("", 58664));
            }
            case MoviePlayMode.Palindrome:
            {
                return new PdfName2(StringLookup.Get("", 61910));
            }
            case MoviePlayMode.Repeat:
            {
                return new PdfName2(StringLookup.Get("", 63084));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 62793));
            }
        }
    }

    /// <summary>
    /// Nine line endings have keys. None and unlisted values use the default key 60776.
    /// </summary>
    public static PdfName2 LineEndingStyleToPdfName(LineEndingStyle Style)
    {
        LineEndingStyle lineEndingStyle = Style;
        switch (lineEndingStyle)
        {
            case LineEndingStyle.Butt:
            {
                return new PdfName2(StringLookup.Get("", 57585));
            }
            case LineEndingStyle.Square:
            {
                return new PdfName2(StringLookup.Get("", 58601));
            }
            case LineEndingStyle.Circle:
            {
                return new PdfName2(StringLookup.Get("", 61801));
            }
            case LineEndingStyle.Diamond:
            {
                return new PdfName2(StringLookup.Get("", 62355));
            }
            case LineEndingStyle.OpenArrow:
            {
                return new PdfName2(StringLookup.Get("", 59925));
            }
            case LineEndingStyle.ClosedArrow:
            {
                return new PdfName2(StringLookup.Get("", 59332));
            }
            case LineEndingStyle.ROpenArrow:
            {
                return new PdfName2(StringLookup.Get("", 59265));
            }
            case LineEndingStyle.RClosedArrow:
            {
                return new PdfName2(StringLookup.Get("", 62539));
            }
            case LineEndingStyle.Slash:
            {
                return new PdfName2(StringLookup.Get("", 58659));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 60776));
            }
        }
    }

    /// <summary>
    /// Ten candidates sit behind the hash switch, including an explicit None. Because None is also
    /// the fallback, text equal to that lookup and unknown text give the same result.
    /// </summary>
    public static LineEndingStyle PdfNameToLineEndingStyle(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            // The hash value 2166834857 also appears in the text-icon reader below, for Circle.
            // Each switch still confirms the match against its own lookup key.
            switch (NameHasher.Compute(a))
            {
                case 761294214u:
                {
                    if (a == StringLookup.Get("", 60651))
                    {
                        return LineEndingStyle.ClosedArrow;
                    }
                    break;
                }

                case 2166834857u:
                {
                    if (a == StringLookup.Get("", 59074))
                    {
                        return LineEndingStyle.Circle;
                    }
                    break;
                }

                case 810547195u:
                {
                    if (a == StringLookup.Get("", 57739))
                    {
                        // This explicit None case returns the same member as the fall-through at
                        // the end of the method. It only cuts the path short.
                        return LineEndingStyle.None;
                    }
                    break;
                }

                case 522201234u:
                {
                    if (a == StringLookup.Get("", 62199))
                    {
                        return LineEndingStyle.OpenArrow;
                    }
                    break;
                }

                case 2606666774u:
                {
                    if (a == StringLookup.Get("", 63237))
                    {
                        return LineEndingStyle.RClosedArrow;
                    }
                    break;
                }

                case 1507880610u:
                {
                    if (a == StringLookup.Get("", 63547))
                    {
                        return LineEndingStyle.ROpenArrow;
                    }
                    break;
                }

                case 3470711432u:
                {
                    if (a == StringLookup.Get("", 61872))
                    {
                        return LineEndingStyle.Butt;
                    }
                    break;
                }

                case 1898928778u:
                {
                    if (a == StringLookup.Get("", 63305))
                    {
                        return LineEndingStyle.Slash;
                    }
                    break;
                }

                case 3747167047u:
                {
                    if (a == StringLookup.Get("", 59982))
                    {
                        return LineEndingStyle.Diamond;
                    }
                    break;
                }

                case 4207512678u:
                {
                    if (a == StringLookup.Get("", 59529))
                    {
                        return LineEndingStyle.Square;
                    }
                    break;
                }
            }
        }
        return LineEndingStyle.None;
    }

    /// <summary>
    /// Maps the stored number to an alignment; this is the only numeric mapping besides rotation.
    /// </summary>
    public static TextAlign PdfNumberToTextAlign(PdfNumber value)
    {
        if (value != null)
        {
            // The int cast truncates toward zero, so 1.9 reads as Center and 2.5 as Right. The
            // values 0, 3 and above, negatives such as -0.5 (which truncates to 0), and a null
            // number all give Left.
            switch ((int)value.GetValue())
            {
                case 1:
                {
                    return TextAlign.Center;
                }
                case 2:
                {
                    return TextAlign.Right;
                }
            }
        }
        return TextAlign.Left;
    }

    /// <summary>
    /// Writes 0, 1 or 2. Left and unlisted values go to 0, the number the reader treats as Left.
    /// </summary>
    public static PdfNumber TextAlignToPdfNumber(TextAlign value)
    {
        TextAlign textAlign = value;
        switch (textAlign)
        {
            case TextAlign.Center:
            {
                return new PdfNumber(1d);
            }
            case TextAlign.Right:
            {
                return new PdfNumber(2d);
            }
            default:
            {
                return new PdfNumber(0d);
            }
        }
    }

    /// <summary>
    /// Chooses the colour space from the array length. One entry is gray, three are RGB, and any
    /// other non-zero length is read as four CMYK components. Each component is multiplied by 255
    /// and truncated by the byte cast.
    /// </summary>
    public static DeviceColor PdfArrayToDeviceColor(PdfArray color)
    {
        // A null or empty array returns black as an RGB colour, not as gray.
        if (color == null || color.Count == 0)
        {
            return new ColorRGB(0, 0, 0);
        }
        switch (color.Count)
        {
            case 1:
            {
                PdfNumber gray = color[0] as PdfNumber;
                // An entry that is not a PdfNumber, or a value above 1.0, returns gray 0. A value
                // of exactly 1.0 passes and gives 255.
                if (gray == null || gray.GetValue() > 1.0)
                {
                    return new ColorGray(0);
                }
                // Example: 0.25 * 255 = 63.75, which the byte cast stores as 63. A value of 0.5
                // becomes 127.
                return new ColorGray((byte)(gray.GetValue() * 255.0));
            }
            case 3:
            {
                PdfNumber red = color[0] as PdfNumber;
                PdfNumber green = color[1] as PdfNumber;
                PdfNumber blue = color[2] as PdfNumber;
                byte redByte = 0;
                byte greenByte = 0;
                byte blueByte = 0;
                // Each RGB entry that is not a PdfNumber stays at 0. The other entries are scaled
                // independently, so [1, null, 0.5] gives 255, 0, 127. This branch has no test for
                // values above 1.0.
                if (red != null)
                {
                    redByte = (byte)(red.GetValue() * 255.0);
                }
                if (green != null)
                {
                    greenByte = (byte)(green.GetValue() * 255.0);
                }
                if (blue != null)
                {
                    blueByte = (byte)(blue.GetValue() * 255.0);
                }
                return new ColorRGB(redByte, greenByte, blueByte);
            }
            // Every length other than 1 or 3 arrives here, and the branch reads indices 0 to 3.
            default:
            {
                PdfNumber cyan = color[0] as PdfNumber;
                PdfNumber magenta = color[1] as PdfNumber;
                PdfNumber yellow = color[2] as PdfNumber;
                PdfNumber black = color[3] as PdfNumber;
                byte cyanByte = 0;
                byte magentaByte = 0;
                byte yellowByte = 0;
                byte blackByte = 0;
                // Missing or non-number components stay at 0, as in the RGB branch, and present
                // ones are scaled by 255 and truncated.
                if (cyan != null)
                {
                    cyanByte = (byte)(cyan.GetValue() * 255.0);
                }
                if (magenta != null)
                {
                    magentaByte = (byte)(magenta.GetValue() * 255.0);
                }
                if (yellow != null)
                {
                    yellowByte = (byte)(yellow.GetValue() * 255.0);
                }
                if (black != null)
                {
                    blackByte = (byte)(black.GetValue() * 255.0);
                }
                return new ColorCMYK(cyanByte, magentaByte, yellowByte, blackByte);
            }
        }
    }

    /// <summary>
    /// Picks the output layout from color.Colorspace.N and divides each byte by 255, so 255 becomes
    /// 1 and 51 becomes 0.2. If N is not 1, 3 or 4, the method returns an empty array.
    /// </summary>
    public static PdfArray DeviceColorToPdfArray(DeviceColor color)
    {
        PdfArray array = new PdfArray();
        // Requires that a colour whose colour space reports one component is a ColorGray, three
        // components a ColorRGB, and four a ColorCMYK. Each case casts with as to that class
        // before reading its fields.
        switch (color.Colorspace.N)
        {
            case 1:
            {
                // The reader multiplies by 255 and truncates, so a value written here comes back
                // through PdfArrayToDeviceColor via float and double arithmetic rather than as the
                // stored byte.
                array.Add(new PdfNumber((color as ColorGray).G * 1f / 255f));
                break;
            }
            case 3:
            {
                array.Add(new PdfNumber((color as ColorRGB).R * 1f / 255f));
                array.Add(new PdfNumber((color as ColorRGB).G * 1f / 255f));
                array.Add(new PdfNumber((color as ColorRGB).B * 1f / 255f));
                break;
            }
            case 4:
            {
                array.Add(new PdfNumber((color as ColorCMYK).C * 1f / 255f));
                array.Add(new PdfNumber((color as ColorCMYK).M * 1f / 255f));
                array.Add(new PdfNumber((color as ColorCMYK).Y * 1f / 255f));
                array.Add(new PdfNumber((color as ColorCMYK).K * 1f / 255f));
                break;
            }
        }
        return array;
    }

    /// <summary>
    /// None, Outline, Push and Toggle are tested in turn. Invert has no test and covers a null name
    /// and unmatched text.
    /// </summary>
    public static PushButtonHighlightingMode PdfNameToPushButtonHighlightingMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 60007))
            {
                return PushButtonHighlightingMode.None;
            }
            if (a == StringLookup.Get("", 61770))
            {
                return PushButtonHighlightingMode.Outline;
            }
            if (a == StringLookup.Get("", 58948))
            {
                return PushButtonHighlightingMode.Push;
            }
            if (a == StringLookup.Get("", 62347))
            {
                return PushButtonHighlightingMode.Toggle;
            }
        }
        return PushButtonHighlightingMode.Invert;
    }

    /// <summary>
    /// Invert and unlisted modes share the default key 58735, which is consistent with the reader's
    /// Invert fallback.
    /// </summary>
    public static PdfName2 PushButtonHighlightingModeToPdfName(PushButtonHighlightingMode mode)
    {
        PushButtonHighlightingMode pushButtonHighlightingMode = mode;
        switch (pushButtonHighlightingMode)
        {
            case PushButtonHighlightingMode.None:
            {
                return new PdfName2(StringLookup.Get("", 62899));
            }
            case PushButtonHighlightingMode.Outline:
            {
                return new PdfName2(StringLookup.Get("", 60833));
            }
            case PushButtonHighlightingMode.Push:
            {
                return new PdfName2(StringLookup.Get("", 61659));
            }
            case PushButtonHighlightingMode.Toggle:
            {
                return new PdfName2(StringLookup.Get("", 60693));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 58735));
            }
        }
    }

    /// <summary>
    /// Dashed, Beveled, Inset and Underline are tested in turn. Solid covers a null name and
    /// unmatched text.
    /// </summary>
    public static BorderStyle PdfNameToBorderStyle(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 61026))
            {
                return BorderStyle.Dashed;
            }
            if (a == StringLookup.Get("", 60669))
            {
                return BorderStyle.Beveled;
            }
            if (a == StringLookup.Get("", 59580))
            {
                return BorderStyle.Inset;
            }
            if (a == StringLookup.Get("", 60995))
            {
                return BorderStyle.Underline;
            }
        }
        return BorderStyle.Solid;
    }

    /// <summary>
    /// Solid and unlisted styles take the default key 57770. The case order here differs from the
    /// reader's, which has no effect because each branch is a separate label.
    /// </summary>
    public static PdfName2 BorderStyleToPdfName(BorderStyle style)
    {
        BorderStyle borderStyle = style;
        switch (borderStyle)
        {
            case BorderStyle.Beveled:
            {
                return new PdfName2(StringLookup.Get("", 61839));
            }
            case BorderStyle.Dashed:
            {
                return new PdfName2(StringLookup.Get("", 61248));
            }
            case BorderStyle.Inset:
            {
                return new PdfName2(StringLookup.Get("", 60084));
            }
            case BorderStyle.Underline:
            {
                return new PdfName2(StringLookup.Get("", 60870));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 57770));
            }
        }
    }

    /// <summary>
    /// Works like the caret reader: only text equal to the key 63050 string gives Cloudy. Anything
    /// else, including a null name when the lookup is non-null, gives None.
    /// </summary>
    public static BorderEffect PdfNameToBorderEffect(PdfName2 value)
    {
        if ((value != null ? value.GetValue() : null) == StringLookup.Get("", 63050))
        {
            return BorderEffect.Cloudy;
        }
        else
        {
            return BorderEffect.None;
        }
    }

    /// <summary>
    /// Only Cloudy has a dedicated key. None and any other value write the key 59204 string.
    /// </summary>
    public static PdfName2 BorderEffectToPdfName(BorderEffect style)
    {
        if (style == BorderEffect.Cloudy)
        {
            return new PdfName2(StringLookup.Get("", 57831));
        }
        else
        {
            return new PdfName2(StringLookup.Get("", 59204));
        }
    }

    /// <summary>
    /// Three modes are tested. Invert has no test and is returned for a null name or unmatched
    /// text.
    /// </summary>
    public static LinkAnnotationHighlightingMode PdfNameToLinkHighlightingMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 59583))
            {
                return LinkAnnotationHighlightingMode.None;
            }
            if (a == StringLookup.Get("", 61324))
            {
                return LinkAnnotationHighlightingMode.Outline;
            }
            if (a == StringLookup.Get("", 58891))
            {
                return LinkAnnotationHighlightingMode.Push;
            }
        }
        return LinkAnnotationHighlightingMode.Invert;
    }

    /// <summary>
    /// Invert and unlisted modes share the default key 62136, which matches the reader's fallback.
    /// </summary>
    public static PdfName2 LinkHighlightingModeToPdfName(LinkAnnotationHighlightingMode mode)
    {
        LinkAnnotationHighlightingMode linkAnnotationHighlightingMode = mode;
        switch (linkAnnotationHighlightingMode)
        {
            case LinkAnnotationHighlightingMode.None:
            {
                return new PdfName2(StringLookup.Get("", 62226));
            }
            case LinkAnnotationHighlightingMode.Outline:
            {
                return new PdfName2(StringLookup.Get("", 59073));
            }
            case LinkAnnotationHighlightingMode.Push:
            {
                return new PdfName2(StringLookup.Get("", 62131));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 62136));
            }
        }
    }

    /// <summary>
    /// Reads text with GetText, because these inputs are PdfString values rather than names. When
    /// type is present it alone decides the result, testing six kinds in order and returning
    /// Unknown if none matches.
    /// </summary>
    public static DecodeStep ResolveByteStringKind(PdfString type, PdfString subtype)
    {
        if (type != null)
        {
            string a = type.GetText();
            if (a == StringLookup.Get("", 62771))
            {
                return DecodeStep.RC;
            }
            if (a == StringLookup.Get("", 59710))
            {
                return DecodeStep.StrikeOut;
            }
            if (a == StringLookup.Get("", 62140))
            {
                return DecodeStep.Underline;
            }
            if (a == StringLookup.Get("", 61181))
            {
                return DecodeStep.Highlight;
            }
            if (a == StringLookup.Get("", 57444))
            {
                return DecodeStep.Squiggly;
            }
            if (a == StringLookup.Get("", 59017))
            {
                return DecodeStep.Markup;
            }
            // Returning here means a non-null type never consults subtype, even when subtype would
            // have matched.
            return DecodeStep.Unknown;
        }
        // Subtype matters only when type is null. Key 61181 is the same key that type is tested
        // with for Highlight, but a matching subtype gives Markup instead.
        if (subtype != null && subtype.GetText() == StringLookup.Get("", 61181))
        {
            return DecodeStep.Markup;
        }
        return DecodeStep.Unknown;
    }

    /// <summary>
    /// Builds each PdfString from the ASCII bytes of the looked-up text, so any character outside
    /// ASCII is replaced by a question mark. Unknown and unlisted kinds use key 62235.
    /// </summary>
    public static PdfString ByteStringKindToPdfString(DecodeStep type)
    {
        DecodeStep decodeStep = type;
        switch (decodeStep)
        {
            case DecodeStep.RC:
            {
                // The false argument is passed identically in every branch, so all seven results
                // are constructed the same way and differ only in their bytes.
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 61547)), false);
            }
            case DecodeStep.StrikeOut:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 60784)), false);
            }
            case DecodeStep.Underline:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 60664)), false);
            }
            case DecodeStep.Highlight:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 60578)), false);
            }
            case DecodeStep.Squiggly:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 60883)), false);
            }
            case DecodeStep.Markup:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 61832)), false);
            }
            default:
            {
                return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringLookup.Get("", 62235)), false);
            }
        }
    }

    /// <summary>
    /// Fourteen icons sit behind the hash switch, each with an exact-string check. Note has no case
    /// and is returned for a null name, unmatched text, or a hash hit whose string differs.
    /// </summary>
    public static TextAnnotationIcon PdfNameToTextAnnotationIcon(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            // A hash that matches no label skips the switch entirely and falls to Note, the same
            // result as a label whose string check fails.
            switch (NameHasher.Compute(a))
            {
                case 1385410265u:
                {
                    if (a == StringLookup.Get("", 59503))
                    {
                        return TextAnnotationIcon.Paragraph;
                    }
                    break;
                }

                case 2585973898u:
                {
                    if (a == StringLookup.Get("", 60858))
                    {
                        return TextAnnotationIcon.RightPointer;
                    }
                    break;
                }

                case 3583141561u:
                {
                    if (a == StringLookup.Get("", 59914))
                    {
                        return TextAnnotationIcon.UpArrow;
                    }
                    break;
                }

                case 1365736337u:
                {
                    if (a == StringLookup.Get("", 62573))
                    {
                        return TextAnnotationIcon.Star;
                    }
                    break;
                }

                case 2166834857u:
                {
                    if (a == StringLookup.Get("", 63226))
                    {
                        return TextAnnotationIcon.Circle;
                    }
                    break;
                }

                case 254900552u:
                {
                    if (a == StringLookup.Get("", 60226))
                    {
                        return TextAnnotationIcon.Insert;
                    }
                    break;
                }

                case 2555355134u:
                {
                    if (a == StringLookup.Get("", 62980))
                    {
                        return TextAnnotationIcon.Comment;
                    }
                    break;
                }

                case 850645478u:
                {
                    if (a == StringLookup.Get("", 59075))
                    {
                        return TextAnnotationIcon.RightArrow;
                    }
                    break;
                }

                case 3097358362u:
                {
                    if (a == StringLookup.Get("", 63491))
                    {
                        return TextAnnotationIcon.Help;
                    }
                    break;
                }

                case 1379261253u:
                {
                    if (a == StringLookup.Get("", 57707))
                    {
                        return TextAnnotationIcon.NewParagraph;
                    }
                    break;
                }

                case 3441084684u:
                {
                    if (a == StringLookup.Get("", 62906))
                    {
                        return TextAnnotationIcon.Key;
                    }
                    break;
                }

                case 4044153898u:
                {
                    if (a == StringLookup.Get("", 61835))
                    {
                        return TextAnnotationIcon.UpLeftArrow;
                    }
                    break;
                }

                case 3059995963u:
                {
                    if (a == StringLookup.Get("", 58141))
                    {
                        return TextAnnotationIcon.Cross;
                    }
                    break;
                }

                case 1496092135u:
                {
                    if (a == StringLookup.Get("", 62815))
                    {
                        return TextAnnotationIcon.Check;
                    }
                    break;
                }
            }
        }
        return TextAnnotationIcon.Note;
    }

    /// <summary>
    /// Fourteen icons have keys. Note and unlisted values use the default key 63596, which matches
    /// the reader's Note fallback.
    /// </summary>
    public static PdfName2 TextAnnotationIconToPdfName(TextAnnotationIcon icon)
    {
        TextAnnotationIcon textAnnotationIcon = icon;
        switch (textAnnotationIcon)
        {
            case TextAnnotationIcon.Comment:
            {
                return new PdfName2(StringLookup.Get("", 60948));
            }
            case TextAnnotationIcon.Key:
            {
                return new PdfName2(StringLookup.Get("", 61559));
            }
            case TextAnnotationIcon.Help:
            {
                return new PdfName2(StringLookup.Get("", 61000));
            }
            case TextAnnotationIcon.NewParagraph:
            {
                return new PdfName2(StringLookup.Get("", 62873));
            }
            case TextAnnotationIcon.Paragraph:
            {
                return new PdfName2(StringLookup.Get("", 63521));
            }
            case TextAnnotationIcon.Insert:
            {
                return new PdfName2(StringLookup.Get("", 62643));
            }
            case TextAnnotationIcon.RightArrow:
            {
                return new PdfName2(StringLookup.Get("", 61698));
            }
            case TextAnnotationIcon.RightPointer:
            {
                return new PdfName2(StringLookup.Get("", 61927));
            }
            case TextAnnotationIcon.Star:
            {
                return new PdfName2(StringLookup.Get("", 59684));
            }
            case TextAnnotationIcon.Check:
            {
                return new PdfName2(StringLookup.Get("", 62210));
            }
            case TextAnnotationIcon.Cross:
            {
                return new PdfName2(StringLookup.Get("", 58617));
            }
            case TextAnnotationIcon.Circle:
            {
                return new PdfName2(StringLookup.Get("", 59227));
            }
            case TextAnnotationIcon.UpArrow:
            {
                return new PdfName2(StringLookup.Get("", 61072));
            }
            case TextAnnotationIcon.UpLeftArrow:
            {
                return new PdfName2(StringLookup.Get("", 61875));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 63596));
            }
        }
    }

    /// <summary>
    /// Only the reading direction exists here for zoom modes. Eight candidates sit behind the hash
    /// switch, FitPage among them. FitPage is also the fallback, so a null name and unknown text
    /// read as FitPage.
    /// </summary>
    public static ZoomMode PdfNameToZoomMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            // As in the other hashed readers, each case label admits one candidate string and the
            // equality test inside confirms it before returning.
            switch (NameHasher.Compute(a))
            {
                case 4124817612u:
                {
                    if (a == StringLookup.Get("", 62729))
                    {
                        return ZoomMode.FitHorizontal;
                    }
                    break;
                }

                case 292492236u:
                {
                    if (a == StringLookup.Get("", 61907))
                    {
                        return ZoomMode.FitPage;
                    }
                    break;
                }

                case 4292593802u:
                {
                    if (a == StringLookup.Get("", 60443))
                    {
                        return ZoomMode.FitBounding;
                    }
                    break;
                }

                case 2734502484u:
                {
                    if (a == StringLookup.Get("", 61292))
                    {
                        return ZoomMode.FitBoundingVertical;
                    }
                    break;
                }

                case 198957934u:
                {
                    if (a == StringLookup.Get("", 58683))
                    {
                        return ZoomMode.FitVertical;
                    }
                    break;
                }

                case 125566976u:
                {
                    if (a == StringLookup.Get("", 61414))
                    {
                        return ZoomMode.FitXYZ;
                    }
                    break;
                }

                case 266068410u:
                {
                    if (a == StringLookup.Get("", 59620))
                    {
                        return ZoomMode.FitRectangle;
                    }
                    break;
                }

                case 2298284390u:
                {
                    if (a == StringLookup.Get("", 61468))
                    {
                        return ZoomMode.FitBoundingHorizontal;
                    }
                    break;
                }
            }
        }
        return ZoomMode.FitPage;
    }

    /// <summary>
    /// Returns a plain string. Four intents map to lookups, and any other value returns an empty
    /// string.
    /// </summary>
    public static string RenderingIntentToString(RenderingIntentType intent)
    {
        RenderingIntentType renderingIntentType = intent;
        switch (renderingIntentType)
        {
            case RenderingIntentType.AbsoluteColorimetric:
            {
                return StringLookup.Get("", 62094);
            }
            case RenderingIntentType.RelativeColorimetric:
            {
                return StringLookup.Get("", 60805);
            }
            case RenderingIntentType.Perceptual:
            {
                return StringLookup.Get("", 60493);
            }
            case RenderingIntentType.Saturation:
            {
                return StringLookup.Get("", 57517);
            }
            default:
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Sixteen modes map to plain strings, and any other value returns an empty string. The key for
    /// Color, 63521, is the same key TextAnnotationIconToPdfName uses for Paragraph.
    /// </summary>
    public static string BlendModeToString(BlendMode mode)
    {
        BlendMode blendMode = mode;
        switch (blendMode)
        {
            case BlendMode.ColorBurn:
            {
                return StringLookup.Get("", 60786);
            }
            case BlendMode.ColorDodge:
            {
                return StringLookup.Get("", 59923);
            }
            case BlendMode.Darken:
            {
                return StringLookup.Get("", 59916);
            }
            case BlendMode.Difference:
            {
                return StringLookup.Get("", 58706);
            }
            case BlendMode.Hue:
            {
                return StringLookup.Get("", 59571);
            }
            case BlendMode.Lighten:
            {
                return StringLookup.Get("", 61790);
            }
            case BlendMode.Luminosity:
            {
                return StringLookup.Get("", 59896);
            }
            case BlendMode.Multiply:
            {
                return StringLookup.Get("", 59961);
            }
            case BlendMode.Overlay:
            {
                return StringLookup.Get("", 62779);
            }
            case BlendMode.Saturation:
            {
                return StringLookup.Get("", 63089);
            }
            case BlendMode.Screen:
            {
                return StringLookup.Get("", 62517);
            }
            case BlendMode.SoftLight:
            {
                return StringLookup.Get("", 59263);
            }
            case BlendMode.HardLight:
            {
                return StringLookup.Get("", 59469);
            }
            case BlendMode.Exclusion:
            {
                return StringLookup.Get("", 58400);
            }
            case BlendMode.Color:
            {
                return StringLookup.Get("", 63521);
            }
            case BlendMode.Normal:
            {
                return StringLookup.Get("", 62687);
            }
            default:
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Six layouts have cases. The default branch reuses the SinglePage key 60448, so unlisted
    /// layouts are written as SinglePage.
    /// </summary>
    public static PdfName2 PageLayoutToPdfName(PageLayout layout)
    {
        PageLayout pageLayout = layout;
        switch (pageLayout)
        {
            case PageLayout.SinglePage:
            {
                return new PdfName2(StringLookup.Get("", 60448));
            }
            case PageLayout.OneColumn:
            {
                return new PdfName2(StringLookup.Get("", 57936));
            }
            case PageLayout.TwoColumnLeft:
            {
                return new PdfName2(StringLookup.Get("", 61336));
            }
            case PageLayout.TwoColumnRight:
            {
                return new PdfName2(StringLookup.Get("", 59748));
            }
            case PageLayout.TwoPageLeft:
            {
                return new PdfName2(StringLookup.Get("", 61455));
            }
            case PageLayout.TwoPageRight:
            {
                return new PdfName2(StringLookup.Get("", 58675));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 60448));
            }
        }
    }

    /// <summary>
    /// Six layouts are tested in order. SinglePage is the fallback for a null name or unmatched
    /// text, which agrees with the writer's default branch.
    /// </summary>
    public static PageLayout PdfNameToPageLayout(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 58177))
            {
                return PageLayout.SinglePage;
            }
            if (a == StringLookup.Get("", 58376))
            {
                return PageLayout.OneColumn;
            }
            if (a == StringLookup.Get("", 61010))
            {
                return PageLayout.TwoColumnLeft;
            }
            if (a == StringLookup.Get("", 57805))
            {
                return PageLayout.TwoColumnRight;
            }
            if (a == StringLookup.Get("", 58569))
            {
                return PageLayout.TwoPageLeft;
            }
            if (a == StringLookup.Get("", 60676))
            {
                return PageLayout.TwoPageRight;
            }
        }
        return PageLayout.SinglePage;
    }

    /// <summary>
    /// Six modes have cases. The default branch reuses the None key 57860, so unlisted modes are
    /// written as None.
    /// </summary>
    public static PdfName2 PageModeToPdfName(PageMode mode)
    {
        PageMode pageMode = mode;
        switch (pageMode)
        {
            case PageMode.None:
            {
                return new PdfName2(StringLookup.Get("", 57860));
            }
            case PageMode.Outlines:
            {
                return new PdfName2(StringLookup.Get("", 58447));
            }
            case PageMode.Thumbnail:
            {
                return new PdfName2(StringLookup.Get("", 61325));
            }
            case PageMode.FullScreen:
            {
                return new PdfName2(StringLookup.Get("", 57608));
            }
            case PageMode.OptionalContent:
            {
                return new PdfName2(StringLookup.Get("", 61932));
            }
            case PageMode.Attachment:
            {
                return new PdfName2(StringLookup.Get("", 60477));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 57860));
            }
        }
    }

    /// <summary>
    /// None is both the first test and the fallback, so the None string, a null name and unmatched
    /// text all read as None.
    /// </summary>
    public static PageMode PdfNameToPageMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 63637))
            {
                return PageMode.None;
            }
            if (a == StringLookup.Get("", 62986))
            {
                return PageMode.Outlines;
            }
            if (a == StringLookup.Get("", 62258))
            {
                return PageMode.Thumbnail;
            }
            if (a == StringLookup.Get("", 60431))
            {
                return PageMode.FullScreen;
            }
            if (a == StringLookup.Get("", 58544))
            {
                return PageMode.OptionalContent;
            }
            if (a == StringLookup.Get("", 59624))
            {
                return PageMode.Attachment;
            }
        }
        return PageMode.None;
    }

    /// <summary>
    /// Three modes have keys. None and unlisted values use the default key 57631.
    /// </summary>
    public static PdfName2 FullScreenPageModeToPdfName(FullScreenPageMode fspm)
    {
        FullScreenPageMode fullScreenPageMode = fspm;
        switch (fullScreenPageMode)
        {
            case FullScreenPageMode.OptionalContent:
            {
                return new PdfName2(StringLookup.Get("", 62342));
            }
            case FullScreenPageMode.Outlines:
            {
                return new PdfName2(StringLookup.Get("", 63469));
            }
            case FullScreenPageMode.Thumbnail:
            {
                return new PdfName2(StringLookup.Get("", 63516));
            }
            default:
            {
                return new PdfName2(StringLookup.Get("", 57631));
            }
        }
    }

    /// <summary>
    /// Outlines, Thumbnail and OptionalContent are tested in turn. None has no test and is the
    /// fallback.
    /// </summary>
    public static FullScreenPageMode PdfNameToFullScreenPageMode(PdfName2 value)
    {
        if (value != null)
        {
            string a = value.GetValue();
            if (a == StringLookup.Get("", 58614))
            {
                return FullScreenPageMode.Outlines;
            }
            if (a == StringLookup.Get("", 62271))
            {
                return FullScreenPageMode.Thumbnail;
            }
            if (a == StringLookup.Get("", 59514))
            {
                return FullScreenPageMode.OptionalContent;
            }
        }
        return FullScreenPageMode.None;
    }

    /// <summary>
    /// Only RightToLeft has a dedicated key. LeftToRight and any other value write the key 60323
    /// string.
    /// </summary>
    public static PdfName2 DirectionToPdfName(Direction embeddedFontReadingDirection)
    {
        if (embeddedFontReadingDirection == Direction.RightToLeft)
        {
            return new PdfName2(StringLookup.Get("", 57439));
        }
        else
        {
            return new PdfName2(StringLookup.Get("", 60323));
        }
    }

    /// <summary>
    /// Only text equal to the key 63524 string gives RightToLeft. A null name and any other text
    /// give LeftToRight.
    /// </summary>
    public static Direction PdfNameToDirection(PdfName2 value)
    {
        if ((value != null ? value.GetValue() : null) == StringLookup.Get("", 63524))
        {
            return Direction.RightToLeft;
        }
        else
        {
            return Direction.LeftToRight;
        }
    }

    /// <summary>
    /// Writes 90, 180 or 270 for the three rotated members. Rotate0 and unlisted values write 0.
    /// </summary>
    public static PdfNumber RotationAngleToPdfNumber(RotationAngle angle)
    {
        RotationAngle rotationAngle = angle;
        switch (rotationAngle)
        {
            case RotationAngle.Rotate90:
            {
                return new PdfNumber(90d);
            }
            case RotationAngle.Rotate180:
            {
                return new PdfNumber(180d);
            }
            case RotationAngle.Rotate270:
            {
                return new PdfNumber(270d);
            }
            default:
            {
                return new PdfNumber(0d);
            }
        }
    }

    /// <summary>
    /// Normalises the angle with a remainder by 360, which in C# keeps the sign of the dividend, so
    /// both positive and negative forms are tested. For example, 450 gives 90 and Rotate90, -90
    /// stays -90 and gives Rotate270, and 540 gives 180. Angles that are not multiples of 90, such
    /// as 45, and a null number give Rotate0.
    /// </summary>
    public static RotationAngle PdfNumberToRotationAngle(PdfNumber number)
    {
        if (number != null)
        {
            // The cast happens before the remainder, so 90.9 becomes 90 and still reads as
            // Rotate90, while 89.9 becomes 89 and reads as Rotate0.
            int degrees = (int)number.GetValue() % 360;
            if (degrees == 90 || degrees == -270)
            {
                return RotationAngle.Rotate90;
            }
            if (degrees == 180 || degrees == -180)
            {
                return RotationAngle.Rotate180;
            }
            if (degrees == 270 || degrees == -90)
            {
                return RotationAngle.Rotate270;
            }
        }
        return RotationAngle.Rotate0;
    }
}
