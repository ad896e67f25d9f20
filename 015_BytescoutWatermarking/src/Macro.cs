namespace Bytescout.Watermarking
{
    /// <summary>
    /// Helper class to use quoted symbols.
    /// </summary>
    public sealed class Macro
    {
		/// <summary>
		/// Unquoted name.
		/// </summary>
        public string Name;
		/// <summary>
		/// Filename quoted name.
		/// </summary>
        public string QuotedName;
		/// <summary>
		/// Group name.
		/// </summary>
		public string Group;

		/// <summary>
		/// Start, whole form and parameter end of the counter macro, as in {{counter[0001]}}.
		/// </summary>
		internal static readonly string OpenFilenameMacro = Macros.Prefix + "counter";
		internal static readonly string CloseFilenameMacro = Macros.Prefix + "counter" + Macros.Postfix;
		internal const string CloseFilenameBracket = "]";

        internal Macro(string name, string group)
        {
            Name = name;
            QuotedName = Macros.Prefix + name + Macros.Postfix;
			Group = group;
        }

		/// <summary>
		/// Returns the unquoted name.
		/// </summary>
		/// <returns>Unquoted name of the symbol.</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
