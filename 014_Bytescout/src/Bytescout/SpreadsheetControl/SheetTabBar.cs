/*
 * Draws one tab per worksheet along the bottom of the grid and switches the owner's selected sheet
 * when a tab is clicked. Tab names are cached in a list of name and bounds pairs, rebuilt whenever
 * the model raises Changed. The bounds are measured lazily during painting, so clicks rely on a
 * paint having happened first.
 */
#region Using Directives
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Spreadsheet;
#endregion

namespace Bytescout.SpreadsheetControl
{
	internal class SheetTabBar : Control
	{
		public SheetTabBar( GridContext linkedControl )
		{
			_linkedControl = linkedControl;

			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
			SetStyle( ControlStyles.Opaque, false );
			SetStyle( ControlStyles.ResizeRedraw, true );
			SetStyle( ControlStyles.Selectable, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true);

			linkedControl.Calculations.Changed += new EventHandler( _ContentChanged );

			ResetCache();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				_linkedControl.Calculations.Changed -= new EventHandler( _ContentChanged );
			}
			base.Dispose( disposing );
		}

		private void _ContentChanged( object sender, EventArgs ea )
		{
			ResetCache();
			Refresh();
		}

		private void ResetCache()
		{
			_labels.Clear();
			// With no workbook the list stays empty, so no tabs are drawn or hit-tested.
			if( _linkedControl.Calculations.Workbook == null )
				return;

			int counter = _linkedControl.Calculations.SheetCount;
			for( int i = 0; i < counter; i++ )
			{
				// Each entry is a name paired with its bounds. Empty bounds mean the tab hasn't
				// been measured yet.
				_labels.Add( new object []{ _linkedControl.Calculations.Workbook.Worksheets[i].Name, Rectangle.Empty });
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			Brush backgroundBrush = new SolidBrush( ControlPaint.LightLight( SystemColors.Control ) );

			Pen borderPen = new Pen( SystemColors.GrayText, 1 );

			// This loop runs once, for the selected sheet.
			for( int worksheetIndex = _linkedControl.SelectedWorksheetIndex; worksheetIndex <= _linkedControl.SelectedWorksheetIndex; worksheetIndex++ )
			{
				e.Graphics.FillRectangle( SystemBrushes.Control, ClientRectangle );

				int counter = _labels.Count;
				for( int i = 0; i < counter; i++ )
				{
					object [] ia = (object [])_labels[ i ];
					string label = (string)ia[ 0 ];
					Rectangle bounds = (Rectangle)ia[ 1 ];
					if( bounds.IsEmpty )
					{
						// Text width is capped at 100 and padded by 4. For example, label widths
						// 130 and 40 give tabs at X 1 and 105, with widths 104 and 44.
						int w = Math.Min( TextRenderer.MeasureText( e.Graphics, label, Font ).Width, 100 );
						// Each tab starts at the previous tab's right edge, which the earlier pass
						// of this same loop has already cached.
						bounds.X = (i == 0 ? 1 : ((Rectangle)((object[])_labels[ i - 1 ])[1]).Right);
						bounds.Y = 1;
						bounds.Width = w + 4;
						bounds.Height = Height - 3;
						// Rectangle is a value type, so the measured bounds have to be stored back
						// into the entry to be cached.
						ia[ 1 ] = bounds;
					}

					if( i == worksheetIndex )
					{
						e.Graphics.FillRectangle( backgroundBrush, bounds );

						e.Graphics.DrawRectangle( borderPen, bounds );
					}
					else
					{
						e.Graphics.DrawLine( borderPen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom );
					}

					// This narrows only the local copy, as text padding. The cached bounds keep
					// their full width.
					bounds.Inflate( -2, 0 );
					TextRenderer.DrawText( e.Graphics, label, Font, bounds, SystemColors.ControlText,  TextFormatFlags.EndEllipsis );

				}
			}

			backgroundBrush.Dispose();
			borderPen.Dispose();
		}

		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			// nop
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			int counter = _labels.Count;
			for( int i = 0; i < counter; i++ )
			{
				Rectangle bounds = (Rectangle)((object [])_labels[ i ])[ 1 ];
				// Before the first paint every bound is empty, so clicks then select nothing.
				if( bounds.Contains( e.Location ) )
				{
					SelectedIndex = i;
					break;
				}
			}

			base.OnMouseDown (e);
		}

		/// <summary>
		/// Gets and sets the selected worksheet index
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return _linkedControl.Owner.SelectedWorksheetIndex;
			}
			set
			{
				int idx = _linkedControl.Owner.SelectedWorksheetIndex;
				// The owner's index is written, and the bar repainted, only when the value
				// actually changes.
				if( idx != value )
				{
					_linkedControl.Owner.SelectedWorksheetIndex = value;
					Refresh();
				}
			}
		}

		// locals
		private GridContext _linkedControl = null;
		private ArrayList _labels = new ArrayList();
	}
}
