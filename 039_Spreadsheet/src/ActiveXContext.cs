/// <summary>
/// Description of an embedded control entry
/// </summary>
internal class ActiveXContext
{
	private string name = null;
	private int index = 0;
	private FormatInfo format = null;
	private string comment = null;
	private DrawingAnchor layout = null;
	private ActiveXProperties options = null;

	/// <summary>
	/// Gets Name of the control
	/// </summary>
	public string Name
	{
		get { return this.name; }
		set { this.name = value; }
	}

	/// <summary>
	/// Gets Index of the control
	/// </summary>
	public int Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	/// <summary>
	/// Gets format of the control
	/// </summary>
	public FormatInfo Format
	{
		get { return this.format; }
		set { this.format = value; }
	}

	/// <summary>
	/// Gets layout of the control
	/// </summary>
	internal DrawingAnchor Layout
	{
		get { return this.layout; }
		set { this.layout = value; }
	}

	/// <summary>
	/// Gets comment of the control
	/// </summary>
	public string Comment
	{
		get { return this.comment; }
		set { this.comment = value; }
	}

	/// <summary>
	/// Gets options of the control
	/// </summary>
	public ActiveXProperties Options
	{
		get { return this.options; }
		set { this.options = value; }
	}

	public ActiveXContext()
	{
	}
}
