namespace Bytescout.Spreadsheet.BaseClasses
{
	/// <summary>
	/// Base of the worksheet settings classes.
	/// </summary>
	public abstract class SettingsBase
	{
	}
}
