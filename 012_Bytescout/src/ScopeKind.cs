internal enum ScopeKind : int
{
	Scope0 = 0,
	Scope1 = 1,
	Scope2 = 2,
}
