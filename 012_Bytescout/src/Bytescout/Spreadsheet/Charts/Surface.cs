namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of Surface.
	/// </summary>
	public class Surface
	{
		public Surface()
		{
		}
		
		private int thichness;
		
		/// <summary>
		/// Gets or sets the thickness.
		/// </summary>
		/// <value>The thickness.</value>
		public int Thickness
		{
			get
			{
				return thichness;
			}
			set
			{
				thichness = value;
			}
		}
	}
}
