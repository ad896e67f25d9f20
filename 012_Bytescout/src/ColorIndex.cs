internal enum ColorIndex : byte
{
	Color0 = 0,
	Color1 = 1,
	Color2 = 2,
	Color3 = 3,
	Color4 = 4,
	Color5 = 5,
	Color6 = 6,
	Color7 = 7,
	Color8 = 8,
	Color9 = 9,
}
