using System;

#region ConditionStyleKey
/// <summary>
/// Stores a "Stock Conditional Format" settings for a range.
/// </summary>
internal class ConditionStyleKey
{
	private string firstFormula = null;
	private string secondFormula = null;
	private Bytescout.Spreadsheet.Constants.XlFormatConditionType type;
	private Bytescout.Spreadsheet.Constants.XlFormatConditionOperator theOperator = Bytescout.Spreadsheet.Constants.XlFormatConditionOperator.Between;
	private FormatBorder border = new FormatBorder();
	private Bytescout.Spreadsheet.SpreadsheetFont font = new Bytescout.Spreadsheet.SpreadsheetFont();
	private Bytescout.Spreadsheet.Interior interior = new Bytescout.Spreadsheet.Interior();

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="type">conditional format type</param>
	/// <param name="theOperator">operator</param>
	/// <param name="firstFormula">first formula</param>
	/// <param name="secondFormula">second formula (depends on operator)</param>
	internal ConditionStyleKey(Bytescout.Spreadsheet.Constants.XlFormatConditionType type, Bytescout.Spreadsheet.Constants.XlFormatConditionOperator theOperator, 
		string firstFormula, string secondFormula)
	{
		this.type = type;
		this.theOperator = theOperator;
		this.firstFormula = firstFormula;
		this.secondFormula = secondFormula;
	}

	/// <summary>
	/// Used to calculate hashtable key
	/// </summary>
	/// <returns>key</returns>
	public override int GetHashCode() 
	{
		return this.border.GetHashCode() ^ 
			this.font.GetHashCode() ^ 
			this.firstFormula.GetHashCode() ^ 
			this.secondFormula.GetHashCode() ^ 
			this.interior.GetHashCode() ^ 
			this.theOperator.GetHashCode() ^
			this.type.GetHashCode();
	}

	/// <summary>
	/// Compares two ConditionStyleKey objects. The result specifies whether the values
	/// of the two ConditionStyleKey objects are equal.
	/// </summary>
	/// <param name="left">The first Object to compare.</param>
	/// <param name="right">The second Object to compare.</param>
	/// <returns>True if two ConditionStyleKey objects are the same. Otherwise returns False.</returns>
	public static bool operator==(ConditionStyleKey left, ConditionStyleKey right) 
	{
		if (Object.ReferenceEquals(left, right)) return true;
		if (Object.ReferenceEquals(left, null)) return false;
		if (Object.ReferenceEquals(right, null)) return false;

		if (!Object.ReferenceEquals(left.border, right.border)) return false;
		if (left.font != right.font) return false;
		if (left.firstFormula != right.firstFormula) return false;
		if (left.secondFormula != right.secondFormula) return false;
		if (left.interior != right.interior) return false;
		if (left.theOperator != right.theOperator) return false;
		if (left.type != right.type) return false;

		return true;
	}

	/// <summary>
	/// Compares two ConditionStyleKey objects. The result specifies whether the values
	/// of the two ConditionStyleKey objects are different.
	/// </summary>
	/// <param name="left">The first Object to compare.</param>
	/// <param name="right">The second Object to compare.</param>
	/// <returns>True if two ConditionStyleKey objects are different. Otherwise returns False.</returns>
	public static bool operator!=(ConditionStyleKey left, ConditionStyleKey right) 
	{
		return !(left == right);
	}

	/// <summary>
	/// Compares this object with another object (may in fact be a ConditionStyleKey object).
	/// </summary>
	/// <param name="obj">object to compare with</param>
	/// <returns>True if the objects are equal. False otherwise.</returns>
	public override bool Equals(object obj) 
	{
		if (obj == null) return false;
		ConditionStyleKey right = obj as ConditionStyleKey;
		if (right == null) return false;

		return this == right;
	}

	/// <summary>
	/// Returns the border.
	/// </summary>
	public FormatBorder Border { get { return this.border; } }

	/// <summary>
	/// Returns Font object.
	/// </summary>
	public Bytescout.Spreadsheet.SpreadsheetFont Font { get { return this.font; } }

	/// <summary>
	/// Returns the first formula.
	/// </summary>
	public string Formula1 { get { return this.firstFormula; } }

    /// <summary>
    /// Use to change the first formula after the format is created.
    /// </summary>
    internal void SetFormula1(string newFormula)
    {
        this.firstFormula = newFormula;
    }

	/// <summary>
	/// Returns the second formula.
	/// </summary>
	public string Formula2 { get { return this.secondFormula; } }

    /// <summary>
    /// Use to change the second formula after the format is created.
    /// </summary>
    internal void SetFormula2(string newFormula)
    {
        this.secondFormula = newFormula;
    }

	/// <summary>
	/// Returns the interior.
	/// </summary>
	public Bytescout.Spreadsheet.Interior Interior { get { return this.interior; } }

	/// <summary>
	/// Returns the operator.
	/// </summary>
	public Bytescout.Spreadsheet.Constants.XlFormatConditionOperator Operator { get { return this.theOperator; } }

	/// <summary>
	/// Returns this format type.
	/// </summary>
	public Bytescout.Spreadsheet.Constants.XlFormatConditionType Type { get { return this.type; } }
}
#endregion ConditionStyleKey
