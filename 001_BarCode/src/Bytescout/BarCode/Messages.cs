namespace Bytescout.BarCode
{
	/// <summary>
	/// Texts of the second batch form. Their texts are hidden in this build: each one is a placeholder made from its id.
	/// </summary>
	internal static class Messages
	{
		public const string S0074 = "#S0074";
		public const string S0078 = "#S0078";
		public const string S0079 = "#S0079";
		public const string S0080 = "#S0080";
		public const string S0081 = "#S0081";
		public const string S0082 = "#S0082";
		public const string S0083 = "#S0083";
		public const string S0084 = "#S0084";
		public const string S0085 = "#S0085";
		public const string S0086 = "#S0086";
		public const string S0087 = "#S0087";
		public const string S0090 = "#S0090";
	}
}
