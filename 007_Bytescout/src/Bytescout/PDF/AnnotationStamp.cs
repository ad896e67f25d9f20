namespace Bytescout.PDF
{
	/// <summary>Creates a new Stamp annotation</summary>
	public class AnnotationStamp : Annotation
	{
		/// <summary>Free unmanaged resources</summary>
		~AnnotationStamp()
		{
			// Called only by the garbage collector, hence false rather than true.
			Dispose(false);
		}
	}
}
