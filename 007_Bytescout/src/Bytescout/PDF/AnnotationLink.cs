namespace Bytescout.PDF
{
	/// <summary>Creates a new Link annotation</summary>
	public class AnnotationLink : Annotation
	{
		/// <summary>Free unmanaged resources</summary>
		~AnnotationLink()
		{
			// Finalizer path; passes false so only unmanaged state is released.
			Dispose(false);
		}
	}
}
