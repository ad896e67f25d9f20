using System;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of Marker.
	/// </summary>
	public class Marker
	{
		private MarkerStyle markerStyle;
		
		private int markerSize;
		
		public Marker(MarkerStyle style, int size)
		{
			markerStyle = style;
			markerSize = size;
		}
		
		internal Marker() : this(MarkerStyle.None, 5)
		{
		}
		
		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		/// <value>The style.</value>
		public MarkerStyle Style
		{
			get
			{
				return markerStyle;
			}
			set
			{
				markerStyle = value;
			}
		}
		
			
		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public int Size
		{
			get
			{
				return markerSize;
			}
			set
			{
				if (value < 2 || value > 0x48)
					throw new ArgumentOutOfRangeException();
				
				markerSize = value;
			}
		}
	}
}
