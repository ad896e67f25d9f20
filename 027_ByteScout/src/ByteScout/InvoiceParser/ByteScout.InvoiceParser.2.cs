#pragma warning disable 1591

namespace ByteScout.InvoiceParser
{
	/// <summary>
	/// Text recognition mode
	/// </summary>
	public enum OCRMode
	{
		/// <summary>
		/// Numeric values are fixed so stored or serialized settings keep their meaning; append new
		/// modes rather than renumbering.
		/// </summary>
		Disabled = 0,
		Auto = 1,
		Forced = 2,
		RepairFonts = 3
	}

	/// <summary>
	/// Output format
	/// </summary>
	public enum OutputFormat
	{
		/// <summary>
		/// Values are explicit because callers may pass or persist the number instead of the name.
		/// </summary>
		JSON = 0,
		YAML = 1,
		XML = 2,
		CSV = 3
	}
}
