using System;
using System.Globalization;
using System.Collections;
#if(WindowsCE)
using System.Data;
#else
using System.Collections.Generic;
using System.Data;
#endif
using Bytescout.Spreadsheet;

internal class AddOperator : FormulaToken
{
	internal AddOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal AddOperator()
		: base(0x03)
	{
		Precedence = 4;
	}

	public override string ToString()
	{
		return ResourceText.GetString(4411);
	}
}

internal class DivideOperator : FormulaToken
{
	internal DivideOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal DivideOperator()
		: base(0x06)
	{
		Precedence = 5;
	}

	public override string ToString()
	{
		return ResourceText.GetString(4413);
	}
}

internal class MultiplyOperator : FormulaToken
{
	internal MultiplyOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal MultiplyOperator()
		: base(0x05)
	{
		Precedence = 5;
	}

	public override string ToString()
	{
		return ResourceText.GetString(4415);
	}
}

internal class PowerOperator : FormulaToken
{
	internal PowerOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal PowerOperator()
		: base(0x07)
	{
		Precedence = 6;
	}

	public override string ToString()
	{
		return ResourceText.GetString(4417);
	}
}

internal class SubtractOperator : FormulaToken
{
	internal SubtractOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal SubtractOperator()
		: base(0x04)
	{
		Precedence = 4;
	}

	public override string ToString()
	{
		return ResourceText.GetString(4419);
	}
}

internal class EqualOperator : FormulaToken
{
	internal EqualOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal EqualOperator()
		: base(0x0b)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
        object i;
		if (leftcell != null)
			i = leftcell.GetValue();
		else
			i = leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;

		if (TypeHelper.IsNumeric(i) && TypeHelper.IsNumeric(r))
			return (double)System.Convert.ToDouble(r) == (double)System.Convert.ToDouble(i);
		else if (i is string && r is string)
			return string.Compare((string)i, (string)r, true) == 0;
		else if (i == null && r == null)
			return true;
		else if (i != null && r != null)
            return i.Equals(r);
		else if ((i is string && (string)i == string.Empty) || (r is string && (string)r == string.Empty))
			return true;
        else if (TypeHelper.IsNumeric(i))
        {
            if (System.Convert.ToDouble(i) == 0.0)
                return true;
        }
		else if (TypeHelper.IsNumeric(r))
		{
			if (System.Convert.ToDouble(r) == 0.0)
				return true;
		}
		
		return false;
    }

    public override string ToString()
    {
        return "OperatorEqualSign";
    }
}

internal class GreaterOrEqualOperator : FormulaToken
{
	internal GreaterOrEqualOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal GreaterOrEqualOperator()
		: base(0x0c)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;
		if (i is string && r is string)
			return string.Compare((string)r, (string)i, true) >= 0;
		return (double)System.Convert.ToDouble(r) >= (double)System.Convert.ToDouble(i);
	}

	public override string ToString()
	{
        return "OperatorBiggerEqual";
	}
}

internal class GreaterThanOperator : FormulaToken
{
	internal GreaterThanOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal GreaterThanOperator()
		: base(0x0d)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
        object r = rightcell != null ? rightcell.GetValue() : rightValue;
		if (i is string && r is string)
			return string.Compare((string)r, (string)i, true) > 0;
		return (double)System.Convert.ToDouble(r) > (double)System.Convert.ToDouble(i);
	}

	public override string ToString()
	{
		return "OperatorBigger";
	}
}

internal class LessOrEqualOperator : FormulaToken
{
	internal LessOrEqualOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal LessOrEqualOperator()
		: base(0x0a)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;
		if (i is string && r is string)
			return string.Compare((string)r, (string)i, true) <= 0;
		return (double)System.Convert.ToDouble(r) <= (double)System.Convert.ToDouble(i);
	}

	public override string ToString()
	{
		return "OperatorSmallerEqual";
	}
}

internal class LessThanOperator : FormulaToken
{
	internal LessThanOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal LessThanOperator()
		: base(0x09)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;
		if (i is string && r is string)
			return string.Compare((string)r, (string)i, true) < 0;
		return (double)System.Convert.ToDouble(r) < (double)System.Convert.ToDouble(i);
	}

	public override string ToString()
	{
		return "OperatorSmaller";
	}
}

internal class NotEqualOperator : FormulaToken
{
	internal NotEqualOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal NotEqualOperator()
		: base(0x0e)
	{
		Precedence = 2;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;
		return !(bool)new EqualOperator().Evaluate(i, r, location);
    }

    public override string ToString()
    {
        return "OperatorNotEqual";
    }
}

internal class ConcatOperator : FormulaToken
{
	internal ConcatOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

	internal ConcatOperator()
		: base(0x08)
	{
		Precedence = 3;
	}

	internal override object Evaluate(object leftValue, object rightValue, Cell location)
	{
		CellVariable leftcell = leftValue as CellVariable;
		object i = leftcell != null ? leftcell.GetValue() : leftValue;

		CellVariable rightcell = rightValue as CellVariable;
		object r = rightcell != null ? rightcell.GetValue() : rightValue;

        return Convert.ToString(r) + Convert.ToString(i);
	}

	public override string ToString()
	{
        return "OperatorConcat";
	}
}

internal class IntersectionOperator : FormulaToken
{
	internal IntersectionOperator(byte[] iCode, ushort operand)
		: base(iCode, operand)
	{ }

    internal override object Evaluate(object leftValue, object rightValue, Cell location)
    {
        UnionOperator left = leftValue as UnionOperator;
        if (left != null && rightValue is UnionOperator)
            return null;
        if (left != null)
        {
            int i;
            for (i = 0; i < left.Items.Count; i++)
                left.Items[i] = Evaluate(left.Items[i], rightValue);
            return left;
        }
        if (rightValue is UnionOperator)
        {
            UnionOperator right = (UnionOperator)rightValue;
            for (int i = 0; i < right.Items.Count; i++)
            {
                right.Items[i] = Evaluate(leftValue, right.Items[i]);
            }
            return right;
        }
        else
            return Evaluate(leftValue, rightValue);
    }

    private object Evaluate(object leftValue, object rightValue)
    {
        Area3D left3d = leftValue as Area3D;
        Area3D right3d = rightValue as Area3D;

		if (left3d != null && right3d != null)
		{
			Area3D retvalue = new Area3D();
			retvalue.FirstColumn = right3d.FirstColumn;
			retvalue.LastColumn = right3d.LastColumn;
			retvalue.FirstRow = right3d.FirstRow;
			retvalue.LastRow = right3d.LastRow;
			retvalue.Sheets = right3d.Sheets;

			bool intersects = false;
			if (retvalue.Sheets != null && retvalue.Sheets.Length > 0 && left3d.Sheets != null && left3d.Sheets.Length > 0)
			{
				AreaSet list = new AreaSet();
				for (int i = 0; i < left3d.Sheets.Length; i++)
				{
					if (Array.IndexOf<Worksheet>(retvalue.Sheets, left3d.Sheets[i]) > -1)
						list.Add(left3d.Sheets[i]);
				}

				if (list.Count > 0 && retvalue.FirstColumn <= left3d.LastColumn && retvalue.LastColumn >= left3d.FirstColumn
					&& retvalue.FirstRow <= left3d.LastRow && retvalue.LastRow >= left3d.FirstRow)
				{
					retvalue.Sheets = list.ToArray();
					retvalue.FirstColumn = Math.Max(retvalue.FirstColumn, left3d.FirstColumn);
					retvalue.LastColumn = Math.Min(retvalue.LastColumn, left3d.LastColumn);
					retvalue.FirstRow = Math.Max(retvalue.FirstRow, left3d.FirstRow);
					retvalue.LastRow = Math.Min(retvalue.LastRow, left3d.LastRow);
					intersects = true;
				}
			}

			if (!intersects)
			{
				retvalue.FirstColumn = 1;
				retvalue.LastColumn = 0;
				retvalue.FirstRow = 1;
				retvalue.LastRow = 0;
			}

			return retvalue;
		}

		if (left3d != null || right3d != null)
		{
			Area empty = new Area();
			empty.FirstColumn = 1;
			empty.LastColumn = 0;
			empty.FirstRow = 1;
			empty.LastRow = 0;
			return empty;
		}

		Area area = new Area();
		if (rightValue is CellRef)
		{
			CellRef rightcell = (CellRef)rightValue;
			area.FirstColumn = rightcell.Column;
			area.LastColumn = rightcell.Column;
			area.FirstRow = rightcell.Row;
			area.LastRow = rightcell.Row;
			area.Relative = rightcell.Relative;
		}
		else if (rightValue is Area)
		{
			Area rightarea = (Area)rightValue;
			area.FirstColumn = rightarea.FirstColumn;
			area.LastColumn = rightarea.LastColumn;
			area.FirstRow = rightarea.FirstRow;
			area.LastRow = rightarea.LastRow;
			area.Relative = rightarea.Relative;
		}

		if (leftValue is CellRef)
		{
			CellRef leftcell = (CellRef)leftValue;
			if (area.FirstColumn > leftcell.Column || area.LastColumn < leftcell.Column
				|| area.FirstRow > leftcell.Row || area.LastRow < leftcell.Row)
			{
				area.FirstColumn = 1;
				area.LastColumn = 0;
				area.FirstRow = 1;
				area.LastRow = 0;
			}
			else
			{
				area.FirstColumn = leftcell.Column;
				area.LastColumn = leftcell.Column;
				area.FirstRow = leftcell.Row;
				area.LastRow = leftcell.Row;
			}
		}
		else if (leftValue is Area)
		{
			Area leftarea = (Area)leftValue;
			if (area.FirstColumn > leftarea.LastColumn || area.LastColumn < leftarea.FirstColumn
				|| area.FirstRow > leftarea.LastRow || area.LastRow < leftarea.FirstRow)
			{
				area.FirstColumn = 1;
				area.LastColumn = 0;
				area.FirstRow = 1;
				area.LastRow = 0;
			}
			else
			{
				area.FirstColumn = Math.Max(area.FirstColumn, leftarea.FirstColumn);
				area.LastColumn = Math.Min(area.LastColumn, leftarea.LastColumn);
				area.FirstRow = Math.Max(area.FirstRow, leftarea.FirstRow);
				area.LastRow = Math.Min(area.LastRow, leftarea.LastRow);
			}
		}

		if ((leftValue is CellRef || rightValue is CellRef) && area.FirstColumn != 1 && area.LastColumn != 0)
			return leftValue is CellRef ? leftValue : rightValue;

		return area;
    }

    public override string ToString()
    {
        return "OperatorIntersect";
    }
}

internal class UnionOperator : FormulaToken
{
    internal UnionOperator(byte[] iCode, ushort operand)
        : base(iCode, operand)
    {
        alArgs = new ArrayList();
    }

    internal UnionOperator()
        : base(16)
    {
        alArgs = new ArrayList();
        Precedence = 9;
    }

    public ArrayList Items
    {
        get { return alArgs; }
    }

    internal override object Evaluate(object leftValue, object rightValue, Cell location)
    {
        UnionOperator left = leftValue as UnionOperator;
        if (left != null)
            alArgs.AddRange(left.alArgs);
        else
            alArgs.Add(leftValue);

        if (rightValue is UnionOperator)
            alArgs.AddRange(((UnionOperator)rightValue).alArgs);
        else
            alArgs.Add(rightValue);
        return this;
    }

    public override string ToString()
    {
        return "OperatorUnion";
    }

    public override string ToString(CultureInfo Locale)
    {
        return Locale.TextInfo.ListSeparator;
    }
}
