using System;
using System.Drawing;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.COM;


namespace Bytescout.Spreadsheet.BaseClasses
{
	/// <summary>
	/// Defines how an object is to be displayed in a worksheet.
	/// </summary>
	public partial class ViewOptions : IViewOptions
	{

		#region Fields

		private const ushort DisplayFormulaFlag = 0x0001;
		private const ushort DisplayGridLinesFlag = 0x0002;
		private const ushort DisplayHeadingsFlag = 0x0004;
		private const ushort FrozenPanesFlag = 0x0008;
		private const ushort DisplayZeroValueFlag = 0x0010;
		private const ushort GridLineColorFlag = 0x0020;
		private const ushort RightToLeftFlag = 0x0040;
		private const ushort ShowGutsFlag = 0x0080;
		private const ushort FrozenNoSplitFlag = 0x0100;
		private const ushort SelectedFlag = 0x0200;
		private const ushort PagedFlag = 0x0400;
		private const ushort PageBreakPreviewFlag = 0x0800;

		internal ushort flags;
		internal Color gridLineColor;
		private uint _freezeState = 100;
		private uint _zoomLevel = 100;
		private PaneTypes _activePane = PaneTypes.topLeft;
		private int _splitColumn;
		private int _splitRow;
		internal double splitColumnCount;
		internal double splitRowCount;
		private PaneSettings[] _pane = new PaneSettings[4];
		private Worksheet _parent;

		#endregion

		#region Ctor

		internal ViewOptions(ushort viewOptions,
			Worksheet parent)
		{
			this.flags = viewOptions;
			this._parent = parent;
			this.gridLineColor = SystemColors.WindowText;
			this._pane[0] = new PaneSettings(PaneTypes.topLeft);
			this._pane[1] = new PaneSettings(PaneTypes.topRight);
			this._pane[2] = new PaneSettings(PaneTypes.bottomLeft);
			this._pane[3] = new PaneSettings(PaneTypes.bottomRight);


		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets/sets the <see cref="Color"/> of the gridlines
		/// (paper only)
		/// </summary>
		public Color GridLineColor
		{
			get
			{
				return gridLineColor;

			}
			set
			{
				gridLineColor = value;
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether to display formulas in their 
		/// unevaluated form
		/// </summary>
		public bool ShowFormulas
		{
			get
			{
				return (flags & DisplayFormulaFlag) ==
					DisplayFormulaFlag;

			}

			set
			{
				if (value)
					this.flags |= DisplayFormulaFlag;
				else
					this.flags &= unchecked((ushort)~DisplayFormulaFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether to display gridlines
		/// </summary>
		public bool ShowGridLines
		{
			get
			{
				return (flags & DisplayGridLinesFlag) ==
					DisplayGridLinesFlag;
			}

			set
			{
				if (value)
					this.flags |= DisplayGridLinesFlag;
				else
					this.flags &= unchecked((ushort)~DisplayGridLinesFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether to display sheet headers
		/// </summary>
		public bool ShowSheetHeaders
		{
			get
			{
				return (flags & DisplayHeadingsFlag) ==
					DisplayHeadingsFlag;
			}

			set
			{
				if (value)
					this.flags |= DisplayHeadingsFlag;
				else
					this.flags &= unchecked((ushort)~DisplayHeadingsFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether to freeze panes
		/// </summary>
		public bool PanesFrozen
		{
			get
			{
				return (flags & FrozenPanesFlag) ==
					FrozenPanesFlag;
			}

			set
			{
				double rows = this.SplitHorizontal;
				double cols = this.SplitVertical;

				if (value)
					this.flags |= FrozenPanesFlag;
				else
					this.flags &= unchecked((ushort)~FrozenPanesFlag);

				this.SplitHorizontal = rows;
				this.SplitVertical = cols;
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether to display zero values
		/// </summary>
		public bool ShowZeroValues
		{
			get
			{
				return (flags & DisplayZeroValueFlag) ==
					DisplayZeroValueFlag;
			}

			set
			{
				if (value)
					this.flags |= DisplayZeroValueFlag;
				else
					this.flags &= unchecked((ushort)~DisplayZeroValueFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether gridline color is to use
		/// </summary>
		public bool GridLinesColorEnabled
		{
			get
			{
				return (flags & GridLineColorFlag) ==
					GridLineColorFlag;
			}

			set
			{
				if (value)
					this.flags |= GridLineColorFlag;
				else
					this.flags &= unchecked((ushort)~GridLineColorFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether the sheet is displayed right to left
		/// </summary>
		public bool RightToLeft
		{
			get
			{
				return (flags & RightToLeftFlag) ==
					RightToLeftFlag;
			}

			set
			{
				if (value)
					this.flags |= RightToLeftFlag;
				else
					this.flags &= unchecked((ushort)~RightToLeftFlag);
			}
		}


		/// <summary>
		/// Gets/sets the view options indicating wether to display outline symbols
		/// </summary>
		public bool ShowGuts
		{
			get
			{
				return (flags & ShowGutsFlag) ==
					ShowGutsFlag;
			}

			set
			{
				if (value)
					this.flags |= ShowGutsFlag;
				else
					this.flags &= unchecked((ushort)~ShowGutsFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether panes are frozen without split
		/// </summary>
		public bool FrozenNoSplit
		{
			get
			{
				return (flags & FrozenNoSplitFlag) ==
					FrozenNoSplitFlag;
			}

			set
			{
				if (value)
					this.flags |= FrozenNoSplitFlag;
				else
					this.flags &= unchecked((ushort)~FrozenNoSplitFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether the sheet is selected
		/// </summary>
		public bool Selected
		{
			get
			{
				return (flags & SelectedFlag) ==
					SelectedFlag;
			}

			set
			{
				if (value)
					this.flags |= SelectedFlag;
				else
					this.flags &= unchecked((ushort)~SelectedFlag);
			}
		}

		/// <summary>
		/// Gets/sets the view options indicating wether the sheet is paged
		/// </summary>
		public bool Paged
		{
			get
			{
				return (flags & PagedFlag) ==
					PagedFlag;
			}

			set
			{
				if (value)
					this.flags |= PagedFlag;
				else
					this.flags &= unchecked((ushort)~PagedFlag);
			}
		}


		/// <summary>
		/// Gets/sets the view options indicating wether to show page break preview
		/// </summary>
		public bool PageBreakPreview
		{
			get
			{
				return (flags & PageBreakPreviewFlag) ==
					PageBreakPreviewFlag;
			}

			set
			{
				if (value)
					this.flags |= PageBreakPreviewFlag;
				else
					this.flags &= unchecked((ushort)~PageBreakPreviewFlag);
			}
		}

		/// <summary>
		/// Gets/sets the type of the active pane
		/// </summary>
		public PaneTypes ActivePane
		{
			get { return this._activePane; }
			set { this._activePane = value; }
		}

		/// <summary>
		/// Gets/sets the split column
		/// </summary>
		public int SplitColumn
		{
			get { return this._splitColumn; }
			set { this._splitColumn = value; }
		}

		/// <summary>
		/// Gets/sets the split row
		/// </summary>
		public int SplitRow
		{
			get { return this._splitRow; }
			set { this._splitRow = value; }
		}

		/// <summary>
		/// Gets/sets the horizontal split value
		/// </summary>
		public double SplitHorizontal
		{
			get
			{
				if (this.PanesFrozen)
				{
					uint _width = 0;
					for (int i = 0; i < this.splitColumnCount; i++)
					{
						_width += _parent.Columns[i].Width;
					}
					return _width * _parent.parentWorkbook.defaultColumnWidthX / 20;
				}
				else
				{
					return splitColumnCount / 20;
				}
			}
			set
			{
				if (this.PanesFrozen)
				{
					double _xSplit = Math.Round(value * 20 / _parent.parentWorkbook.defaultColumnWidthX);
					this.splitColumnCount = 0;

					while (_xSplit > 0)
					{
						if (_xSplit / _parent.Columns[(int)this.splitColumnCount].Width <= 0.5) return;
						_xSplit -= _parent.Columns[(int)this.splitColumnCount].Width;
						this.splitColumnCount++;
					}
				}
				else
				{
					this.splitColumnCount = value * 20;
				}
			}
		}

		/// <summary>
		/// Gets/sets the vertical split value
		/// </summary>
		public double SplitVertical
		{
			get
			{
				if (this.PanesFrozen)
				{
					uint _heigth = 0;
					for (int i = 0; i < this.splitRowCount; i++)
					{
						_heigth += _parent.Rows[i].Height;
					}
					return _heigth / 20;
				}
				else
				{
					return splitRowCount / 20;
				}
			}
			set
			{
				if (this.PanesFrozen)
				{
					double _ySplit = value * 20;
					this.splitRowCount = 0;

					while (_ySplit > 0)
					{
						if (_ySplit / _parent.Rows[(int)this.splitRowCount].Height <= 0.5) return;
						_ySplit -= _parent.Rows[(int)this.splitRowCount].Height;
						this.splitRowCount++;
					}
				}
				else
				{
					this.splitRowCount = value * 20;
				}
			}
		}

		internal PaneSettings GetPane(int i)
		{
			return this._pane[i];
		}

		internal uint NormalZoom
		{
			get { return this._freezeState; }
			set { this._freezeState = value == 0 ? 100 : value; }
		}

		/// <summary>
		/// Gets/sets the zoom level
		/// </summary>
		public uint Zoom
		{
			get { return this._zoomLevel; }
			set { this._zoomLevel = value == 0 ? 100 : value; }
		}


		#endregion
	}
}
