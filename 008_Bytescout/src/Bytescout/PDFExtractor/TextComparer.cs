/*
 * Compares two documents page by page as extracted text and reports how much the text differs.
 * Each public Compare overload checks registration and its inputs, then hands two loaded
 * extractors to the extractor-based overload. That overload pulls each page's text, builds a
 * side-by-side and an inline DiffPlex model for the page, sums the changed-line counts and
 * averages a per-page change percentage. The two lists of page models are shared state: each
 * comparison resets them, and the HTML report, the text report and GetChanges then read whatever
 * the latest comparison left there. Calling a report method before any comparison yields only the
 * empty frame or nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using DiffPlex;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using DiffChangeType = DiffPlex.DiffBuilder.Model.ChangeType;
using DiffLine = DiffPlex.DiffBuilder.Model.DiffPiece;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Component class for comparing two files
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TextComparer : ComparerBase
    {
        /// <summary>
        /// Types of comparison changes
        /// </summary>
        [FlagsAttribute]
        public enum ChangeType
        {
            /// <summary>
            /// Each value is a distinct bit, so callers of GetChanges can OR several together to
            /// pick which kinds of line to return.
            /// </summary>
            Unchanged = 0x1,
            Deleted = 0x2,
            Inserted = 0x4,
            Modified = 0x8,
            /// <summary>
            /// 0xF is the OR of the four single-bit values above, so it selects every kind of line.
            /// </summary>
            All = 0xF,
        }

        /// <summary>
        /// Represents a change
        /// </summary>
        public class DiffPiece
        {
            /// <summary>
            /// Page number
            /// </summary>
            public int PageIndex { get; set; }

            /// <summary>
            /// Line number
            /// </summary>
            public int LineIndex { get; set; }

            /// <summary>
            /// Text
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// Change type
            /// </summary>
            public ChangeType ChangeType { get; set; }

            /// <summary>
            /// Holds one line from the inline diff: the zero-based page it came from, its DiffPlex
            /// position or -1 when it has none, its text, and its kind mapped onto this class's
            /// ChangeType.
            /// </summary>
            public DiffPiece(int pageIndex, int lineIndex, string text, ChangeType changeType)
            {
                PageIndex = pageIndex;
                LineIndex = lineIndex;
                Text = text;
                ChangeType = changeType;
            }
        }

        /// <summary>
        /// One side-by-side model per compared page, keyed by zero-based page index in page order;
        /// the change counts come from it and the HTML report renders it.
        /// </summary>
        private List<KeyValuePair<int, SideBySideDiffModel>> _diffs;
        /// <summary>
        /// One inline model per compared page, kept in the same order as _diffs; the text report
        /// and GetChanges read it.
        /// </summary>
        private List<KeyValuePair<int, DiffPaneModel>> _lineDiffs;
        /// <summary>
        /// Created once per comparer; the registration properties read and write through it, and
        /// each comparison adds its page count to it.
        /// </summary>
        private readonly DocumentFinisher _license = new DocumentFinisher();

        internal DocumentFinisher License
        {
            get { return _license; }
        }

        /// <summary>
        /// Occurs when document is password protected
        /// </summary>
        public new event PasswordEventHandler PasswordRequired;

        /// <summary>
        /// Gets or sets a registration name
        /// </summary>
        public string RegistrationName
        {
            // Passes straight through to the licence object, so the value is shared with the
            // extractors that the file and stream overloads create.
            get { return License.RegistrationName; }
            set { License.RegistrationName = value; }
        }

        /// <summary>
        /// Gets or sets a registration key
        /// </summary>
        public string RegistrationKey
        {
            get { return License.RegistrationKey; }
            set { License.RegistrationKey = value; }
        }

        /// <summary>
        /// Gets or sets whether the loaded documents check permissions.
        /// Default value is true
        /// </summary>
        public bool CheckPermissions { get; set; } = true;

        public string FirstFileName { get; private set; }

        public string SecondFileName { get; private set; }

        /// <summary>
        /// The average of the per-page percentages, capped at 100; a single page can score above
        /// 100 before averaging.
        /// </summary>
        public decimal ChangedInPercents { get; private set; }

        /// <summary>
        /// True only when the last comparison counted no modified, inserted or deleted lines;
        /// before any comparison all three counts are zero, so this is also true.
        /// </summary>
        public bool AreEqual
        {
            get
            {
                return LinesChangedCount == 0
                       && LinesAddedCount == 0
                       && LinesRemovedCount == 0;
            }
        }

        public int LinesAddedCount { get; private set; }

        public int LinesRemovedCount { get; private set; }

        public int LinesChangedCount { get; private set; }

        public long TimeSpent { get; private set; }

        public TextComparer()
            : base()
        {
            // Starts with empty diff lists and zeroed counts, so the report methods and GetChanges
            // can run before any comparison without hitting null lists.
            InitDefaultValues();
        }

        public TextComparer(string registrationName, string registrationKey)
            : this()
        {
            RegistrationName = registrationName;
            RegistrationKey = registrationKey;
        }

        /// <summary>
        /// Clears every result of a previous comparison; Compare calls it before filling new
        /// results, so reports never mix pages from two runs.
        /// </summary>
        private void InitDefaultValues()
        {
            FirstFileName = null;
            SecondFileName = null;

            _diffs = new List<KeyValuePair<int, SideBySideDiffModel>>();
            _lineDiffs = new List<KeyValuePair<int, DiffPaneModel>>();

            LinesRemovedCount = 0;
            LinesAddedCount = 0;
            LinesChangedCount = 0;
            ChangedInPercents = decimal.Zero;

            // TimeSpent is only ever assigned zero in this class.
            TimeSpent = 0;
        }

        public decimal Compare(string firstFilePath, string secondFilePath)
        {
            // A start of 0 and an end of -1 mean the whole document; the negative end is later
            // replaced by the first document's last page index.
            return Compare(firstFilePath, secondFilePath, 0, -1);
        }

        public decimal Compare(string firstFilePath, string secondFilePath, int startPage, int endPage)
        {
            // Registration is checked before any file is touched, so an unregistered comparer
            // fails without opening either path.
            if (License.RequiresRegistration && !License.IsRegistered)
            {
                throw new PDFExtractorException("Either this type requires registration keys or the keys that you're trying to use are wrong.");
            }

            // An empty path and a path that does not exist are rejected alike; only the first bad
            // argument is reported, the first path being checked before the second.
            if (string.IsNullOrEmpty(firstFilePath) || !File.Exists(firstFilePath))
            {
                throw new ArgumentException("Can't open one of files", "firstFilePath");
            }
            else if (string.IsNullOrEmpty(secondFilePath) || !File.Exists(secondFilePath))
            {
                throw new ArgumentException("Can't open one of files", "secondFilePath");
            }

            // Only the file name part is kept, for labelling the report headers.
            FirstFileName = Path.GetFileName(firstFilePath);
            SecondFileName = Path.GetFileName(secondFilePath);

            // Both extractors reuse this comparer's registration values and are disposed when the
            // comparison ends, so the diff models stored by it must not depend on them afterwards.
            using (var firstDocument = new TextExtractor(RegistrationName, RegistrationKey))
            using (var secondDocument = new TextExtractor(RegistrationName, RegistrationKey))
            {
                // The permission setting is copied onto each extractor before its document is
                // loaded.
                firstDocument.CheckPermissions = this.CheckPermissions;
                secondDocument.CheckPermissions = this.CheckPermissions;

                firstDocument.LoadDocumentFromFile(firstFilePath);
                secondDocument.LoadDocumentFromFile(secondFilePath);

                // The extractor overload below resets the stored names, so the labels shown in
                // reports come from the loaded documents rather than the names set above.
                return Compare(firstDocument, secondDocument, startPage, endPage);
            }
        }

        [ComVisible(false)]
        public decimal Compare(Stream firstFileStream, Stream secondFileStream)
        {
            return Compare(firstFileStream, secondFileStream, 0, -1);
        }

        /// <summary>
        /// Hidden from COM, which sees only the path and extractor overloads.
        /// </summary>
        [ComVisible(false)]
        public decimal Compare(Stream firstFileStream, Stream secondFileStream, int startPage, int endPage)
        {
            if (License.RequiresRegistration && !License.IsRegistered)
            {
                throw new PDFExtractorException("Either this type requires registration keys or the keys that you're trying to use are wrong.");
            }
            // A null stream is rejected, and the argument name reported is that of the first null
            // stream.
            if (firstFileStream == null || secondFileStream == null)
            {
                throw new ArgumentException("Stream can't be null", firstFileStream == null ? "firstFileStream" : "secondFileStream");
            }

            // Placeholder labels for stream input; the extractor overload resets them before the
            // reports are built.
            FirstFileName = "Stream 1";
            SecondFileName = "Stream 2";

            using (var firstDocument = new TextExtractor(RegistrationName, RegistrationKey))
            using (var secondDocument = new TextExtractor(RegistrationName, RegistrationKey))
            {
                firstDocument.CheckPermissions = this.CheckPermissions;
                secondDocument.CheckPermissions = this.CheckPermissions;

                // The streams are read by the extractors but not closed here; the caller still
                // owns them.
                firstDocument.LoadDocumentFromStream(firstFileStream);
                secondDocument.LoadDocumentFromStream(secondFileStream);

                return Compare(firstDocument, secondDocument, startPage, endPage);
            }
        }

        public decimal Compare(BaseTextExtractor firstDocument, BaseTextExtractor secondDocument)
        {
            return Compare(firstDocument, secondDocument, 0, -1);
        }

        /// <summary>
        /// The page range is zero-based and inclusive at both ends and applies to the first
        /// document; second-document pages outside its own page count are compared as empty text.
        /// </summary>
        public decimal Compare(BaseTextExtractor firstDocument, BaseTextExtractor secondDocument, int startPage, int endPage)
        {
            if (License.RequiresRegistration && !License.IsRegistered)
            {
                throw new PDFExtractorException("Either this type requires registration keys or the keys that you're trying to use are wrong.");
            }

            // Null documents raise an ArgumentException with no message or parameter name.
            if (firstDocument == null) { throw new ArgumentException(); }
            if (secondDocument == null) { throw new ArgumentException(); }

            Type firstType = firstDocument.GetType();
            Type secondType = secondDocument.GetType();

            // Exact runtime types are compared, so two different extractor kinds, or a subclass
            // against its base, are refused even if both produce text.
            if (firstType != secondType)
            {
                throw new PDFExtractorException("First and second documents must have the same type.");
            }
            // Only the five extractor types handled by GetTextFromDocument are accepted, which
            // keeps that method's final throw from being reached here.
            if (firstType != typeof(TextExtractor)
                && firstType != typeof(CSVExtractor)
                && firstType != typeof(XMLExtractor)
                && firstType != typeof(JSONExtractor)
                && firstType != typeof(XFDFExtractor))
            {
                throw new PDFExtractorException("Text Comparer can only work with documents, extracted in text. Provided document type: " + firstType.Name);
            }
            if (secondType != typeof(TextExtractor)
                && secondType != typeof(CSVExtractor)
                && secondType != typeof(XMLExtractor)
                && secondType != typeof(JSONExtractor)
                && secondType != typeof(XFDFExtractor))
            {
                throw new PDFExtractorException("Text Comparer can only work with documents, extracted in text. Provided document type: " + secondType.Name);
            }

            // Any negative end page means the last page of the first document: with 5 pages,
            // endPage becomes 4 and the loop compares pages 0 to 4.
            if (endPage < 0)
            {
                endPage = firstDocument.GetPageCount() - 1;
            }
            // Checked after the end page is resolved, so a start page past the last page (say 7
            // with endPage resolved to 4) is rejected here.
            if (endPage < startPage)
            {
                throw new ArgumentException("End page must be equal or greater than the start one.");
            }

            // Clears results and file names from a previous run before the loop adds new page
            // entries.
            InitDefaultValues();

            // After the reset above the name is always empty, so it is taken from the loaded
            // document's file name, with a fixed fallback when that is empty too.
            if (string.IsNullOrEmpty(this.FirstFileName))
            {
                this.FirstFileName = firstDocument.Document.filename;
            }
            if (string.IsNullOrEmpty(this.FirstFileName))
            {
                this.FirstFileName = "First document";
            }
            if (string.IsNullOrEmpty(this.SecondFileName))
            {
                this.SecondFileName = secondDocument.Document.filename;
            }
            if (string.IsNullOrEmpty(this.SecondFileName))
            {
                this.SecondFileName = "Second document";
            }

            // Sum of per-page percentages, divided by the page count after the loop.
            decimal percents = 0m;

            int totalLinesRemoved = 0, totalLinesAdded = 0, totalLinesChanged = 0;

            for (int i = startPage; i <= endPage; i++)
            {
                int linesRemoved, linesAdded, linesChanged;

                // When the first document has more pages than the second, each missing second page
                // is diffed against an empty string, so all of its old lines count as changes.
                percents += this.Compare(GetTextFromDocument(firstDocument, i), i < secondDocument.GetPageCount() ? GetTextFromDocument(secondDocument, i) : string.Empty, out SideBySideDiffModel pageDiff, out DiffPaneModel lineDiff, out linesRemoved, out linesAdded, out linesChanged);

                // Both models are stored under the same page index in the same order, which lets
                // the reports walk either list page by page.
                _diffs.Add(new KeyValuePair<int, SideBySideDiffModel>(i, pageDiff));
                _lineDiffs.Add(new KeyValuePair<int, DiffPaneModel>(i, lineDiff));

                totalLinesRemoved += linesRemoved;
                totalLinesAdded += linesAdded;
                totalLinesChanged += linesChanged;
            }

            LinesRemovedCount = totalLinesRemoved;
            LinesAddedCount = totalLinesAdded;
            LinesChangedCount = totalLinesChanged;
            // Averages over the number of pages compared, then caps at 100: pages scoring 50, 0
            // and 130 give 180 / 3 = 60, while 100, 250 and 0 give 116.67, reported as 100.
            ChangedInPercents = Math.Min(percents / (endPage - startPage + 1), 100);

            // The licence is charged for every page in the range, including pages the second
            // document lacks.
            License.AddProcessedPages(endPage - startPage + 1);
            License.AddProcessedBytes(0L);

            return this.ChangedInPercents;
        }

        /// <summary>
        /// Picks the per-page text call that matches the extractor kind, so CSV, XML, JSON and XFDF
        /// output are diffed as text just like plain text.
        /// </summary>
        private string GetTextFromDocument(BaseExtractor document, int index)
        {
            if (document is TextExtractor) { return ((TextExtractor)document).GetTextFromPage(index); }
            if (document is CSVExtractor) { return ((CSVExtractor)document).GetCSVFromPage(index); }
            if (document is XMLExtractor) { return ((XMLExtractor)document).GetXMLFromPage(index); }
            if (document is JSONExtractor) { return ((JSONExtractor)document).GetJSONData(index); }
            // The XFDF call takes a page range, so passing the same index twice yields a single
            // page.
            if (document is XFDFExtractor) { return ((XFDFExtractor)document).GetXFDF(index, index); }

            throw new PDFExtractorException("Can not extract text. Type " + document.GetType().Name + " can only be opened.");
        }

        /// <summary>
        /// Diffs one page's text two ways: the side-by-side model feeds the counts and the HTML
        /// report, the inline model feeds the text report and GetChanges.
        /// </summary>
        private decimal Compare(string firstText, string secondText, out SideBySideDiffModel pageDiff, out DiffPaneModel lineDiff, out int linesRemoved, out int linesAdded, out int linesChanged)
        {
            var sideBySideDiffer = new SideBySideDiffBuilder(new Differ());
            pageDiff = sideBySideDiffer.BuildDiffModel(firstText, secondText);

            var lineDiffer = new InlineDiffBuilder(new Differ());
            lineDiff = lineDiffer.BuildDiffModel(firstText, secondText);

            // Each count adds up matching lines in both panes of the side-by-side model, so a line
            // type that appears in both panes counts once per pane.
            int removedCount = pageDiff.OldText.Lines.Count(o => o.Type == DiffChangeType.Deleted)
                               + pageDiff.NewText.Lines.Count(o => o.Type == DiffChangeType.Deleted);
            linesRemoved = removedCount;

            int addedCount = pageDiff.OldText.Lines.Count(o => o.Type == DiffChangeType.Inserted)
                               + pageDiff.NewText.Lines.Count(o => o.Type == DiffChangeType.Inserted);
            linesAdded = addedCount;

            int modifiedCount = pageDiff.OldText.Lines.Count(o => o.Type == DiffChangeType.Modified)
                                + pageDiff.NewText.Lines.Count(o => o.Type == DiffChangeType.Modified);
            linesChanged = modifiedCount;

            // When the old pane has no lines the page counts as fully changed, which also keeps
            // the division below from using a zero divisor.
            if (pageDiff.OldText.Lines.Count == 0)
            {
                return 100m;
            }

            // The score is changed lines over old-pane lines: 1 deleted, 2 inserted and 1 modified
            // line against an 8-line old pane give (1 + 2 + 1) * 100 / 8 = 50; insertions can push
            // it past 100.
            return ((decimal)removedCount + addedCount + modifiedCount) * 100m / pageDiff.OldText.Lines.Count;
        }

        /// <summary>
        /// Builds a standalone HTML page with inline CSS, then one two-pane block per stored page,
        /// first document on the left and second on the right.
        /// </summary>
        private string GenerateHtmlReport()
        {
            #region template

            StringBuilder template = new StringBuilder();
            // The CSS class names here, such as InsertedLine or DeletedCharacter, must match the
            // names built from DiffPlex change types in the two helpers below, or the row colours
            // are lost.
            template.AppendLine("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<style type=\"text/css\">\r\n.mainContent {\r\n    margin: 20px 0 0 !important;\r\n}\r\nbody {\r\n    font-family: \"Segoe UI\", \"Microsoft Sans Serif\", Arial, Geneva, sans-serif;\r\n    font-size: 0.8em;\r\n}\r\n.formField {\r\n    padding: 15px;\r\n}\r\n.newTextInput, .oldTextInput {\r\n    float: left;\r\n}\r\n.diffBar {\r\n    width: 3.0%;\r\n    height: 100%;\r\n    float: left;\r\n    position: relative;\r\n    background: #dddddd;\r\n}\r\n.diffBarLineLeft, .diffBarLineRight {\r\n    width: 50%;\r\n    float: left;\r\n    height: 0;\r\n    cursor: pointer;\r\n}\r\n.inView {\r\n    background-image: url(../Content/InView.png);\r\n    background-repeat: repeat;\r\n}\r\n.activeBar {\r\n    position: absolute;\r\n    top: 0px;\r\n    background-color: #6699ff;\r\n    opacity: 0.5;\r\n    filter: alpha(opacity=50);\r\n}\r\n.diffBox {\r\n    margin-left: auto;\r\n    margin-right: auto;\r\n    border: 2px solid black;\r\n}\r\n.leftPane, .rightPane {\r\n    float: left;\r\n    width: 50%;\r\n}\r\n.diffHeader {\r\n    font-weight: bold;\r\n    padding: 2px 0 2px 10px;\r\n    background-color: #fff;\r\n    text-align: center;\r\n}\r\n.diffPane {\r\n    margin-right: 0;\r\n    padding: 0;\r\n    overflow: auto;\r\n    font-family: \"Courier New\";\r\n    font-size: 1em;\r\n}\r\n.diffTable {\r\n    width:100%;\r\n    height: 100%;\r\n}\r\n.line {\r\n    padding-left: 0.2em;\r\n    white-space: nowrap;\r\n    width: 100%;\r\n}\r\n.lineNumber {\r\n    padding: 0 0.3em;\r\n    background-color: #fff;\r\n    text-align: right;\r\n}\r\n.InsertedLine {\r\n    background-color: #ffff00;\r\n}\r\n.ModifiedLine {\r\n    background-color: #ddddff;\r\n}\r\n.DeletedLine {\r\n    background-color: #ffc864;\r\n}\r\n.UnchangedLine {\r\n    background-color: #ffffff;\r\n}\r\n.ImaginaryLine {\r\n    background-color: #c8c8c8;\r\n}\r\n.InsertedCharacter {\r\n    background-color: #ffff96;\r\n}\r\n.DeletedCharacter {\r\n    background-color: #c86464;\r\n}\r\n.clear {\r\n    clear: both;\r\n}\r\n.diffTable{\r\n    font-size: 1em;\r\n}\r\n.diffTable tr {\r\n    vertical-align: top;\r\n    height: 16px;\r\n} \r\n</style>\r\n</head>\r\n<body>\r\n    <div>\r\n        <div id=\"mainContentArea\" class=\"mainContent\">\r\n            <div id=\"diffArea\" class=\"diffContainer\">");

            template.AppendLine("	<div class=\"diffBox\">");

            template.AppendLine("		<div class=\"diffHeader\">");
            template.AppendLine("			<div class=\"leftPane\">");
            template.AppendLine("				</div>");
            template.AppendLine("			<div class=\"rightPane\">");
            template.AppendLine("				</div>");
            template.AppendLine("		</div>");

            // Walks the side-by-side models in comparison order; with no prior comparison the list
            // is empty and only the header and frame are written.
            foreach (KeyValuePair<int, SideBySideDiffModel> pageDiff in _diffs)
            {
                int pageNumber = pageDiff.Key;

                string firstText = GenerateTextFromBlock(pageDiff.Value.OldText.Lines);
                string secondText = GenerateTextFromBlock(pageDiff.Value.NewText.Lines);

                template.AppendLine("<div class=\"diffContainer\">");
                template.AppendLine("	<div class=\"leftPane\">");
                // File names are HTML-encoded since they come from outside; the page label is
                // one-based, so stored index 0 appears as p.1.
                template.AppendLine("		<div class=\"diffHeader\">" + HttpUtility.HtmlEncode(FirstFileName) + " p." + (pageNumber + 1) + "</div>");
                template.AppendLine("		<div class=\"diffPane\">");
                template.AppendLine("			<table class=\"diffTable\" cellpadding=\"0\" cellspacing=\"0\">" + firstText + "</table>");
                template.AppendLine("</div>");
                template.AppendLine("</div>");
                template.AppendLine("	<div class=\"rightPane\">");
                template.AppendLine("		<div class=\"diffHeader\">" + HttpUtility.HtmlEncode(SecondFileName) + " p." + (pageNumber + 1) + "</div>");
                template.AppendLine("		<div class=\"diffPane\">");
                template.AppendLine("			<table class=\"diffTable\" cellpadding=\"0\" cellspacing=\"0\">" + secondText + "</table>");
                template.AppendLine("</div>");
                template.AppendLine("</div>");
                template.AppendLine("	<div class=\"clear\"></div>");
                template.AppendLine("</div>");
            }

            template.AppendLine("</div>");
            template.AppendLine("			</div>\r\n        </div>\r\n    </div>");
            template.AppendLine("</body>\r\n</html>");

            #endregion template

            return template.ToString();
        }

        /// <summary>
        /// Turns one pane's lines into table rows: a line-number cell and a text cell whose class
        /// is the change type name plus Line.
        /// </summary>
        private string GenerateTextFromBlock(List<DiffLine> blocks)
        {
            string result = "";

            foreach (var block in blocks)
            {
                // Lines with no position, such as padding lines in a pane, get a non-breaking
                // space so the number column keeps its width.
                string lineNumber = block.Position.HasValue ? block.Position.ToString() : "&nbsp;";
                string changeType = block.Type.ToString() + "Line";

                string text = GenerateTextFromLine(block);

                // Rows are built by string concatenation, so this is linear per append and grows
                // with the page's line count.
                result += "<tr><td class=\"lineNumber\">" + lineNumber +
                            "</td><td class=\"line " + changeType + "\">" + text +
                            "</td></tr>";
            }

            return result;
        }

        /// <summary>
        /// Returns the cell content for one line; empty or null text yields an empty cell.
        /// </summary>
        private string GenerateTextFromLine(DiffLine line)
        {
            string result = "";

            if (!String.IsNullOrEmpty(line.Text))
            {
                if (line.Type == DiffChangeType.Deleted || line.Type == DiffChangeType.Inserted || line.Type == DiffChangeType.Unchanged)
                {
                    // Whole-line types are encoded first and then have spaces turned into
                    // non-breaking spaces, so the entity text added by encoding is not altered;
                    // tabs become four plain spaces.
                    result += HttpUtility.HtmlEncode(line.Text).Replace(" ", "&nbsp;").Replace("\t", "    ");
                }
                else if (line.Type == DiffChangeType.Modified)
                {
                    // Modified lines are rendered from their character-level sub-pieces, each
                    // wrapped in a span whose class is the sub-piece type plus Character.
                    foreach (var section in line.SubPieces)
                    {
                        // Imaginary sub-pieces carry no real text, so they are skipped.
                        if (section.Type != DiffChangeType.Imaginary)
                        {
                            result += "<span class=\"" + section.Type.ToString() + "Character\">" + HttpUtility.HtmlEncode(section.Text).Replace(" ", "&nbsp;") + "</span>";
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the report for the last comparison to the given path, replacing any existing
        /// file; it returns true whenever no exception is thrown.
        /// </summary>
        public bool GenerateHtmlReport(string filePath)
        {
            string htmlReport = this.GenerateHtmlReport();

            File.WriteAllText(filePath, htmlReport);

            return true;
        }

        [ComVisible(false)]
        public bool GenerateHtmlReport(Stream stream)
        {
            string htmlReport = this.GenerateHtmlReport();
            // Encoded as UTF-8 bytes with no byte-order mark; the stream is flushed but left open
            // for the caller.
            var htmlReportBytes = Encoding.UTF8.GetBytes(htmlReport);

            stream.Write(htmlReportBytes, 0, htmlReportBytes.Length);
            stream.Flush();

            return true;
        }

        /// <summary>
        /// Builds a plain diff listing from the inline models: each line is prefixed with "+ " for
        /// inserted, "- " for deleted and two spaces for any other type.
        /// </summary>
        private string GenerateTextReport()
        {
            var sb = new StringBuilder();

            foreach (var diff in _lineDiffs)
            {
                foreach (var line in diff.Value.Lines)
                {
                    switch (line.Type)
                    {
                        case DiffChangeType.Inserted:
                            sb.Append("+ ");
                            break;

                        case DiffChangeType.Deleted:
                            sb.Append("- ");
                            break;

                        default:
                            sb.Append("  ");
                            break;
                    }

                    sb.AppendLine(line.Text);
                }

                // A blank line separates the pages, though no page number is written.
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the plain text report to the given path, replacing any existing file; it returns
        /// true whenever no exception is thrown.
        /// </summary>
        public bool GenerateTextReport(string filePath)
        {
            string htmlReport = this.GenerateTextReport();

            File.WriteAllText(filePath, htmlReport);

            return true;
        }

        [ComVisible(false)]
        public bool GenerateTextReport(Stream stream)
        {
            string textReport = this.GenerateTextReport();
            // Encoded as UTF-8 without a byte-order mark; the stream is flushed but not closed.
            var htmlReportBytes = Encoding.UTF8.GetBytes(textReport);

            stream.Write(htmlReportBytes, 0, htmlReportBytes.Length);
            stream.Flush();

            return true;
        }

        /// <summary>
        /// Returns the lines of the last comparison whose kind is selected by the flags: passing
        /// Deleted | Inserted returns only those two kinds, and All returns every kind handled by
        /// the switch.
        /// </summary>
        [ComVisible(false)]
        public List<DiffPiece> GetChanges(ChangeType changesTypesToInclude)
        {
            List<DiffPiece> result = new List<DiffPiece>();

            foreach (var diff in _lineDiffs)
            {
                int pageIndex = diff.Key;

                foreach (var line in diff.Value.Lines)
                {
                    // Lines without a DiffPlex position, such as deleted lines in the inline
                    // model, get -1.
                    int lineIndex = line.Position ?? -1;

                    // DiffPlex types not listed here, such as Imaginary, fall through the switch
                    // and are never returned.
                    switch (line.Type)
                    {
                        case DiffChangeType.Unchanged:
                            // A non-zero bitwise AND means the caller's flags include this kind; a
                            // flags value of 0 therefore returns an empty list.
                            if ((changesTypesToInclude & ChangeType.Unchanged) > 0)
                            {
                                result.Add(new DiffPiece(pageIndex, lineIndex, line.Text, ChangeType.Unchanged));
                            }
                            break;

                        case DiffChangeType.Deleted:
                            if ((changesTypesToInclude & ChangeType.Deleted) > 0)
                            {
                                result.Add(new DiffPiece(pageIndex, lineIndex, line.Text, ChangeType.Deleted));
                            }
                            break;

                        case DiffChangeType.Inserted:
                            if ((changesTypesToInclude & ChangeType.Inserted) > 0)
                            {
                                result.Add(new DiffPiece(pageIndex, lineIndex, line.Text, ChangeType.Inserted));
                            }
                            break;

                        case DiffChangeType.Modified:
                            if ((changesTypesToInclude & ChangeType.Modified) > 0)
                            {
                                result.Add(new DiffPiece(pageIndex, lineIndex, line.Text, ChangeType.Modified));
                            }
                            break;
                    }
                }
            }

            return result;
        }
    }
}
