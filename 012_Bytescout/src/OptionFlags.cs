using System;

[Flags]
internal enum OptionFlags : byte
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option4 = 4,
	Option8 = 8,
}
