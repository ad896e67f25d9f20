/// <summary>
/// Byte on/off pair whose aliases Red and Black reuse zero and one.
/// </summary>
internal enum ToggleKind : byte
{
	Off = 0,
	On = 1,
	Red = Off,
	Black = On,
}
