/// <summary>
/// The probability states of the MQ decoder's contexts: for each context the index into the
/// state table and the more probable symbol.
/// </summary>
internal class ContextStates
{
	internal readonly int[] Index;

	internal readonly int[] Mps;

	internal ContextStates(int count)
	{
		Index = new int[count];
		Mps = new int[count];
	}

	internal void SetState(int context, int index, int mps)
	{
		Index[context] = index;
		Mps[context] = mps;
	}
}
