/// <summary>
/// Describes one built-in function: its name, the fewest and most arguments it accepts, and an
/// optional CellFunctionHandler. The shorter constructors chain into the longer ones. A single
/// count sets both bounds, omitted counts become 0 and 0, and an omitted handler is null. ToString
/// gives the name.
/// </summary>
internal struct ArgumentSpec
{
	public string Name;
	public byte MinArgs;
	public byte MaxArgs;
	public CellFunctionHandler ArgType;
	public ArgumentSpec (string name, byte minArgs, byte maxArgs, CellFunctionHandler argType)
	{
		Name = name;
		MinArgs = minArgs;
		MaxArgs = maxArgs;
		ArgType = argType;
	}
	public ArgumentSpec (string name, byte minArgs, byte maxArgs)
	{
		Name = name;
		MinArgs = minArgs;
		MaxArgs = maxArgs;
		ArgType = null;
	}
	public ArgumentSpec (string name, byte argCount, CellFunctionHandler argType) : this(name, argCount, argCount, argType)
	{
	}
	public ArgumentSpec (string name, byte argCount) : this(name, argCount, argCount)
	{
	}
	public ArgumentSpec (string name, CellFunctionHandler argType) : this(name, 0, 0, argType)
	{
	}
	public ArgumentSpec (string name) : this(name, 0, 0)
	{
	}
	public override string ToString ()
	{
		return Name;
	}
}
