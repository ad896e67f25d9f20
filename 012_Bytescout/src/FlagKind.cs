/// <summary>
/// Ushort codes where names like Worksheet, Chart and Workspace alias numbered members.
/// </summary>
internal enum FlagKind : ushort
{
	Flag5 = 5,
	Flag6 = 6,
	Flag16 = 16,
	Flag32 = 32,
	Flag64 = 64,
	Flag256 = 256,
	WorkbookGlobals = Flag5,
	VisualBasicModule = Flag6,
	Worksheet = Flag16,
	Chart = Flag32,
	MacroSheet = Flag64,
	Workspace = Flag256,
}
