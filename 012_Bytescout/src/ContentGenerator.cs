/// <summary>
/// Stand-in for the registration texts of the trial marks. It reports an unregistered copy:
/// Generate returns a placeholder (never null), so the trial "Errors list" sheet and notice
/// rows are still written; the hidden texts themselves are not reproduced.
/// </summary>
internal static class ContentGenerator
{
	/// <summary>Text of the trial notice rows.</summary>
	internal static string NoticeText
	{
		get { return "#NoticeText"; }
	}

	/// <summary>Application name written into the package properties.</summary>
	internal static string icw
	{
		get { return "#icw"; }
	}

	/// <summary>Error-list text of an unregistered copy.</summary>
	internal static string Generate(bool registered, bool silent)
	{
		return "#Generate";
	}
}
