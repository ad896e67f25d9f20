internal enum ViewKind : int
{
	View0 = 0,
	View1 = 1,
	View2 = 2,
	View3 = 3,
	View4 = 4,
	View5 = 5,
}
