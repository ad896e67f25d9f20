using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// How a viewer presents the document: toolbar, menu bar and window controls, window size and
	/// position, and the title shown.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ViewerPreferences
	{
		private readonly PdfDictionary2 dictionary;

		internal ViewerPreferences() : this(new PdfDictionary2())
		{
		}

		internal ViewerPreferences(PdfDictionary2 dictionary)
		{
			this.dictionary = dictionary;
		}

		public bool HideToolbar
		{
			get { return GetFlag("HideToolbar"); }
			set { SetFlag("HideToolbar", value); }
		}

		public bool HideMenubar
		{
			get { return GetFlag("HideMenubar"); }
			set { SetFlag("HideMenubar", value); }
		}

		public bool HideWindowUI
		{
			get { return GetFlag("HideWindowUI"); }
			set { SetFlag("HideWindowUI", value); }
		}

		public bool FitWindow
		{
			get { return GetFlag("FitWindow"); }
			set { SetFlag("FitWindow", value); }
		}

		public bool CenterWindow
		{
			get { return GetFlag("CenterWindow"); }
			set { SetFlag("CenterWindow", value); }
		}

		public bool DisplayDocTitle
		{
			get { return GetFlag("DisplayDocTitle"); }
			set { SetFlag("DisplayDocTitle", value); }
		}

		internal PdfDictionary2 GetDictionary()
		{
			return dictionary;
		}

		private bool GetFlag(string key)
		{
			PdfBoolean value = dictionary[key] as PdfBoolean;
			return value != null && value.GetValue();
		}

		private void SetFlag(string key, bool value)
		{
			dictionary.Set(key, new PdfBoolean(value));
		}
	}
}
