using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PDFCore;
using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDF2HTML
{
	public abstract partial class BaseExtractor : IPdfExtractor, IDisposable, IProfiles
	{
        private readonly LicenseChecker licenseChecker = new LicenseChecker();
        private string passwordField = string.Empty;
        internal PDFDocument parser = null;
        private Stream parsedDocStream = null;
        private PageDataCaching pageDataCachingField = PageDataCaching.KeepAllPages;
        protected internal RectangleF ExtractionAreaInternal = RectangleF.Empty;
        private List<string> tempFilesList = new List<string>();
        private readonly ProfileManager profilesManager = null;
        private string profilesField = null;
        private bool checkPermissions = true;

        /// <summary>
        /// Occurs when the loaded PDF document requires a password.
        /// </summary>
        public event EventHandler PasswordRequired;

        /// <summary>
        /// Occurs on errors detected when parsing the PDF document.
        /// </summary>
        public event ParsingErrorEventHandler ParsingError;

        internal LicenseChecker Registration
        {
            get { return licenseChecker; }
        }

        [System.ComponentModel.Browsable(false)]
        public string RegistrationName
        {
            get { return Registration.LicenseKey; }
            set { Registration.LicenseKey = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public string RegistrationKey
        {
            get { return Registration.UpdatesExpireOn; }
            set { Registration.UpdatesExpireOn = value; }
        }

        /// <summary>
        /// PDF document password.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("PDF document password.")]
        public string Password
        {
            get { return passwordField; }
            set { passwordField = value ?? string.Empty; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool CheckPermissions
        {
            get { return checkPermissions; }
            set { LicenseChecker.LogInfo(); }
        }

        [System.ComponentModel.Browsable(false)]
        public PageDataCaching PageDataCaching
        {
            get
            {
                return pageDataCachingField;
            }
            set
            {
                pageDataCachingField = value;
                if (Pages != null)
                    Pages.OwnsItems = pageDataCachingField == PageDataCaching.None;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Profiles
        {
            get { return profilesField; }
            set { LicenseChecker.LogInfo(); }
        }

        /// <summary>
        /// Indicates whether a PDF document is loaded.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsDocumentLoaded
        {
            get { return parser != null && parser.docstream != null; }
        }

        [System.ComponentModel.Browsable(false)]
        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        [System.ComponentModel.Browsable(false)]
        public LicenseInfo LicenseInfo
        {
            get { return Registration.GetLicenseInfo(); }
        }

		/// <summary>
		/// Default constructor
		/// </summary>
		protected BaseExtractor()
		{
			if (SingleInstance.IsAlreadyRunning(GetType().FullName))
				throw new PDF2HTMLException(ResourceKeys.GetString("", 59953));

            profilesManager = new ProfileManager(this);
        }

		protected BaseExtractor(string registrationName, string registrationKey) : this()
		{
			RegistrationName = registrationName;
			RegistrationKey = registrationKey;
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose called by user
		/// </summary>
		public void Dispose()
		{
			SingleInstance.ReleaseInstanceLock();
			Reset();
            profilesManager.Dispose();
		}

		#endregion

        /// <summary>
        /// Releases the loaded document and deletes temporary document files.
        /// You can reuse extractor object for next document after the call to this method.
        /// </summary>
        public virtual void Reset()
		{
			if (parser != null)
			{
				parser.ParsingError = null;
				parser.Dispose();
				parser = null;
			}

			if (parsedDocStream != null)
			{
				parsedDocStream.Dispose();
				parsedDocStream = null;
			}

			foreach (string fileName in tempFilesList)
				try
                {
					File.Delete(fileName);
				}
                catch { }
		}

        /// <summary>
        /// Loads PDF document from a file.
        /// </summary>
        /// <param name="fileName">Input PDF file name</param>
        /// <exception cref="PDF2HTMLException">If PDF document extraction failed.</exception>
        public void LoadDocumentFromFile(string fileName)
        {
            Reset();
            try
            {
                FileStream fileStream = File.OpenRead(fileName);
                parsedDocStream = fileStream;
                LoadDocumentFromStream(fileStream);
                parser.filename = Path.GetFileName(fileName);
            }
            catch (PDF2HTMLException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PDF2HTMLException(ResourceKeys.GetString("", 57816) + ex.Message, ex);
            }            
        }

        public void LoadDocumentFromStream(Stream documentFileStream)
        {
            // only one stream can be processed at one time (within single extractor object)
            if (documentFileStream != parsedDocStream)
                Reset();

            try
            {
                PDFDocument document = null;
                try
                {
                    documentFileStream.Position = 0;
                    document = new PDFDocument(documentFileStream, Password);
                }
                catch (InvalidPasswordException)
                {
                    string strInvalidPasswordException = ResourceKeys.GetString("", 62018);

                    if (PasswordRequired != null)
                    {
                        PasswordRequired(this, EventArgs.Empty);
                        documentFileStream.Position = 0;
                        if (document != null)
                            document.Dispose();
                        try
                        {
                            document = new PDFDocument(documentFileStream, Password);
                        }
                        catch (InvalidPasswordException)
                        {
                            throw new PDF2HTMLInvalidPasswordException(strInvalidPasswordException);
                        }
                    }
                    else
                    {
                        throw new PDF2HTMLInvalidPasswordException(strInvalidPasswordException);
                    }
                }
                parser = document;
                parser.ParsingError = new PDFDocument.ParsingErrorCallback(OnParsingErrorCallback);
                if (parser.Encrypted)
                {
                    if (CheckPermissions && !parser.CanCopy)
                        throw new PDF2HTMLPermissionsException(ResourceKeys.GetString("", 63705));
                }
            }
            catch (DocumentParseException ex)
            {
                throw new PDF2HTMLDamagedDocumentException(ResourceKeys.GetString("", 57689) + ex.Message, ex);
            }
            catch (PDFException ex)
            {
                throw new PDF2HTMLDamagedDocumentException(ResourceKeys.GetString("", 57689) + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns a page count of the the loaded PDF document.
        /// </summary>
        /// <exception cref="PDF2HTMLException">PDF Document is not loaded</exception>
        /// <returns>Number of pages in the loaded PDF document</returns>
        public int GetPageCount()
        {
            if (parser == null)
                throw new PDF2HTMLException(ResourceKeys.GetString("", 60481));

            return parser.Pages.Count;
        }

        /// <summary>
        /// Gets the page rectangle of the current page.
        /// </summary>
        /// <param name="pageIndex">The 0-based index of the page to retrieve coordinates for: beginning at 0 for the first page in the document.</param>
        /// <returns>Page rectangle of the current page</returns>
        /// <exception cref="ArgumentOutOfRangeException">Page index is out of range.</exception>
        /// <exception cref="PDF2HTMLException">PDF Document is not loaded</exception>
        [System.Runtime.InteropServices.ComVisible(false)]
        public RectangleF GetPageRectangle(int pageIndex)
        {
            return GetPageRectangle(pageIndex, false);
        }

        /// <summary>
        /// Gets the page rectangle of the current page.
        /// </summary>
        /// <param name="pageIndex">The 0-based index of the page to retrieve coordinates for: beginning at 0 for the first page in the document.</param>
        /// <param name="ignoreCropBox">Ignore CropBox attribute and return MediaBox</param>
        /// <returns>Page rectangle of the current page</returns>
        /// <exception cref="ArgumentOutOfRangeException">Page index is out of range.</exception>
        /// <exception cref="PDF2HTMLException">PDF Document is not loaded</exception>
        [System.Runtime.InteropServices.ComVisible(false)]
        public RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox)
        {
            if (parser == null)
                throw new PDF2HTMLException(ResourceKeys.GetString("", 63276));

            if (!TextUtils.IsInRange(parser.Pages, pageIndex))
                throw new ArgumentOutOfRangeException(ResourceKeys.GetString("", 59941), ResourceKeys.GetString("", 59043));
            PDFConverterBase page = Pages[pageIndex];

            RectangleF cb = page.ActualBox(ignoreCropBox);
            return new RectangleF(0, 0, (float)Math.Round(cb.Width, 2), (float)Math.Round(cb.Height, 2));
        }

        /// <summary>
        /// Always returns 0 for all document pages
        /// </summary>
        /// <param name="pageIndex">Not used</param>
        /// <returns>Always 0</returns>
        public float GetPageRect_Left(int pageIndex)
        {
            return 0;
        }

        /// <summary>
        /// Always returns 0 for all document pages
        /// </summary>
        /// <param name="pageIndex">Not used</param>
        /// <returns>Always 0</returns>
        public float GetPageRect_Top(int pageIndex)
        {
            return 0;
        }

        /// <summary>
        /// Returns width of the current page
        /// </summary>
        /// <param name="pageIndex">The 0-based index of the page to retrieve rect for: beginning at 0 for the first page in the document.</param>
        /// <returns>Width of the current page</returns>
        /// <exception cref="ArgumentOutOfRangeException">Page index is out of range.</exception>
        /// <exception cref="PDF2HTMLException">PDF Document is not loaded</exception>
        public float GetPageRect_Width(int pageIndex)
        {
            return GetPageRectangle(pageIndex).Width;
        }

        /// <summary>
        /// Returns height of the current page
        /// </summary>
        /// <param name="pageIndex">The 0-based index of the page to retrieve rect for: beginning at 0 for the first page in the document.</param>
        /// <returns>Height of the current page</returns>
        /// <exception cref="ArgumentOutOfRangeException">Page index is out of range.</exception>
        /// <exception cref="PDF2HTMLException">PDF Document is not loaded</exception>
        public float GetPageRect_Height(int pageIndex)
        {
            return GetPageRectangle(pageIndex).Height;
        }
        /// <summary>
        /// The area of the page which should be exported. 
        /// X, Y define the left upper corner of the area. PDF coordinates start from the left lower corner of a page and Y coordinate is directed from the bottom to the top.
        /// For example, if you convert one of the (*.pdf) example files, which size is 612 x 792 points, after calling the method: 
        /// extractor.ExtractionArea = new double[] { 72, 72, 468, 648 }; 
        /// then 72 points (1 inch) margins from the left, right, top and bottom edges of the page will be cut off.
        /// You can also use Rectangle structure to specify extraction area: extractor.ExtractionAreaRect = new RectangleF(72, 72, 468, 648);
        /// </summary>
        /// <example>
        /// <code lang="CS">
        /// extractor.ExtractionArea = new double[] { 72, 72, 468, 648 }; //left margin 1 inch
        /// extractor.ExtractionAreaRect = new RectangleF(72, 72, 468, 648); //equivalent
        /// </code>
        /// </example>
        /// <seealso cref="ExtractionAreaRect"/>
        [System.ComponentModel.Browsable(false)]
        public double[] ExtractionArea
        {
            get
            {
                return new double[] { ExtractionAreaInternal.Left, ExtractionAreaInternal.Top, ExtractionAreaInternal.Width, ExtractionAreaInternal.Height };
            }
            set
            {
                SetExtractionArea(value[0], value[1], value[2], value[3]);
            }
        }

        /// <summary>
        /// Limit the export to this exact area. 
        /// (X,Y) define the left upper corner of the area. PDF coordinates start from the left lower corner of a page and Y coordinate is directed from the bottom to the top.
        /// For example, if you convert one of the (*.pdf) example files, which size is 612 x 792 points, after calling the method: 
        /// extractor.ExtractionAreaRect = new RectangleF(72, 72, 468, 648); 
        /// then 72 points (1 inch) margins from the left, right, top and bottom edges of the page will be cut off.
        /// You can also use ExtractionArea property to specify extraction area: extractor.ExtractionArea = new double[] { 72, 72, 468, 648 };
        /// </summary>
        /// <example>
        /// <code lang="CS">
        /// extractor.ExtractionAreaRect = new RectangleF(72, 72, 468, 648); // ~1 inch margin
        /// extractor.ExtractionArea = new double[] { 72, 72, 468, 648 }; //equivalent
        /// </code>
        /// </example>
        /// <seealso cref="ExtractionArea"/>
        [System.ComponentModel.Browsable(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public RectangleF ExtractionAreaRect
        {
            get
            {
                return ExtractionAreaInternal;
            }
            set
            {
                SetExtractionArea(value);
            }
        }

        /// <summary>
        /// Limit the export to this exact area.
        /// </summary>
        /// <example>
        /// <code lang="CS">
        /// extractor.ExtractionAreaRect = new RectangleF(72, 72, 468, 648); // ~1 inch margin
        /// extractor.ExtractionArea = new double[] { 72, 72, 468, 648 }; //equivalent
        /// </code>
        /// </example>
        /// <seealso cref="ExtractionArea"/>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetExtractionArea(RectangleF rectangle)
        {
            ExtractionAreaInternal = rectangle;
        }


        /// <summary>
        /// Limit the export to this exact area.
        /// (X,Y) define the left upper corner of the area. PDF coordinates start from the left lower corner of a page and Y coordinate is directed from the bottom to the top.
        /// For example, if you convert one of the (*.pdf) example files, which size is 612 x 792 points, after calling the method: 
        /// SetExtractionArea(72, 72, 468, 648);
        /// then 72 points (1 inch) margins from the left, right, top and bottom edges of the page will be cut off.
        /// </summary>
        /// <example>
        /// <code lang="CS">
        /// SetExtractionArea(72, 72, 468, 648); // ~1 inch margin
        /// </code>
        /// </example>
        /// <seealso cref="ExtractionArea"/>
        public void SetExtractionArea(float left, float top, float width, float height)
        {
            ExtractionAreaInternal = new RectangleF(left, top, width, height);
        }

        /// <summary>
        /// Limit the export to this exact area.
        /// (X,Y) define the left upper corner of the area. PDF coordinates start from the left lower corner of a page and Y coordinate is directed from the bottom to the top.
        /// For example, if you convert one of the (*.pdf) example files, which size is 612 x 792 points, after calling the method: 
        /// SetExtractionArea(72, 72, 468, 648);
        /// then 72 points (1 inch) margins from the left, right, top and bottom edges of the page will be cut off.
        /// </summary>
        /// <example>
        /// <code lang="CS">
        /// SetExtractionArea(72, 72, 468, 648); // ~1 inch margin
        /// </code>
        /// </example>
        /// <seealso cref="ExtractionArea"/>
        public void SetExtractionArea(double left, double top, double width, double height)
        {
            ExtractionAreaInternal = new RectangleF((float)left, (float)top, (float)width, (float)height);
        }

        /// <summary>
        /// Resets the extraction area to its default value, which is the whole page.
        /// </summary>
        public void ResetExtractionArea()
        {
            ExtractionAreaInternal = RectangleF.Empty;
        }

        internal void ApplyPageArea(PDFConverterBase page, RectangleF area)
        {
            if (area != (RectangleF)Rectangle.Empty)
                page.PageSetExtractionArea(area.Left, area.Top, area.Width, area.Height);
            else
                page.PageResetExtractionArea();
        }

        internal virtual void ConfigurePage(PDFConverterBase page)
        {

        }

        private void OnParsingErrorCallback(string message, ref bool stop)
        {
            FireParsingError(message, ref stop);
        }

        /// <summary>
        /// Fires on errors detected when parsing the PDF document.
        /// </summary>
        /// <param name="exceptionInfo">Information about exception detected</param>
        /// <param name="abort">Stop parsing if set to True</param>
        protected virtual void FireParsingError(string exceptionInfo, ref bool abort)
        {
            ParsingErrorEventHandler h = ParsingError;
            if (h != null)
                h(this, exceptionInfo, ref abort);
        }

        #region Profiles real interface implementation

        /// <summary>
        /// Loads and parses a profiles JSON file.
        /// </summary>
        public void LoadProfiles(string fileName)
        {
            if (!File.Exists(fileName))
                throw new ArgumentException(ResourceKeys.GetString("", 63732), ResourceKeys.GetString("", 61433));
            profilesManager.LoadFile(fileName);
        }

        /// <summary>
        /// Loads and parses a profiles JSON.
        /// </summary>
        public void LoadProfilesFromString(string jsonString)
        {
            profilesManager.LoadString(jsonString);
        }

        /// <summary>
        /// Applies the profiles to the extractor, loads profiles from JSON string.
        /// </summary>
        public void LoadAndApplyProfiles(string jsonString)
        {
            profilesManager.LoadAndApplyString(jsonString);

            var profileNames = new List<string>();
            foreach (ProfileRule profile in profilesManager.profiles)
                profileNames.Add(profile.Name);
            profilesField = string.Join("; ", profileNames.ToArray());
        }

        internal virtual JObject BuildProfileNodes()
        {
            var options = new JObject();

            if (!string.IsNullOrEmpty(Password))
                options.Add(ResourceKeys.GetString("", 61666), (JValue)Password);

            if (!CheckPermissions)
                options.Add(ResourceKeys.GetString("", 59484), (JValue)CheckPermissions);

            if (ExtractionAreaRect != RectangleF.Empty)
                options.Add(ResourceKeys.GetString("", 61426), new JArray(ExtractionArea));

            return options;
        }

        /// <summary>
        /// Creates a Page Profile JSON file.
        /// </summary>
        /// <param name="profileName">Profile name, must be unique</param>
        /// <param name="outputFileName">Output file name</param>
        /// <param name="indented">Indent JSON</param>
        /// <param name="singleQuotes">Use single quotes instead of double quotes in output</param>
        /// <param name="simplifiedProfile">False: Normal page profile; 
        /// True: Save just a list of option values, an internal profile format to use when creating document profiles</param>
        public void CreateProfile(string profileName, string outputFileName,
            bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false)
        {
            File.WriteAllText(outputFileName,
                CreateProfile(profileName, indented, singleQuotes, simplifiedProfile));
        }

        /// <summary>
        /// Creates a Page Profile JSON string.
        /// </summary>
        /// <param name="profileName">Profile name, must be unique</param>
        /// <param name="indented">Indent JSON</param>
        /// <param name="singleQuotes">Use single quotes instead of double quotes in output</param>
        /// <param name="simplifiedProfile">False: Normal page profile; 
        /// True: Save just a list of option values, an internal profile format to use when creating document profiles</param>
        public string CreateProfile(string profileName,
            bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false)
        {
            JObject options = BuildProfileNodes();

            JObject profile;
            if (!simplifiedProfile)
                profile = new JObject { new JProperty(ResourceKeys.GetString("", 58617), new JArray { new JObject { new JProperty(profileName, options) } }) };
            else
                profile = options;

            var sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                writer.Formatting = indented ? Formatting.Indented : Formatting.None;
                writer.Culture = CultureInfo.InvariantCulture;
                if (singleQuotes)
                    writer.QuoteChar = '\'';
                new JsonSerializer().Serialize(writer, profile);
            }
            return sb.ToString();
        }
        #endregion

        internal void ApplyMatchingProfiles()
        {
            string pageData = null;
            foreach (ProfileRule profile in profilesManager.profiles)
                if (profile.ApplyToAllPages && profile.ApplyIfTrueConditionExists)
                {
                    if (pageData == null)
                    {
                        using (PDFTextConverter extractor = PDFTextConverter.getTextPage(parser.Pages[0].Id, parser))
                        {
                            ConfigurePage(extractor);
                            extractor.PreserveFormattingOnTextExtraction = false;
                            pageData = extractor.Parse();
                        }
                    }

                    if (pageData != null)
                        if (profile.ApplyIfTrueConditions.TrueForAll(v => Regex.IsMatch(pageData, v)))
                            profilesManager.ApplyProfile(profile);
                }
        }

        public delegate void ParsingErrorEventHandler(object sender, string exceptionInfo, ref bool abort);
    }
}
