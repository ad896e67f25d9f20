/// <summary>
/// Three int values aliased NormalView, PageBreakPreview and PageLayout.
/// </summary>
internal enum VisibilityKind : int
{
	Visibility0 = 0,
	Visibility1 = 1,
	Visibility2 = 2,
	NormalView = Visibility0,
	PageBreakPreview = Visibility1,
	PageLayout = Visibility2,
}
