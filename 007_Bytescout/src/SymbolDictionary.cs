/// <summary>
/// Holds a fixed count of symbol bitmaps under a handle, typed as a symbol dictionary, plus two
/// context tables. The tables stay null until set. Unsigned indexes are cast to int and checked
/// only by the array. Unset slots return null.
/// </summary>
internal class SymbolDictionary : Element
{
	private int count;
	private BitMatrix[] symbols;
	private ContextStates firstTable;
	private ContextStates secondTable;

	public SymbolDictionary(uint handle, int count) : base(handle)
	{
		this.count = count;
		symbols = new BitMatrix[this.count];
		firstTable = null;
		secondTable = null;
	}

	public override SlotKind Type
	{
		get
		{
			return SlotKind.SymbolDictionary;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
	}

	public void SetSymbol(uint index, BitMatrix symbol)
	{
		symbols[(int)index] = symbol;
	}

	public BitMatrix GetSymbol(uint index)
	{
		return symbols[(int)index];
	}

	public void SetFirstTable(ContextStates table)
	{
		firstTable = table;
	}

	public void SetSecondTable(ContextStates table)
	{
		secondTable = table;
	}

	public ContextStates GetFirstTable()
	{
		return firstTable;
	}

	public ContextStates GetSecondTable()
	{
		return secondTable;
	}
}
