/*
 * Wraps a symbology type for display in list controls: ToString supplies the shown name, while
 * equality and hashing compare only the wrapped type, so two items for one symbology count as
 * equal.
 */
using Bytescout.BarCode;

class SymbologyItem
{
	SymbologyType symType;

	public SymbologyType Symbology
	{
		get { return symType; }
		set { symType = value; }
	}

	public SymbologyItem(SymbologyType symType)
	{
		this.symType = symType;
	}

	public override string ToString()
	{
		return BarCodeFormatter.GetSymbologyName(symType);
	}

	public bool IsSameSymbology(SymbologyItem other)
	{
		return symType == other.symType;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || obj.GetType() != typeof(SymbologyItem))
			return false;
		return symType == ((SymbologyItem)obj).symType;
	}

	public override int GetHashCode()
	{
		return symType.GetHashCode();
	}
}
