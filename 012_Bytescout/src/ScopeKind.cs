/// <summary>
/// Three int values with two alias sets: anchor kinds and picture kinds overlap.
/// </summary>
internal enum ScopeKind : int
{
	Scope0 = 0,
	Scope1 = 1,
	Scope2 = 2,
	TwoCellAnchor = Scope0,
	OneCellAnchor = Scope1,
	Absolute = Scope2,
	Picture = Scope0,
	ExistingPicture = Scope1,
}
