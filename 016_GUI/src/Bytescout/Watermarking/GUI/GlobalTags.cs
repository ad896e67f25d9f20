namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Names of the standard paper sizes in the actual-size resize menu.
	/// </summary>
	internal static class GlobalTags
	{
		public const string Letter = "Letter";
		public const string Legal = "Legal";
		public const string Executive = "Executive";
		public const string Statement = "Statement";
	}

	/// <summary>
	/// Program version; the short form names the registry key of the settings.
	/// </summary>
	internal static class AppVersion
	{
		public const string ShortVersion = "1.0";
	}
}
