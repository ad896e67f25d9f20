/*
 * Holds one immutable text replacement: pattern, replacement, a regex flag and regex options.
 * ApplyReplacements reads it, and Options matter only when IsRegex is true.
 */
using System;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;

internal class ReplacementRule
{
	private readonly String pattern;
	internal global::System.String Pattern
	{
		get
		{
			return pattern;
		}
	}

	private readonly String replacement;
	internal global::System.String Replacement
	{
		get
		{
			return replacement;
		}
	}

	private readonly Boolean isRegex;
	internal global::System.Boolean IsRegex
	{
		get
		{
			return isRegex;
		}
	}

	private readonly RegexOptions options;
	internal global::System.Text.RegularExpressions.RegexOptions Options
	{
		get
		{
			return options;
		}
	}

	/// <summary>
	/// Values are stored as given, with no validation of the pattern.
	/// </summary>
	internal ReplacementRule(global::System.String pattern, global::System.String replacement, global::System.Boolean isRegex, System.Text.RegularExpressions.RegexOptions options)
	{
		this.pattern = pattern;
		this.replacement = replacement;
		this.isRegex = isRegex;
		this.options = options;
	}
}
