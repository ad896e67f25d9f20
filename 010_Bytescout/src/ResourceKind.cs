/// <summary>
/// None comes first, so it has the value zero and is the enum's default.
/// </summary>
enum ResourceKind {
	None,
	Names,
	Dests,
	Outlines,
	OutputIntents,
	PrintScaling,
	StructTreeRoot,
	Pages,
}
