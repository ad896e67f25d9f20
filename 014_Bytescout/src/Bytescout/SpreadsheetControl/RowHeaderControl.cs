/*
 * Draws the row-number strip beside the grid and lets the user drag a row's bottom edge to change
 * its height. Row positions come from the shared GridModel tables, shifted by the grid's vertical
 * scroll. A drag runs in three steps. OnMouseDown finds a row edge within 2 pixels and arms the
 * drag. OnMouseMove draws a reversible guide line across the grid. OnMouseUp erases that line,
 * writes the new height and the shifted offsets straight into the model's arrays, and raises
 * RowHeightChanged.
 */
#region Using Directives
using System;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Bytescout.SpreadsheetControl
{
	internal class RowHeaderControl : Control
	{
		public RowHeaderControl( GridContext linkedControl )
		{
			_linkedControl = linkedControl;
			
            SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
            SetStyle( ControlStyles.Opaque, false );
            SetStyle( ControlStyles.ResizeRedraw, true );
            SetStyle( ControlStyles.Selectable, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true);

			linkedControl.Calculations.Changed += new EventHandler( _ContentChanged );
			linkedControl.Owner.SelectedWorksheetIndexChanged += new EventHandler( _WorksheetSelectionChanged );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// A new delegate for the same method and target compares equal, so -= removes the
				// handler that the constructor added.
				_linkedControl.Calculations.Changed -= new EventHandler( _ContentChanged );
				_linkedControl.Owner.SelectedWorksheetIndexChanged -= new EventHandler( _WorksheetSelectionChanged );
			}
			base.Dispose( disposing );
		}

		private void _ContentChanged( object sender, EventArgs ea )
		{
            Refresh();
		}
		private void _WorksheetSelectionChanged( object sender, EventArgs ea )
		{
            Refresh();
		}

		protected override void OnPaint( PaintEventArgs pea )
		{
			// This loop runs once, for the selected sheet only.
			for( int sheet = _linkedControl.SelectedWorksheetIndex; sheet <= _linkedControl.SelectedWorksheetIndex; sheet++ )
			{
				Brush brush = Brushes.WhiteSmoke;
				pea.Graphics.FillRectangle( brush, ClientRectangle );

				Pen pen = Pens.LightGray;

				for( int row = _linkedControl.FirstVisibleRow; row <= _linkedControl.LastVisibleRow; ++row )
				{
					// Labels are one-based, so row index 0 shows "1".
					string rowHeader = (row + 1).ToString( System.Globalization.CultureInfo.InvariantCulture );
					Rectangle rect = new Rectangle( 0, _linkedControl.Calculations.RowOffsets[ sheet ][ row ], Width - 1, _linkedControl.Calculations.RowHeights[ sheet ][ row ] );
                    // Offsets are canvas coordinates, and subtracting the vertical scroll maps
                    // them into this control.
                    rect.Offset( 0, -_linkedControl.CanvasScroll.Y );
					TextRenderer.DrawText( pea.Graphics, rowHeader, Font, rect, Color.Black,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
					pea.Graphics.DrawLine( pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom );				
					pea.Graphics.DrawLine( pen, rect.Right, rect.Bottom, rect.Right, rect.Top );
				}
			}
		}

		/// <summary>
		/// OnPaint fills the whole client area itself, so the background pass is left empty.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pea )
		{
			// nop
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if( _Resizing )
			{
				Cursor = Cursors.VSplit;
				// -1 means no guide line has been drawn yet. Otherwise the old line is drawn again
				// in the same place, which erases it, before the line at the new position is
				// drawn.
				if( _PrevResizingPos != -1 )
				{
					Point start = PointToScreen( new Point( 0, _PrevResizingPos ) );
					Point end = PointToScreen( new Point( 0, _PrevResizingPos ) );
					// The guide line runs from this control's left edge to the right edge of the
					// grid, in screen coordinates.
					end.X = _linkedControl.RectangleToScreen( _linkedControl.ClientRectangle ).Right;
					ControlPaint.DrawReversibleLine( start, end, Color.Black );
				}
				_PrevResizingPos = e.Y;

				Point pstart = PointToScreen( new Point( 0, e.Y ) );
				Point pend = PointToScreen( new Point( 0, e.Y ) );
				pend.X = _linkedControl.RectangleToScreen( _linkedControl.ClientRectangle ).Right;

				ControlPaint.DrawReversibleLine( pstart, pend, Color.Black );
			}
			else 
			{
				for( int sheet = _linkedControl.SelectedWorksheetIndex; sheet <= _linkedControl.SelectedWorksheetIndex; sheet++ )
				{
					int[] coords = _linkedControl.Calculations.RowOffsets[ sheet ];
					int[] height = _linkedControl.Calculations.RowHeights[ sheet ];
                    int lastRowCount = _linkedControl.LastVisibleRow;

                    // Scans from the last visible row upward and takes the first bottom edge
                    // within 2 pixels of the pointer. Where edges coincide, the lower row wins.
                    for( int i = lastRowCount; i >= _linkedControl.FirstVisibleRow; i-- )
					{
						int pos = coords[ i ] + height[ i ] - _linkedControl.CanvasScroll.Y;
						if( e.Y >= pos - 2 && e.Y <= pos + 2 )
						{
							Cursor = Cursors.HSplit;
							base.OnMouseMove( e );
							return;
						}
					}
					Cursor = Cursors.Default;
				}
			}

			base.OnMouseMove( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			for( int sheet = _linkedControl.SelectedWorksheetIndex; sheet <= _linkedControl.SelectedWorksheetIndex; sheet++ )
			{
				int[] coords = _linkedControl.Calculations.RowOffsets[ sheet ];
				int[] height = _linkedControl.Calculations.RowHeights[ sheet ];
                int lastRowCount = _linkedControl.LastVisibleRow;

                // This uses the same edge test as OnMouseMove. A hit records the row and the
                // starting Y and arms resizing.
                for( int i = lastRowCount; i >= _linkedControl.FirstVisibleRow; i-- )
				{
					int pos = coords[ i ] + height[ i ] - _linkedControl.CanvasScroll.Y;
					if( e.Y >= pos - 2 && e.Y <= pos + 2 )
					{
						_Resizing = true;
						_PrevResizingPos = -1;
						_ResizingStartingPos = e.Y;
						_ResizedRow = i;
						break;
					}
				}
			}
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			// Erases the last guide line that OnMouseMove left on screen.
			if( _PrevResizingPos != -1 )
			{
				Point start = PointToScreen( new Point( 0, _PrevResizingPos ) );
				Point end = PointToScreen( new Point( 0, _PrevResizingPos ) );
				end.X = _linkedControl.RectangleToScreen( _linkedControl.ClientRectangle ).Right;

				Color color = Color.Black;
				ControlPaint.DrawReversibleLine( start, end, color );
			}

			if( _Resizing )
			{
				for( int sheet = _linkedControl.SelectedWorksheetIndex; sheet <= _linkedControl.SelectedWorksheetIndex; sheet++ )
				{
					int[] coords = _linkedControl.Calculations.RowOffsets[ sheet ];
					int[] heights = _linkedControl.Calculations.RowHeights[ sheet ];
					int rowHeight = heights[ _ResizedRow ];
					// The delta is clamped so the height can't go below zero. For example, with
					// height 20, a press at Y 100 and a release at Y 70, the delta is max(-20,
					// -30) = -20, so the new height is 0.
					int delta = Math.Max( -rowHeight, e.Y - _ResizingStartingPos );
					int newHeight = rowHeight + delta;
					// heights and coords are the model's own arrays, so this edits GridModel in
					// place. The model raises no Changed event for this edit, so RowHeightChanged
					// tells listeners instead.
					heights[ _ResizedRow ] = newHeight;
					// Every row below the resized one moves by the same delta. Offsets at or above
					// it stay the same.
					for( int i = _ResizedRow + 1; i < coords.Length; i++ )
						coords[ i ] += delta;

					Refresh();
					RaiseRowHeightChanged( EventArgs.Empty );
				}
				_Resizing = false;
				_PrevResizingPos = -1;
			}

			// The drag state is cleared on every release, including clicks that never started a
			// resize.
			_ResizingStartingPos = -1;
			_ResizedRow = -1;

			base.OnMouseUp( e );
		}

		public void RaiseRowHeightChanged( EventArgs ea )
		{
			if( RowHeightChanged != null )
				RowHeightChanged( this, ea );
		}

		public event EventHandler RowHeightChanged;

		// locals
		private GridContext _linkedControl = null;
		private bool _Resizing = false;
		private int _ResizedRow = -1;
		private int _ResizingStartingPos = -1;
		private int _PrevResizingPos = -1;
	}
}
