namespace Bytescout.PDFRenderer
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.IO;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Reflection;
	using System.Text;
	using System.Threading;
	using PDFCore;
	using PDFCore.Converter;
	using PDFCore.Utils;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Designated base class for PDF renderers without UI dependencies.
	/// </summary>
	public abstract class BaseRenderer : IBaseRenderer, IDisposable, IProfiles
	{
		#region Events

		/// <summary>
		/// Represents the method that handles events indicating errors in the PDF document.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="exceptionInfo">String that represents PDF syntax error</param>
		/// <param name="abort">Set to true to abort the PDF parsing.</param>
		public delegate void ParsingErrorEventHandler(object sender, string exceptionInfo, ref bool abort);
		private ParsingErrorEventHandler _parsingError;
		/// <summary>
		/// Indicates that some parsing error occured.
		/// </summary>
		public event ParsingErrorEventHandler ParsingError
		{
			add
			{
				ParsingErrorEventHandler _tmpParsingError;
				do
				{
					_tmpParsingError = _parsingError;
				}
				while(Interlocked.CompareExchange(ref _parsingError, 
					(ParsingErrorEventHandler)Delegate.Combine(_tmpParsingError, value), 
					_tmpParsingError) != _tmpParsingError);
			}
			remove
			{
				ParsingErrorEventHandler _tmpParsingError;
				do
				{
					_tmpParsingError = _parsingError;
				}
				while (Interlocked.CompareExchange(ref _parsingError, 
					(ParsingErrorEventHandler)Delegate.Remove(_tmpParsingError, value),
					_tmpParsingError) != _tmpParsingError);
			}
		}

		/// <summary>
		/// Represents the method that handles events indicating that the progress of the current operation was changed.
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="ongoingOperation">The reference to the currently running operation</param>
		/// <param name="progress">The progress of the current operation (0..100)</param>
		/// <param name="cancel">If the event handler sets this value to true, the current operation will be canceled</param>
		public delegate void ProgressEventHandler(object sender, OngoingOperation ongoingOperation, double progress, ref bool cancel);
		private ProgressEventHandler _progressChanged;
		/// <summary>
		/// "Occurs when the progress of the current operation is changed"
		/// </summary>
		/// <remarks>
		/// The progress value is rounded to two decimal places.
		/// </remarks>
		public event ProgressEventHandler ProgressChanged
		{
			add
			{
				ProgressEventHandler _tmpProgressChanged;
				do
				{
					_tmpProgressChanged = _progressChanged;
				}
				while(Interlocked.CompareExchange(ref _progressChanged, 
					(ProgressEventHandler)Delegate.Combine(_tmpProgressChanged, value), 
					_tmpProgressChanged) != _tmpProgressChanged);
			}
			remove
			{
				ProgressEventHandler _tmpProgressChanged;
				do
				{
					_tmpProgressChanged = _progressChanged;
				}
				while (Interlocked.CompareExchange(ref _progressChanged, 
					(ProgressEventHandler)Delegate.Remove(_tmpProgressChanged, value),
					_tmpProgressChanged) != _tmpProgressChanged);
			}
		}

		private EventHandler _passwordRequired;
		/// <summary>
		/// "Occurs when a password is required to decrypt the PDF"
		/// </summary>
		/// <remarks>
		/// This event is raised when a document requires a valid password to load it in. If the <see cref="Password"/> is not specified, or it's incorrect,
		/// the event is raised. Within a method that is subscribed to this event, one may change <see cref="Password"/> property so the loading process
		/// will continue with the new value.
		///  
		/// If not subscribed, or the new password is still invalid, the <see cref="PDFRendererInvalidPasswordException"/> is thrown.
		/// </remarks>
		public event EventHandler PasswordRequired
		{
			add
			{
				EventHandler _tmpPasswordRequired;
				do
				{
					_tmpPasswordRequired = _passwordRequired;
				}
				while (Interlocked.CompareExchange(ref _passwordRequired,
					(EventHandler)Delegate.Combine(_tmpPasswordRequired, value),
					_tmpPasswordRequired) != _tmpPasswordRequired);
			}
			remove
			{
				EventHandler _tmpPasswordRequired;
				do
				{
					_tmpPasswordRequired = _passwordRequired;
				}
				while (Interlocked.CompareExchange(ref _passwordRequired,
					(EventHandler)Delegate.Remove(_tmpPasswordRequired, value),
					_tmpPasswordRequired) != _tmpPasswordRequired);
			}
		}

		#endregion

		#region Public members

        internal LicenseManager Registration { get; set; } = new LicenseManager();

        [Browsable(false)]
        public string RegistrationName
        {
            get { return Registration.LicenseKey; }
            set { Registration.LicenseKey = value; }
        }

        [Browsable(false)]
        public string RegistrationKey
        {
            get { return Registration.CustomerName; }
            set { Registration.CustomerName = value; }
        }

		private string _password = string.Empty;
		/// <summary>
		/// Specifies the PDF document password
		/// </summary>
		[Description("PDF document password.")]
		public string Password
		{
			get { return _password; }
			set { _password = value ?? string.Empty; }
		}

		/// <summary>
		/// Retrieves the current version of Bytescout PDF Renderer SDK, e.g. 5.0.0.7
		/// </summary>
		[Browsable(false)]
		public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		[Browsable(false)]
        public LicenseInfo LicenseInfo => Registration.GetLicenseInfo();

        internal PDFDocument document = null;

        private Stream _cachedStream = null;

        protected internal RectangleF ExtractionAreaInternal = RectangleF.Empty;

        private ProfileLoader profilesManager = null;

        private string _profiles = null;

        protected internal readonly RenderingOptions _defaultRenderingOptions = new RenderingOptions();

        #endregion

        #region Ctors

        protected BaseRenderer()
        {
            profilesManager = new ProfileLoader();
        }

        protected BaseRenderer(string registrationName, string registrationKey)
            : this()
        {
            RegistrationName = registrationName;
            RegistrationKey = registrationKey;
        }

		#endregion

		#region Methods

		public void Dispose()
		{
			Reset();
            profilesManager.Dispose();
		}

		public virtual void Reset()
		{
            if(document != null)
            {
                document.ParsingError = null;
                document.Dispose();
                document = null;
            }
            if(_cachedStream != null)
            {
                _cachedStream.Dispose();
                _cachedStream = null;
            }
		}

        public void LoadDocumentFromFile(string fileName)
        {
            Reset();
            try
            {
                var fileStream = File.OpenRead(fileName);
                _cachedStream = fileStream;
                LoadDocumentFromStream(fileStream);
                document.filename = fileName;
            }
            catch (PDFRendererException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PDFRendererException("Error loading document: " + ex.Message, ex);
            }
        }

		/// <summary>
		/// Loads the document for rendering, creates graphical structure
		/// </summary>
        /// <exception cref="PDFRendererCancellationException">If the loading process was canceled</exception>
		[ComVisible(false)]
		public void LoadDocumentFromStream(Stream documentFileStream)
		{
            if (documentFileStream != _cachedStream)
			{
				Reset();
			}
			try
			{
                bool cancel = false;
                FireProgressChanged(OngoingOperation.DocumentLoading, 1, ref cancel);
                if (cancel) throw new PDFRendererCancellationException();
                try
                {
                    document = new PDFDocument(documentFileStream, Password);
                }
                catch (InvalidPasswordException)
                {
                    var invalidPasswordMessage = "The password is invalid or missing.";
                    if(_passwordRequired != null)
                    {
                        _passwordRequired(this, EventArgs.Empty);
                        // user can fail again but it sets the new password value
                        try
                        {
                            document = new PDFDocument(documentFileStream, Password);
                        }
                        catch (InvalidPasswordException)
                        {
                            throw new PDFRendererInvalidPasswordException(invalidPasswordMessage);
                        }
                    }
                    else
                    {
                        throw new PDFRendererInvalidPasswordException(invalidPasswordMessage);
                    }
                }
                document.ParsingError = new PDFDocument.ParsingErrorCallback(OnDocumentParsingError);
                FireProgressChanged(OngoingOperation.DocumentLoading, 100, ref cancel);
			}
            catch(CancellationException)
            {
                Reset();
                throw new PDFRendererCancellationException();
            }
            catch (DocumentParseException dle)
            {
                throw new PDFRendererDamagedDocumentException("Error loading document: " + dle.Message, dle);
            }
            catch (PDFException pe)
            {
                throw new PDFRendererDamagedDocumentException("Error loading document: " + pe.Message, pe);
            }
		}

		/// <summary>
		/// Retrieves the document's page counter
		/// </summary>
		/// <returns>The number of pages the document contains</returns>
		public int GetPageCount()
		{
			if(document == null)
			{
				throw new PDFRendererException("Document must be loaded first. Call either LoadDocumentFromFile or LoadDocumentFromStream methods before");
			}
			return document.Pages.Count;
		}

        /// <summary>
        /// Gets display rectangle for the specified page as it would be rendered with the specified renderer settings
        /// </summary>
        /// <param name="pageIndex">page index</param>
        /// <returns>display rectangle for the page</returns>
        [ComVisible(false)]
        public RectangleF GetPageRectangle(int pageIndex)
        {
            return GetPageRectangle(pageIndex, false);
        }

		/// <summary>
		/// Gets display rectangle for the specified page as it would be rendered with the specified renderer settings
		/// </summary>
		/// <param name="pageIndex">page index</param>
		/// <returns>display rectangle for the page</returns>
        [ComVisible(false)]
		public RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox)
		{
			if(document == null)
			{
				throw new PDFRendererException("Document must be loaded first. Call either LoadDocumentFromFile or LoadDocumentFromStream methods before");
			}
			if(!BitmapFilters.IsValidIndex(document.Pages, pageIndex))
			{
				throw new ArgumentOutOfRangeException("pageIndex", "The specifed page does not exist in the document.");
			}
            using (var proc = PDFImageConverter.getImagePage(document.Pages[pageIndex].Id, document, PDFUtils.ImageType.png))
			{
                var pageRect = proc.ActualBox(ignoreCropBox);
				return new RectangleF(0, 0, (float)Math.Round(pageRect.Width, 2), (float)Math.Round(pageRect.Height, 2));
            }
		}

		/// <summary>
		/// Gets X-coordinate of the upper-left corner of the page view.
		/// The value is always <b>0</b>.
		/// </summary>
		/// <param name="pageIndex">Page number which is about to be rendered</param>
		public float GetPageRect_Left(int pageIndex)
		{
			return 0;
		}

		/// <summary>
		/// Gets Y-coordinate of the upper-left corner of the page view.
		/// The value is always <b>0</b>.
		/// </summary>
		/// <param name="pageIndex">Page number which is about to be rendered</param>
		public float GetPageRect_Top(int pageIndex)
		{
			return 0;
		}

		/// <summary>
		/// Gets the width of the rectangle representing a page view (see <see cref="GetPageRectangle(int)"/>).
		/// </summary>
		/// <param name="pageIndex">Page number which is about to be rendered</param>
		/// <remarks>You can get the rectangle representing a page view using <see cref="GetPageRect_Left"/>, <see cref="GetPageRect_Top"/>, 
		/// <see cref="GetPageRect_Width"/> and <see cref="GetPageRect_Height"/> methods.</remarks>
		public float GetPageRect_Width(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Width;
		}

		/// <summary>
		/// Gets the height of the rectangle representing a page view (see <see cref="GetPageRectangle(int)"/>).
		/// </summary>
		/// <param name="pageIndex">Page number which is about to be rendered</param>
		public float GetPageRect_Height(int pageIndex)
		{
			return GetPageRectangle(pageIndex).Height;
		}

		/// <summary>
		/// Sets or gets rectangle to be extracted from the document page. An empty rectangle means "no bounds".
		/// </summary>
		/// <remarks>
		/// To remove/reset the extraction area, call <see cref="ResetExtractionArea"/>. The area can be set:
		/// <list type="bullet">
		/// <item>By using <see cref="SetExtractionArea(float, float, float, float)"/></item>
		/// <item>By using <see cref="SetExtractionArea(double, double, double, double)"/></item>
		/// <item>Or by setting the property itself using <see cref="ExtractionAreaRect"/> or <see cref="ExtractionArea"/></item>
		/// </list>
		/// </remarks>
		public double[] ExtractionArea
		{
			get{
				return new double[]{ ExtractionAreaInternal.Left, ExtractionAreaInternal.Top, 
					ExtractionAreaInternal.Width, ExtractionAreaInternal.Height };
			}
			set{
				SetExtractionArea(value[0], value[1], value[2], value[3]);
			}
		}

        [ComVisible(false)]
        public RectangleF ExtractionAreaRect
        {
            get { return ExtractionAreaInternal; }
            set { SetExtractionArea(value); }
        }

        [ComVisible(false)]
        public void SetExtractionArea(RectangleF rectangle)
        {
            ExtractionAreaInternal = rectangle;
        }

		public void SetExtractionArea(float left, float top, float width, float height)
		{
			ExtractionAreaInternal = new RectangleF(left, top, width, height);
		}

		public void SetExtractionArea(double left, double top, double width, double height)
		{
			ExtractionAreaInternal = new RectangleF((float) left, (float) top, (float) width, (float) height);
		}

		/// <summary>
		/// Removes the extraction bounds.
		/// </summary>
		public void ResetExtractionArea()
		{
			ExtractionAreaInternal = RectangleF.Empty;
		}

		/// <summary>
		/// Applies the extraction area to the layout
		/// </summary>
		internal void ApplyExtractionArea(PDFConverterBase layout, RectangleF clipRectangle)
		{
			if (clipRectangle != Rectangle.Empty)
			{
				layout.PageSetExtractionArea(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
				layout.CropExtractionRectangle = true;
				return;
			}
			layout.PageResetExtractionArea();
			if (layout.IsExtractingWholePage())
			{
				layout.CropExtractionRectangle = false;
			}
		}

		#endregion

		#region Event Helpers

		private void OnDocumentProgress(double progress, ref bool cancel)
		{
			FireProgressChanged(OngoingOperation.DocumentLoading, progress, ref cancel);
		}

		protected virtual void FireProgressChanged(OngoingOperation ongoingOperation, double progress, ref bool cancel)
		{
			var handler = _progressChanged;
			if (handler != null)   // We must not use "Raise" construct since we have to modify the "cancel" output parameter
			{
				progress = Math.Round(progress, 2, MidpointRounding.AwayFromZero);
				handler(this, ongoingOperation, progress, ref cancel);
			}
		}

		private void OnDocumentParsingError(string exceptionInfo, ref bool abort)
		{
			FireParsingError(exceptionInfo, ref abort);
		}

		protected virtual void FireParsingError(string exceptionInfo, ref bool abort)
		{
			var handler = _parsingError;
			if (handler != null)
			{
				handler(this, exceptionInfo, ref abort);
			}
		}

		#endregion

        #region Profiles

        /// <summary>
        /// Loads rendering options presets from file located at <paramref name="fileName"/>.
        /// </summary>
        /// <seealso cref="LoadProfilesFromString"/>
        /// <seealso cref="LoadAndApplyProfiles"/>
        /// <seealso cref="CreateProfile(string, RenderingOptions, bool, bool, bool)"/>
        public void LoadProfiles(string fileName)
        {
            if (!File.Exists(fileName))
                throw new ArgumentException("Specified profiles file does not exist.", nameof(fileName));

            profilesManager.LoadFile(fileName);
        }

        /// <summary>
        /// Loads rendering options presets from raw string.
        /// </summary>
        /// <seealso cref="LoadProfiles(string)"/>
        /// <seealso cref="LoadAndApplyProfiles"/>
        public void LoadProfilesFromString(string jsonString)
        {
            profilesManager.LoadText(jsonString);
        }

        /// <summary>
        /// Loads rendering options presets and applies the parameters specified in it to the given RenderingOptions object.
        /// </summary>
        /// <param name="jsonString">Profiles JSON string</param>
        /// <seealso cref="LoadProfilesFromString(string)"/>
        /// <seealso cref="LoadProfiles(string)"/>
        public void LoadAndApplyProfiles(string jsonString, RenderingOptions renderingOptions = null)
        {
            profilesManager.ReloadAndApply(jsonString, renderingOptions ?? _defaultRenderingOptions);

            var loadedProfilesNames = new List<string>();
            foreach (ProfileEntry2 profile in profilesManager.Entries)
                loadedProfilesNames.Add(profile.Name);
            _profiles = string.Join("|", loadedProfilesNames.ToArray());
        }

        /// <summary>
        /// Contains a pipe-separated list of names of profiles, that have been loaded and applied using <see cref="LoadAndApplyProfiles"/> most recently.
        /// Setting it applies the named profiles to the default rendering options.
        /// </summary>
        [Browsable(false)]
        public string Profiles
        {
            get { return _profiles; }
            set
            {
                _profiles = value;
                profilesManager.ApplyNames(_profiles, _defaultRenderingOptions);
            }
        }

        internal virtual JObject BuildProfileSettings(RenderingOptions renderingOptions)
        {
            var obj = new JObject();

            if (renderingOptions.TextSmoothingMode != GraphicsTransformationQuality.HighQuality)
                obj.Add("TextSmoothingMode", renderingOptions.TextSmoothingMode.ToString());
            if (renderingOptions.VectorSmoothingMode != GraphicsTransformationQuality.HighQuality)
                obj.Add("VectorSmoothingMode", renderingOptions.VectorSmoothingMode.ToString());
            if (renderingOptions.ImageInterpolationMode != GraphicsTransformationQuality.HighQuality)
                obj.Add("ImageInterpolationMode", renderingOptions.ImageInterpolationMode.ToString());
            if (renderingOptions.RenderTextObjects != true)
                obj.Add("RenderTextObjects", (JToken)renderingOptions.RenderTextObjects);
            if (renderingOptions.RenderVectorObjects != true)
                obj.Add("RenderVectorObjects", (JToken)renderingOptions.RenderVectorObjects);
            if (renderingOptions.RenderImageObjects != true)
                obj.Add("RenderImageObjects", (JToken)renderingOptions.RenderImageObjects);
            if (renderingOptions.RenderCurveVectorObjects != true)
                obj.Add("RenderCurveVectorObjects", (JToken)renderingOptions.RenderCurveVectorObjects);
            if (renderingOptions.JPEGQuality != 80)
                obj.Add("JPEGQuality", (JToken)renderingOptions.JPEGQuality);
            if (renderingOptions.TIFFCompression != TIFFCompression.LZW)
                obj.Add("TIFFCompression", renderingOptions.TIFFCompression.ToString());
            if (renderingOptions.RotateFlipType != RotateFlipType.RotateNoneFlipNone)
                obj.Add("RotateFlipType", renderingOptions.RotateFlipType.ToString());
            if (renderingOptions.ImageBitsPerPixel != ImageBitsPerPixel.BPP24)
                obj.Add("ImageBitsPerPixel", renderingOptions.ImageBitsPerPixel.ToString());
            if (renderingOptions.OneBitConversionAlgorithm != OneBitConversionAlgorithm.OtsuThreshold)
                obj.Add("OneBitConversionAlgorithm", renderingOptions.OneBitConversionAlgorithm.ToString());
            if (renderingOptions.FontHintingMode != FontHintingMode.Default)
                obj.Add("FontHintingMode", renderingOptions.FontHintingMode.ToString());
            if (renderingOptions.ResolutionOverride > 0)
                obj.Add("Resolution", (JToken)renderingOptions.ResolutionOverride);
            if (renderingOptions.NightMode)
                obj.Add("NightMode", (JToken)renderingOptions.NightMode);

            return obj;
        }

        /// <summary>
        /// Generates profiles JSON string with provided rendering options and saves it into a file at <paramref name="outputFileName"/>.
        /// </summary>
        public void CreateProfile(string profileName, string outputFileName, RenderingOptions renderingOptions = null, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false)
        {
            File.WriteAllText(outputFileName, CreateProfile(profileName, renderingOptions, indented, singleQuotes, simplifiedProfile));
        }

        /// <summary>
        /// Generates profiles JSON string with provided rendering options.
        /// </summary>
        public string CreateProfile(string profileName, RenderingOptions renderingOptions = null, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false)
        {
            JObject obj = BuildProfileSettings(renderingOptions ?? _defaultRenderingOptions);
            if (!simplifiedProfile)
            {
                obj = new JObject
                {
                    new JProperty(
                        "Profiles",
                        new JArray()
                        {
                            new JObject()
                            {
                                new JProperty(profileName, obj)
                            }
                        })
                };
            }

            var sb = new StringBuilder();
            using (var textWriter = new StringWriter(sb))
            using (var jsonTextWriter = new JsonTextWriter(textWriter))
            {
                jsonTextWriter.Formatting = indented ? Formatting.Indented : Formatting.None;
                jsonTextWriter.Culture = CultureInfo.InvariantCulture;
                if (singleQuotes)
                    jsonTextWriter.QuoteChar = '\'';

                var jsonObjectWriter = new ProfileSerializer();
                jsonObjectWriter.WriteValue(jsonTextWriter, obj);
            }

            return sb.ToString();
        }

        internal void PrepareRenderingOptions(RenderingOptions renderingOptions)
        {
        }

        #endregion
    }
}
