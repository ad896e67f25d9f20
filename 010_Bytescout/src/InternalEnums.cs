/// <summary>
/// Internal enums in the global namespace whose members are named only by number, and each member
/// is given an explicit value equal to that number, so reordering lines leaves every name's value
/// unchanged.
/// </summary>
internal enum ControlCode
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
    Value15 = 15
}

internal enum BorderStyle3
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3
}

internal enum CacheMode
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2
}

internal enum ZoomMode
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2
}

internal enum MarkerKind2
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7
}

internal enum Toggle
{
    Value0 = 0,
    Value1 = 1
}

internal enum PaddingMode
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3
}

internal enum ColorSpace2
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5
}

internal enum PenCap
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5
}

/// <summary>
/// Starts at 1, so 0, the value of an unset field or default(ShapeType), is not a named member and
/// Enum.IsDefined returns false for it.
/// </summary>
internal enum ShapeType
{
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4
}

internal enum Orientation
{
    Value0 = 0,
    Value1 = 1
}

internal enum Direction
{
    Value0 = 0,
    Value1 = 1
}

internal enum FillRule2
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4
}

/// <summary>
/// Also starts at 1, running Value1 through Value19 with no member for 0.
/// </summary>
internal enum ErrorCode
{
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
    Value15 = 15,
    Value16 = 16,
    Value17 = 17,
    Value18 = 18,
    Value19 = 19
}
