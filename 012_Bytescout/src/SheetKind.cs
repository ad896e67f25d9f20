internal enum SheetKind : int
{
	Kind0 = 0,
	Kind1 = 1,
	Kind24 = 24,
}
