/// <summary>
/// An AztecReader whose constructor sets bmub to TracerMode.bmuh.
/// </summary>
internal class TripleTracer : AztecReader
{
	public TripleTracer() 
	{
		bmub = TracerMode.bmuh;
	}
}
