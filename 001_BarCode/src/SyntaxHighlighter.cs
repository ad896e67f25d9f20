/*
 * Provides a RichTextBox-based editor control that recolors its whole text whenever the text or
 * the chosen language changes. The constructor, the Language setter and OnTextChanged all call
 * Highlight. Highlight suspends redrawing, paints everything black, then runs four passes in
 * order: keywords in blue, quoted spans in dark red, block spans in green, and line spans in
 * green. Every pass colors by moving the control's own selection through ApplyColor, so a later
 * pass overwrites an earlier one; for example, a keyword inside a quoted span ends up dark red.
 * The caller's caret and selection are saved before the passes and put back afterwards, and
 * redrawing is switched back on in a finally block.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Bytescout.BarCode;

/// <summary>
/// Because coloring works by changing SelectionStart, SelectionLength and SelectionColor, any code
/// that calls ApplyColor moves the visible selection and must restore it itself, as Highlight does.
/// </summary>
class SyntaxHighlighter : System.Windows.Forms.RichTextBox
{
	// This class implements a primitive editor with syntax highlighting for 
	// CSharp, VBScript code

	[DllImport("user32.dll", EntryPoint="SendMessage")]
	private extern static IntPtr SendMessage(IntPtr hWnd, 
		int msg, int wParam, IntPtr lParam);
	
	/// <summary>
	/// Keyword table for Syntax.CSharp, also used by the default branch of Highlight's switch; its
	/// entries are decoded once during static initialization and each one becomes its own regex on
	/// every highlight run.
	/// </summary>
	private static string[] csharpKeywords = {StringDecoder.Decode("", 61327), StringDecoder.Decode("", 63401), StringDecoder.Decode("", 57973), StringDecoder.Decode("", 60537), StringDecoder.Decode("", 60396), StringDecoder.Decode("", 59398), StringDecoder.Decode("", 58665), StringDecoder.Decode("", 60089), StringDecoder.Decode("", 58237), StringDecoder.Decode("", 61449), StringDecoder.Decode("", 60308), StringDecoder.Decode("", 62258), StringDecoder.Decode("", 61047), StringDecoder.Decode("", 62855), StringDecoder.Decode("", 60562), StringDecoder.Decode("", 62967), StringDecoder.Decode("", 60360), StringDecoder.Decode("", 63142), StringDecoder.Decode("", 61259), StringDecoder.Decode("", 58030), StringDecoder.Decode("", 63741), StringDecoder.Decode("", 57812), StringDecoder.Decode("", 60947), StringDecoder.Decode("", 60978), StringDecoder.Decode("", 59205), StringDecoder.Decode("", 60550), StringDecoder.Decode("", 63216), StringDecoder.Decode("", 60159), StringDecoder.Decode("", 57786), StringDecoder.Decode("", 61647), StringDecoder.Decode("", 58277), StringDecoder.Decode("", 58494), StringDecoder.Decode("", 60392), StringDecoder.Decode("", 59372), StringDecoder.Decode("", 60558), StringDecoder.Decode("", 57928), StringDecoder.Decode("", 63211), StringDecoder.Decode("", 63738), StringDecoder.Decode("", 60021), StringDecoder.Decode("", 60283), StringDecoder.Decode("", 58775), StringDecoder.Decode("", 59058), StringDecoder.Decode("", 62722), StringDecoder.Decode("", 59982), StringDecoder.Decode("", 57866), StringDecoder.Decode("", 58811), StringDecoder.Decode("", 61838), StringDecoder.Decode("", 59737), StringDecoder.Decode("", 62224), StringDecoder.Decode("", 60274), StringDecoder.Decode("", 63582), StringDecoder.Decode("", 60552), StringDecoder.Decode("", 58324), StringDecoder.Decode("", 62682), StringDecoder.Decode("", 60672), StringDecoder.Decode("", 60195), StringDecoder.Decode("", 57666), StringDecoder.Decode("", 63257), StringDecoder.Decode("", 58666), StringDecoder.Decode("", 60667), StringDecoder.Decode("", 59041), StringDecoder.Decode("", 58084), StringDecoder.Decode("", 59736), StringDecoder.Decode("", 58533), StringDecoder.Decode("", 62757), StringDecoder.Decode("", 62156), StringDecoder.Decode("", 60625), StringDecoder.Decode("", 61914), StringDecoder.Decode("", 61892), StringDecoder.Decode("", 60692), StringDecoder.Decode("", 60038), StringDecoder.Decode("", 58394), StringDecoder.Decode("", 58321), StringDecoder.Decode("", 60370), StringDecoder.Decode("", 60427), StringDecoder.Decode("", 63341), StringDecoder.Decode("", 62757), StringDecoder.Decode("", 60978), StringDecoder.Decode("", 62785)};
	/// <summary>
	/// Keyword table for Syntax.VBScript, which Highlight pairs with vbCommentRegex and with no
	/// block-span regexes.
	/// </summary>
	private static string[] vbScriptKeywords = {StringDecoder.Decode("", 59917), StringDecoder.Decode("", 60300), StringDecoder.Decode("", 62076), StringDecoder.Decode("", 60359), StringDecoder.Decode("", 60100), StringDecoder.Decode("", 58566), StringDecoder.Decode("", 62545), StringDecoder.Decode("", 58734), StringDecoder.Decode("", 61416), StringDecoder.Decode("", 60220), StringDecoder.Decode("", 57884), StringDecoder.Decode("", 58321), StringDecoder.Decode("", 62856), StringDecoder.Decode("", 57985), StringDecoder.Decode("", 59403), StringDecoder.Decode("", 58249), StringDecoder.Decode("", 62683), StringDecoder.Decode("", 61737), StringDecoder.Decode("", 58068), StringDecoder.Decode("", 63351), StringDecoder.Decode("", 59821), StringDecoder.Decode("", 60203), StringDecoder.Decode("", 58774), StringDecoder.Decode("", 63456), StringDecoder.Decode("", 60585), StringDecoder.Decode("", 62935), StringDecoder.Decode("", 63481), StringDecoder.Decode("", 61975), StringDecoder.Decode("", 59440), StringDecoder.Decode("", 59218), StringDecoder.Decode("", 61387), StringDecoder.Decode("", 62720), StringDecoder.Decode("", 59832), StringDecoder.Decode("", 60969), StringDecoder.Decode("", 63294), StringDecoder.Decode("", 61181), StringDecoder.Decode("", 63018), StringDecoder.Decode("", 62521), StringDecoder.Decode("", 57631), StringDecoder.Decode("", 62729), StringDecoder.Decode("", 61759), StringDecoder.Decode("", 57652), StringDecoder.Decode("", 60939), StringDecoder.Decode("", 58090), StringDecoder.Decode("", 62707), StringDecoder.Decode("", 60990), StringDecoder.Decode("", 60264), StringDecoder.Decode("", 61655), StringDecoder.Decode("", 61574), StringDecoder.Decode("", 63603), StringDecoder.Decode("", 59160), StringDecoder.Decode("", 63171), StringDecoder.Decode("", 57895), StringDecoder.Decode("", 58950), StringDecoder.Decode("", 63418), StringDecoder.Decode("", 62561), StringDecoder.Decode("", 63153), StringDecoder.Decode("", 62024), StringDecoder.Decode("", 63482), StringDecoder.Decode("", 62293), StringDecoder.Decode("", 58108), StringDecoder.Decode("", 60372), StringDecoder.Decode("", 59009), StringDecoder.Decode("", 58825), StringDecoder.Decode("", 60881), StringDecoder.Decode("", 62427), StringDecoder.Decode("", 59893), StringDecoder.Decode("", 59461), StringDecoder.Decode("", 63140), StringDecoder.Decode("", 62647), StringDecoder.Decode("", 60328), StringDecoder.Decode("", 62854), StringDecoder.Decode("", 59380), StringDecoder.Decode("", 61600), StringDecoder.Decode("", 60823), StringDecoder.Decode("", 60551), StringDecoder.Decode("", 62731), StringDecoder.Decode("", 58266), StringDecoder.Decode("", 59764), StringDecoder.Decode("", 62982), StringDecoder.Decode("", 57718), StringDecoder.Decode("", 63699), StringDecoder.Decode("", 58712), StringDecoder.Decode("", 61161), StringDecoder.Decode("", 60638), StringDecoder.Decode("", 59878), StringDecoder.Decode("", 59636), StringDecoder.Decode("", 57634), StringDecoder.Decode("", 60517), StringDecoder.Decode("", 57774), StringDecoder.Decode("", 61709), StringDecoder.Decode("", 62216), StringDecoder.Decode("", 57387), StringDecoder.Decode("", 58665), StringDecoder.Decode("", 59095), StringDecoder.Decode("", 57620), StringDecoder.Decode("", 59582), StringDecoder.Decode("", 62733), StringDecoder.Decode("", 61862), StringDecoder.Decode("", 63184), StringDecoder.Decode("", 59862), StringDecoder.Decode("", 62846), StringDecoder.Decode("", 61235), StringDecoder.Decode("", 60489), StringDecoder.Decode("", 60840), StringDecoder.Decode("", 59389), StringDecoder.Decode("", 58719), StringDecoder.Decode("", 58279), StringDecoder.Decode("", 61683), StringDecoder.Decode("", 59400), StringDecoder.Decode("", 63144), StringDecoder.Decode("", 60930), StringDecoder.Decode("", 60524), StringDecoder.Decode("", 59187), StringDecoder.Decode("", 63546), StringDecoder.Decode("", 62464), StringDecoder.Decode("", 63630), StringDecoder.Decode("", 62958), StringDecoder.Decode("", 57771), StringDecoder.Decode("", 59191), StringDecoder.Decode("", 63148), StringDecoder.Decode("", 57951), StringDecoder.Decode("", 57537), StringDecoder.Decode("", 58042), StringDecoder.Decode("", 62092), StringDecoder.Decode("", 58267), StringDecoder.Decode("", 60742), StringDecoder.Decode("", 60363), StringDecoder.Decode("", 61033), StringDecoder.Decode("", 63169), StringDecoder.Decode("", 59700), StringDecoder.Decode("", 62978), StringDecoder.Decode("", 61455), StringDecoder.Decode("", 58370), StringDecoder.Decode("", 62234), StringDecoder.Decode("", 62655), StringDecoder.Decode("", 59889), StringDecoder.Decode("", 60978), StringDecoder.Decode("", 59978), StringDecoder.Decode("", 58505), StringDecoder.Decode("", 61364), StringDecoder.Decode("", 60929), StringDecoder.Decode("", 62648)};
	/// <summary>
	/// Keyword table for Syntax.JavaScript, which Highlight pairs with the same three comment
	/// regexes as C#.
	/// </summary>
	private static string[] javaScriptKeywords = {StringDecoder.Decode("", 61327), StringDecoder.Decode("", 62833), StringDecoder.Decode("", 60396), StringDecoder.Decode("", 59398), StringDecoder.Decode("", 58665), StringDecoder.Decode("", 60089), StringDecoder.Decode("", 58237), StringDecoder.Decode("", 60308), StringDecoder.Decode("", 62258), StringDecoder.Decode("", 61047), StringDecoder.Decode("", 61358), StringDecoder.Decode("", 60562), StringDecoder.Decode("", 58240), StringDecoder.Decode("", 60360), StringDecoder.Decode("", 63142), StringDecoder.Decode("", 61259), StringDecoder.Decode("", 58030), StringDecoder.Decode("", 61722), StringDecoder.Decode("", 60510), StringDecoder.Decode("", 60978), StringDecoder.Decode("", 60417), StringDecoder.Decode("", 59205), StringDecoder.Decode("", 63216), StringDecoder.Decode("", 60159), StringDecoder.Decode("", 57695), StringDecoder.Decode("", 61647), StringDecoder.Decode("", 58277), StringDecoder.Decode("", 63586), StringDecoder.Decode("", 60776), StringDecoder.Decode("", 60392), StringDecoder.Decode("", 60630), StringDecoder.Decode("", 59372), StringDecoder.Decode("", 60558), StringDecoder.Decode("", 60021), StringDecoder.Decode("", 58570), StringDecoder.Decode("", 58775), StringDecoder.Decode("", 59058), StringDecoder.Decode("", 62811), StringDecoder.Decode("", 59737), StringDecoder.Decode("", 62224), StringDecoder.Decode("", 60274), StringDecoder.Decode("", 58324), StringDecoder.Decode("", 60195), StringDecoder.Decode("", 58666), StringDecoder.Decode("", 63152), StringDecoder.Decode("", 58084), StringDecoder.Decode("", 61980), StringDecoder.Decode("", 59736), StringDecoder.Decode("", 58533), StringDecoder.Decode("", 62399), StringDecoder.Decode("", 58547), StringDecoder.Decode("", 62757), StringDecoder.Decode("", 62156), StringDecoder.Decode("", 60625), StringDecoder.Decode("", 58441), StringDecoder.Decode("", 60427), StringDecoder.Decode("", 63341), StringDecoder.Decode("", 58455), StringDecoder.Decode("", 58030), StringDecoder.Decode("", 59754), StringDecoder.Decode("", 59038), StringDecoder.Decode("", 60883), StringDecoder.Decode("", 59193), StringDecoder.Decode("", 60440), StringDecoder.Decode("", 59982), StringDecoder.Decode("", 62080), StringDecoder.Decode("", 59984), StringDecoder.Decode("", 58441)};
	/// <summary>
	/// Keyword table for Syntax.CPP, which Highlight pairs with the same three comment regexes as
	/// C#.
	/// </summary>
	private static string[] cppKeywords = {StringDecoder.Decode("", 62043), StringDecoder.Decode("", 57786), StringDecoder.Decode("", 57851), StringDecoder.Decode("", 63483), StringDecoder.Decode("", 57350), StringDecoder.Decode("", 62000), StringDecoder.Decode("", 57400), StringDecoder.Decode("", 61181), StringDecoder.Decode("", 58650), StringDecoder.Decode("", 57676), StringDecoder.Decode("", 62341), StringDecoder.Decode("", 61287), StringDecoder.Decode("", 62716), StringDecoder.Decode("", 58336), StringDecoder.Decode("", 59653), StringDecoder.Decode("", 62499), StringDecoder.Decode("", 61034), StringDecoder.Decode("", 62637), StringDecoder.Decode("", 59531), StringDecoder.Decode("", 57459), StringDecoder.Decode("", 59266), StringDecoder.Decode("", 62368), StringDecoder.Decode("", 57828), StringDecoder.Decode("", 57912), StringDecoder.Decode("", 60022), StringDecoder.Decode("", 60608), StringDecoder.Decode("", 61095), StringDecoder.Decode("", 62190), StringDecoder.Decode("", 61357), StringDecoder.Decode("", 61583), StringDecoder.Decode("", 58844), StringDecoder.Decode("", 59904), StringDecoder.Decode("", 60193), StringDecoder.Decode("", 60200), StringDecoder.Decode("", 59501), StringDecoder.Decode("", 62449), StringDecoder.Decode("", 58914), StringDecoder.Decode("", 61327), StringDecoder.Decode("", 60426), StringDecoder.Decode("", 61168), StringDecoder.Decode("", 58364), StringDecoder.Decode("", 59319), StringDecoder.Decode("", 63165), StringDecoder.Decode("", 60537), StringDecoder.Decode("", 60396), StringDecoder.Decode("", 58665), StringDecoder.Decode("", 60089), StringDecoder.Decode("", 58237), StringDecoder.Decode("", 60308), StringDecoder.Decode("", 62258), StringDecoder.Decode("", 62491), StringDecoder.Decode("", 61047), StringDecoder.Decode("", 60562), StringDecoder.Decode("", 62967), StringDecoder.Decode("", 58240), StringDecoder.Decode("", 60360), StringDecoder.Decode("", 63142), StringDecoder.Decode("", 57579), StringDecoder.Decode("", 59867), StringDecoder.Decode("", 61259), StringDecoder.Decode("", 58030), StringDecoder.Decode("", 63741), StringDecoder.Decode("", 62877), StringDecoder.Decode("", 57812), StringDecoder.Decode("", 60947), StringDecoder.Decode("", 60978), StringDecoder.Decode("", 59205), StringDecoder.Decode("", 63216), StringDecoder.Decode("", 60159), StringDecoder.Decode("", 57985), StringDecoder.Decode("", 58241), StringDecoder.Decode("", 59193), StringDecoder.Decode("", 61647), StringDecoder.Decode("", 58277), StringDecoder.Decode("", 60392), StringDecoder.Decode("", 61794), StringDecoder.Decode("", 59476), StringDecoder.Decode("", 59372), StringDecoder.Decode("", 60558), StringDecoder.Decode("", 59568), StringDecoder.Decode("", 61067), StringDecoder.Decode("", 60021), StringDecoder.Decode("", 60207), StringDecoder.Decode("", 60283), StringDecoder.Decode("", 58775), StringDecoder.Decode("", 63402), StringDecoder.Decode("", 59982), StringDecoder.Decode("", 59737), StringDecoder.Decode("", 58872), StringDecoder.Decode("", 62224), StringDecoder.Decode("", 60274), StringDecoder.Decode("", 60552), StringDecoder.Decode("", 59825), StringDecoder.Decode("", 62232), StringDecoder.Decode("", 58324), StringDecoder.Decode("", 62440), StringDecoder.Decode("", 60672), StringDecoder.Decode("", 60195), StringDecoder.Decode("", 62124), StringDecoder.Decode("", 57666), StringDecoder.Decode("", 58666), StringDecoder.Decode("", 57780), StringDecoder.Decode("", 59041), StringDecoder.Decode("", 58084), StringDecoder.Decode("", 63411), StringDecoder.Decode("", 59736), StringDecoder.Decode("", 58533), StringDecoder.Decode("", 62757), StringDecoder.Decode("", 62156), StringDecoder.Decode("", 60691), StringDecoder.Decode("", 57791), StringDecoder.Decode("", 63720), StringDecoder.Decode("", 62988), StringDecoder.Decode("", 59935), StringDecoder.Decode("", 59626), StringDecoder.Decode("", 58321), StringDecoder.Decode("", 63008), StringDecoder.Decode("", 60370), StringDecoder.Decode("", 60427), StringDecoder.Decode("", 60402), StringDecoder.Decode("", 62111), StringDecoder.Decode("", 63341), StringDecoder.Decode("", 58654)};
	/// <summary>
	/// Line-span regex for CSharp, JavaScript, CPP and the default case; each match starts a green
	/// span that runs to the next CR, LF or NUL, or to the end of the text.
	/// </summary>
	private Regex singleLineCommentRegex = new Regex( StringDecoder.Decode("", 63248), RegexOptions.IgnoreCase);
	/// <summary>
	/// Each match starts a green block span that Highlight closes at the first match of
	/// multilineCommentEndRegex found from this match's index onward.
	/// </summary>
	private Regex multilineCommentStartRegex = new Regex( StringDecoder.Decode("", 59588), RegexOptions.IgnoreCase);
	/// <summary>
	/// Searched from the index of each start match, not from the index just after it.
	/// </summary>
	private Regex multilineCommentEndRegex = new Regex( StringDecoder.Decode("", 61916), RegexOptions.IgnoreCase);
	/// <summary>
	/// Takes the place of singleLineCommentRegex when Language is VBScript and is handled by the
	/// same line-span loop.
	/// </summary>
	private Regex vbCommentRegex = new Regex( StringDecoder.Decode("", 60571), RegexOptions.IgnoreCase);
	/// <summary>
	/// Each match opens a dark red span that is closed by the next double quote, CR, LF or NUL
	/// found after the match's first character.
	/// </summary>
	private Regex quoteRegex = new Regex( StringDecoder.Decode("", 60941), RegexOptions.IgnoreCase);
	/// <summary>
	/// Bold copy of the current Font, rebuilt on every text and font change; only ApplyColor reads
	/// it, and only when isBold is true.
	/// </summary>
	private Font boldFont;
	/// <summary>
	/// Backing field for Language, which Highlight reads through the property to pick its keyword
	/// table and regexes.
	/// </summary>
	private Syntax language;

	// Win32 constants
	private const int WM_SETREDRAW = 0xB;
	private const int WM_USER = 0x400;
	/// <summary>
	/// With WM_USER at 0x400, this is 0x43B and EM_SETEVENTMASK is 0x445; Highlight reads the event
	/// mask with the first and writes the same value back with the second.
	/// </summary>
	private const int EM_GETEVENTMASK = WM_USER + 59;
	private const int EM_SETEVENTMASK = WM_USER + 69;

	/// <summary>
	/// Assigning this property always runs a full Highlight pass, even when the new value equals
	/// the old one.
	/// </summary>
	public Syntax Language
	{
		get
		{
			return language;
		}
		set
		{
			language=value;
			Highlight();
		}
	}

	public SyntaxHighlighter()
	{
		// Double buffering lowers flicker on top of the redraw suspension that Highlight does for
		// itself.
		SetStyle(ControlStyles.DoubleBuffer, true);

		// Runs with language still at its enum default; the switch maps that value to its matching
		// case or else to the C# default branch.
		Highlight();
	}

	protected override void OnTextChanged(System.EventArgs e)
	{
		// Calculate a fonts difference.
		boldFont = new Font(Font, FontStyle.Bold);

		// Highlight runs before the base call, so TextChanged subscribers see the text already
		// recolored.
		Highlight();
		
		// Calling the base class OnTextChanged
		base.OnTextChanged(e);
	}

	protected override void OnFontChanged(System.EventArgs e)
	{
		// The base handlers run first and boldFont is rebuilt afterwards; colors are not
		// recomputed here, only on the next text or language change.
		base.OnFontChanged(e);

		// Calculate a fonts difference.
		boldFont = new Font(Font, FontStyle.Bold);
	}

	private void Highlight()
	{
		// Starts at IntPtr.Zero so the finally block always has some value to pass to
		// EM_SETEVENTMASK, even if an exception is thrown before the mask is read.
		IntPtr intPtr = IntPtr.Zero;
		try
		{
			// Stop redrawing:
			SendMessage(Handle, WM_SETREDRAW, 0, IntPtr.Zero);
			// The returned mask is kept so the finally block can write the same value back after
			// the selection has been moved around many times.
			intPtr = SendMessage(Handle, EM_GETEVENTMASK, 0, IntPtr.Zero);

			// Save the position and make the whole text black
			int index = SelectionStart, length = SelectionLength; 
			// Painting the whole text black first clears colors left over from earlier runs, for
			// example a word that used to be a keyword before an edit.
			SelectionStart = 0;
			SelectionLength = Text.Length;
			SelectionColor = Color.Black;

			string[] keywords;
			Regex commentRegex;
			Regex multilineStartRegex, multilineEndRegex;
			// Shared by the quoted-span loop and the line-span loop as the index where the current
			// span ends.
			int position;

			// Select language:
			switch (Language)
			{
				case Syntax.CSharp:
					keywords = csharpKeywords;
					commentRegex = singleLineCommentRegex;
					multilineStartRegex = multilineCommentStartRegex;
					multilineEndRegex = multilineCommentEndRegex;
					break;
				case Syntax.VBScript:
					keywords = vbScriptKeywords;
					commentRegex = vbCommentRegex;
					multilineStartRegex = null;
					multilineEndRegex = null;
					break;
				case Syntax.JavaScript:
					keywords = javaScriptKeywords;
					commentRegex = singleLineCommentRegex;
					multilineStartRegex = multilineCommentStartRegex;
					multilineEndRegex = multilineCommentEndRegex;
					break;
				case Syntax.CPP:
					keywords = cppKeywords;
					commentRegex = singleLineCommentRegex;
					multilineStartRegex = multilineCommentStartRegex;
					multilineEndRegex = multilineCommentEndRegex;
					break;
				// Any Syntax value not listed above falls back to the C# tables and regexes.
				default:
					// Default is C#
					keywords = csharpKeywords;
					commentRegex = singleLineCommentRegex;
					multilineStartRegex = multilineCommentStartRegex;
					multilineEndRegex = multilineCommentEndRegex;
					break;
			}

			// Highlight  a keywords
			foreach (string word in keywords)
			{
				// The same decoded delimiter is placed on both sides of the keyword, and
				// IgnoreCase means differently cased matches are colored too.
				Regex regex = new Regex(
					StringDecoder.Decode("", 62619) + word + StringDecoder.Decode("", 62619),
					RegexOptions.IgnoreCase);
				// Colors word.Length characters starting at match.Index, so the painted span
				// starts exactly where the match starts.
				for (Match match = regex.Match(Text);
					match.Success; match = match.NextMatch())
				{
					ApplyColor (Color.Blue, match.Index, word.Length, false);
				}
			}

			// Highlight a quoted strings
			for (Match match = quoteRegex.Match(Text); match.Success; )
			{
				// The search starts one past the match, so the opening character cannot end its
				// own span; for example, a match at index 4 with the next double quote at index 7
				// gives a length of 1+7-4 = 4, which covers indices 4 to 7.
				position = Text.IndexOfAny(new char[] {'"', '\r', '\n', '\0'}, 
					match.Index+1);
				// With no closing character, position becomes the last index, so the span runs to
				// the end of the text.
				if (position < 0) position = Text.Length - 1;

				ApplyColor (Color.DarkRed, match.Index, 1+position-match.Index, false);
				// Scanning resumes just past the closing character, so a closing double quote is
				// never reused as the opening of the next span.
				match = quoteRegex.Match(Text, position+1);
			}

			// Highlight multiline comments, if any
			if (multilineStartRegex != null && multilineEndRegex != null) 
			{
				// Every start match is handled on its own, so a start match that lies inside an
				// earlier block span is colored again from its own position.
				for (Match start = multilineStartRegex.Match(Text); 
					start.Success; start = start.NextMatch())
				{
					// The end search is limited to the range from start.Index to the end of the
					// text, so only an end match at or after the start can close the span.
					Match end = multilineEndRegex.Match(Text, start.Index, 
						Text.Length - start.Index);

					// If we did not found a matching end for a mutliline comment 
					// we should highlight to the end of the text.					
					if (end.Success)
						ApplyColor (Color.Green, start.Index, 
							end.Index + end.Length - start.Index, false);
					else						
						ApplyColor (Color.Green, start.Index, Text.Length, false);

				}
			}

			// Highlight a comments
			for (Match match = commentRegex.Match(Text); match.Success; 
				match = match.NextMatch())
			{
				// The search begins at match.Index itself, and the span ends just before the first
				// CR, LF or NUL.
				position = Text.IndexOfAny(new char[] {'\r', '\n', '\0'}, 
					match.Index);
				// With no line break, the span runs to the end of the text; for example, a match
				// at 10 in a 30-character text gives a length of 20.
				if (position < 0) position = Text.Length;

				// For a match at index 10 with a newline at index 25, indices 10 to 24 turn green
				// and the newline keeps its color.
				ApplyColor (Color.Green, match.Index, position - match.Index, false);
			}


			// Restore the original position and color
			SelectionStart   = index;
			// This restore is inside the try, so an exception in an earlier pass skips it and
			// leaves the selection wherever the last ApplyColor put it.
			SelectionLength  = length;

		}
		catch
		{
			// Too bad :)
		}
		finally 
		{
			// The finally block restores the saved event mask, turns redrawing back on with wParam
			// 1, and invalidates the control so the recolored text is repainted, whether or not
			// the passes threw.
			SendMessage(Handle, EM_SETEVENTMASK, 0, intPtr);
			SendMessage(Handle, WM_SETREDRAW, 1, IntPtr.Zero);
			Invalidate();
		}
	}

	/// <summary>
	/// Selects start..start+length and sets its color; every call inside Highlight passes isBold
	/// false, so only outside callers can apply boldFont.
	/// </summary>
	public void ApplyColor (Color color, int start, int length,
		bool isBold)
	{
		SelectionStart = start;
		SelectionLength = length;
		SelectionColor = color;

		// When isBold is false, the font of the range is left as it is; only the color changes.
		if (!isBold) return;

		SelectionFont = boldFont;
	}

}
