/// <summary>
/// List of codewords (or module widths) built by the encoders.
/// </summary>
internal class CodewordList : IntList
{
	public int anbe
	{
		get { return Count; }
	}

	public void zuf(int index, int value)
	{
		Insert(index, value);
	}
}
