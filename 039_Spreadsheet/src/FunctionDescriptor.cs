/// <summary>
/// Holds a function's Name, the byte values ParrentIndex and Builtin, and an optional
/// CustomFunction in Color. The shorter constructors chain to the fuller ones. Omitting builtin
/// copies parrentIndex into Builtin, and omitting both sets each to 0. Omitting color leaves it
/// null. ToString yields Name.
/// </summary>
internal struct FunctionDescriptor {
	#region Vars

	public string Name;
	public byte ParrentIndex;
	public byte Builtin;
	public CustomFunction Color;

	#endregion

	#region Constructors

	public FunctionDescriptor(string name, byte parrentIndex, byte builtin, CustomFunction color) {
		Name = name;
		ParrentIndex = parrentIndex;
		Builtin = builtin;
		Color = color;
	}

	public FunctionDescriptor(string name, byte parrentIndex, byte builtin) {
		Name = name;
		ParrentIndex = parrentIndex;
		Builtin = builtin;
		Color = null;
	}

	public FunctionDescriptor(string name, byte parrentIndex, CustomFunction color) :
		this(name, parrentIndex, parrentIndex, color) {}

	public FunctionDescriptor(string name, byte parrentIndex) :
		this(name, parrentIndex, parrentIndex) {}

	public FunctionDescriptor(string name, CustomFunction color) : this(name, 0, 0, color) {}

	public FunctionDescriptor(string name) : this(name, 0, 0) {}

	#endregion

	public override string ToString() {
		return Name;
	}
}
