/// <summary>
/// Byte values zero to five aliased Unknown, Storage, Stream, LockBytes, Property and Root.
/// </summary>
internal enum StateKind : byte
{
	State0 = 0,
	State1 = 1,
	State2 = 2,
	State3 = 3,
	State4 = 4,
	State5 = 5,
	Unknown = State0,
	Storage = State1,
	Stream = State2,
	LockBytes = State3,
	Property = State4,
	Root = State5,
}
