/// <summary>
/// Holds twenty shared strings in static fields, each set once by the static constructor from
/// Messages.GetString, so callers read a field instead of repeating the call.
/// </summary>
internal class ConstantStrings
{
	public static string Text01;
	public static string Text02;
	public static string Text03;
	public static string Text04;
	public static string Text05;
	public static string Text06;
	public static string Text07;
	public static string Text08;
	public static string Text09;
	public static string Text10;
	public static string Text11;
	public static string Text12;
	public static string Text13;
	public static string Text14;
	/// <summary>
	/// Set the same way as the numbered fields, by its own GetString call in the constructor.
	/// </summary>
	public static string WorkbookNameNotFound;
	public static string Text16;
	public static string Text17;
	public static string Text18;
	public static string Text19;
	public static string Text20;
	/// <summary>
	/// The runtime runs this once, before the first access to any field of the class; if any
	/// GetString call throws, a TypeInitializationException follows and every later access to the
	/// class throws too.
	/// </summary>
	static ConstantStrings()
	{
		// Every call passes the same empty first argument, so only the number differs from one
		// field to the next.
		ConstantStrings.Text01 = Messages.GetString("", 61060);
		ConstantStrings.Text02 = Messages.GetString("", 63158);
		ConstantStrings.Text03 = Messages.GetString("", 62918);
		ConstantStrings.Text04 = Messages.GetString("", 60685);
		ConstantStrings.Text05 = Messages.GetString("", 63534);
		ConstantStrings.Text06 = Messages.GetString("", 58675);
		ConstantStrings.Text07 = Messages.GetString("", 60297);
		ConstantStrings.Text08 = Messages.GetString("", 61138);
		ConstantStrings.Text09 = Messages.GetString("", 58035);
		ConstantStrings.Text10 = Messages.GetString("", 63019);
		ConstantStrings.Text11 = Messages.GetString("", 60735);
		ConstantStrings.Text12 = Messages.GetString("", 59982);
		ConstantStrings.Text13 = Messages.GetString("", 57781);
		ConstantStrings.Text14 = Messages.GetString("", 57481);
		ConstantStrings.WorkbookNameNotFound = Messages.GetString("", 57443);
		ConstantStrings.Text16 = Messages.GetString("", 63335);
		ConstantStrings.Text17 = Messages.GetString("", 59302);
		ConstantStrings.Text18 = Messages.GetString("", 60721);
		ConstantStrings.Text19 = Messages.GetString("", 58429);
		ConstantStrings.Text20 = Messages.GetString("", 61844);
	}
}
