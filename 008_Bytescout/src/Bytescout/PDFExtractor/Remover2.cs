using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Provides methods for removing text, objects, images from the PDF document
    /// Can be used in scripting environment (i.e. Visual Basic for Applications)
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Remover2 : IBaseExtractor, IDisposable, IRemover2
    {
        /// <summary>
        /// To find/locate text we'll use TextExtractor
        /// </summary>
        readonly TextExtractor _te;

        ComHelpers IBaseExtractor.ComHelpers => null;
        event BaseExtractor.ProgressEventHandler IBaseExtractor.ProgressChanged
        {
            add => throw new NotSupportedException();
            remove => throw new NotSupportedException();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the component registration name.
        /// Recommended to set once per application in Main and not to change
        /// </summary>
        public string RegistrationName { get => _te.RegistrationName; set => _te.RegistrationName = value; }

        /// <summary>
        /// Gets or sets the registration secret key.
        /// Recommended to set once per application in Main and not to change
        /// </summary>
        public string RegistrationKey { get => _te.RegistrationKey; set => _te.RegistrationKey = value; }

        /// <summary>
        /// This event is raised when extractor requires a password. The user needs to set Password property from the event handler.
        /// </summary>
        public event EventHandler PasswordRequired { add => _te.PasswordRequired += value; remove => _te.PasswordRequired -= value; }

        /// <summary>
        /// Gets or sets the password used for opening the encrypted PDF file.
        /// </summary>
        public string Password { get => _te.Password; set => _te.Password = value; }

        /// <summary>
        /// This event is raised when the extractor encounters a parsing error.
        /// </summary>
        public event BaseExtractor.ParsingErrorEventHandler ParsingError { add => _te.ParsingError += value; remove => _te.ParsingError -= value; }

        /// <summary>
        /// Gets the version of the component.
        /// </summary>
        public string Version => _te.Version;

        /// <summary>
        /// Gets licensing information for this component.
        /// </summary>
        public LicenseInfo LicenseInfo => _te.ProgressInfo.GetLicenseInfo();

        /// <summary>
        /// Not used in Remover.
        /// </summary>
        PageDataCaching IBaseExtractor.PageDataCaching { get => _te.PageDataCaching; set => _te.PageDataCaching = value; }

        /// <summary>
        /// Gets PDF content type of the document (text, bitmap, mixed or unknown).
        /// </summary>
        public Bytescout.PDFExtractor.PDFContentType ContentType => _te.ContentType;

        /// <summary>
        /// Gets or sets a flag that indicates whether the extractor should check if the permission settings of the document allow extraction. Some PDF documents have 'non extractable' permission set, meaning that the document author hopes that it will be impossible to extract data from this document. If this property is set to true (default setting), this component will check the permission and cancel any extraction if it finds that the document is not extractable. Set this property to false to bypass permissions check and extract data from any PDF document.
        /// </summary>
        public bool CheckPermissions { get => _te.CheckPermissions; set => _te.CheckPermissions = value; }

        /// <summary>
        /// Gets whether a document is loaded into extractor.
        /// </summary>
        public bool IsDocumentLoaded => _te.IsDocumentLoaded;

        /// <summary>
        /// Property controls whether the removal mask should be applied to removed text or the removed text should be removed.
        /// If true, the actual text is still removed in any case, it can not be extracted. PDF viewers will see that there are white (or other) rectangles over the removed words in the output PDF file, but the words will be absent physically.
        /// You can control the rectangle color using MaskColor property.
        /// If false, but actual text gets removed in any case.
        /// Default value is False
        /// </summary>
        public bool MaskRemovedText { get => _maskRemovedText; set => _maskRemovedText = value; }
        bool _maskRemovedText;

        /// <summary>
        /// Indicates whether the text should be mask by background only or by background and removed at the same time.
        /// By default the mask and the removed text are added,
        /// but when this property is set to False, the mask is added as background that means it will cover the text added by Remover.
        /// Use this property when the result document looks strange because of inappropriate document structure.
        /// </summary>
        public bool RemoveTextWhileMasking { get => _removeTextWhileMasking; set => _removeTextWhileMasking = value; }
        bool _removeTextWhileMasking = true;

        /// <summary>
        /// The property controls the color of the remove mask rectangle.
        /// Default value is black color.
        /// </summary>
        public Color MaskColor { get => _maskColor; set => _maskColor = value; }
        Color _maskColor = Color.Black;

        /// <summary>
        /// Property controls how the text on the pages is removed.
        /// If false, any text is removed without rasterization, original file size and PDF structure is preserved. Searchable text is removed.
        /// If true, the document is rasterized, then the text is removed, the rasterized image is added to PDF. The file size and PDF usability are affected. Searchable text is removed.
        /// Default value is False.
        /// </summary>
        public bool MakePDFUnsearchable { get => _makePDFUnsearchable; set => _makePDFUnsearchable = value; }
        bool _makePDFUnsearchable;

        /// <summary>
        /// Controls the rendering resolution, used when MakePDFUnsearchable is True. Higher resolution means larger output file size but better visual quality.
        /// Default value is 300 dpi.
        /// </summary>
        public float RenderingResolution { get => _renderingResolution; set => _renderingResolution = value; }
        float _renderingResolution = 300f;

        /// <summary>
        /// Property controls what image format is used for rasterized document, used when MakePDFUnsearchable is True. Formats have their limitations: PNG has larger file size, JPEG does no supported masking (in some viewers).
        /// </summary>
        public EmbeddedImageFormat ImageFormat { get => _imageFormat; set => _imageFormat = value; }
        EmbeddedImageFormat _imageFormat;

        /// <summary>
        /// Gets or sets the value which specifies the image quality,
        /// JPEG format is used in images compression and the quality ranges from 0 to 100 percents, default value is 90.
        /// The quality of this jpeg image is in the 0-100 range with default value 90. The higher the quality (suggested value is 90), the better
        /// the quality of the made JPEG, but also the bigger the size. It is best if the quality can be set in the 90-100 range, most suitable for raster
        /// images with text information, otherwise a smaller quality suffices to make an image.
        /// </summary>
        public int JPEGQuality { get => _jpegQuality; set => _jpegQuality = value; }
        int _jpegQuality = 90;

        /// <summary>
        /// Gets or sets whether shadow-like text is also searched when looking for text to remove.
        /// </summary>
        public bool SearchInShadowLikeText { get => _te.ExtractShadowLikeText; set => _te.ExtractShadowLikeText = value; }

        readonly Dictionary<int, List<ISearchResult>> _textToRemove = new Dictionary<int, List<ISearchResult>>();
        readonly Dictionary<int, List<RectangleF>> _areasToRemove = new Dictionary<int, List<RectangleF>>();
        readonly Dictionary<int, List<PageGraphics>> _vectorsToRemove = new Dictionary<int, List<PageGraphics>>();
        readonly Dictionary<int, List<CellPlacement>> _imagesToRemove = new Dictionary<int, List<CellPlacement>>();
        #endregion

        #region Constructor, Dispose
        /// <summary>
        /// Creates an instance of Remover class.
        /// </summary>
        public Remover2()
        {
            // create new TextExtractor instance
            _te = new TextExtractor { PageDataCaching = PageDataCaching.KeepAllPages };
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="Remover2"/> with the specified registration name
        /// and registration key.
        /// </summary>
        /// <param name="registrationName"></param>
        /// <param name="registrationKey"></param>
        public Remover2(string registrationName, string registrationKey)
        {
            _te = new TextExtractor(registrationName, registrationKey) { PageDataCaching = PageDataCaching.KeepAllPages };
        }

        /// <summary>
        /// Disposes the Remover instance
        /// </summary>
        public void Dispose()
        {
            _te.Dispose();
        }

        /// <summary>
        /// Clears all the texts added to the removal list by the add method and cleans extraction area.
        /// </summary>
        public void Reset()
        {
            _textToRemove.Clear();
            _areasToRemove.Clear();
            _te.Reset();
        }

        #endregion

        #region Document management
        /// <summary>
        /// Loads document from file
        /// Supports all popular PDF formats and PCL6 (please refer to format specification)
        /// </summary>
        /// <param name="fileName">fully qualified file name (path + name) or file name (if it's in the same folder)</param>
        public void LoadDocumentFromFile(string fileName)
        {
            _te.LoadDocumentFromFile(fileName);
        }

        /// <summary>
        /// Loads document from any stream
        /// Supports all popular PDF formats and PCL6 (please refer to format specification)
        /// </summary>
        /// <param name="documentFileStream">document file stream object</param>
        public void LoadDocumentFromStream(Stream documentFileStream)
        {
            _te.LoadDocumentFromStream(documentFileStream);
        }

        /// <summary>
        /// Loads document from variant. Accepts array of bytes, stream, filename.
        /// </summary>
        /// <param name="variant"></param>
        public void LoadDocumentFromVariant(object variant)
        {
            _te.LoadDocumentFromVariant(variant);
        }

        /// <summary>
        /// Gets total pages count in the document
        /// </summary>
        /// <returns></returns>
        public int GetPageCount()
        {
            return _te.GetPageCount();
        }

        /// <summary>
        /// Gets rotation for specified page
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>0, 90, 180, 270</returns>
        public int GetPageRotationAngle(int pageIndex)
        {
            return _te.GetPageRotationAngle(pageIndex);
        }

        /// <summary>
        /// Gets page rectangle
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>Page rectangle</returns>
        [ComVisible(false)]
        public RectangleF GetPageRectangle(int pageIndex)
        {
            return _te.GetPageRectangle(pageIndex);
        }

        /// <summary>
        /// Gets page rectangle
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="ignoreCropBox">True or false</param>
        /// <returns>Page rectangle</returns>
        [ComVisible(false)]
        public RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox)
        {
            return _te.GetPageRectangle(pageIndex, ignoreCropBox);
        }

        /// <summary>
        /// Gets left page coordinate
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>Page left coordinate</returns>
        public float GetPageRect_Left(int pageIndex)
        {
            return _te.GetPageRect_Left(pageIndex);
        }

        /// <summary>
        /// Gets top page coordinate
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>Page top coordinate</returns>
        public float GetPageRect_Top(int pageIndex)
        {
            return _te.GetPageRect_Top(pageIndex);
        }

        /// <summary>
        /// Gets page width
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>Page width</returns>
        public float GetPageRect_Width(int pageIndex)
        {
            return _te.GetPageRect_Width(pageIndex);
        }

        /// <summary>
        /// Gets page height
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <returns>Page height</returns>
        public float GetPageRect_Height(int pageIndex)
        {
            return _te.GetPageRect_Height(pageIndex);
        }

        /// <summary>
        /// Check whether document is encrypted
        /// </summary>
        /// <returns>Document is encrypted</returns>
        public bool IsEncrypted()
        {
            return _te.IsEncrypted();
        }
        #endregion

        #region Search methods

        /// <summary>
        /// Returns the area, occupied by the object on the specified page under the specified point in the document.
        /// </summary>
        /// <param name="pageIndex">The page to search in.</param>
        /// <param name="point">The point on page to search for an object under.</param>
        /// <returns>The area, occupied by the object.</returns>
        [ComVisible(false)]
        public RectangleF GetObjectRectangleFromPoint(int pageIndex, PointF point)
        {
            // if PDF not loaded
            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");
            return Remover.FindObjectRectangle(_te, pageIndex, point);
        }

        /// <summary>
        /// Adds a string to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="text">String to remove.</param>
        /// <param name="caseSensitive">Flag indicating whether to match text in case sensitive mode.</param>
        /// <returns>True if string is found, false otherwise.</returns>
        public bool AddTextToRemove(int pageIndex, string text, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentException("Text value is invalid", nameof(text));

            return AddTextToRemove(pageIndex, new[] { text }, caseSensitive);
        }

        /// <summary>
        /// Adds a collection of strings to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="strings">Collection of strings to remove.</param>
        /// <param name="caseSensitive">Flag indicating whether to match text in case sensitive mode.</param>
        /// <returns>True if all the strings are found, false otherwise.</returns>
        [ComVisible(false)]
        public bool AddTextToRemove(int pageIndex, IEnumerable<string> strings, bool caseSensitive)
        {
            if (strings == null)
                throw new ArgumentNullException(nameof(strings));

            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");
            _te.WordMatchingMode = WordMatchingMode.None;
            _te.RegexSearch = false;

            _te.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;

            _te.ResetExtractionArea();
            if (!_textToRemove.ContainsKey(pageIndex))
                _textToRemove.Add(pageIndex, new List<ISearchResult>());

            bool ret = false;
            foreach (string text in strings)
                if (_te.Find(pageIndex, text, caseSensitive))
                {
                    ret = true;
                    AddSearchResult(pageIndex, _te.FoundText);
                }
            return ret;
        }

        /// <summary>
        /// Adds rectangle to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="rectangle">Rectangle to remove.</param>
        /// <returns>True if rectangle is found, false otherwise.</returns>
        [ComVisible(false)]
        public bool AddTextToRemove(int pageIndex, RectangleF rectangle)
        {
            return AddTextToRemove(pageIndex, new[] { rectangle });
        }

        /// <summary>
        /// Adds rectangle area to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="x">Rectangle X coordinate.</param>
        /// <param name="y">Rectangle Y coordinate.</param>
        /// <param name="width">Rectangle width.</param>
        /// <param name="height">Rectangle height.</param>
        /// <returns>True if rectangle is found, false otherwise.</returns>
        public bool AddTextToRemove(int pageIndex, float x, float y, float width, float height)
        {
            return AddTextToRemove(pageIndex, new[] { new RectangleF(x, y, width, height) });
        }

        /// <summary>
        /// Adds a collection of rectangles to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="rectangles">Collection of rectangles to remove.</param>
        /// <returns>True if collection of rectangles is found, false otherwise.</returns>
        [ComVisible(false)]
        public bool AddTextToRemove(int pageIndex, IEnumerable<RectangleF> rectangles)
        {
            if (rectangles == null)
                throw new ArgumentNullException(nameof(rectangles));

            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");
            _te.WordMatchingMode = WordMatchingMode.None;
            _te.RegexSearch = true;

            _te.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;

            if (!_textToRemove.ContainsKey(pageIndex))
                _textToRemove.Add(pageIndex, new List<ISearchResult>());

            bool ret = false;
            foreach (RectangleF rect in rectangles)
            {
                _te.ResetExtractionArea();
                _te.SetExtractionArea(rect);

                if (_te.Find(pageIndex, "(?s).+", false) && _te.FoundText.Elements.Count > 0)
                {
                    ret = true;
                    _textToRemove[pageIndex].Add(_te.FoundText);
                }
            }

            if (!ret)
            {
                if (!_areasToRemove.ContainsKey(pageIndex))
                    _areasToRemove.Add(pageIndex, new List<RectangleF>());

                _areasToRemove[pageIndex].AddRange(rectangles);
            }
            return ret;
        }

        /// <summary>
        /// Adds area at or near a specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="point">Point to remove.</param>
        /// <returns>True if rectangles collection at given point is found, false otherwise.</returns>
        [ComVisible(false)]
        public bool AddTextToRemove(int pageIndex, PointF point)
        {
            return AddTextToRemove(pageIndex, new[] { point });
        }

        /// <summary>
        /// Adds area at a or near specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="x">Point X coordinate.</param>
        /// <param name="y">Point Y coordinate.</param>
        /// <returns>True if rectangle at given point is found, false otherwise.</returns>
        public bool AddTextToRemove(int pageIndex, float x, float y)
        {
            return AddTextToRemove(pageIndex, new[] { new PointF(x, y) });
        }

        /// <summary>
        /// Adds rectangle areas at or near specified points to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="points">Points to remove.</param>
        /// <returns>True if collection of rectangles are found, false otherwise.</returns>
        [ComVisible(false)]
        public bool AddTextToRemove(int pageIndex, IEnumerable<PointF> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));

            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");
            _te.WordMatchingMode = WordMatchingMode.None;
            _te.RegexSearch = true;

            _te.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;

            if (!_textToRemove.ContainsKey(pageIndex))
                _textToRemove.Add(pageIndex, new List<ISearchResult>());

            bool ret = false;
            foreach (PointF point in points)
            {
                _te.ResetExtractionArea();
                _te.SetExtractionArea(new RectangleF(point, new SizeF(1, 1)));
                if (_te.Find(pageIndex, "(?s).+", false) && _te.FoundText.Elements.Count > 0)
                {
                    ret = true;
                    _textToRemove[pageIndex].Add(_te.FoundText);
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds result of TextExtractor's Find method to the removal list.
        /// </summary>
        /// <param name="searchRes">Find result to remove.</param>
        [ComVisible(false)]
        public void AddTextToRemove(ISearchResult searchRes)
        {
            if (searchRes == null)
                throw new ArgumentNullException(nameof(searchRes));

            if (!_textToRemove.ContainsKey(searchRes.PageIndex))
            {
                _textToRemove.Add(searchRes.PageIndex, new List<ISearchResult>());
                _textToRemove[searchRes.PageIndex].Add(searchRes);
            }
            else
                AddSearchResult(searchRes.PageIndex, searchRes);
        }

        /// <summary>
        /// Adds collection of TextExtractor's Find results to the removal list.
        /// </summary>
        /// <param name="searchResults">Collection of Find results to remove.</param>
        [ComVisible(false)]
        public void AddTextToRemove(IEnumerable<ISearchResult> searchResults)
        {
            if (searchResults == null)
                throw new ArgumentNullException(nameof(searchResults));

            foreach (ISearchResult searchRes in searchResults)
                if (!_textToRemove.ContainsKey(searchRes.PageIndex))
                {
                    _textToRemove.Add(searchRes.PageIndex, new List<ISearchResult>());
                    _textToRemove[searchRes.PageIndex].Add(searchRes);
                }
                else
                    AddSearchResult(searchRes.PageIndex, searchRes);
        }

        void AddSearchResult(int pageIndex, ISearchResult searchResult)
        {
            var ret = false;
            foreach (ISearchResult found in _textToRemove[pageIndex])
            {
                for (var i = 0; i < found.ElementCount; i++)
                {
                    var ch = (SearchResultElement)found.Elements[i];
                    for (var j = 0; j < searchResult.ElementCount; j++)
                    {
                        var element = (SearchResultElement)searchResult.Elements[j];
                        if (ch.SearchableText.Contains(element.Text) && ch.Characters.Count == element.Characters.Count)
                        {
                            ret = true;
                            for (var k = 0; k < ch.Characters.Count; k++)
                            {
                                if (ch.Characters[k].Row != element.Characters[k].Row ||
                                    ch.Characters[k].Column != element.Characters[k].Column ||
                                    ch.Characters[k].Span != element.Characters[k].Span)
                                {
                                    ret = false;
                                    break;
                                }
                            }

                            if (ret)
                                ch.SearchableText = ch.SearchableText.Replace(element.Text, new string(' ', element.Text.Length));
                        }
                    }
                }
            }
            if (!ret)
                _textToRemove[pageIndex].Add(searchResult);
        }

        /// <summary>
        /// Adds vector elements under the specified rectangle to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="rectangle">Rectangle in which to look for vectors.</param>
        [ComVisible(false)]
        public void AddVectorsToRemove(int pageIndex, RectangleF rectangle)
        {
            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");

            _te.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
            _te.ResetExtractionArea();
            _te.SetExtractionArea(rectangle);
            int startPageIndex = pageIndex < 0 ? 0 : pageIndex;
            int stopPageIndex = pageIndex < 0 ? _te.GetPageCount() - 1 : pageIndex;

            for (int j = startPageIndex; j <= stopPageIndex; j++)
            {
                var pageGraphics = _te.GetPageGraphicsInArea(j);
                if (!_vectorsToRemove.ContainsKey(j))
                    _vectorsToRemove.Add(j, new List<PageGraphics>());
                _vectorsToRemove[j].Add(pageGraphics);
            }
        }

        /// <summary>
        /// Adds vector elements under the specified rectangle to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="x">Rectangle X coordinate.</param>
        /// <param name="y">Rectangle Y coordinate.</param>
        /// <param name="width">Rectangle width.</param>
        /// <param name="height">Rectangle height.</param>
        public void AddVectorsToRemove(int pageIndex, float x, float y, float width, float height)
        {
            AddVectorsToRemove(pageIndex, new RectangleF(x, y, width, height));
        }

        /// <summary>
        /// Adds image that covers the specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="point">Point to search images under.</param>
        [ComVisible(false)]
        public void AddImageToRemove(int pageIndex, PointF point)
        {
            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");

            int startPageIndex = pageIndex < 0 ? 0 : pageIndex;
            int stopPageIndex = pageIndex < 0 ? _te.GetPageCount() - 1 : pageIndex;
            for (int i = startPageIndex; i <= stopPageIndex; i++)
            {
                if (!_imagesToRemove.ContainsKey(i))
                    _imagesToRemove.Add(i, new List<CellPlacement>());
                _imagesToRemove[i].Add(_te.GetImageAtPoint(i, point));
            }
        }

        /// <summary>
        /// Adds image that covers the specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="x">Point X coordinate to search image under.</param>
        /// <param name="y">Point Y coordinate to search image under.</param>
        public void AddImageToRemove(int pageIndex, float x, float y)
        {
            AddImageToRemove(pageIndex, new PointF(x, y));
        }

        /// <summary>
        /// Adds image that covers the specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="rectangle">Rectangle to search images in.</param>
        [ComVisible(false)]
        public void AddImagesToRemove(int pageIndex, RectangleF rectangle)
        {
            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document is not loaded");

            int startPageIndex = pageIndex < 0 ? 0 : pageIndex;
            int stopPageIndex = pageIndex < 0 ? _te.GetPageCount() - 1 : pageIndex;
            for (int i = startPageIndex; i <= stopPageIndex; i++)
            {
                if (!_imagesToRemove.ContainsKey(i))
                    _imagesToRemove.Add(i, new List<CellPlacement>());
                _imagesToRemove[i].AddRange(_te.GetImagesInArea(i, rectangle));
            }
        }

        /// <summary>
        /// Adds image that covers the specified point to the removal list.
        /// </summary>
        /// <param name="pageIndex">Page to remove from.</param>
        /// <param name="x">Search rectangle X coorodinate.</param>
        /// <param name="y">Search rectangle Y coordinate.</param>
        /// <param name="width">Search rectangle width.</param>
        /// <param name="height">Search rectangle height.</param>
        public void AddImagesToRemove(int pageIndex, float x, float y, float width, float height)
        {
            AddImagesToRemove(pageIndex, new RectangleF(x, y, width, height));
        }
        #endregion

        #region Output PDF document
        /// <summary>
        /// Processes the document and saves the result to the file.
        /// </summary>
        /// <param name="outputFile">File to save resulting PDF to.</param>
        public void PerformRemoval(string outputFile)
        {
            try
            {
                using (var outputStream = File.Open(outputFile, FileMode.Create))
                    PerformRemoval(outputStream);
            }
            catch (Exception ex)
            {
                throw new PDFExtractorException("Failed to open the output file.", ex);
            }
        }

        /// <summary>
        /// Processes the document and saves the result to the specified stream object.
        /// </summary>
        /// <param name="outputStream">Output stream to write the result to.</param>
        [ComVisible(false)]
        public void PerformRemoval(Stream outputStream)
        {
            if (outputStream == null)
                throw new ArgumentNullException(nameof(outputStream));

            if (!IsDocumentLoaded)
                throw new PDFExtractorException("Document has not been loaded yet");
            if (_textToRemove.Count == 0 && _vectorsToRemove.Count == 0 && _imagesToRemove.Count == 0)
                throw new PDFExtractorException("Remove list is empty");

            if (MakePDFUnsearchable)
            {
                using (var bmpWriter = new PdfDocument())
                {
                    bmpWriter.Load(_te.RawDocument);
                    for (int i = 0; i < _te.GetPageCount(); i++)
                        if (_textToRemove.ContainsKey(i) || _areasToRemove.ContainsKey(i))
                            using (PageImage image = PageImage.create(i, _te.RenderedPages, Geometry.ImageType.png))
                            using (Image img = UnsearchablePDFMaker.RenderPageImage(image, RenderingResolution, false))
                            {
                                Brush mask = MaskRemovedText ? new SolidBrush(MaskColor) : Brushes.White;
                                if (_textToRemove.ContainsKey(i))
                                    using (var g = Graphics.FromImage(img))
                                        foreach (ISearchResult searchResult in _textToRemove[i])
                                        {
                                            RectangleF maskRect = RectangleF.Inflate(searchResult.Bounds, 1, 2);
                                            Rectangle pixelRect = new Rectangle(
                                                (int)(maskRect.Left / 72f * RenderingResolution),
                                                (int)(maskRect.Top / 72f * RenderingResolution),
                                                (int)(maskRect.Width / 72f * RenderingResolution),
                                                (int)(maskRect.Height / 72f * RenderingResolution)
                                                );
                                            g.FillRectangle(mask, pixelRect);
                                        }
                                if (_areasToRemove.ContainsKey(i))
                                    using (var g = Graphics.FromImage(img))
                                        foreach (RectangleF rectangle in _areasToRemove[i])
                                        {
                                            RectangleF maskRect = RectangleF.Inflate(rectangle, 1, 2);
                                            Rectangle pixelRect = new Rectangle(
                                                (int)(maskRect.Left / 72f * RenderingResolution),
                                                (int)(maskRect.Top / 72f * RenderingResolution),
                                                (int)(maskRect.Width / 72f * RenderingResolution),
                                                (int)(maskRect.Height / 72f * RenderingResolution)
                                                );
                                            g.FillRectangle(mask, pixelRect);
                                        }
                                if (MaskRemovedText)
                                    mask.Dispose();
                                var page = new PdfPage(image.pageWidth, image.pageHeight);
                                ImageResource imageResource = ImageFormat == EmbeddedImageFormat.JPEG ? new ImageResource(img, ImageCompression.Jpeg, JPEGQuality) : new ImageResource(img);
                                page.Graphics.AddImage(imageResource, 0, 0, image.pageWidth, image.pageHeight);
                                bmpWriter.Pages.RemoveAt(i);
                                bmpWriter.Pages.Insert(i, page);
                            }
                    _te.ProgressInfo.SetProgressMaximum(_areasToRemove.Count + _imagesToRemove.Count + _textToRemove.Count + _vectorsToRemove.Count);
                    _te.ProgressInfo.SetProgressValue(0L);
                    if (!_te.ProgressInfo.EscapePDFExtract)
                        DocumentFinisher.DeployLicense(bmpWriter);
                    bmpWriter.Save(outputStream);
                }
            }
            else
            {
                BackgroundImage pen = MaskRemovedText ? new BackgroundImage(new RgbColor(MaskColor.R, MaskColor.G, MaskColor.B)) : new BackgroundImage(new RgbColor(255, 255, 255));
                using (var pdfWriter = new PdfDocument(_te.RawDocument))
                {
                    foreach (int i in _textToRemove.Keys)
                    {
                        if (MaskRemovedText)
                        {
                            if (RemoveTextWhileMasking)
                                Remover.RedactMatchedText(pdfWriter, _textToRemove[i]);
                        }
                        else
                            Remover.RedactMatchedText(pdfWriter, _textToRemove[i]);

                        if (MaskRemovedText)
                            foreach (ISearchResult searchRes in _textToRemove[i])
                            {
                                RectangleF rect = RectangleF.Inflate(searchRes.Bounds, 1, 2);
                                var page = pdfWriter.Pages[i];
                                page.Graphics.Save();
                                switch (page.PageOrientation)
                                {
                                    case PageRotation2.vertical90:
                                        page.Graphics.RotateTransform(-90);
                                        page.Graphics.TranslateTransform(-page.PageSize.Height, 0);
                                        break;
                                    case PageRotation2.vertical180:
                                        page.Graphics.RotateTransform(180);
                                        page.Graphics.TranslateTransform(-page.PageSize.Width, -page.PageSize.Height);
                                        break;
                                    case PageRotation2.vertical270:
                                        page.Graphics.RotateTransform(-270);
                                        page.Graphics.TranslateTransform(0, -page.PageSize.Width);
                                        break;
                                }
                                page.Graphics.DrawRectangle(pen, rect);
                                page.Graphics.Restore();
                            }
                    }

                    foreach (int i in _vectorsToRemove.Keys)
                        foreach (PageGraphics pageGraphics in _vectorsToRemove[i])
                            Remover.BlankVectorObjects(pdfWriter, pageGraphics);

                    foreach (int i in _imagesToRemove.Keys)
                        foreach (CellPlacement ci in _imagesToRemove[i])
                            Remover.BlankContentSpan(pdfWriter, ci);

                    foreach (int i in _areasToRemove.Keys)
                        foreach (RectangleF rectange in _areasToRemove[i])
                        {
                            RectangleF rect = RectangleF.Inflate(rectange, 1, 1);
                            var page = pdfWriter.Pages[i];
                            page.Graphics.Save();
                            switch (page.PageOrientation)
                            {
                                case PageRotation2.vertical90:
                                    page.Graphics.RotateTransform(-90);
                                    page.Graphics.TranslateTransform(-page.PageSize.Height, 0);
                                    break;
                                case PageRotation2.vertical180:
                                    page.Graphics.RotateTransform(180);
                                    page.Graphics.TranslateTransform(-page.PageSize.Width, -page.PageSize.Height);
                                    break;
                                case PageRotation2.vertical270:
                                    page.Graphics.RotateTransform(-270);
                                    page.Graphics.TranslateTransform(0, -page.PageSize.Width);
                                    break;
                            }
                            pdfWriter.Pages[i].Graphics.DrawRectangle(pen, rect);
                            page.Graphics.Restore();
                        }
                    _te.ProgressInfo.SetProgressMaximum(_areasToRemove.Count + _imagesToRemove.Count + _textToRemove.Count + _vectorsToRemove.Count);
                    _te.ProgressInfo.SetProgressValue(0L);
                    if (!_te.ProgressInfo.EscapePDFExtract)
                        DocumentFinisher.DeployLicense(pdfWriter);
                    pdfWriter.Save(outputStream);
                }
            }
            outputStream.Flush();
        }

        /// <summary>
        /// Processes the document and saves the result to a byte array variant that can be utilized in COM/Scripting environments.
        /// </summary>
        /// <returns>Byte array variant containing the output PDF document.</returns>
        public object PerformRemovalToVariant()
        {
            using (var outputStream = new MemoryStream())
            {
                PerformRemoval(outputStream);
                return ByteArrayConverter.ToVariant(outputStream.ToArray());
            }
        }
        #endregion
    }
}
