/*
 * Evaluates the concatenation operator: any ExpressionNode operand is first reduced with GetValue,
 * then both values are turned into text with Convert.ToString.
 */
using System;
using Bytescout.Spreadsheet;

/// <summary>
/// Binary operator couple appends strings. 
/// </summary>
internal class ConcatOperator : FormulaToken
{
	internal ConcatOperator(byte[] bytes, ushort time) : base(bytes, time)
	{
	}

	internal ConcatOperator() : base((byte)8)
	{
		yoi = 3;
	}

	internal override object Evaluate(object left, object right, Cell target)
	{
		ExpressionNode leftNode = left as ExpressionNode;
		object o1;
		if(leftNode != null)
			o1 = ((ExpressionNode)left).GetValue();
		else
			o1 = left;
		object o2 = (right is ExpressionNode) ? ((ExpressionNode)right).GetValue() : right;
		// The right operand's text comes first: left "a" and right "b" give "ba".
		return Convert.ToString(o2) + Convert.ToString(o1);
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(170370);
	}
}
