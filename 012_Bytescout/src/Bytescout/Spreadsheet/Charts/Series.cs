/*
 * Describes one data series: the ranges it plots, its border, marker and data labels, and flags
 * that depend on the chart type. Setting ChartType applies type-specific defaults, and Has3DEffect
 * switches the type between Bubble and Bubble3DEffect, so the two stay consistent.
 * SeriesCollection.Add assigns the type and adjusts border, marker and GroupIndex when a series
 * joins a chart.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	public class Series
	{
		/// <summary>
		/// valCount backs SeriesIndex and catCount backs SeriesOrder; both stay 0 until set
		/// internally.
		/// </summary>
		uint valCount;

		uint catCount;
		
		ChartType type;

        Range m_values;

        Range m_categoryLabels;

        Range m_bubbleSizes;

		ShapeProperties shapeProperties;

        Border border = new Border();

        /// <summary>
        /// Starts with style None and size 5. The ChartType setter may replace this object, so a
        /// reference taken earlier through SeriesMarker stops affecting the series.
        /// </summary>
        Marker m_marker = new Marker();

        DataLabels m_dataLabels = new DataLabels();
		
		private string m_name;
		
        private bool m_invertIfNegative;

        private bool m_bHas3DEffect;

        private int m_nExplosion;

        bool m_bSmooth;

        /// <summary>
        /// Backs GroupIndex. It is 1 by default, and SeriesCollection.Add sets 2 for every series
        /// after the first in a StockVHLC or StockVOHLC chart.
        /// </summary>
        byte yAxis = 1;
		
        /// <summary>
        /// The constructors store their ranges as given, null included; only the property setters
        /// reject null.
        /// </summary>
        public Series(Range values)
        {
            m_values = values;
        }

        public Series(Range values, Range xvalues)
        {
            m_values = values;
            m_categoryLabels = xvalues;
        }

        public Series(Range values, Range xvalues, Range bubbleSizes)
        {
            m_values = values;
            m_categoryLabels = xvalues;
            m_bubbleSizes = bubbleSizes;
        }
		
		internal uint SeriesIndex
		{
			get
			{
				return valCount;
			}
			set
			{
				valCount = value;
			}
		}

        internal uint SeriesOrder
		{
			get
			{
				return catCount;
			}
			set
			{
				catCount = value;
			}
		}

        /// <summary>
        /// Gets or sets the type of the chart.
        /// </summary>
        /// <value>The type of the chart.</value>
        public ChartType ChartType
        {
            get { return type; }
            set 
            {
                // Recomputed on every set, so changing from Bubble3DEffect to any other type
                // clears the flag.
                m_bHas3DEffect = value == ChartType.Bubble3DEffect;
                switch (value)
                {
					case ChartType.PieExploded:
					case ChartType.PieExploded3D:
						// Only a zero explosion is replaced by 25, so a value set before switching
						// to an exploded pie is kept.
						if (m_nExplosion == 0)
							m_nExplosion = defaultExplostion;
						break;
					case ChartType.XYScatterLines:
					case ChartType.RadarMarkers:
						// A new Square marker of size 7 replaces the old one, discarding any style
						// or size set earlier.
						m_marker = new Marker(MarkerStyle.Square, 7);
						break;
					case ChartType.XYScatter:
						m_marker = new Marker(MarkerStyle.Square, 7);
						border.LineStyle = BorderLineStyle.LineStyleNone;
						break;
					case ChartType.XYScatterSmooth:
						m_marker = new Marker(MarkerStyle.Square, 7);
						// Nothing in this setter turns Smooth off again, so moving from
						// XYScatterSmooth to another type keeps smoothing on.
						Smooth = true;
						break;
					case ChartType.XYScatterSmoothNoMarkers:
						Smooth = true;
						break;
                }
                type = value;
            }
        }
		
		public Range Values
		{
			get
			{
				return m_values;
			}
			set
			{
                if (value == null)
                    throw new ArgumentNullException();
				m_values = value;
			}
		}
		
		public Range XValues
		{
			get
			{
				return m_categoryLabels;
			}
			set
			{
                if (value == null)
                    throw new ArgumentNullException();
				m_categoryLabels = value;
			}
		}
		
		public Range BubbleSizes
		{
			get
			{
				return m_bubbleSizes;
			}
			set
			{
                if (value == null)
                    throw new ArgumentNullException();
				m_bubbleSizes = value;
			}
		}

        /// <summary>
        /// Gets or sets the shape properties.
        /// </summary>
        /// <value>The shape properties.</value>
		public ShapeProperties ShapeProperties
		{
			get
			{
				return shapeProperties;
			}
			set
			{
				shapeProperties = value;
			}
		}

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}


		internal Border SeriesBorder
		{
			get
			{
				return border;
			}
		}

        internal Marker SeriesMarker
        {
            get
            {
                return m_marker;
            }
        }

        /// <summary>
        /// Gets or sets the size of the marker.
        /// </summary>
        /// <value>The size of the marker.</value>
		public int MarkerSize
		{
			get
			{
				return m_marker.Size;
			}
			set
			{
				// Marker.Size throws ArgumentOutOfRangeException outside 2..72.
				m_marker.Size = value;
			}
		}

        /// <summary>
        /// Gets or sets the marker style.
        /// </summary>
        /// <value>The marker style.</value>
		public MarkerStyle MarkerStyle
		{
			get
			{
				return m_marker.Style;
			}
			set
			{
                m_marker.Style = value;
            }
        }

		public DataLabels DataLabels
		{
			get
			{
				return m_dataLabels;
			}
		}
		
		public bool InvertIfNegative
		{
			get
			{
				return this.m_invertIfNegative;
			}
			set
			{
				this.m_invertIfNegative = value;
			}
		}

		public bool Has3DEffect
		{
			get
			{
				return m_bHas3DEffect;
			}
			set
			{
				// Only Bubble and Bubble3DEffect react: setting true on a Bubble series makes it
				// Bubble3DEffect, and setting false does the reverse. On any other type, or when
				// the value already matches, the call changes nothing.
				switch (type)
				{
					case ChartType.Bubble3DEffect:
						if (!value)
						{
							type = ChartType.Bubble;
							m_bHas3DEffect = value;
						}
						break;
					case ChartType.Bubble:
						if (value)
						{
							type = ChartType.Bubble3DEffect;
							m_bHas3DEffect = value;
						}
						break;
				}
			}
		}
		
		const int defaultExplostion = 25;
		
		public int Explosion
		{
			get
			{
				return m_nExplosion;
			}
			set
			{
				// Negative values throw; there is no upper bound.
				if (value < 0)
					throw new ArgumentOutOfRangeException();
				m_nExplosion = value;
			}
		}
		
		public bool Smooth
		{
			get
			{
				return m_bSmooth;
			}
			set
			{
				m_bSmooth = value;
			}
		}

		internal byte GroupIndex
		{
			get
			{
				return yAxis;
			}
			set
			{
				yAxis = value;
			}
		}
		
	}
}
