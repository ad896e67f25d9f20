/// <summary>
/// Six int values, most with two aliases; Binary and Operator both equal two.
/// </summary>
internal enum ViewKind : int
{
	View0 = 0,
	View1 = 1,
	View2 = 2,
	View3 = 3,
	View4 = 4,
	View5 = 5,
	Constant = View0,
	Value = View0,
	Operand = View1,
	Binary = View2,
	Operator = View2,
	Unary = View3,
	Default = View3,
	Function = View4,
	Special = View4,
	Control = View5,
}
