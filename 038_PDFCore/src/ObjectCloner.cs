/// <summary>
/// Builds a new cux from a source cux by looking up four fixed keys and storing, under the same
/// key, the result of apup on each entry that is present.
/// </summary>
internal class ObjectCloner
{
	internal static cux CloneProperties(cux source)
	{
		cux clone = new cux();
		// The as cast gives null for a missing or wrong-typed entry, so that key is skipped
		// without an exception.
		cuw first = source[Messages.arpk("CXCV_", 59347)] as cuw;
		if (first != null)
		{
			clone.apva(Messages.arpk("CXCV_", 59347), first.apup());
		}
		cuw second = source[Messages.arpk("CXCV^", 59395)] as cuw;
		if (second != null)
		{
			clone.apva(Messages.arpk("CXCV^", 59395), second.apup());
		}
		cvb third = source[Messages.arpk("CXCVQ", 58004)] as cvb;
		if (third != null)
		{
			clone.apva(Messages.arpk("CXCVQ", 58004), third.apup());
		}
		cve fourth = source[Messages.arpk("CXCU[", 61664)];
		if (fourth != null)
		{
			clone.apva(Messages.arpk("CXCU[", 61664), fourth.apup());
		}
		return clone;
	}
}
