global using RenderOptions = Bytescout.PDFRenderer.RenderingOptions;

using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Bytescout.PDFViewer
{
	/// <summary>
	/// Kind of change reported by the SelectionChanged event.
	/// </summary>
	public enum SelectionChange
	{
		Added,
		Updated,
		Cleared,
		Assigned
	}

	/// <summary>
	/// Mouse mode of the viewer: panning or rectangle selection.
	/// </summary>
	public enum MouseMode
	{
		Hand,
		Selection
	}

	/// <summary>
	/// When the aspect ratio of a selection rectangle is kept while it is resized.
	/// </summary>
	public enum KeepAspectRatioOptions
	{
		IfShiftPressed,
		Always,
		Never
	}

	/// <summary>
	/// Modifier key to hold with the left mouse button to start a new selection rectangle.
	/// </summary>
	public enum SelectionModifierKeys
	{
		None,
		Shift,
		Control,
		Alt
	}

	/// <summary>
	/// Rendering quality of text, vector drawings and images.
	/// </summary>
	public enum GraphicsTransformationQuality
	{
		HighQuality,
		HighSpeed
	}

	/// <summary>
	/// Look of the cursor in selection mode.
	/// </summary>
	public enum SelectionCursor
	{
		SmallCross,
		LargeCross
	}

	/// <summary>
	/// Feedback given to the user when a text search ends.
	/// </summary>
	public enum TextSearchFeedbackType
	{
		None,
		MessageBox,
		Beep
	}

	/// <summary>
	/// Operation reported by the ProgressChanged event.
	/// </summary>
	public enum OngoingOperation
	{
		DocumentLoading,
		DocumentProcessing
	}

	public delegate void PreProcessKeyEventHandler(object sender, Keys key, ref bool handled);

	public delegate void PostProcessKeyEventHandler(object sender, Keys key);

	public delegate void PreProcessMouseDownEventHandler(object sender, MouseEventArgs e, ref bool handled);

	public delegate void PreProcessMouseMoveEventHandler(object sender, MouseEventArgs e, ref bool handled);

	public delegate void PreProcessMouseUpEventHandler(object sender, MouseEventArgs e, ref bool handled);

	public delegate void SelectionChangedEventHandler(object sender, SelectionChange change, int index);

	public delegate void ValidateContextMenuEventHandler(object sender, ContextMenuStrip contextMenu);

	/// <summary>
	/// Error raised by the viewer while it opens or shows a document.
	/// </summary>
	public class PDFViewerException : Exception
	{
		public PDFViewerException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Raised when loading is cancelled from the ProgressChanged event.
	/// </summary>
	public class PDFViewerCancellationException : PDFViewerException
	{
		public PDFViewerCancellationException() : base("Operation was cancelled.", null)
		{
		}
	}

	/// <summary>
	/// Raised by the document source when a ProgressChanged handler cancels the loading.
	/// </summary>
	internal class DocumentCancelledException : Exception
	{
	}

	/// <summary>
	/// Raised when the text of a page cannot be extracted.
	/// </summary>
	internal class TextExtractionException : Exception
	{
		public TextExtractionException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Licence information of the control.
	/// </summary>
	public class LicenseInfo
	{
		public string LicenseType { get; internal set; }

		public string LicenseKey { get; internal set; }

		public override string ToString()
		{
			return "LicenseType: " + LicenseType + ", LicenseKey: " + LicenseKey;
		}
	}

	/// <summary>
	/// Licence check of the control. No key is known to it, so it never activates and the
	/// control stays a trial version.
	/// </summary>
	internal class TrialChecker
	{
		public bool IsActivated { get; private set; }

		public void Activate(string name, string key)
		{
			IsActivated = false;
		}

		public LicenseInfo GetLicenseInfo(string key)
		{
			return new LicenseInfo { LicenseType = "Trial", LicenseKey = key };
		}
	}

	/// <summary>
	/// An entry of the scale combo box: its caption and the scale in percents.
	/// </summary>
	internal class ZoomItem
	{
		public string Text { get; }

		public int Value { get; }

		public ZoomItem(string text, int value)
		{
			Text = text;
			Value = value;
		}

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// Makes cursors from the embedded images.
	/// </summary>
	internal static class CursorFactory
	{
		public static Cursor CreateCursor(Bitmap bitmap, int xHotSpot, int yHotSpot)
		{
			return new Cursor(bitmap.GetHicon());
		}

		public static void DestroyCursor(Cursor cursor)
		{
			cursor.Dispose();
		}
	}

	/// <summary>
	/// Version facts of the control's assembly, written to the log.
	/// </summary>
	internal static class ComponentUtil
	{
		public static string AssemblyFileVersion
		{
			get
			{
				var attribute = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute));
				return attribute != null ? attribute.Version : Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public static string BuildInfo => Assembly.GetExecutingAssembly().GetName().Version + " " + (IntPtr.Size == 4 ? "x86" : "x64");
	}
}

namespace Bytescout.PDFViewer.Serialization
{
	/// <summary>
	/// A selection rectangle in document points with the user data attached to it.
	/// </summary>
	[Serializable]
	public class SelectionData
	{
		public RectangleF Rectangle { get; set; }

		public object UserData { get; set; }

		public SelectionData(RectangleF rectangle, object userData)
		{
			Rectangle = rectangle;
			UserData = userData;
		}
	}
}

// The control's rendering options are the renderer's own (010 Bytescout.PDFRenderer.RenderingOptions);
// the control imports this namespace, which held them under the name RenderOptions.
namespace Bytescout.PDFViewer.Properties
{
}
