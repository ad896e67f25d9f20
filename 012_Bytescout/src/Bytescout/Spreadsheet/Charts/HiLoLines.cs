namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of HiLoLines.
	/// </summary>
	public class HiLoLines
	{
		public HiLoLines()
		{
		}
		Border border = new Border();
		
		/// <summary>
		/// Gets the border.
		/// </summary>
		/// <value>The border.</value>
		public Border Border
		{
			get
			{
				return border;
			}
		}
	}
}
