/*
 * Hosts a PDF page viewer as a Windows Forms user control: it builds a top toolbar and a status
 * strip around a viewer panel, and sends toolbar clicks, typed values and public method calls into
 * a document object that holds scale, rotation, resolution and rendering. The current page index
 * lives here, and toolbar state is recomputed from it and the document after each change.
 * Selections are kept twice, index by index: in `selections` as document points with user data,
 * and in `Canvas.SelectionRectangles` as pixels, so every selection method updates both lists
 * together. Text search and attachment listing use helper objects that a shared factory builds for
 * the same document; attachments are read on a `BackgroundWorker` after a file or stream loads.
 * Slow operations switch to wait cursors and restore the mode cursor in `finally` blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.PDFViewer.Properties;
using Bytescout.PDFViewer.Serialization;
using ProgressOperation = Bytescout.PDFRenderer.OngoingOperation;

namespace Bytescout.PDFViewer
{
	/// <summary>
	/// PDF .NET viewer for Windows Forms applications. Supports PDF pages navigation with toolbar, various text and page layout formatting,
	/// mouse panning and selection, raising keys and mouse events, getting selected text, toolbar customization, PDF document from file or stream,
	/// text search and more.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(PDFViewerControl))]
    public sealed class PDFViewerControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Window message number intercepted in `WndProc`, so the control shows its own menu
        /// instead of passing the message to the base handler.
        /// </summary>
        private const int WM_CONTEXTMENU = 0x007B;

        /// <summary>
        /// Activated again on every change of `RegistrationName` or `RegistrationKey`; its
        /// `IsActivated` state decides whether `WndProc` adds a disabled notice item to context
        /// menus.
        /// </summary>
        internal TrialChecker licenseManager = new TrialChecker();
        private string registrationName;
        private string registrationKey;
        private readonly ViewerPanel viewerPanel;
        private Cursor handCursor;
        /// <summary>
        /// Selection rectangles in document points (pixels / Resolution * 72), each with optional
        /// user data. Index i here must describe the same rectangle as index i of
        /// `Canvas.SelectionRectangles`, which holds it in pixels.
        /// </summary>
        private List<SelectionData> selections = new List<SelectionData>();
        /// <summary>
        /// Zero-based page index; the toolbar shows it plus one. `Clear` writes this field
        /// directly, so resetting to page 0 there raises no `CurrentPageIndexChanged`.
        /// </summary>
        private int currentPageIndex;
        private MouseMode mouseMode;
        private bool showToolbar = true;
        private bool showToolbarFind = true;
        private bool showToolbarRotate = true;
        private bool multiSelectMode;
        private bool lockSelection;
        private bool allowResizeSelectionRectangles;
        private bool showResizeHandlesForActiveSelectionOnly;
        private Color selectionColor = Color.Red;
        private Color inactiveSelectionColor = Color.DarkOrange;
        private ToolStripRenderMode toolStripRenderMode = ToolStripRenderMode.System;
        private bool nightMode;
        /// <summary>
        /// Static, so one factory serves every instance; the first constructor creates it by
        /// reflection and later constructors reuse it.
        /// </summary>
        internal static IFeatureFactory componentFactory;
        /// <summary>
        /// The last string searched. When `Find` gets the same string again it calls `FindNext` to
        /// continue after the previous hit instead of restarting; changing pages resets it to
        /// empty.
        /// </summary>
        private string lastSearchString = string.Empty;
        internal ITextExtractor textSearcher;
        private readonly ImageButtonControl attachmentsButton;
        internal IBookmarkExtractor attachmentReader;
        internal List<RecentDocument> attachments = new List<RecentDocument>();
        /// <summary>
        /// Nesting depth of `BeginBusy`/`EndBusy` pairs, kept at zero or above.
        /// </summary>
        private int busyCounter;
        private readonly ToolStripContainer toolStripContainer;
        private readonly ToolStrip mainToolStrip;
        private readonly ToolStrip statusToolStrip;
        private readonly ToolStripButton previousPageButton;
        private readonly ToolStripTextBox pageNumberTextBox;
        private readonly ToolStripLabel pageCountLabel;
        private readonly ToolStripButton nextPageButton;
        private readonly ToolStripSeparator navigationSeparator;
        private readonly ToolStripButton zoomOutButton;
        private readonly ToolStripButton zoomInButton;
        private readonly ToolStripComboBox scaleComboBox;
        private readonly ToolStripSeparator zoomSeparator;
        private readonly ToolStripButton fitPageButton;
        private readonly ToolStripButton fitWidthButton;
        private readonly ToolStripSeparator fitSeparator;
        private readonly ToolStripButton rotateLeftButton;
        private readonly ToolStripButton rotateRightButton;
        private readonly ToolStripSeparator rotateSeparator;
        private readonly ToolStripButton nightModeButton;
        private readonly ToolStripSeparator nightModeSeparator;
        private readonly ToolStripTextBox searchTextBox;
        private readonly ToolStripButton findButton;
        private readonly ToolStripSeparator findSeparator;
        private readonly ToolStripButton handToolButton;
        private readonly ToolStripButton selectionToolButton;
        private readonly ToolStripLabel selectionCaptionLabel;
        private readonly ToolStripLabel cursorPositionLabel;
        private readonly ToolStripLabel documentCaptionLabel;
        private readonly ToolStripLabel selectionInfoLabel;
        private DocumentSource document;
        private bool scrollBarsAlwaysVisible;
        private KeepAspectRatioOptions keepAspectRatio = KeepAspectRatioOptions.IfShiftPressed;
        private SelectionModifierKeys selectionModifierKey;
        private bool clearSelectionOnClick = true;
        private GraphicsTransformationQuality textSmoothingMode;
        private GraphicsTransformationQuality vectorSmoothingMode;
        private GraphicsTransformationQuality imageInterpolationMode;
        private bool showTextObjects = true;
        private bool showImageObjects = true;
        private bool showVectorObjects = true;
        private bool displayAttachments = true;
        /// <summary>
        /// Limits the warning message box in `Document_Warning` to one per page; the
        /// `CurrentPageIndex` setter clears it.
        /// </summary>
        private bool scriptWarningShown;

        #endregion // Fields

        #region Public events

		/// <summary>
		///     Allows to process key before it will be processed by the control.
		/// </summary>
	    [Description("Allows to process key before it will be processed by the control.")]
		public event PreProcessKeyEventHandler PreProcessKey;

		/// <summary>
		///     Allows to process key after it was processed by the control.
		/// </summary>
	    [Description("Allows to process key after it was processed by the control.")]
		public event PostProcessKeyEventHandler PostProcessKey;

		/// <summary>
		///	Allows to process MouseDown event before it will be processed by the control.
		/// </summary>
	    [Description("Allows to process MouseDown event before it will be processed by the control.")]
		public event PreProcessMouseDownEventHandler PreProcessMouseDown;

		/// <summary>
		///	Allows to process MouseMove event before it will be processed by the control.
		/// </summary>
	    [Description("Allows to process MouseMove event before it will be processed by the control.")]
		public event PreProcessMouseMoveEventHandler PreProcessMouseMove;

		/// <summary>
		///	Allows to process MouseUp event before it will be processed by the control.
		/// </summary>
	    [Description("Allows to process MouseUp event before it will be processed by the control.")]
		public event PreProcessMouseUpEventHandler PreProcessMouseUp;

		/// <summary>
		///	Raised for each reported progress value. Allows to cancel the processing.
		/// </summary>
		[Description("Raised for each reported progress value. Allows to cancel the processing.")]
	    public event ProgressEventHandler ProgressChanged;

	    /// <summary>
	    /// Occurs when current page index changed.
	    /// </summary>
	    [Description("Occurs when current page index changed.")]
		public event EventHandler CurrentPageIndexChanged;

		/// <summary>
		///     Occurs when password required to open PDF document.
		/// </summary>
		[Description("Occurs when password required to open PDF document.")]
		public event EventHandler PasswordRequired
		{
			// Subscribes straight to the document object held at the time of the add, so handlers
			// stay with that object.
			add => Document.PasswordRequired += value;
			remove => Document.PasswordRequired -= value;
		}

	    /// <summary>
	    /// Occurs when the selection rectangle is changed.
	    /// </summary>
	    [Description("Occurs when the selection rectangle is changed.")]
		public event SelectionChangedEventHandler SelectionChanged;
        
	    /// <summary>
	    /// Occurs after the control has pained its content and allows you to add some custom painting.
	    /// </summary>
	    [Description("Occurs after the control has pained its content and allows you to add some custom painting.")]
		public event PaintEventHandler CustomPaint;

		/// <summary>
		///     Occurs when document is changed.
		/// </summary>
		[Description("Occurs when document is changed.")]
		public event EventHandler DocumentChanged
		{
			add => Document.DocumentChanged += value;
			remove => Document.DocumentChanged -= value;
		}

	    /// <summary>
	    /// Allows to modify control's context menu.
	    /// </summary>
	    [Description("Allows to modify control's context menu.")]
		public event ValidateContextMenuEventHandler ValidateContextMenu;

		#endregion // Public events

		#region Public properties

	    [Description("Registration name.")]
	    public string RegistrationName
	    {
		    get => registrationName;
		    // Activation is retried with both values on each change, so the order in which name
		    // and key are set does not matter; the last call sees both.
		    set { registrationName = value; licenseManager.Activate(registrationName, registrationKey); }
	    }

	    [Description("Registration key.")]
	    public string RegistrationKey
	    {
		    get => registrationKey;
		    // Same activation call as the name setter, made with the new key and the stored name.
		    set { registrationKey = value; licenseManager.Activate(registrationName, registrationKey); }
	    }

	    /// <summary>
	    /// Moves the `ProgressChanged` and `Warning` subscriptions from the old document to the new
	    /// one, so a replaced document no longer reaches this control's handlers.
	    /// </summary>
	    internal DocumentSource Document
	    {
		    get => document;
		    set
		    {
			    if (document != null)
			    {
				    document.ProgressChanged -= Document_ProgressChanged;
				    document.Warning -= Document_Warning;
			    }

			    document = value;

			    if (document != null)
			    {
				    document.ProgressChanged += Document_ProgressChanged;
				    document.Warning += Document_Warning;
			    }
		    }
	    }

	    [Browsable(false)]
	    internal ViewerPanel ViewerPanel => viewerPanel;

	    [Browsable(false)]
	    internal PageCanvas Canvas => viewerPanel.Canvas;

        /// <summary>
        /// Gets or sets input PDF stream. Do not dispose the stream until PDF document is used.
        /// </summary>
	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream InputStream
        {
            get => Document.InputStream;
	        set
	        {
				// Resets page index, scroll position, selection, search state and attachments and
				// closes the previous document before the new stream loads.
				Clear();

	            try
	            {
                    Document.InputStream = value;

					// Attachments are listed in the background only after a successful load, when
					// a reader exists and `DisplayAttachments` is on; the result is applied in
					// `AttachmentsWorker_RunWorkerCompleted`.
					if (Document.IsLoaded && attachmentReader != null && DisplayAttachments)
					{
						BackgroundWorker worker = new BackgroundWorker();
						worker.DoWork += AttachmentsWorker_DoWork;
						worker.RunWorkerCompleted += AttachmentsWorker_RunWorkerCompleted;
						worker.RunWorkerAsync();
					}
                }
	            catch (Exception exception)
	            {
	                // Any load failure is rethrown as `PDFViewerException` with the original as
	                // inner exception; because of the throw, `UpdateToolbar` below is reached only
	                // after a successful load.
	                throw new PDFViewerException(exception.Message, exception);
	            }

	            UpdateToolbar();
			}
        }

                /// <summary>
        /// Gets or sets file name with input PDF document to display.
        /// </summary>
	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InputFile
        {
            get => Document.InputFile;

	        set
	        {
				// As with `InputStream`, `Clear` runs first so nothing from the previous document
				// survives into the new one.
				Clear();

	            try
	            {
                    Document.InputFile = value;

					if (Document.IsLoaded && attachmentReader != null && DisplayAttachments)
					{
						BackgroundWorker worker = new BackgroundWorker();
						worker.DoWork += AttachmentsWorker_DoWork;
						worker.RunWorkerCompleted += AttachmentsWorker_RunWorkerCompleted;
						worker.RunWorkerAsync();
					}
                }
	            catch (DocumentCancelledException)
	            {
					throw new PDFViewerCancellationException();
				}
	            catch (Exception exception)
	            {
	                throw new PDFViewerException(exception.Message, exception);
	            }

				UpdateToolbar();
			}
        }

	    /// <summary>
	    /// Gets or sets whether the toolbar is visible.
	    /// </summary>
	    [Description("Show/hide the toolbar.")]
	    [Browsable(true)]
	    [DefaultValue(true)]
	    public bool ShowToolbar
	    {
		    get => showToolbar;
		    // The chained assignment runs right to left: the status strip, then the field, then
		    // the main strip all receive the same value, so both strips always share one
		    // visibility flag.
		    set => mainToolStrip.Visible = showToolbar = statusToolStrip.Visible = value;
	    }

	    /// <summary>
	    /// Gets or sets whether the text search items are visible within a toolbar.
	    /// </summary>
	    [Browsable(true)]
	    [Description("Show/hide text search items on the toolbar.")]
	    [DefaultValue(true)]
	    public bool ShowToolbarFind
	    {
		    get => showToolbarFind;
		    // Text box, button, separator and field all get the same value in one chained
		    // assignment.
		    set => searchTextBox.Visible = findButton.Visible = showToolbarFind = findSeparator.Visible = value;
	    }

	    /// <summary>
	    /// Gets or sets whether the page rotate items are visible within a toolbar.
	    /// </summary>
	    [DefaultValue(true)]
	    [Browsable(true)]
	    [Description("Show/hide rotation buttons on the toolbar.")]
	    public bool ShowToolbarRotate
	    {
		    get => showToolbarRotate;
		    set => rotateLeftButton.Visible = rotateRightButton.Visible = showToolbarRotate = rotateSeparator.Visible = value;
	    }

		/// <summary>
		/// Gets or sets current page index.
		/// </summary>
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [Browsable(false)]
		public int CurrentPageIndex
        {
            get => currentPageIndex;
	        set
            {
                // An unchanged value returns early, so no event, cursor change or toolbar refresh
                // happens. There is no range check here; `NextPage`, `LastPage` and the page box
                // validation keep values inside 0..PageCount-1.
                if (currentPageIndex != value)
                {
                    currentPageIndex = value;

                    // Selections belong to the page they were drawn on, so they are dropped on a
                    // page change unless `LockSelection` keeps them.
                    if (!LockSelection)
                        ClearSelection();

                    // Forces the next `Find` on the new page to start a new search instead of
                    // calling `FindNext` on the old position.
                    lastSearchString = string.Empty;
					scriptWarningShown = false;
					// Wait cursors cover the time the `CurrentPageIndexChanged` handlers take; the
					// `finally` block puts back the mode cursor even if a handler throws.
					mainToolStrip.Cursor = Cursors.WaitCursor;
					Canvas.Cursor = Cursors.WaitCursor;

	                try
	                {
                        OnCurrentPageIndexChanged();
	                }
	                finally
	                {
						mainToolStrip.Cursor = Cursors.Default;
						Canvas.Cursor = MouseMode == MouseMode.Hand ? handCursor : Cursors.Cross;
					}

                    UpdateToolbar();
				}
            }
        }

		/// <summary>
		/// Gets current document's pages count.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public int PageCount => Document.PageCount;

	    /// <summary>
	    /// Gets or sets toolstrip look.
	    /// </summary>
	    [Description("Toolstrip look.")]
	    [Browsable(true)]
	    [DefaultValue(ToolStripRenderMode.System)]
	    public ToolStripRenderMode ToolStripRenderMode
	    {
		    get => toolStripRenderMode;
		    set => mainToolStrip.RenderMode = statusToolStrip.RenderMode = toolStripRenderMode = value;
	    }
        
	    /// <summary>
	    /// Gets or sets document password.
	    /// </summary>
	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public string DocumentPassword
        {
            get => Document.Password;
	        set => Document.Password = value;
	    }

	    /// <summary>
	    /// Gets or sets scroll bars visibility.
	    /// </summary>
	    [Description("Scroll bars visibility.")]
	    [Browsable(true)]
	    [DefaultValue(false)]
	    public bool ScrollBarsAlwaysVisible
	    {
		    get => scrollBarsAlwaysVisible;
		    // Stored only; this setter triggers no redraw or layout.
		    set => scrollBarsAlwaysVisible = value;
	    }

	    /// <summary>
	    /// Gets or sets whether multiple selections are allowed.
	    /// </summary>
	    [DefaultValue(false)]
		[Browsable(true)]
		[Description("Enable/disable multiple selections.")]
        public bool MultiSelectMode
        {
            get => multiSelectMode;
	        set
            {
                // Switching between single and multiple selection drops the active index and every
                // existing rectangle, so neither list carries rectangles made under the other
                // mode.
                multiSelectMode = value;
                Canvas.ActiveSelectionIndex = -1;
                ClearSelection();
            }
        }

		/// <summary>
		/// Gets or sets array of currently selected rectangles that are translated in accordance with displayed scale in percents.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public Rectangle[] Selection
        {
            // Pixel rectangles derived from the stored point rectangles at the current resolution,
            // not the canvas list itself.
            get => GetSelection();
	        set => SetSelection(value);
	    }

		/// <summary>
		/// Gets or sets index of currently active selection.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ActiveSelectionIndex
        {
            get => Canvas.ActiveSelectionIndex;
	        // No range check; the redraw makes the new active rectangle visible at once.
	        set { Canvas.ActiveSelectionIndex = value; Canvas.Redraw(); }
        }

		/// <summary>
		/// Gets or sets currently selected rectangles in document points.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public RectangleF[] SelectionInPoints
        {
            get => GetSelectionInPoints();
	        set => SetSelectionInPoints(value);
	    }

	    /// <summary>
	    /// Gets or sets whether editing of selection rectangle is locked.
	    /// </summary>
	    [DefaultValue(false)]
	    [Description("Prevent user from changing selection with mouse.")]
	    public bool LockSelection
	    {
		    get => lockSelection;
		    // Early return avoids a redraw when the value does not change; the same pattern is
		    // used by the selection look setters below.
		    set { if (lockSelection == value) return; lockSelection = value; Canvas.Redraw();}
	    }

	    /// <summary>
	    /// Gets or sets whether resizing or moving of selection rectangles using mouse is allowed.
	    /// </summary>
	    [DefaultValue(false)]
	    [Description("Allows resizing of selection rectangles using mouse.")]
	    public bool AllowResizeSelectionRectangles
	    {
		    get => allowResizeSelectionRectangles;
		    set { if (allowResizeSelectionRectangles == value) return; allowResizeSelectionRectangles = value; Canvas.Redraw();}
	    }

	    /// <summary>
	    /// Gets or sets whether the resize marks are always displayed around selection rectangles or displayed for active selection only.
	    /// </summary>
	    [DefaultValue(false)]
	    [Description("Whether to show resize handles for active selection only.")]
	    public bool ShowResizeHandlesForActiveSelectionOnly
	    {
		    get => showResizeHandlesForActiveSelectionOnly;
		    set
		    {
			    if (showResizeHandlesForActiveSelectionOnly == value) return;
			    showResizeHandlesForActiveSelectionOnly = value;
			    Canvas.Redraw();
		    }
	    }

	    /// <summary>
	    /// Gets or sets selection rectangle aspect ratio keeping when resizing.
	    /// </summary>
	    [Description("Selection aspect keeping during resizing.")]
	    [DefaultValue(KeepAspectRatioOptions.IfShiftPressed)]
	    public KeepAspectRatioOptions KeepAspectRatio
	    {
		    get => keepAspectRatio;
		    set => keepAspectRatio = value;
	    }

	    /// <summary>
	    /// Gets or sets selection rectangles color.
	    /// </summary>
	    [Description("Color of selection rectangles.")]
	    public Color SelectionColor
	    {
		    get => selectionColor;
		    set
		    {
			    if (selectionColor == value) return;
			    selectionColor = value;
			    Canvas.Redraw();
		    }
	    }

	    /// <summary>
	    /// Designer convention pair: the property is written to generated code only when it differs
	    /// from red, and Reset restores red, matching the field initializer.
	    /// </summary>
	    private bool ShouldSerializeSelectionColor() => SelectionColor != Color.Red;
	    private void ResetSelectionColor() => SelectionColor = Color.Red;

		/// <summary>
		/// Gets or sets color showing selection rectangles when control does not have a focus.
		/// </summary>
	    [Description("Color of inactive selection rectangles.")]
	    public Color InactiveSelectionColor
	    {
		    get => inactiveSelectionColor;
		    set
		    {
			    if (inactiveSelectionColor == value) return;
			    inactiveSelectionColor = value;
			    Canvas.Redraw();
		    }
	    }

	    /// <summary>
	    /// Same designer pair for the inactive colour, with dark orange matching its field
	    /// initializer.
	    /// </summary>
	    private bool ShouldSerializeInactiveSelectionColor() => InactiveSelectionColor != Color.DarkOrange;
	    private void ResetInactiveSelectionColor() => InactiveSelectionColor = Color.DarkOrange;

	    /// <summary>
	    /// Gets or sets control's mouse mode.
	    /// </summary>
	    [Browsable(true)]
	    [DefaultValue(MouseMode.Hand)]
	    [Description("Mouse mode: panning and selection.")]
	    public MouseMode MouseMode
	    {
		    get => mouseMode;
		    set
		    {
			    // Early return keeps an unchanged mode from clearing the active selection index.
			    if (mouseMode == value) return;
			    mouseMode = value;
			    handToolButton.Checked = value == MouseMode.Hand;
			    selectionToolButton.Checked = value == MouseMode.Selection;
			    // Hand mode uses the custom hand cursor; every other mode uses the cross cursor.
			    // The same rule is repeated wherever a wait cursor is restored.
			    Canvas.Cursor = value == MouseMode.Hand ? handCursor : Cursors.Cross;
			    // A mode change leaves no rectangle active, so handles and `ActiveSelectionIndex`
			    // lookups start fresh.
			    Canvas.ActiveSelectionIndex = -1;
			    Canvas.Redraw();
		    }
	    }

	    /// <summary>
	    /// Gets or sets a modifier key to be pressed while left mouse button to start a new selection rectangle.
	    /// </summary>
	    [Description("Modifier key to start new selection rectangle on left mouse button click.")]
	    [DefaultValue(SelectionModifierKeys.None)]
	    public SelectionModifierKeys SelectionModifierKey
	    {
		    get => selectionModifierKey;
		    set => selectionModifierKey = value;
	    }

	    /// <summary>
	    /// Gets or sets whether the current selection is automatically cleared when mouse is clicked outside any selection rectangle.
	    /// </summary>
	    [Description("Keep or clear the selection on mouse click out of selection rectangle.")]
	    [DefaultValue(true)]
	    public bool ClearSelectionOnClick
	    {
		    get => clearSelectionOnClick;
		    set => clearSelectionOnClick = value;
	    }

        /// <summary>
        /// Lets the designer skip writing `BackColor` while it equals `SystemColors.AppWorkspace`;
        /// `ResetBackColor` restores that colour.
        /// </summary>
        internal bool ShouldSerializeBackColor()
        {
	        return BackColor != SystemColors.AppWorkspace;
        }

        public override void ResetBackColor()
        {
            BackColor = SystemColors.AppWorkspace;
        }

	    /// <summary>
	    /// Gets or sets text smoothing mode.
	    /// </summary>
	    [Description("Text smoothing mode.")]
	    [DefaultValue(GraphicsTransformationQuality.HighQuality)]
		public GraphicsTransformationQuality TextSmoothingMode
        {
            get => textSmoothingMode;
	        set => textSmoothingMode = value;
	    }

	    /// <summary>
	    /// Gets or sets vector drawings smoothing mode.
	    /// </summary>
	    [DefaultValue(GraphicsTransformationQuality.HighQuality)]
	    [Description("Vector drawings smoothing mode.")]
		public GraphicsTransformationQuality VectorSmoothingMode
        {
            get => vectorSmoothingMode;
	        set => vectorSmoothingMode = value;
	    }

		/// <summary>
		/// Gets or sets image scaling quality.
		/// </summary>
		[DefaultValue(GraphicsTransformationQuality.HighQuality)]
		[Description("Image scaling quality.")]
		public GraphicsTransformationQuality ImageInterpolationMode
        {
            get => imageInterpolationMode;
	        set => imageInterpolationMode = value;
	    }

	    /// <summary>
	    /// Gets or sets whether text objects of PDF document are displayed.
	    /// </summary>
	    [DefaultValue(true)]
		[Description("Show/hide text objects of PDF document.")]
		public bool ShowTextObjects
        {
            get => showTextObjects;
	        // The cache is reset because `RenderPageImage` reads this flag, and pages already
	        // rendered would otherwise keep showing the old choice. The image and vector flags
	        // below follow the same rule.
	        set { showTextObjects = value; Document.ResetCache(); }
        }

	    /// <summary>
	    /// Gets or sets whether image objects of PDF document are displayed.
	    /// </summary>
	    [DefaultValue(true)]
		[Description("Show/hide image objects of PDF document.")]
		public bool ShowImageObjects
        {
            get => showImageObjects;
	        set { showImageObjects = value; Document.ResetCache(); }
        }

	    /// <summary>
	    /// Gets or sets whether vector objects of PDF document are displayed.
	    /// </summary>
	    [DefaultValue(true)]
		[Description("Show/hide vector objects of PDF document.")]
		public bool ShowVectorObjects
        {
            get => showVectorObjects;
	        set { showVectorObjects = value; Document.ResetCache(); }
        }
	    
	    /// <summary>
	    /// Whether document is loaded.
	    /// </summary>
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [Browsable(false)]
	    public bool IsDocumentLoaded => Document.IsLoaded;

	    /// <summary>
	    /// Gets or sets whether to reset the rotation on page turning.
	    /// </summary>
	    [DefaultValue(false)]
	    [Description("Whether to reset the rotation on page turning.")]
	    public bool ResetRotationOnPageChange
	    {
		    get => Canvas.ResetRotationOnPageChange;
		    set => Canvas.ResetRotationOnPageChange = value;
	    }

	    /// <summary>
	    /// Gets or sets selection cursor look.
	    /// </summary>
	    [DefaultValue(SelectionCursor.SmallCross)]
	    [Description("Selection cursor look.")]
	    public SelectionCursor SelectionCursor
	    {
		    get => Canvas.SelectionCursor;
		    set => Canvas.SelectionCursor = value;
	    }

	    /// <summary>
	    /// Gets or sets whether the visited and rendered PDF pages should be cached in the memory so they are displayed faster when user returns to them again.
	    /// </summary>
	    [DefaultValue(true)]
		[Description("Rendered pages caching.")]
	    public bool CacheVisitedPages
	    {
		    get => Document.CacheVisitedPages;
		    set => Document.CacheVisitedPages = value;
	    }

	    /// <summary>
	    /// Gets or sets whether the 'Night Mode' is enabled. In the night mode document is rendered with black background, black text becomes white, images are dimmed, interface elements of the control are dark too.
	    /// </summary>
	    [DefaultValue(false)]
	    [Description("Gets or sets whether the 'Night Mode' is enabled. In the night mode document is rendered with black background, black text becomes white, images are dimmed, interface elements of the control are dark too.")]
	    public bool NightMode
	    {
		    get => nightMode;
		    // One line syncs the toolbar button, the field and the back colour (grey 105,105,105
		    // when on, AppWorkspace when off), then empties the page cache so pages are rendered
		    // again with the `NightMode` render option.
		    set {nightModeButton.Checked = nightMode = value; BackColor = nightMode ? Color.FromArgb(105, 105, 105) : SystemColors.AppWorkspace; Document.ResetCache(); }
	    }

	    /// <summary>
	    /// Gets or sets whether the attachments tool is displayed on the top right corner of the document.
	    /// </summary>
	    [DefaultValue(true)]
	    [Description("Sets whether to display the attachment extractor. If PDF document contains attachments, a button will be displayed at the top right corner that opens attachment extraction tool.")]
	    public bool DisplayAttachments
	    {
		    get => displayAttachments;
		    set => displayAttachments = value;
	    }

		/// <summary>
		/// Gets control's assembly version.
		/// </summary>
	    [Description("Component version.")]
	    public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

	    /// <summary>
	    /// Returns license information object.
	    /// </summary>
	    public LicenseInfo LicenseInfo => licenseManager.GetLicenseInfo(RegistrationKey);

		#endregion // Public properties
		
        #region Public constructors

		public PDFViewerControl()
        {
            // Built once by reflection from an assembly-qualified type name and cast to
            // `IFeatureFactory`; later instances reuse the static field.
            if (componentFactory == null)
                componentFactory = (IFeatureFactory)Activator.CreateInstance(Type.GetType("Bytescout.PDFViewer.Documents.bxq, Bytescout.PDFViewer"));

            // Initialize document.
            Document = componentFactory.CreateDocument();

            // Initialize text search and attachment extraction.
            textSearcher = componentFactory.CreateTextExtractor(Document);
            // Both helpers are created from the same document object, so they act on whatever that
            // document currently has loaded.
            attachmentReader = componentFactory.CreateAttachmentReader(Document);

            // Marks the control as a container and lets it accept a transparent `BackColor`.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.SupportsTransparentBackColor, true);

            // Hand cursor built from an image resource with its hotspot at (1,1); it is owned by
            // this control and released with `CursorFactory.DestroyCursor` in `Dispose`.
            handCursor = CursorFactory.CreateCursor((Bitmap)ImageResources.Images["cursorHand"], 1, 1);

            // Layout is suspended on each container while children are added; every suspended
            // container is resumed and laid out again near the end of the constructor.
            SuspendLayout();

            toolStripContainer = new ToolStripContainer();
            toolStripContainer.TopToolStripPanel.SuspendLayout();
            toolStripContainer.SuspendLayout();

            // Only the top panel of the container is used; both tool strips are docked there and
            // the viewer fills the content panel.
            toolStripContainer.BottomToolStripPanelVisible = false;
            toolStripContainer.LeftToolStripPanelVisible = false;
            toolStripContainer.RightToolStripPanelVisible = false;
            toolStripContainer.Dock = DockStyle.Fill;

			mainToolStrip = new ToolStrip();
			mainToolStrip.SuspendLayout();

			pageNumberTextBox = new ToolStripTextBox();
			pageCountLabel = new ToolStripLabel();
			previousPageButton = new ToolStripButton();
			nextPageButton = new ToolStripButton();
			navigationSeparator = new ToolStripSeparator();
			zoomOutButton = new ToolStripButton();
			zoomInButton = new ToolStripButton();
			scaleComboBox = new ToolStripComboBox();
			zoomSeparator = new ToolStripSeparator();
			fitPageButton = new ToolStripButton();
			fitWidthButton = new ToolStripButton();
			fitSeparator = new ToolStripSeparator();
			rotateLeftButton = new ToolStripButton();
			rotateRightButton = new ToolStripButton();
			rotateSeparator = new ToolStripSeparator();
			nightModeButton = new ToolStripButton();
			nightModeSeparator = new ToolStripSeparator();
			searchTextBox = new ToolStripTextBox();
			findButton = new ToolStripButton();
			findSeparator = new ToolStripSeparator();
			handToolButton = new ToolStripButton();
			selectionToolButton = new ToolStripButton();

			selectionCaptionLabel = new ToolStripLabel();
			cursorPositionLabel = new ToolStripLabel();
			documentCaptionLabel = new ToolStripLabel();
			selectionInfoLabel = new ToolStripLabel();

			// The order of this array is the left-to-right order of the toolbar items.
			mainToolStrip.Items.AddRange(new ToolStripItem[] { previousPageButton, pageNumberTextBox, pageCountLabel, nextPageButton, navigationSeparator, zoomOutButton, zoomInButton, scaleComboBox, zoomSeparator, fitPageButton, fitWidthButton, fitSeparator, rotateLeftButton, rotateRightButton, rotateSeparator, nightModeButton, nightModeSeparator, searchTextBox, findButton, findSeparator, handToolButton, selectionToolButton });
			mainToolStrip.ShowItemToolTips = true;
			mainToolStrip.Visible = ShowToolbar;
			mainToolStrip.RenderMode = ToolStripRenderMode;

			// Width 30 fits a few page digits; `UpdateToolbar` fills in the actual number.
			pageNumberTextBox.Size = new Size(30, 25);
			pageNumberTextBox.TextBoxTextAlign = HorizontalAlignment.Center;
			pageNumberTextBox.ToolTipText = @"Current Page";
			pageNumberTextBox.Validating += PageNumberTextBox_Validating;
			pageNumberTextBox.Validated += PageNumberTextBox_Validated;
			pageNumberTextBox.KeyDown += PageNumberTextBox_KeyDown;

			pageCountLabel.Size = new Size(32, 22);
			// Placeholder text that sizes the label until `UpdateToolbar` writes the real page
			// count.
			pageCountLabel.Text = @"of 000";
			pageCountLabel.ToolTipText = @"Total Pages";
			pageCountLabel.BackColor = Color.Transparent;

			previousPageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			previousPageButton.Size = new Size(23, 22);
			// Tooltip names the arrow key; holding Ctrl while clicking jumps to the first page
			// through `PreviousPageButton_Click`.
			previousPageButton.ToolTipText = string.Format(@"Previous Page ({0}) | First Page ({0} + Ctrl)", Keys.Left);
			previousPageButton.Image = ImageResources.Images["leftArrowImage"];
			previousPageButton.Click += PreviousPageButton_Click;

			nextPageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			nextPageButton.Size = new Size(23, 22);
			nextPageButton.ToolTipText = string.Format(@"Next Page ({0}) | Last Page ({0} + Ctrl)", Keys.Right);
			nextPageButton.Image = ImageResources.Images["rightArrowImage"];
			nextPageButton.Click += NextPageButton_Click;

			zoomOutButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			zoomOutButton.Size = new Size(23, 22);
			zoomOutButton.ToolTipText = string.Format(@"Zoom Out ({0})", (Keys.Control) | (Keys.OemMinus));
			zoomOutButton.Image = ImageResources.Images["zoomOutImage"];
			zoomOutButton.Click += ZoomOutButton_Click;

			zoomInButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			zoomInButton.Size = new Size(23, 22);
			zoomInButton.ToolTipText = string.Format(@"Zoom In ({0})", (Keys.Control) | (Keys.Oemplus));
			zoomInButton.Image = ImageResources.Images["zoomInImage"];
			zoomInButton.Click += ZoomInButton_Click;

			scaleComboBox.DropDownHeight = 200;
			scaleComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			scaleComboBox.DropDownWidth = 50;
			scaleComboBox.IntegralHeight = false;
			scaleComboBox.ToolTipText = @"Scale";
			scaleComboBox.Size = new Size(50, 25);
			// Preset scales from 400% down to 25%, each carrying its percent value; index 4
			// selects 100% at start.
			scaleComboBox.Items.Add(new ZoomItem("400%", 400));
			scaleComboBox.Items.Add(new ZoomItem("200%", 200));
			scaleComboBox.Items.Add(new ZoomItem("150%", 150));
			scaleComboBox.Items.Add(new ZoomItem("125%", 125));
			scaleComboBox.Items.Add(new ZoomItem("100%", 100));
			scaleComboBox.Items.Add(new ZoomItem("75%", 75));
			scaleComboBox.Items.Add(new ZoomItem("50%", 50));
			scaleComboBox.Items.Add(new ZoomItem("25%", 25));
			scaleComboBox.SelectedIndex = 4;
			// A typed scale is checked when focus leaves the box: `Validating` can cancel and keep
			// focus there, and `Validated` applies the value.
			scaleComboBox.Validating += ScaleComboBox_Validating;
			scaleComboBox.Validated += ScaleComboBox_Validated;
			scaleComboBox.KeyDown += ScaleComboBox_KeyDown;
			scaleComboBox.SelectedIndexChanged += ScaleComboBox_SelectedIndexChanged;

			fitPageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			fitPageButton.Size = new Size(23, 22);
			fitPageButton.ToolTipText = @"Fit Page";
			fitPageButton.Image = ImageResources.Images["fitPageImage"];
			fitPageButton.Click += FitPageButton_Click;

			fitWidthButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			fitWidthButton.Size = new Size(23, 22);
			fitWidthButton.ToolTipText = @"Fit Width";
			fitWidthButton.Image = ImageResources.Images["fitWidthImage"];
			fitWidthButton.Click += FitWidthButton_Click;

			rotateLeftButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			rotateLeftButton.Size = new Size(23, 22);
			rotateLeftButton.ToolTipText = @"Rotate 90 Left";
			rotateLeftButton.Image = ImageResources.Images["rotateLeftImage"];
			rotateLeftButton.Click += RotateLeftButton_Click;

			rotateRightButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			rotateRightButton.Size = new Size(23, 22);
			rotateRightButton.ToolTipText = @"Rotate 90 Right";
			rotateRightButton.Image = ImageResources.Images["rotateRightImage"];
			rotateRightButton.Click += RotateRightButton_Click;

			nightModeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			nightModeButton.Size = new Size(23, 22);
			nightModeButton.ToolTipText = @"Night Mode";
			nightModeButton.Image = ImageResources.Images["nightModeImage"];
			// `CheckOnClick` flips `Checked` before `Click` runs; the handler then toggles
			// `NightMode`, whose setter writes `Checked` again from the new value, so button and
			// property agree.
			nightModeButton.CheckOnClick = true;
			nightModeButton.Click += NightModeButton_Click;

			searchTextBox.Size = new Size(80, 25);
			searchTextBox.ToolTipText = @"Text to Find";
			// Enter in the search box runs `Find` with the box text.
			searchTextBox.KeyDown += SearchTextBox_KeyDown;

			findButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			findButton.Size = new Size(23, 22);
			findButton.ToolTipText = string.Format(@"Find Text ({0})", Keys.F3);
			findButton.Image = ImageResources.Images["findImage"];
			findButton.Click += FindButton_Click;

			handToolButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			handToolButton.Size = new Size(23, 22);
			handToolButton.ToolTipText = string.Format(@"Hand Tool ({0})", Keys.F1);
			// Both tool buttons take their checked state from the current `MouseMode`, and the
			// `MouseMode` setter keeps them in step afterwards.
			handToolButton.Checked = MouseMode == MouseMode.Hand;
			handToolButton.Image = ImageResources.Images["cursorHand"];
			handToolButton.Click += HandToolButton_Click;

			selectionToolButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			selectionToolButton.Size = new Size(23, 22);
			selectionToolButton.ToolTipText = string.Format(@"Selection Tool ({0})", Keys.F2);
			selectionToolButton.Text = "Select";
			selectionToolButton.Checked = MouseMode == MouseMode.Selection;
			selectionToolButton.Image = ImageResources.Images["cursorSelection"];
			selectionToolButton.Click += SelectionToolButton_Click;

			statusToolStrip = new ToolStrip();
			statusToolStrip.SuspendLayout();

			// Status strip order: document caption, selection rectangle text, separator, selection
			// caption, cursor position.
			statusToolStrip.Items.AddRange(new ToolStripItem[] {documentCaptionLabel, selectionInfoLabel, new ToolStripSeparator(), selectionCaptionLabel, cursorPositionLabel});
			statusToolStrip.ShowItemToolTips = true;
			statusToolStrip.Visible = ShowToolbar;
			statusToolStrip.RenderMode = ToolStripRenderMode;

			selectionCaptionLabel.Text = "Selection: -";
			selectionCaptionLabel.BackColor = Color.Transparent;

			cursorPositionLabel.Margin = new Padding(5, 0, 5, 0);
			cursorPositionLabel.Text = "Cur: -";
			cursorPositionLabel.BackColor = Color.Transparent;
			cursorPositionLabel.Image = ImageResources.Images["ruler"];
			// Cursor coordinates shown here come from `Canvas_MouseMove` and are in document
			// points.
			cursorPositionLabel.ToolTipText = string.Format(@"Current cursor coordinate. {0}", Environment.NewLine + Keys.Control + " + Click to copy to clipboard.");

			documentCaptionLabel.Text = "Doc";
			documentCaptionLabel.BackColor = Color.Transparent;

			selectionInfoLabel.Margin = new Padding(5, 0, 5, 0);
			selectionInfoLabel.Text = "-";
			selectionInfoLabel.ToolTipText = @"Text to Find";
			selectionInfoLabel.BackColor = Color.Transparent;
			selectionInfoLabel.Image = ImageResources.Images["copy"];
			// Clicking this label copies the last selection rectangle to the clipboard.
			selectionInfoLabel.Click += SelectionInfoLabel_Click;

			// The panel receives this control; `Canvas` is reached through it, so canvas handlers
			// can only be attached after this line.
			viewerPanel = new ViewerPanel(this);
			viewerPanel.SuspendLayout();
			viewerPanel.Dock = DockStyle.Fill;

			toolStripContainer.TopToolStripPanel.Controls.Add(mainToolStrip);
			toolStripContainer.TopToolStripPanel.Controls.Add(statusToolStrip);
			toolStripContainer.ContentPanel.Controls.Add(viewerPanel);
            
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(toolStripContainer);


			attachmentsButton = new ImageButtonControl();
			// Placed at the top right, 6 pixels in from the edge plus the width of a vertical
			// scroll bar so it does not cover that bar; the right anchor keeps it there on resize.
			attachmentsButton.Location = new Point(Right - attachmentsButton.Width - 6 - SystemInformation.VerticalScrollBarWidth, 6);
			attachmentsButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			// Hidden until the background attachment scan returns a non-null list.
			attachmentsButton.Visible = false;
			attachmentsButton.Pressed += AttachmentsButton_Pressed;

			toolStripContainer.ContentPanel.Controls.Add(attachmentsButton);

			toolStripContainer.ContentPanel.ResumeLayout(false);
			toolStripContainer.TopToolStripPanel.ResumeLayout(false);
			toolStripContainer.TopToolStripPanel.PerformLayout();
			toolStripContainer.ResumeLayout(false);
			toolStripContainer.PerformLayout();

			viewerPanel.ResumeLayout(false);
			viewerPanel.PerformLayout();

            mainToolStrip.ResumeLayout(performLayout: false);
            mainToolStrip.PerformLayout();

			statusToolStrip.ResumeLayout(performLayout: false);
			statusToolStrip.PerformLayout();

			// The button is brought in front of the viewer panel so it is drawn over the page.
			viewerPanel.BringToFront();
			attachmentsButton.BringToFront();

            ResumeLayout(false);
            PerformLayout();

            // Attach our events.
            Canvas.MouseMove += Canvas_MouseMove;
			Canvas.MouseUp += Canvas_MouseUp;
			Canvas.MouseLeave += Canvas_MouseLeave;
			Canvas.SelectionChanged += Canvas_SelectionChanged;

            // With no document loaded, `UpdateToolbar` disables every navigation, zoom, rotate and
            // search item.
            UpdateToolbar();

			// Same cursor rule as the `MouseMode` setter, applied to the initial mode.
			Canvas.Cursor = MouseMode == MouseMode.Hand ? handCursor : Cursors.Cross;
        }
		#endregion // Public constructors

		#region Protected methods
		protected override void Dispose(bool disposing)
        {
            // Unhooks the label and canvas handlers, disposes the search and attachment helpers,
            // detaches and disposes the document, and destroys the custom cursor before base
            // disposal.
            if (disposing)
            {
                selectionInfoLabel.Click -= SelectionInfoLabel_Click;
				Canvas.MouseMove -= Canvas_MouseMove;
				Canvas.MouseUp -= Canvas_MouseUp;
				Canvas.MouseLeave -= Canvas_MouseLeave;
				Canvas.SelectionChanged -= Canvas_SelectionChanged;
                textSearcher?.Dispose();
                attachmentReader?.Dispose();

                if (document != null)
                {
                    document.ProgressChanged -= Document_ProgressChanged;
                    document.Warning -= Document_Warning;
                    document.Dispose();
                }

                if (handCursor != null)
                    CursorFactory.DestroyCursor(handCursor);

                // Cleared after destruction so a second `Dispose(true)` does not destroy the same
                // cursor twice.
                handCursor = null;
            }

            base.Dispose(disposing);
		}
        #endregion // Protected methods

        #region Internal methods

        internal void BeginBusy()
        {
            // Each `BeginBusy` is expected to be paired with an `EndBusy`.
            ++busyCounter;
        }

        internal void EndBusy()
        {
            // Clamped at zero, so an extra `EndBusy` cannot make the counter negative. For
            // example, a counter of 0 stays 0.
            busyCounter = Math.Max(0, busyCounter - 1);
        }

        #endregion // Internal methods

        #region Private methods

        private void UpdateToolbar()
        {
			// Recomputes every toolbar state from the page index and the document. Example: with
			// PageCount 5 and index 4, the box shows "5", the label "of 5", Previous is enabled
			// and Next is disabled. With nothing loaded, everything except the label text is
			// disabled.
			pageNumberTextBox.Text = (CurrentPageIndex + 1).ToString(CultureInfo.InvariantCulture);
			pageCountLabel.Text = @"of " + Document.PageCount;
			previousPageButton.Enabled = Document.IsLoaded && currentPageIndex > 0;
			nextPageButton.Enabled = Document.IsLoaded && currentPageIndex < Document.PageCount - 1;
			pageNumberTextBox.Enabled = Document.IsLoaded;
			zoomInButton.Enabled = Document.IsLoaded;
			zoomOutButton.Enabled = Document.IsLoaded;
			scaleComboBox.Enabled = Document.IsLoaded;
			fitPageButton.Enabled = Document.IsLoaded;
			fitWidthButton.Enabled = Document.IsLoaded;
			rotateLeftButton.Enabled = Document.IsLoaded;
			rotateRightButton.Enabled = Document.IsLoaded;
			searchTextBox.Enabled = Document.IsLoaded;
			findButton.Enabled = Document.IsLoaded;
			// Written with the invariant culture and a percent sign, because `ZoomIn`, `ZoomOut`
			// and scale validation parse this text back after removing "%".
			scaleComboBox.Text = Document.Scale.ToString(CultureInfo.InvariantCulture) + '%';
        }

        private void OnCurrentPageIndexChanged()
        {
            // The null-conditional call makes the event a no-op when nobody subscribes.
            CurrentPageIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirrors canvas selection changes into `selections` in document points, then refreshes
        /// the status label. Conversion: points = pixels / Resolution * 72; at Resolution 144 a
        /// rectangle at X 288 px becomes 288 / 144 * 72 = 144 pt.
        /// </summary>
        private void Canvas_SelectionChanged(object sender, SelectionChange change, int index)
        {
            switch (change)
            {
				case SelectionChange.Added:
					{
						Rectangle rect = Canvas.SelectionRectangles[index];
						float scale = Document.Resolution;
						// A rectangle drawn with the mouse gets null user data, and its index in
						// `selections` is the position where it is appended.
						selections.Add(new SelectionData(new RectangleF(rect.X / scale * 72, rect.Y / scale * 72, rect.Width / scale * 72, rect.Height / scale * 72), null));
						OnSelectionChanged(SelectionChange.Added, index);
						break;
					}

	            case SelectionChange.Updated:
					{
						Rectangle rect = Canvas.SelectionRectangles[index];
						float scale = Document.Resolution;
						// An update replaces only the rectangle, so user data attached to that
						// index is kept.
						selections[index].Rectangle = new RectangleF(rect.X / scale * 72, rect.Y / scale * 72, rect.Width / scale * 72, rect.Height / scale * 72);
						OnSelectionChanged(SelectionChange.Updated, index);
						break;
					}

	            case SelectionChange.Cleared:
					selections.Clear();
					OnSelectionChanged(SelectionChange.Cleared, index);
					break;

				case SelectionChange.Assigned:
					// On Assigned the whole list is rebuilt from the canvas pixels through
					// `SetSelection`, which gives every entry null user data; subscribers receive
					// index -1.
					SetSelection(Canvas.SelectionRectangles.ToArray());
					OnSelectionChanged(SelectionChange.Assigned, -1);
					break;
			}

			// In multi-select mode the label describes the rectangle at the event index; otherwise
			// it describes rectangle 0. An out-of-range or -1 index leaves the rectangle empty,
			// and the label shows "-".
			var selection = SelectionInPoints;
			RectangleF activeSelection = RectangleF.Empty;
			if (selection.Length > 0)
			{
				int selectionIndex = MultiSelectMode ? index : 0;
				if(selectionIndex > -1 && selectionIndex < selection.Length)
					activeSelection = selection[selectionIndex];
			}
			
			// `RectangleF.IsEmpty` is true when width or height is not positive, so a zero-height
			// rectangle also shows "-". Values print with up to four decimals, e.g. 12.5 prints as
			// "12.5".
			if (!activeSelection.IsEmpty)
				selectionInfoLabel.Text = $"({activeSelection.Left.ToString("0.####", CultureInfo.InvariantCulture)}, {activeSelection.Top.ToString("0.####", CultureInfo.InvariantCulture)}), {activeSelection.Width.ToString("0.####", CultureInfo.InvariantCulture)}, {activeSelection.Height.ToString("0.####", CultureInfo.InvariantCulture)}";
			else
				selectionInfoLabel.Text = "-";
		}

        private void PreviousPageButton_Click(object sender, EventArgs e)
        {
            // Ctrl held at click time jumps to the first page instead of stepping back one page.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
				FirstPage();
            else
                PrevPage();
        }

        private void NextPageButton_Click(object sender, EventArgs e)
        {
            // Ctrl held at click time jumps to the last page instead of stepping forward one page.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
				LastPage();
            else
                NextPage();
        }

        private void ZoomOutButton_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        private void ZoomInButton_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        private void FitPageButton_Click(object sender, EventArgs e)
        {
            FitPage();
        }

        private void FitWidthButton_Click(object sender, EventArgs e)
        {
            FitWidth();
        }

        private void RotateLeftButton_Click(object sender, EventArgs e)
        {
            RotateLeft();
		}

        private void RotateRightButton_Click(object sender, EventArgs e)
        {
            RotateRight();
        }

		private void NightModeButton_Click(object sender, EventArgs e)
		{
		    // The button already toggled its own check state; flipping the property re-renders
		    // pages and sets the check again from the new value.
		    NightMode = !NightMode;
		}
		#endregion // Private methods

        #region Public methods

        public void NextPage()
        {
            // Nothing happens on the last page. With no pages, 0 < -1 is false, so an empty
            // document is also a no-op.
            if (CurrentPageIndex < Document.PageCount - 1)
            {
                int index = CurrentPageIndex;
                CurrentPageIndex = index + 1;
            }
        }

		public void LastPage()
		{
            // Only moves when not already on the last page, so no redundant page change event is
            // raised.
            if (CurrentPageIndex < Document.PageCount - 1)
                CurrentPageIndex = Document.PageCount - 1;
		}

		public void PrevPage()
        {
            // Nothing happens on page 0.
            if (CurrentPageIndex > 0)
            {
                int index = CurrentPageIndex;
                CurrentPageIndex = index - 1;
            }
        }

		public void FirstPage()
		{
            if (CurrentPageIndex > 0)
                CurrentPageIndex = 0;
		}

		public void ZoomOut()
        {
            ZoomOut(10);
        }

        public void ZoomOut(int stepPercents)
        {
            int value;
            // The current scale is read back from the combo box text, not from `Document.Scale`;
            // text that does not parse after removing "%" makes this a no-op.
            if (int.TryParse(scaleComboBox.Text.Replace("%", ""), out value))
            {
                // Clamped at 10%: "15%" with step 10 gives 10, and "12%" gives max(10, 2) = 10.
                value = Math.Max(10, value - stepPercents);
                SetScale(value);
                UpdateToolbar();
            }
        }

        public void ZoomIn()
        {
            ZoomBy(10);
        }

        internal void ZoomBy(int stepPercents)
        {
            int value;
            if (int.TryParse(scaleComboBox.Text.Replace("%", ""), out value))
            {
                // Capped at 1000%, the `SetScale` maximum: "995%" with step 10 gives 1000.
                value = Math.Min(1000, value + stepPercents);
                SetScale(value);
                UpdateToolbar();
            }
        }

        public void FitPage()
        {
            float scale;
            // `PageBounds` is measured at the current scale, so the ratio found below is applied
            // to `Document.Scale` rather than used as an absolute percent.
            Size pageSize = Canvas.PageBounds.Size;
            Rectangle clientRectangle = ClientRectangle;
            Size clientRectangleSize = clientRectangle.Size;
            // The height ratio is tried first, and the width ratio replaces it when the page would
            // then be too wide. Example: client 800x600, page 400x1000 at 100% gives 0.6; 400 *
            // 0.6 = 240 fits in 800, so the new scale is 60%.
            scale = (float) clientRectangleSize.Height / pageSize.Height;

            if ((int) (pageSize.Width * scale) > clientRectangleSize.Width)
            {
                scale = (float) clientRectangleSize.Width / pageSize.Width;
            }

            // The product is truncated to an int; a result of 0 or above 1000 makes `SetScale`
            // throw.
            SetScale((int) (Document.Scale * scale));
            UpdateToolbar();
        }

        public void FitWidth()
        {
            float scale;
            Size pageSize = Canvas.PageBounds.Size;
            Rectangle clientRectangle = ClientRectangle;
            Size clientRectangleSize = clientRectangle.Size;
            // Example: client width 1000 and page width 500 at 100% give a ratio of 2, so the new
            // scale is 200%.
            scale = (float)clientRectangleSize.Width / pageSize.Width;

            SetScale((int)(Document.Scale * scale));
            UpdateToolbar();
        }

        public void Copy()
        {
	        // Surrounding white space is trimmed, and an empty result leaves the clipboard
	        // unchanged.
	        var text = GetSelectedText().Trim();
            if (text.Length > 0)
                Clipboard.SetText(text);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RotateFlipType Rotation => Document.Rotation;

        public void RotateLeft()
        {
 			// Steps counterclockwise: None to 270, 90 to None, 180 to 90, 270 to 180. Any flipped
 			// value throws `ArgumentOutOfRangeException`.
 			switch (Document.Rotation)
			{
			case RotateFlipType.RotateNoneFlipNone:
			    Document.Rotation = RotateFlipType.Rotate270FlipNone;
				break;

			case RotateFlipType.Rotate90FlipNone:
			    Document.Rotation = RotateFlipType.RotateNoneFlipNone;
			    break;

			case RotateFlipType.Rotate180FlipNone:
                Document.Rotation = RotateFlipType.Rotate90FlipNone;
			    break;

			case RotateFlipType.Rotate270FlipNone:
			    Document.Rotation = RotateFlipType.Rotate180FlipNone;
			    break;

			default:
			    throw new ArgumentOutOfRangeException();
			}

			// Setting the unchanged scale again lets the document apply the new rotation and
			// re-derives selection pixels from the stored points.
			SetScale(Document.Scale);
        }

		public void RotateRight()
        {
            // Steps clockwise: None to 90, 90 to 180, 180 to 270, 270 to None; flipped values
            // throw.
            switch (Document.Rotation)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    Document.Rotation = RotateFlipType.Rotate90FlipNone;
                    break;

                case RotateFlipType.Rotate90FlipNone:
                    Document.Rotation = RotateFlipType.Rotate180FlipNone;
                    break;

                case RotateFlipType.Rotate180FlipNone:
                    Document.Rotation = RotateFlipType.Rotate270FlipNone;
                    break;

                case RotateFlipType.Rotate270FlipNone:
                    Document.Rotation = RotateFlipType.RotateNoneFlipNone;
                    break;

                default:
			        throw new ArgumentOutOfRangeException();
            }

            SetScale(Document.Scale);
        }

        public void Rotate180()
        {
            // Adds a half turn: None and 180 swap, and 90 and 270 swap; flipped values throw.
            switch (Document.Rotation)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    Document.Rotation = RotateFlipType.Rotate180FlipNone;
                    break;

                case RotateFlipType.Rotate90FlipNone:
                    Document.Rotation = RotateFlipType.Rotate270FlipNone;
                    break;

                case RotateFlipType.Rotate180FlipNone:
                    Document.Rotation = RotateFlipType.RotateNoneFlipNone;
                    break;

                case RotateFlipType.Rotate270FlipNone:
                    Document.Rotation = RotateFlipType.Rotate90FlipNone;
                    break;

                default:
			        throw new ArgumentOutOfRangeException();
            }

            SetScale(Document.Scale);
        }

        public void ResetRotation()
        {
            // Returns to no rotation whatever the current value is, so unlike the step methods it
            // never throws on flipped values.
            Document.Rotation = RotateFlipType.RotateNoneFlipNone;

            SetScale(Document.Scale);
        }

		/// <summary>
		/// Gets or sets scale.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Scale
        {
            get => Document.Scale;
	        // `SetScale` alone does not refresh the toolbar, so this setter follows it with
	        // `UpdateToolbar` to keep the scale text in step.
	        set { SetScale(value); UpdateToolbar(); }
        }

        public void SetScale(int scaleInPercents)
        {
            // Accepts 1..1000 percent only; anything else throws before the cursors or document
            // change.
            if (scaleInPercents <= 0)
                throw new ArgumentException(@"Value must be positive.", "scaleInPercents");

            if (scaleInPercents > 1000)
                throw new ArgumentException(@"Value must be less than or equal to 1000%.", "scaleInPercents");

            mainToolStrip.Cursor = Cursors.WaitCursor;
			Canvas.Cursor = Cursors.WaitCursor;

		    try
		    {
                // Selections are saved in points before the scale changes, because only the point
                // form stays valid; the pixel rectangles are then rebuilt from the new
                // `Document.Resolution`.
                RectangleF[] savedSelectionInPoints = SelectionInPoints;
                if (savedSelectionInPoints.Length == 0)
                {
                    Document.Scale = scaleInPercents;
                    // With no selection the scale is set and the method returns; the `finally`
                    // block still restores the cursors.
                    return;
                }

                Document.Scale = scaleInPercents;
                // Reapplying the points rebuilds both lists but drops user data and resets the
                // active selection index.
                SetSelectionInPoints(savedSelectionInPoints);
            }
            finally
            {
				mainToolStrip.Cursor = Cursors.Default;
				Canvas.Cursor = MouseMode == MouseMode.Hand ? handCursor : Cursors.Cross;
			}
        }

        private void PageNumberTextBox_Validating(object sender, CancelEventArgs e)
        {
            int value;
            // Accepts page numbers 1..PageCount; the `--value` inside the condition turns the
            // typed number into a zero-based index. Example with 5 pages: "3" gives 2 and passes,
            // while "0" gives -1 and is rejected.
            if (int.TryParse(pageNumberTextBox.Text, out value) && --value >= 0 && value < Document.PageCount)
                return;

            // Cancelling keeps focus in the box until a valid page number is typed.
            e.Cancel = true;
        }

        private void PageNumberTextBox_Validated(object sender, EventArgs e)
        {
            // `Validated` follows only a `Validating` call that was not cancelled, so the text
            // parses here.
            CurrentPageIndex = int.Parse(pageNumberTextBox.Text) - 1;
        }

        private void PageNumberTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus to the canvas makes the box validate, and a valid number changes the
            // page.
            if (e.KeyCode == Keys.Return)
                Canvas.Focus();
        }

        private void ScaleComboBox_Validating(object sender, CancelEventArgs e)
        {
            int value;
            // Accepts 1..999 after removing "%"; for example "150%" passes as 150.
            if (int.TryParse(scaleComboBox.Text.Replace("%", ""), out value) && value >= 1 && value < 1000)
                return;

            e.Cancel = true;
        }

        private void ScaleComboBox_Validated(object sender, EventArgs e)
        {
            SetScale(int.Parse(scaleComboBox.Text.Replace("%", "")));
        }

        private void ScaleComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                Canvas.Focus();
        }

        private void ScaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Moving focus away from the combo box makes it validate, and
            // `ScaleComboBox_Validated` then applies the picked preset.
            Canvas.Focus();
        }

        /// <summary>
        /// Clears the resources associated with PDF document, resets control.
        /// </summary>
        public void Clear()
        {
            // The search and attachment helpers are reset so no text or attachment list from the
            // previous document is reused.
            textSearcher?.Reset();
            attachmentReader?.Reset();
            attachments.Clear();

            attachmentsButton.Visible = false;
            // Written to the field, so no page change event or toolbar refresh happens here; the
            // input setters call `UpdateToolbar` after loading.
            currentPageIndex = 0;
            Canvas.ScrollPosition = new Point(0, 0);

            ClearSelection();
            // Selections are cleared before the document closes; the document object itself is
            // kept for the next load.
            Document.Close();
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    Find(searchTextBox.Text);
                    // Marks the key as handled after the search runs.
                    e.Handled = true;
                    break;
            }
        }

        private void FindButton_Click(object sender, EventArgs e)
        {
            Find(searchTextBox.Text);
        }

		/// <summary>
		/// Looks for the text within the PDF pages starting on current page and then moving forward through the pages till the last one.
		/// </summary>
		/// <param name="searchString">Text to be searched.</param>
		/// <param name="feedbackType">Feedback type displayed to the user when text search is finished and some results are found or not.</param>
		/// <returns>Whether any result is found.</returns>
		public bool Find(string searchString, TextSearchFeedbackType feedbackType)
        {
            // Returns false with no document, an empty or null string, or no text searcher.
            if (!Document.IsLoaded)
                return false;

            if (string.IsNullOrEmpty(searchString))
                return false;

            if (textSearcher == null)
                return false;

            // Load the document text.
	        if (!textSearcher.IsLoaded())
	        {
		        if (!string.IsNullOrEmpty(InputFile))
			        textSearcher.LoadFile(InputFile);
		        else if (InputStream != null)
			        textSearcher.LoadStream(InputStream);
		        else
			        return false;
	        }

            bool result;
			int pageIndex = CurrentPageIndex;
			mainToolStrip.Cursor = Cursors.WaitCursor;
            Canvas.Cursor = Cursors.WaitCursor;

            try
			{
				// A new string starts a search on the current page; the same string again
				// continues after the previous hit. The loop then tries later pages one by one.
				// Example: current page 2 of 5 with a hit only on page 4 tries 2, then 3, then 4
				// and stops there.
				result = searchString != lastSearchString ? textSearcher.Find(pageIndex, searchString, false) : textSearcher.FindNext();

				while (!result)
				{
					pageIndex++;

					if (pageIndex >= Document.PageCount)
						break;

					result = textSearcher.Find(pageIndex, searchString, false);
				}
            }
            finally
            {
				mainToolStrip.Cursor = Cursors.Default;
				Canvas.Cursor = MouseMode == MouseMode.Hand ? handCursor : Cursors.Cross;
			}

			if (result)
			{
				// The page changes first because that setter clears selections and
				// `lastSearchString`; the found rectangle is selected only afterwards, and
				// `lastSearchString` is stored at the end.
				CurrentPageIndex = pageIndex;
				SelectionInPoints = new RectangleF[] { textSearcher.GetFoundRectangle() };
				// Scrolls so the found rectangle, read back from the pixel selection, is in view.
				viewerPanel.ScrollToRectangle(Rectangle.Round(Selection[0]));
			}
			else
			{
				if (feedbackType == TextSearchFeedbackType.MessageBox)
				{
					// If the user agrees, the search restarts at page 0 with a cleared last
					// string, so the recursive call starts a new search. Each further "Yes" after
					// a miss recurses once more.
					if (MessageBox.Show(@"String not found. Do you want to search the entire document?", @"Find", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						CurrentPageIndex = 0;
						lastSearchString = string.Empty;
						return Find(searchString, TextSearchFeedbackType.MessageBox);
					}

					// After "No" the string is recorded, so the next call with it continues with
					// `FindNext`.
					lastSearchString = searchString;
				}
				else if (feedbackType == TextSearchFeedbackType.Beep)
				{
					// Beep feedback only sounds; nothing else changes state.
					SystemSounds.Beep.Play();
				}

				return false;
			}

            lastSearchString = searchString;
			
            return result;
		}

		/// <summary>
		/// Looks for the text within the PDF pages starting on current page and then moving forward through the pages till the last one.
		/// </summary>
		/// <param name="searchString">Text to be searched.</param>
		/// <returns>Whether any result is found.</returns>
		public bool Find(string searchString)
		{
			// Shorthand that uses message box feedback when no match is found.
			return Find(searchString, TextSearchFeedbackType.MessageBox);
		}

	    private void HandToolButton_Click(object sender, EventArgs e)
	    {
            handToolButton.Checked = true;
		    selectionToolButton.Checked = false;

		    // The `MouseMode` setter sets both check states again and also updates the cursor and
		    // active selection.
		    MouseMode = MouseMode.Hand;
	    }

	    private void SelectionToolButton_Click(object sender, EventArgs e)
	    {
            handToolButton.Checked = false;
			selectionToolButton.Checked = true;

			// Same as the hand button: the setter switches the cursor to the cross and clears the
			// active selection index.
			MouseMode = MouseMode.Selection;
		}

		private void Canvas_MouseMove(object sender, MouseEventArgs e)
		{
			float scale = Document.Resolution;
			// Mouse pixels are turned into document points by adding the scroll position, removing
			// the page offset and scaling by 72 / Resolution. Example: e.X 150, scroll 50, page
			// offset 20 and Resolution 144 give (150 + 50 - 20) / 144 * 72 = 90 pt.
			float x = (e.X + Canvas.ScrollPosition.X - Canvas.PageOffset.X) / scale * 72;
			float y = (e.Y + Canvas.ScrollPosition.Y - Canvas.PageOffset.Y) / scale * 72;

			cursorPositionLabel.Text = "Cur: " + x.ToString("0.####", CultureInfo.InvariantCulture) + ", " + y.ToString("0.####", CultureInfo.InvariantCulture);

		    // While a rectangle is being dragged in selection mode, the label shows it live in
		    // points. Position uses the same offset formula as the cursor; width and height are
		    // only scaled.
		    if (MouseMode == MouseMode.Selection && Canvas.IsSelecting)
		    {
                RectangleF rectangle = Canvas.SelectionRectangle;
                rectangle.X = (Canvas.SelectionRectangle.X + Canvas.ScrollPosition.X - Canvas.PageOffset.X) / scale * 72;
                rectangle.Y = (Canvas.SelectionRectangle.Y + Canvas.ScrollPosition.Y - Canvas.PageOffset.Y) / scale * 72;
                rectangle.Width = Canvas.SelectionRectangle.Width / scale * 72;
                rectangle.Height = Canvas.SelectionRectangle.Height / scale * 72;

				selectionInfoLabel.Text = string.Format("({0}, {1}), {2}, {3}", rectangle.Left.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Top.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Width.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Height.ToString("0.####", CultureInfo.InvariantCulture));
			}
		}

        private void Canvas_MouseLeave(object sender, EventArgs e)
        {
			// Clears the coordinate text once the pointer leaves the canvas.
			cursorPositionLabel.Text = string.Format("Cur: -");
		}

		private void Canvas_MouseUp(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Left:
				{
				  // On left button release the label shows the active rectangle; with no selection
				  // it shows "-", and with no active index it keeps its current text.
				  var selection = SelectionInPoints;
                  if (selection.Length == 0)
                  {
	                  selectionInfoLabel.Text = "-";
                      return;
                  }

                  int index = ActiveSelectionIndex;
                  if (index == -1)
                      return;

				  // Assumes `ActiveSelectionIndex` is within the `selections` range, since both
				  // lists are kept the same length.
				  RectangleF rectangle = selection[index];
                  string text = string.Format("({0}, {1}), {2}, {3}", rectangle.Left.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Top.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Width.ToString("0.####", CultureInfo.InvariantCulture), rectangle.Height.ToString("0.####", CultureInfo.InvariantCulture));
                  selectionInfoLabel.Text = text;
                  break;
				}
			}
		}

        private void CopyMenuItem_Click(object sender, EventArgs e)
        {
            // Context menu action that copies the selected text through `Copy`.
            Copy();
        }

        private void SelectionInfoLabel_Click(object sender, EventArgs e)
        {
	        // Copies the most recently added rectangle, not the active one, using two decimals;
	        // the beep confirms the copy. Nothing happens with no selection.
	        var selectionInPoints = SelectionInPoints;
            if (selectionInPoints.Length == 0)
                    return;

	        var rectangle = selectionInPoints[selectionInPoints.Length - 1];
            Clipboard.SetText(string.Format("({0}, {1}), {2}, {3}", rectangle.Left.ToString("0.00", CultureInfo.InvariantCulture), rectangle.Top.ToString("0.00", CultureInfo.InvariantCulture), rectangle.Width.ToString("0.00", CultureInfo.InvariantCulture), rectangle.Height.ToString("0.00", CultureInfo.InvariantCulture)));
            SystemSounds.Beep.Play();
		}

		/// <summary>
		/// Returns the text of either the selected PDF page area (if any) or the whole page.
		/// </summary>
		public string GetSelectedText(bool keepFormatting = false)
		{
			// With no active rectangle every selection rectangle is passed, possibly an empty
			// array; with an active one, only that rectangle is passed.
			int index = ActiveSelectionIndex;
			var selection = index == -1 ? SelectionInPoints : null;

			if (index != -1)
				selection = new[] { SelectionInPoints[ActiveSelectionIndex] };

			try
			{
				// A null searcher makes this return null rather than an empty string.
				return textSearcher?.GetText(Document, CurrentPageIndex, selection, keepFormatting);
			}
			catch (TextExtractionException)
			{
				// A page the extractor cannot process shows a message box, and the method then
				// returns an empty string.
				string text = "This page cannot be processed. Sorry! Please, contact us to let us handle it.";
				string caption = Assembly.GetExecutingAssembly().GetName().Name;
				MessageBox.Show(text, caption, MessageBoxButtons.OK);
			}

			return string.Empty;
		}

        internal void RaiseCustomPaint(PaintEventArgs e)
        {
            // Passes the caller's paint arguments on to `CustomPaint` subscribers; with none,
            // nothing happens.
            CustomPaint?.Invoke(this, e);
        }

		///<summary>
		///Translates rectangle coordinates from document points space into screen pixels
		///</summary>
		///<param name="rectangle">Rectangle's coordinates in document points space</param>
		///<returns>Rectangle's coordinates in screen pixels space</returns>
		public Rectangle TranslateRectangleFromPointsToPixels(RectangleF rectangle)
		{
			var viewRectangle = Rectangle.Empty;

			float scale = Document.Resolution;
			// Inverse of the pixel-to-point conversion: points * Resolution / 72, truncated, then
			// shifted by scroll and page offset. Example: X 90 pt at Resolution 144 gives 180 px,
			// and with scroll 50 and offset 20, 180 - 50 + 20 = 150.
			viewRectangle.X = (int)(rectangle.X / 72 * scale) - Canvas.ScrollPosition.X + Canvas.PageOffset.X;
			viewRectangle.Y = (int)(rectangle.Y / 72 * scale) - Canvas.ScrollPosition.Y + Canvas.PageOffset.Y;
			// Width and height are only scaled, since offsets do not change a size.
			viewRectangle.Width = (int)(rectangle.Width / 72 * scale);
			viewRectangle.Height = (int)(rectangle.Height / 72 * scale);

			return viewRectangle;
		}
		
		///<summary>
		///Translates point coordinates from document points space into screen pixels
		///</summary>
		///<param name="point">Point's coordinates in document points space</param>
		///<returns>Point's coordinates in screen pixels space</returns>
		public Point TranslatePointFromPointsToPixels(PointF point)
		{
			var viewPoint = Point.Empty;

			float scale = Document.Resolution;
			// Same formula as the rectangle version, applied to a single point, with truncation
			// toward zero.
			viewPoint.X = (int) (point.X / 72 * scale) - Canvas.ScrollPosition.X + Canvas.PageOffset.X;
			viewPoint.Y = (int) (point.Y / 72 * scale) - Canvas.ScrollPosition.Y + Canvas.PageOffset.Y;

			return viewPoint;
		}
		
		///<summary>
		///Translates rectangle coordinates into current displayed page
		///</summary>
		///<param name="rectangle">Rectangle coordinates in screen pixels</param>
		///<returns>Rectangle's coordinates in screen pixels with current display apply</returns>
		public Rectangle TranslateRectangleToViewport(Rectangle rectangle)
		{
			var viewRectangle = rectangle;
			// Converts page pixel coordinates to viewport coordinates by removing the scroll and
			// adding the page offset; the size is copied unchanged.
			viewRectangle.X = rectangle.X - Canvas.ScrollPosition.X + Canvas.PageOffset.X;
			viewRectangle.Y = rectangle.Y - Canvas.ScrollPosition.Y + Canvas.PageOffset.Y;

			return viewRectangle;
		}

		///<summary>
		///Translates point coordinates into current displayed page
		///</summary>
		///<param name="point">Point coordinates in screen pixels</param>
		///<returns>Rectangle's coordinates in screen pixels with current display apply</returns>
		public Point TranslatePointToViewport(Point point)
		{
			var viewPoint = new Point();

			// Same shift as the rectangle version: page pixels minus scroll plus page offset.
			viewPoint.X = point.X - Canvas.ScrollPosition.X + Canvas.PageOffset.X;
			viewPoint.Y = point.Y - Canvas.ScrollPosition.Y + Canvas.PageOffset.Y;

			return viewPoint;
		}

		///<summary>
		///Translates rectangle coordinates from screen pixels space into document points
		///</summary>
		///<param name="rectangle">Rectangle's coordinates in screen pixels space</param>
		///<returns>Rectangle's coordinates in document points space</returns>
		public RectangleF TranslateRectangleToDocumentPoints(Rectangle rectangle)
		{
			RectangleF documentRectangle = RectangleF.Empty;

			float scale = Document.Resolution;
			// Matches the formula used in `Canvas_MouseMove`, so these results agree with the
			// coordinates shown in the status strip.
			documentRectangle.X = (rectangle.X + Canvas.ScrollPosition.X - Canvas.PageOffset.X) / scale * 72;
			documentRectangle.Y = (rectangle.Y + Canvas.ScrollPosition.Y - Canvas.PageOffset.Y) / scale * 72;
			documentRectangle.Width = rectangle.Width / scale * 72;
			documentRectangle.Height = rectangle.Height / scale * 72;

			return documentRectangle;
		}

		///<summary>
		///Translates point coordinates from screen pixels space into document points
		///</summary>
		///<param name="point">Point's coordinates in screen pixels space</param>
		///<returns>Point's coordinates in document points space</returns>
		public PointF TranslatePointToDocumentPoints(Point point)
		{
			var documentPoint = PointF.Empty;

			float scale = Document.Resolution;
			// Viewport pixel to points, using the same offset and 72 / Resolution scaling as the
			// rectangle version.
			documentPoint.X = (point.X + Canvas.ScrollPosition.X - Canvas.PageOffset.X) / scale * 72;
			documentPoint.Y = (point.Y + Canvas.ScrollPosition.Y - Canvas.PageOffset.Y) / scale * 72;

			return documentPoint;
		}
		
		/// <summary>
		/// Returns the size of the document page in points.
		/// </summary>
		/// <returns>Size of the current page in points.</returns>
		public SizeF GetPageRectangle()
		{
			// Returns an empty size when no document is loaded, instead of asking the document for
			// a page size.
			if (IsDocumentLoaded)
				return Document.GetPageSize(CurrentPageIndex);
			return SizeF.Empty;
		}
		#endregion

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
				case WM_CONTEXTMENU:
					{
						// The lParam packs screen X in its low 16 bits and Y in the high 16 bits,
						// both signed; the short casts keep negative values. Example: 0xFFF60064
						// gives x = 100 and y = -10.
						int x = (short)((checked((long)m.LParam) & 0xFFFFL));
						int y = (short)((checked((long)m.LParam) & -65536L) >> 16);
						// Screen coordinates are converted to client coordinates because the menus
						// are shown relative to this control.
						var point = PointToClient(new Point(x, y));

						// Menu priority: an assigned `ContextMenuStrip` with items, then a legacy
						// `ContextMenu` with items, then a default menu built on each call.
						if (ContextMenuStrip != null && ContextMenuStrip.Items.Count > 0)
						{
							// When not activated, a disabled bold notice item and a separator are
							// inserted at the top before the menu shows; this happens each time
							// the menu opens.
							if (!licenseManager.IsActivated)
							{
								var item = new ToolStripMenuItem("Trial version");
								item.Enabled = false;
								item.Font = new Font(ContextMenuStrip.Font, FontStyle.Bold);
								ContextMenuStrip.Items.Insert(0, item);
								ContextMenuStrip.Items.Insert(1, new ToolStripSeparator());
							}
							ContextMenuStrip.Show(this, point);
						}
						else if (ContextMenu != null && ContextMenu.MenuItems.Count > 0)
						{
							// For the legacy menu the separator and disabled notice are appended
							// at the end instead.
							if (!licenseManager.IsActivated)
							{
								var item = new MenuItem("Trial version");
								item.Enabled = false;
								ContextMenu.MenuItems.Add("-");
								ContextMenu.MenuItems.Add(item);
							}
							ContextMenu.Show(this, point);
						}
						else
						{
							// The default menu is built fresh on every right click, and
							// `ValidateContextMenu` subscribers may change it before it is shown.
							var menu = CreateDefaultContextMenu();
							if (menu == null || menu.Items.Count <= 0)
								break;

							OnValidateContextMenu(menu);
							menu.Show(this, point);
							if (!licenseManager.IsActivated)
							{
								var item = new ToolStripMenuItem("Trial version");
								item.Enabled = false;
								item.Font = new Font(menu.Font, FontStyle.Bold);
								menu.Items.Insert(0, item);
								menu.Items.Insert(1, new ToolStripSeparator());
							}
						}
					}
					// The message is consumed here in every branch, so the base window procedure
					// never handles it.
					return;
            }

			base.WndProc(ref m);
		}

		private ContextMenuStrip CreateDefaultContextMenu()
		{
			var result = new ContextMenuStrip();

			// The one default item copies the selected text; it is enabled only while at least one
			// selection rectangle exists.
			var item = new ToolStripMenuItem("Copy Text to Clipboard", ImageResources.Images["copy"], CopyMenuItem_Click);
			item.Enabled = selections.Count > 0;
			result.Items.Add(item);

			return result;
		}

		private void OnValidateContextMenu(ContextMenuStrip contextMenu)
		{
			// Gives subscribers the default menu so they can add, remove or disable items before
			// it appears.
			if (ValidateContextMenu != null)
				ValidateContextMenu(this, contextMenu);
		}

		private void AttachmentsButton_Pressed(object sender, EventArgs e)
		{
			// The dialog is modal and receives this control; `using` disposes it after it closes.
			using (var form = new RecentDocumentsForm(this))
			    form.ShowDialog();
		}

		private void AttachmentsWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on a worker thread and only calls the reader; no controls are touched here.
			e.Result = attachmentReader.GetAttachments();
		}

		private void AttachmentsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			var result = e.Result;
			// A non-null result shows the button on top and replaces the attachment list; a null
			// result leaves the button hidden.
			if (result != null)
			{
                attachmentsButton.BringToFront();
                attachmentsButton.Visible = true;
                attachments = (List<RecentDocument>) e.Result;
			}
		}

        private void Document_ProgressChanged(object sender, ProgressOperation operation, double progress, ref bool cancel)
        {
            // The renderer's operation value is cast by number to this control's
            // `OngoingOperation`, and `cancel` passes the subscriber's decision back to the
            // document.
            OnProgressChanged(progress, (OngoingOperation)operation, ref cancel);
        }

        private void OnProgressChanged(double progress, OngoingOperation operation, ref bool cancel)
        {
            ProgressEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                // Rounded to two decimals, midpoints away from zero; for example 0.125 becomes
                // 0.13. Without subscribers no rounding happens.
                progress = Math.Round(progress, 2, MidpointRounding.AwayFromZero);
                handler(this, operation, progress, ref cancel);
            }
        }

		private void Document_Warning(object sender, string message, ref bool allow)
		{
			// The message box appears at most once per page, because only the `CurrentPageIndex`
			// setter clears the flag.
			if (!scriptWarningShown)
			{
				scriptWarningShown = true;

				string text = "Limited version doesn\'t support Javascript actions.";
				string caption = Assembly.GetExecutingAssembly().GetName().Name;
				MessageBox.Show(text, caption, MessageBoxButtons.OK);
			}

			// The request is refused every time, whether or not the message was shown.
			allow = false;
		}

		internal Image RenderPageImage(int pageIndex)
		{
			// Options are rebuilt from the current properties on every call, so rotation, quality,
			// object filters and night mode take effect on the next render. The quality enums are
			// cast by number to the renderer's enum.
			var renderOptions = new RenderOptions
			{
				RotateFlipType = Rotation,
				TextSmoothingMode = (Bytescout.PDFRenderer.GraphicsTransformationQuality) TextSmoothingMode,
				ImageInterpolationMode = (Bytescout.PDFRenderer.GraphicsTransformationQuality) ImageInterpolationMode,
				VectorSmoothingMode = (Bytescout.PDFRenderer.GraphicsTransformationQuality) VectorSmoothingMode,
				RenderTextObjects = ShowTextObjects,
				RenderImageObjects = ShowImageObjects,
				RenderVectorObjects = ShowVectorObjects,
				NightMode = NightMode
			};

			return Document.RenderPage(pageIndex, renderOptions);
		}

		#region Public events callbacks

		internal void RaisePreProcessKey(Keys key, ref bool handled)
        {
            // Subscribers can set `handled` to keep the control from processing the key.
            PreProcessKey?.Invoke(this, key, ref handled);
        }

        internal void RaisePostProcessKey(Keys key)
        {
            PostProcessKey?.Invoke(this, key);
        }

        internal void RaisePreProcessMouseDown(MouseEventArgs e, ref bool handled)
        {
            if (PreProcessMouseDown != null)
            {
                // The arguments are copied into a new `MouseEventArgs`, so subscribers get their
                // own object with the same values and the control as sender.
                var args = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                PreProcessMouseDown(this, args, ref handled);
            }
        }

        internal void RaisePreProcessMouseMove(MouseEventArgs e, ref bool handled)
        {
            if (PreProcessMouseMove != null)
            {
                var args = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                PreProcessMouseMove(this, args, ref handled);
            }
        }

        internal void RaisePreProcessMouseUp(MouseEventArgs e, ref bool handled)
        {
            if (PreProcessMouseUp != null)
            {
                var args = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                PreProcessMouseUp(this, args, ref handled);
            }
        }
        #endregion // Public events

        /// <summary>
        /// Clears the current selection.
        /// </summary>
        public void ClearSelection()
        {
			// Empties both lists together and redraws; the active selection index is left as it
			// is.
			selections.Clear();
            Canvas.SelectionRectangles.Clear();

            Canvas.Redraw();
        }

		/// <summary>
		/// Removes selection rectangle at specified index.
		/// </summary>
		/// <param name="selectionIndex">Index of selection rectangle to be removed.</param>
		public void RemoveSelectionAt(int selectionIndex)
        {
            // Out-of-range indices are ignored without an error.
            if (selectionIndex < 0 || selectionIndex >= Canvas.SelectionRectangles.Count)
                return;

            // The active index is cleared because removing an entry shifts every later index down
            // by one.
            Canvas.ActiveSelectionIndex = -1;
            selections.RemoveAt(selectionIndex);
            Canvas.SelectionRectangles.RemoveAt(selectionIndex);
			Canvas.Redraw();
        }

	    private void OnSelectionChanged(SelectionChange change, int index)
	    {
		    SelectionChanged?.Invoke(this, change, index);
	    }

		/// <summary>
		/// Gets currently selected rectangles that are translated in accordance with displayed scale in percents.
		/// </summary>
		public Rectangle[] GetSelection()
        {
            // Points to pixels, rounded: 72 pt at Resolution 96 gives 96 px, and 10 pt gives
            // 13.33, so 13 px. No scroll or page offset is applied.
            float scale = Document.Resolution;

            Rectangle[] rectangles = new Rectangle[selections.Count];
            for (int i = 0; i < selections.Count; ++i)
            {
                var selection = selections[i].Rectangle;
                rectangles[i] = new Rectangle(
                    (int) Math.Round((selection.X/72f*scale)),
                    (int) Math.Round((selection.Y/72f*scale)),
                    (int) Math.Round((selection.Width/72f*scale)),
                    (int) Math.Round((selection.Height/72f*scale)));
            }

            return rectangles;
        }

		/// <summary>
		/// Sets current selection.
		/// </summary>
		/// <param name="newSelection">New selection of rectangles.</param>
		public void SetSelection(IList<Rectangle> newSelection)
        {
            // Null or empty input clears everything. Otherwise both lists are replaced by new
            // ones: pixels are copied as given, points are computed from them (100 px at 96 gives
            // 75 pt), and all user data becomes null.
            Canvas.ActiveSelectionIndex = -1;

            if (newSelection != null)
            {
                if (newSelection.Count == 0)
                {
                    selections.Clear();
                    Canvas.SelectionRectangles.Clear();
                    Canvas.Redraw();
                    return;
                }

                var scale = Document.Resolution;
                var newSelectionTranslated = new List<Rectangle>();
	            List<SelectionData> newSelectionData = new List<SelectionData>();
	            for (int i = 0; i < newSelection.Count; ++i)
                {
                    newSelectionTranslated.Add(newSelection[i]);

					newSelectionData.Add(new SelectionData(new RectangleF(
							newSelection[i].X / scale * 72,
							newSelection[i].Y / scale * 72,
							newSelection[i].Width / scale * 72,
							newSelection[i].Height / scale * 72),
						null));
                }

				selections = newSelectionData;
	            Canvas.SelectionRectangles = newSelectionTranslated;

	            Canvas.Redraw();
            }
            else
            {
                selections.Clear();
                Canvas.SelectionRectangles.Clear();
                Canvas.Redraw();
            }
        }

		/// <summary>
		/// Gets currently selected rectangles in document points.
		/// </summary>
        public RectangleF[] GetSelectionInPoints()
        {
            // Returns a new array; `RectangleF` is a struct, so editing the array does not change
            // the stored selection.
            RectangleF[] rectangles = new RectangleF[selections.Count];
            for (int i = 0; i < selections.Count; ++i)
                rectangles[i] = selections[i].Rectangle;

            return rectangles;
        }

		/// <summary>
		/// Sets current selection in document points.
		/// </summary>
		/// <param name="newSelection">New selection of rectangles.</param>
		public void SetSelectionInPoints(IList<RectangleF> newSelection)
        {
            // Points are stored exactly as given, and pixels are rounded from them. Example: X 36
            // pt at Resolution 150 gives 36 / 72 * 150 = 75 px. User data is set to null.
            Canvas.ActiveSelectionIndex = -1;

            if (newSelection != null)
            {
                if (newSelection.Count == 0)
                {
                    selections.Clear();
                    Canvas.SelectionRectangles.Clear();
                    Canvas.Redraw();
                    return;
                }

                var scale = Document.Resolution;
                var newSelectionTranslated = new List<Rectangle>();
	            List<SelectionData> newSelectionData = new List<SelectionData>();
				for (int i = 0; i < newSelection.Count; ++i)
                {
                    newSelectionTranslated.Add(new Rectangle(
                        (int) Math.Round(newSelection[i].X/72f*scale),
                        (int) Math.Round(newSelection[i].Y/72f*scale),
                        (int) Math.Round(newSelection[i].Width/72f*scale),
                        (int) Math.Round(newSelection[i].Height/72f*scale)));

					newSelectionData.Add(new SelectionData(newSelection[i], null));
				}

		        selections = newSelectionData;
				Canvas.SelectionRectangles = newSelectionTranslated;

                Canvas.Redraw();
            }
            else
            {
                selections.Clear();
                Canvas.SelectionRectangles.Clear();
                Canvas.Redraw();
            }
        }

		/// <summary>
		/// Gets currently selected rectangles alogn with user defined data for each.
		/// </summary>
		public SelectionData[] GetSelectionAndUserData()
		{
			// The array is new, but the `SelectionData` objects inside are the same ones the
			// control holds, so changing their user data changes the control's data.
			return selections.ToArray();
		}

		/// <summary>
		/// Sets current selection along with user defined data for each rectangle.
		/// </summary>
		/// <param name="newSelection">New selection of rectangles with user defined data.</param>
		public void SetSelectionAndUserData(IList<SelectionData> newSelection)
		{
			// Null or empty input clears everything. Otherwise the pixel list is rebuilt from each
			// entry's points, and the caller's `SelectionData` objects are stored in a copied
			// list, so later changes to those objects are seen here.
			Canvas.ActiveSelectionIndex = -1;

			if (newSelection != null)
			{
				if (newSelection.Count == 0)
				{
					selections.Clear();
					Canvas.SelectionRectangles.Clear();
					Canvas.Redraw();
					return;
				}

				var scale = Document.Resolution;
				var newSelectionTranslated = new List<Rectangle>();
				for (int i = 0; i < newSelection.Count; ++i)
				{
					newSelectionTranslated.Add(new Rectangle(
						(int)Math.Round(newSelection[i].Rectangle.X / 72f * scale),
						(int)Math.Round(newSelection[i].Rectangle.Y / 72f * scale),
						(int)Math.Round(newSelection[i].Rectangle.Width / 72f * scale),
						(int)Math.Round(newSelection[i].Rectangle.Height / 72f * scale)));
				}

				Canvas.SelectionRectangles = newSelectionTranslated;
			}
			else
			{
				selections.Clear();
				Canvas.SelectionRectangles.Clear();
				Canvas.Redraw();
				return;
			}

			// Only the list is copied; the entries are the caller's objects.
			selections = new List<SelectionData>(newSelection);
			Canvas.Redraw();
		}

		/// <summary>
		/// Adds rectangle to current selection.
		/// </summary>
		/// <param name="rectangle">Rectangle to be added to current selection.</param>
		/// <param name="userData">Additional data to attach to the selection rectangle (used for mapping application's data to rectangle).</param>
		/// <returns>Index of added rectangle in the Selection array.</returns>
		public int AddSelection(Rectangle rectangle, object userData = null)
        {
			// Appends to both lists at the same position and returns that index. The pixel
			// rectangle is stored as given and its points are derived; the active index is
			// unchanged.
			var scale = Document.Resolution;
			Canvas.SelectionRectangles.Add(rectangle);

			selections.Add(new SelectionData(new RectangleF(rectangle.X / scale * 72, rectangle.Y / scale * 72, rectangle.Width / scale * 72, rectangle.Height / scale * 72), userData));
			Canvas.Redraw();

			return selections.Count - 1;
        }

		/// <summary>
		/// Adds ractangle in document points to current selection.
		/// </summary>
		/// <param name="rectangle">Rectangle in document points to be added to current selection.</param>
		/// <param name="userData">Additional data to attach to the selection rectangle (used for mapping application's data to rectangle).</param>
		/// <returns>Index of added rectangle in the SelectionInPoints array.</returns>
		public int AddSelectionInPoints(RectangleF rectangle, object userData = null)
        {
			// The points are stored as given, and the pixel rectangle is rounded from them before
			// both are appended.
			var scale = Document.Resolution;
			Canvas.SelectionRectangles.Add(new Rectangle((int)Math.Round(rectangle.X / 72f * scale), (int)Math.Round(rectangle.Y / 72f * scale), (int)Math.Round(rectangle.Width / 72f * scale), (int)Math.Round(rectangle.Height / 72f * scale)));

            selections.Add(new SelectionData(rectangle, userData));

            Canvas.Redraw();

			return selections.Count - 1;
        }
        
		/// <summary>
		/// Adds selection with user defined data.
		/// </summary>
		/// <param name="selectionData">Rectangle in document points with user defined data to be added to current selection.</param>
		/// <returns>Index of added rectangle in the Selection array.</returns>
		public int AddSelectionAndUserData(SelectionData selectionData)
		{
			// The caller's object itself is stored, not a copy; the pixel rectangle is derived
			// from its points.
			var scale = Document.Resolution;
			Canvas.SelectionRectangles.Add(new Rectangle((int)Math.Round(selectionData.Rectangle.X / 72f * scale), (int)Math.Round(selectionData.Rectangle.Y / 72f * scale), (int)Math.Round(selectionData.Rectangle.Width / 72f * scale), (int)Math.Round(selectionData.Rectangle.Height / 72f * scale)));

			selections.Add(selectionData);

			Canvas.Redraw();

			return selections.Count - 1;
		}

		/// <summary>
		/// Adds selection rectangles with user defined data to current selection.
		/// </summary>
		/// <param name="selectionData">Rectangles in document points with user defined data to be added to current selection.</param>
		public void AddSelectionAndUserData(IList<SelectionData> selectionData)
		{
			// A null or empty list clears the whole current selection; otherwise the new
			// rectangles are appended after the existing ones in both lists, keeping their indexes
			// aligned.
			Canvas.ActiveSelectionIndex = -1;

			if (selectionData != null)
			{
				if (selectionData.Count == 0)
				{
					selections.Clear();
					Canvas.SelectionRectangles.Clear();
					Canvas.Redraw();
					return;
				}

				var scale = Document.Resolution;
				var newSelectionTranslated = new List<Rectangle>();
				for (int i = 0; i < selectionData.Count; ++i)
				{
					newSelectionTranslated.Add(new Rectangle(
						(int)Math.Round(selectionData[i].Rectangle.X / 72f * scale),
						(int)Math.Round(selectionData[i].Rectangle.Y / 72f * scale),
						(int)Math.Round(selectionData[i].Rectangle.Width / 72f * scale),
						(int)Math.Round(selectionData[i].Rectangle.Height / 72f * scale)));
				}

				Canvas.SelectionRectangles.AddRange(newSelectionTranslated);
				selections.AddRange(selectionData);
			}
			else
			{
				selections.Clear();
				Canvas.SelectionRectangles.Clear();
				Canvas.Redraw();
				return;
			}

			Canvas.Redraw();
		}

		/// <summary>
		/// Updates user defined data for specified selection rectangle.
		/// </summary>
		/// <param name="selectionIndex">Index of selection rectangle to update.</param>
		/// <param name="userData">User defined data to associate with the rectangle.</param>
		public void UpdateSelectionUserData(int selectionIndex, object userData)
		{
			// Indices outside 0..Count-1 throw `IndexOutOfRangeException`; the rectangle stays the
			// same and no redraw happens.
			if (selectionIndex < 0 || selectionIndex > selections.Count - 1)
				throw new IndexOutOfRangeException("The value for 'selectionIndex' is out of range");

			selections[selectionIndex].UserData = userData;
		}

		/// <summary>
		/// Specifies method to handle progress reported while processing the document.
		/// </summary>
		/// <param name="sender">The control that reports the progress.</param>
		/// <param name="ongoingOperation">Operation in progress.</param>
		/// <param name="progress">Progress value.</param>
		/// <param name="cancel">Set to true to cancel the processing.</param>
		public delegate void ProgressEventHandler(object sender, OngoingOperation ongoingOperation, double progress, ref bool cancel);
	}
}
