/*
 * Holds per-group chart formatting values with their defaults. Numeric setters either clamp or
 * throw, and HasHiLoLines creates or discards the HiLoLines object that the HiLoLines property
 * exposes.
 */
using System;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ChartGroup.
	/// </summary>
	public class ChartGroup
	{
		int m_angle;
		int m_holesize = 50;
		bool hasLineConnections;
		bool m_bVaryByCategories;
		int m_lineConnectionGap = 150;
		int m_overlap = 100;
		
		public ChartGroup()
		{
			
		}
		public int DoughnutHoleSize
		{
			get
			{
				return m_holesize;
			}
			set
			{
				// Clamps instead of throwing: 120 is stored as 90 and 5 as 10, and anything in
				// 10..90 is kept.
				if (value > 90)
				{
					m_holesize = 90;
					return;
				}
				
				if (value < 10)
				{
					m_holesize = 10;
				}
				else
					m_holesize = value;
			}
		}
		public int FirstSliceAngle
		{
			get
			{
				return m_angle;
			}
			set
			{
				m_angle = value;
			}
		}
		public int GapWidth
		{
			get
			{
				return m_lineConnectionGap;
			}
			set
			{
				// Accepts 0..500 inclusive and throws ArgumentOutOfRangeException outside it; the
				// default is 150.
				if (value < 0 || value > 500)
					throw new ArgumentOutOfRangeException();
				m_lineConnectionGap = value;
			}
		}
		
		public bool HasHiLoLines
		{
			get
			{
				return hasLineConnections;
			}
			set
			{
				// An existing HiLoLines is kept when true is set again, so its border settings
				// survive; setting false drops it, and a later true starts from a new one.
				if (value && hiLoLines == null)
				{
					hiLoLines = new HiLoLines();
				}
				if (!value)
				{
					if (hiLoLines != null)
					{
						hiLoLines = null;
					}
				}
				hasLineConnections = value;
			}
		}

        /// <summary>
        /// Gets the hi/lo lines.
        /// </summary>
        /// <value>The hi/lo lines.</value>
		public HiLoLines HiLoLines
		{
			get
			{
				// Null until HasHiLoLines is set to true.
				return hiLoLines;
			}
		}
		
		public bool VaryByCategories
		{
			get
			{
				return m_bVaryByCategories;
			}
			set
			{
				m_bVaryByCategories = value;
			}
		}
		
		public int BubbleScale
		{
			get
			{
				return m_overlap;
			}
			set
			{
				// Range 0..300 inclusive; the default is 100.
				if (value < 0 || value > 300)
					throw new ArgumentOutOfRangeException();
				m_overlap = value;
			}
		}
		
		public bool ShowNegativeBubbles
		{
			get
			{
				return showNegativeBubbles;
			}
			set
			{
				showNegativeBubbles = value;
			}
		}
		
		public BubbleSizeRepresents SizeRepresents
		{
			get
			{
				return m_repr;
			}
			set
			{
				m_repr = value;
			}
		}
		
		bool showNegativeBubbles;
		
		BubbleSizeRepresents m_repr;
		
		
		
		HiLoLines hiLoLines;
	}
}
