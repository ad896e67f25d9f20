/*
 * Collects the fixed English text of the watermarking GUI in one static class: option names,
 * button and menu captions, dialog prompts and error messages. Two members, FolderDoesNotExist and
 * ProcessingError, are composite format strings whose numbered placeholders must be filled, for
 * example through String.Format, before the text is shown. Every member is const, so its value is
 * copied into each calling assembly at compile time. Editing a value here only takes effect in
 * code rebuilt against this class.
 */
using System;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Text and the four date entries are five content kinds: plain text, then short and long
		/// dates, each with a variant that adds the time.
		/// </summary>
		public const string Text = "Text";
		public const string ShortDate = "Short Date";
		public const string ShortDateWithTime = "Short Date with Time";
		public const string LongDate = "Long Date";
		public const string LongDateWithTime = "Long Date with Time";
		public const string Left = "Left";
		public const string Top = "Top";
		public const string Center = "Center";
		public const string Right = "Right";
		public const string Bottom = "Bottom";
		/// <summary>
		/// The nine positions combine the three rows Top, Middle and Bottom with the three columns
		/// Left, Center and Right to form a 3 by 3 grid.
		/// </summary>
		public const string TopLeft = "Top Left";
		public const string TopCenter = "Top Center";
		public const string TopRight = "Top Right";
		public const string MiddleLeft = "Middle Left";
		public const string MiddleCenter = "Middle Center";
		public const string MiddleRight = "Middle Right";
		public const string BottomLeft = "Bottom Left";
		public const string BottomCenter = "Bottom Center";
		public const string BottomRight = "Bottom Right";
		public const string Pixels = "Pixels";
		public const string Percents = "Percents";
		public const string SizePercents = "Size, %";
		public const string SizePoints = "Size, pt";
		public const string Transparency = "Transparency";
		public const string Clockwise = "Clockwise";
		public const string Counterclockwise = "Counterclockwise";
		/// <summary>
		/// This caption and the three button captions further down keep an ampersand inside the
		/// text, so any exact string comparison against them must include it.
		/// </summary>
		public const string LoadProfile = "Load profil&e";
		public const string SaveProfile = "Save profil&e";
		public const string RegisterNow = "Register now and get unlock code!";
		public const string FindMore = "Find more about commercial versions";
		public const string Start = "Start!";
		public const string Next = "Next";
		public const string Finish = "Finish";
		/// <summary>
		/// There is one placeholder: {0} takes the folder path, and the \n moves the question to
		/// its own line. For example, String.Format(FolderDoesNotExist, "Out") puts Out in quotes
		/// before the prompt.
		/// </summary>
		public const string FolderDoesNotExist = "Folder \"{0}\" does not exist.\nCreate this folder automatically?";
		public const string SizeInPixels = "Size in pixels";
		public const string PercentageOfOriginal = "Percentage of original";
		public const string ActualPrintSize = "Actual/Print size";
		public const string Grayscale = "Grayscale";
		public const string Sepia = "Sepia";
		public const string BlurLight = "Blur Light";
		public const string BlurHard = "Blur Hard";
		public const string TextureWeaveLight = "Texture (Weave) Light";
		public const string TextureWeaveHard = "Texture (Weave) Hard";
		public const string TextureFiberLight = "Texture (Fiber) Light";
		public const string TextureFiberHard = "Texture (Fiber) Hard";
		public const string TextureOilLight = "Texture (Oil) Light";
		public const string TextureOilHard = "Texture (Oil) Hard";
		/// <summary>
		/// There are two placeholders: {0} takes the file name and {1} the error text, which comes
		/// after a blank line because of the doubled \n.
		/// </summary>
		public const string ProcessingError = "The file \"{0}\" cannot be processed due the following error:\n\n{1}";
		public const string FileName = "File Name";
		public const string FileSize = "File Size";
		public const string NoImages = "(no input images)";
		public const string SelectFolder = "Select Folder";
		public const string SelectFiles = "Select Files";
		public const string PathTooLong = "Please try to copy images into a folder with shorter name, for example:\nС:\\MyImages\\ and then add images from this folder.";
		public const string Removing = "Removing";
		public const string ConfirmRemoving = "Are you sure you want to remove selected files from the list?";
		public const string Clearing = "Clearing";
		public const string ConfirmClearing = "Are you sure you want to clear the list?";
		public const string SinglePreset = "Single Preset";
		public const string MultiplePresets = "Multiple Presets";
		public const string MarkSelected = "Mark Selected";
		public const string UnmarkOtherPresets = "Unmark Other Presets";
		public const string UnmarkAll = "Unmark All";
		public const string MarkAll = "Mark All";
		public const string NoChecked = "You have not checked any watermark.";
		/// <summary>
		/// These are three length units, and each label carries its abbreviation in parentheses.
		/// </summary>
		public const string Inches = "Inches (in.)";
		public const string Centimetres = "Centimetres (cm)";
		public const string Millimetres = "Millimetres (mm)";
		/// <summary>
		/// These four resize options name which dimensions limit the result, and the last one drops
		/// the aspect ratio.
		/// </summary>
		public const string WidthOnly = "Width only";
		public const string HeightOnly = "Height only";
		public const string WidthAndHeight = "Width and height";
		public const string DoNotKeepAspectRatio = "Do not keep aspect ratio";
		public const string ButtonInsertMacros = "&Insert Macros";
		public const string ButtonMoreMacros = "&More Macros";
		public const string ButtonSpecialSymbols = "&Special Symbols";
		public const string RemoveSettings = "Are you sure you want to remove all settings of Bytescout Watermarking from the registry?";
		public const string FromBottomLeftToTopRight = "From Bottom Left to Top Right";
		public const string FromTopLeftToBottomRight = "From Top Left to Bottom Right";
		public const string FillRate = "Fill Rate";

		/// <summary>
		/// From here on, the strings cover the language choice, the about entry, input validation
		/// messages and four ways of naming a file.
		/// </summary>
		public const string DefaultLanguage = "Default (English)";
		public const string Language = "Language";
		public const string About = "About...";
		public const string PleaseRestart = "Please restart the application to apply language change.";
		public const string PleaseEnterText = "Please enter text.";
		public const string PleaseChooseWatermarkImage = "Please choose watermark image.";
		public const string InvalidMaxWidth = "Invalid max width.";
		public const string FileNameWithExtension = "Filename with extension";
		public const string FileNameWithoutExtension = "Filename without extension";
		public const string FullPath = "Full path";
		public const string Directory = "Directory";
	}
}
