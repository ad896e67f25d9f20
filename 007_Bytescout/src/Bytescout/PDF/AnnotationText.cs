namespace Bytescout.PDF
{
	/// <summary>Creates a new Text annotation</summary>
	public class AnnotationText : Annotation
	{
		/// <summary>Free unmanaged resources</summary>
		~AnnotationText()
		{
			// Runs only from the finalizer, so it passes false and leaves managed state alone.
			Dispose(false);
		}
	}
}
