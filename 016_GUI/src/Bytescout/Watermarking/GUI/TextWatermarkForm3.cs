/*
 * Edits a vertical text watermark preset in a dialog, and mirrors every edit into a shared config
 * object at the same moment. The constructor fills the combo boxes with localized items and copies
 * the preset's values into the controls. Only then does it attach the change handlers, so loading
 * the form writes nothing back. Each handler copies one control's value into the preset and then
 * into the config. Three pairs of controls show the same value and update each other: the
 * transparency box and slider, the placement picker and position list, and the drag editor and the
 * X/Y boxes. Equality checks or detached handlers stop those updates from bouncing back and forth
 * forever.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking;
using System.Drawing;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>Represents dialog for editing vertical text watermark.</summary>
	internal partial class TextWatermarkForm3 : Form
	{
		#region Private Fields
		/// <summary>
		/// The object being edited. Handlers write each change into it straight away, not when OK
		/// is pressed.
		/// </summary>
		readonly SimpleVerticalText preset;
		/// <summary>
		/// Receives a copy of each value right after the preset does, so both always hold the same
		/// settings.
		/// </summary>
		readonly Config cfg;
		#endregion

		#region Constructors
		public TextWatermarkForm3( SimpleVerticalText preset, Bytescout.Watermarking.GUI.Config cfg )
		{
			this.preset = preset;
			this.cfg = cfg;

			// Must run first because it creates the controls that the lines below fill and read.
			InitializeComponent();
			
			Startup.Translator.LocalizeForm( this );

			// Each item's index is cast straight to and from TextAlignment, so the order Left,
			// Right, Centered must match the enum's numeric values.
			cmbTextAlignment.Items.Add( Startup.Translator.GetString( "cmbTextAlignment.Left", "Left" ) );
			cmbTextAlignment.Items.Add( Startup.Translator.GetString( "cmbTextAlignment.Right", "Right" ) );
			cmbTextAlignment.Items.Add( Startup.Translator.GetString( "cmbTextAlignment.Centered", "Centered" ) );
			
			// Index 0 stands for TextRotation.Verticaly90 and index 1 for Verticaly270; see the
			// mapping below and in EffectTextRotationChanged.
			cmbBaseline.Items.Add( Startup.Translator.GetString( "cmbBaseline.Top", "Top" ) );
			cmbBaseline.Items.Add( Startup.Translator.GetString( "cmbBaseline.Bottom", "Bottom" ) );
			
			// These nine items are indexed like WatermarkPlacement, because SelectedIndex is cast
			// to that enum in both directions.
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.TopLeft", "Top Left" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.TopCenter", "Top Center" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.TopRight", "Top Right" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.MiddleLeft", "Middle Left" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.Center", "Center" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.MiddleRight", "Middle Right" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.BottomLeft", "Bottom Left" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.BottomCenter", "Bottom Center" ) );
			cmbPosition.Items.Add( Startup.Translator.GetString( "cmbPosition.BottomRight", "Bottom Right" ) );

			// The same two-item order serves WatermarkMarginUnits here and AbsoluteCoordinateUnits
			// below, so both enums must put Pixels before Points.
			cmbUnits.Items.Add( Startup.Translator.GetString( "cmbUnits.Pixels", "Pixels" ) );
			cmbUnits.Items.Add( Startup.Translator.GetString( "cmbUnits.Points", "Points" ) );

			cmbUnitsAbsolutePosition.Items.Add( Startup.Translator.GetString( "cmbUnits.Pixels", "Pixels" ) );
			cmbUnitsAbsolutePosition.Items.Add( Startup.Translator.GetString( "cmbUnits.Points", "Points" ) );

			// These assignments run before any handler is attached, so they fill the controls
			// without changing the preset or the config.
			this.txtText.Text = preset.Text;
			this.fntFont.Font = preset.Font;
			this.clrText.ForeColor = preset.TextColor;
			this.chkAntialiasedText.Checked = preset.AntialiasedText;
			this.cmbTextAlignment.SelectedIndex = (int) preset.Alignment;
			// Verticaly90 selects "Top" (index 0); any other rotation selects "Bottom" (index 1).
			this.cmbBaseline.SelectedIndex = ( preset.TextRotation == TextRotation.Verticaly90 ) ? 0 : 1;
			this.txtTransparent.Value = preset.Transparency;
			this.barTransparent.Value = preset.Transparency;
			this.plcTextPosition.Placement = preset.Placement;
			this.cmbPosition.SelectedIndex = (int) preset.Placement;
			this.cmbUnits.SelectedIndex = (int) preset.Margins.Units;
			this.txtMarginLeft.Value = preset.Margins.Left;
			this.txtMarginTop.Value = preset.Margins.Top;
			this.txtMarginRight.Value = preset.Margins.Right;
			this.txtMarginBottom.Value = preset.Margins.Bottom;
			this.pnlBorderMargins.Enabled = !preset.UseAbsolutePositioning;
			this.grpAlignment.Enabled = !preset.UseAbsolutePositioning;
			this.chkCoordinates.Checked = preset.UseAbsolutePositioning;
			this.cmbUnitsAbsolutePosition.SelectedIndex = (int) preset.AbsoluteCoordinateUnits;
			this.cmbUnitsAbsolutePosition.Enabled = preset.UseAbsolutePositioning;
			// The int cast drops the fraction, so an AbsoluteX of 12.7 first shows as "12". Later
			// updates use the "0.00" format instead.
			this.txtCoordinateX.Text = ( (int) preset.AbsoluteX ).ToString();
			this.txtCoordinateX.Enabled = preset.UseAbsolutePositioning;
			this.txtCoordinateY.Text = ( (int) preset.AbsoluteY ).ToString();
			this.txtCoordinateY.Enabled = preset.UseAbsolutePositioning;
			this.lblCoordinateX.Enabled = preset.UseAbsolutePositioning;
			this.lblCordinateY.Enabled = preset.UseAbsolutePositioning;
			this.lblUnitsAbsolutePosition.Enabled = preset.UseAbsolutePositioning;
			this.plcDraggablePosition.Units = preset.AbsoluteCoordinateUnits;
			this.plcDraggablePosition.WatermarkPosition = new PointF( preset.AbsoluteX, preset.AbsoluteY );
			this.plcDraggablePosition.Enabled = preset.UseAbsolutePositioning;

			// Attaching the handlers last makes them react only to the user's edits, not to the
			// loading above.
			this.txtText.TextChanged += new EventHandler( EffectTextChanged );
			this.fntFont.FontChanged += new EventHandler( EffectFontChanged );
			this.clrText.ForeColorChanged += new EventHandler( EffectTextColorChanged );
			this.chkAntialiasedText.CheckedChanged += new EventHandler( EffectAntialiasedTextChanged );
			this.cmbTextAlignment.SelectedIndexChanged += new EventHandler( EffectTextAligmentChanged );
			this.cmbBaseline.SelectedIndexChanged += new EventHandler( EffectTextRotationChanged );
			this.txtTransparent.ValueChanged += new EventHandler( txtTransparent_ValueChanged );
			this.barTransparent.ValueChanged += new EventHandler( barTransparent_ValueChanged );
			this.plcTextPosition.PlacementChanged += new EventHandler( plcTextPosition_PlacementChanged );
			this.cmbPosition.SelectedIndexChanged += new EventHandler( cmbPosition_SelectedIndexChanged );
			this.cmbUnits.SelectedIndexChanged += new EventHandler( cmbUnits_SelectedIndexChanged );
			this.txtMarginLeft.ValueChanged += new EventHandler( txtMarginLeft_ValueChanged );
			this.txtMarginTop.ValueChanged += new EventHandler( txtMarginTop_ValueChanged );
			this.txtMarginRight.ValueChanged += new EventHandler( txtMarginRight_ValueChanged );
			this.txtMarginBottom.ValueChanged += new EventHandler( txtMarginBottom_ValueChanged );
			this.chkCoordinates.CheckedChanged += new EventHandler( chkCoordinates_CheckedChanged );
			this.cmbUnitsAbsolutePosition.SelectedIndexChanged += new EventHandler( cmbUnitsAbsolutePosition_SelectedIndexChanged );
			this.txtCoordinateX.TextChanged += new EventHandler( txtCoordinateX_TextChanged );
			this.txtCoordinateY.TextChanged += new EventHandler( txtCoordinateY_TextChanged );
			this.plcDraggablePosition.PositionChanged += new EventHandler( plcDraggablePosition_PositionChanged );
		}
		#endregion

		#region Event Handlers
		void EffectTextChanged( object sender, EventArgs e )
		{
			preset.Text = this.txtText.Text;
			cfg.WatermarkText = preset.Text;
		}

		void EffectFontChanged( object sender, EventArgs e )
		{
			preset.Font = this.fntFont.Font;
			cfg.Font = preset.Font;
		}

		void EffectTextColorChanged( object sender, EventArgs e )
		{
			preset.TextColor = this.clrText.ForeColor;
			cfg.TextColor = preset.TextColor;
		}

		void EffectAntialiasedTextChanged( object sender, EventArgs e )
		{
			preset.AntialiasedText = this.chkAntialiasedText.Checked;
			cfg.Antialiasing = preset.AntialiasedText;
		}

		void EffectTextAligmentChanged( object sender, EventArgs e )
		{
			preset.Alignment = (TextAlignment)this.cmbTextAlignment.SelectedIndex;
			cfg.TextAlignment = preset.Alignment;
		}

		void EffectTextRotationChanged( object sender, EventArgs e )
		{
			// "Top" (index 0) gives Verticaly90; any other index gives Verticaly270.
			preset.TextRotation = ( this.cmbBaseline.SelectedIndex == 0 ) ? TextRotation.Verticaly90 : TextRotation.Verticaly270;
			cfg.VerticalTextRotation = preset.TextRotation;
		}
        #endregion

        #region Transparancy

        void txtTransparent_ValueChanged( object sender, EventArgs e )
        {
			// The equality check stops the loop between the two transparency controls. For
			// example, typing 40 stores 40 and sets the slider to 40. The slider's handler then
			// finds preset.Transparency already at 40 and does nothing.
			int oldValue = preset.Transparency;
			int newValue = (int) this.txtTransparent.Value;
			if ( oldValue != newValue )
			{
				preset.Transparency = (int) this.txtTransparent.Value;
				this.barTransparent.Value = preset.Transparency;

				cfg.Transparency = preset.Transparency;
			}
        }

        /// <summary>
        /// Mirror of the handler above, guarded the same way. The slider's Maximum is 100.
        /// </summary>
        void barTransparent_ValueChanged( object sender, EventArgs e )
        {
			int oldValue = preset.Transparency;
			int newValue = this.barTransparent.Value;
			if ( oldValue != newValue )
			{
				preset.Transparency = this.barTransparent.Value;
				this.txtTransparent.Value = preset.Transparency;

				cfg.Transparency = preset.Transparency;
			}
        }

        #endregion

		#region Alignment

		/// <summary>
		/// Guarded like the transparency pair. Setting cmbPosition here fires its handler, which
		/// finds the placement unchanged and stops.
		/// </summary>
		void plcTextPosition_PlacementChanged( object sender, EventArgs e )
		{
			WatermarkPlacement oldPlacement = this.preset.Placement;
			WatermarkPlacement newPlacement = this.plcTextPosition.Placement;
			if ( oldPlacement != newPlacement )
			{
				preset.Placement = this.plcTextPosition.Placement;
				this.cmbPosition.SelectedIndex = (int) preset.Placement;

				cfg.Placement = preset.Placement;
			}
		}

		/// <summary>
		/// Compares as int because SelectedIndex is an int. Setting plcTextPosition below echoes
		/// back into the handler above, which the guard there ends.
		/// </summary>
		void cmbPosition_SelectedIndexChanged( object sender, EventArgs e )
		{
			WatermarkPlacement oldPlacement = this.preset.Placement;
			int newPlacement = this.cmbPosition.SelectedIndex;
			if ( (int) oldPlacement != newPlacement )
			{
				preset.Placement = (WatermarkPlacement) this.cmbPosition.SelectedIndex;
				this.plcTextPosition.Placement = preset.Placement;

				cfg.Placement = preset.Placement;
			}
		}

		/// <summary>
		/// Only the unit is stored. Existing margin numbers are kept as they are, not converted.
		/// </summary>
		void cmbUnits_SelectedIndexChanged( object sender, EventArgs e )
		{
			WatermarkMarginUnits oldUnits = this.preset.Margins.Units;
			int newUnits = this.cmbUnits.SelectedIndex;
			if ( (int) oldUnits != newUnits )
			{
				preset.Margins.Units = (WatermarkMarginUnits) this.cmbUnits.SelectedIndex;

				cfg.MarginUnits = preset.Margins.Units;
			}
		}

		/// <summary>
		/// The (int) cast drops any fraction from the control's value. Each of the four margin
		/// handlers writes one side to the preset and then to the config.
		/// </summary>
		void txtMarginLeft_ValueChanged( object sender, EventArgs e )
		{
			preset.Margins.Left = (int) this.txtMarginLeft.Value;

			cfg.LeftMargin = preset.Margins.Left;
		}

		void txtMarginTop_ValueChanged( object sender, EventArgs e )
		{
			preset.Margins.Top = (int) this.txtMarginTop.Value;

			cfg.TopMargin = preset.Margins.Top;
		}

		void txtMarginRight_ValueChanged( object sender, EventArgs e )
		{
			preset.Margins.Right = (int) this.txtMarginRight.Value;

			cfg.RightMargin = preset.Margins.Right;
		}

		void txtMarginBottom_ValueChanged( object sender, EventArgs e )
		{
			preset.Margins.Bottom = (int) this.txtMarginBottom.Value;

			cfg.BottomMargin = preset.Margins.Bottom;
		}

		#endregion

		#region Position

		/// <summary>
		/// Switches between the two positioning modes. Margins and alignment are enabled only when
		/// absolute positioning is off, and the coordinate controls, units and drag editor only
		/// when it is on.
		/// </summary>
		void chkCoordinates_CheckedChanged( object sender, EventArgs e )
		{
			this.preset.UseAbsolutePositioning = this.chkCoordinates.Checked;
			this.pnlBorderMargins.Enabled = !preset.UseAbsolutePositioning;
			cfg.UseAbsolutePositioning = preset.UseAbsolutePositioning;

			this.grpAlignment.Enabled = !preset.UseAbsolutePositioning;

			this.cmbUnitsAbsolutePosition.Enabled = preset.UseAbsolutePositioning;
			this.txtCoordinateX.Enabled = preset.UseAbsolutePositioning;
			this.txtCoordinateY.Enabled = preset.UseAbsolutePositioning;
			this.lblCoordinateX.Enabled = preset.UseAbsolutePositioning;
			this.lblCordinateY.Enabled = preset.UseAbsolutePositioning;
			this.lblUnitsAbsolutePosition.Enabled = preset.UseAbsolutePositioning;

			this.plcDraggablePosition.Enabled = preset.UseAbsolutePositioning;
		}

		/// <summary>
		/// Gives the drag editor its new Units first, then reads its position back. Whatever the
		/// editor now reports becomes the stored and displayed coordinate.
		/// </summary>
		void cmbUnitsAbsolutePosition_SelectedIndexChanged( object sender, EventArgs e )
		{
			preset.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)cmbUnitsAbsolutePosition.SelectedIndex;
            cfg.AbsoluteCoordinateUnits = preset.AbsoluteCoordinateUnits;
            this.plcDraggablePosition.Units = preset.AbsoluteCoordinateUnits;

			// rewrite values in text-box
            txtCoordinateX.TextChanged -= new EventHandler( txtCoordinateX_TextChanged );
            txtCoordinateY.TextChanged -= new EventHandler( txtCoordinateY_TextChanged );

			// The text handlers are detached around these writes. Otherwise setting Text would
			// parse the value again and push it back into the drag editor.
			preset.AbsoluteX = this.plcDraggablePosition.WatermarkPosition.X;
			cfg.AbsoluteX = preset.AbsoluteX;
			// For example, 12.5 shows as "12.50". ToString and the parse in the text handlers both
			// use the current culture, so the text reads back the same.
			txtCoordinateX.Text = preset.AbsoluteX.ToString( "0.00" );

			preset.AbsoluteY = this.plcDraggablePosition.WatermarkPosition.Y;
			cfg.AbsoluteY = preset.AbsoluteY;
			txtCoordinateY.Text = preset.AbsoluteY.ToString( "0.00" );

            txtCoordinateX.TextChanged += new EventHandler( txtCoordinateX_TextChanged );
            txtCoordinateY.TextChanged += new EventHandler( txtCoordinateY_TextChanged );
		}

        void txtCoordinateX_TextChanged( object sender, EventArgs e )
        {
			float value;
			// If the text doesn't parse, for example when empty or "12a", the stored X stays as it
			// was. The drag editor is still reset to the stored values just after.
			if ( float.TryParse( txtCoordinateX.Text, out value ) )
			{
				preset.AbsoluteX = value;
	            cfg.AbsoluteX = preset.AbsoluteX;
			}

			// Runs even when parsing fails, so the editor always shows the last valid position.
			this.plcDraggablePosition.WatermarkPosition = new PointF( preset.AbsoluteX, preset.AbsoluteY );
		}

        void txtCoordinateY_TextChanged( object sender, EventArgs e )
        {
			// Same steps as the X handler, applied to the Y coordinate.
			float value;
			if ( float.TryParse( txtCoordinateY.Text, out value ) )
			{
				preset.AbsoluteY = value;
	            cfg.AbsoluteY = preset.AbsoluteY;
			}

			this.plcDraggablePosition.WatermarkPosition = new PointF( preset.AbsoluteX, preset.AbsoluteY );
        }

		void plcDraggablePosition_PositionChanged( object sender, EventArgs e )
		{
            // Called when the drag editor moves. The text handlers are detached so that writing
            // the formatted text does not feed the position back into the editor.
            txtCoordinateX.TextChanged -= new EventHandler( txtCoordinateX_TextChanged );
            txtCoordinateY.TextChanged -= new EventHandler( txtCoordinateY_TextChanged );

			// X 
			preset.AbsoluteX = this.plcDraggablePosition.WatermarkPosition.X;
			cfg.AbsoluteX = preset.AbsoluteX;
			txtCoordinateX.Text = preset.AbsoluteX.ToString( "0.00" );

			// Y 
			preset.AbsoluteY = this.plcDraggablePosition.WatermarkPosition.Y;
			cfg.AbsoluteY = preset.AbsoluteY;
			txtCoordinateY.Text = preset.AbsoluteY.ToString( "0.00" );

            txtCoordinateX.TextChanged += new EventHandler( txtCoordinateX_TextChanged );
            txtCoordinateY.TextChanged += new EventHandler( txtCoordinateY_TextChanged );
		}

		#endregion

		void LaunchTextEditor( object sender, EventArgs e )
		{
			// The editor receives the preset and the current text. Only when it closes with OK is
			// its result copied back. That assignment raises EffectTextChanged, which saves the
			// text into the preset and the config.
			using ( Bytescout.Watermarking.GUI.TextEditor dlg = new Bytescout.Watermarking.GUI.TextEditor( preset ) )
			{
				dlg.EditedText = this.txtText.Text;
				if ( dlg.ShowDialog() == DialogResult.OK )
				{
					this.txtText.Text = dlg.EditedText;
				}
			}
		}

		/// <summary>
		/// Picks what to insert: a Macro tag inserts its QuotedName and a string pair tag inserts
		/// its Value. An item with no tag inserts its own Text, and any other tag type inserts
		/// nothing.
		/// </summary>
		void OnMacroClicked( object sender, EventArgs e )
		{
			string value = null;
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if ( menuItem != null )
			{
				object tag = menuItem.Tag;
				if ( tag != null )
				{
					if ( tag is Macro )
						value = ( (Macro) menuItem.Tag ).QuotedName;
					else if ( tag is KeyValuePair<string,string> )
						value = ( (KeyValuePair<string,string>) menuItem.Tag ).Value;
				}
				else
				{
					value = menuItem.Text;
				}
			}
			
			if ( ! string.IsNullOrEmpty( value ) )
			{
				// Replaces the current selection with the value. The selection is saved before
				// Focus and restored after it, so the caret stays right after the inserted text.
				txtText.SelectedText = value;

				int savedStart = txtText.SelectionStart;
				int savedLen = txtText.SelectionLength;

				txtText.Focus();

				txtText.SelectionStart = savedStart;
				txtText.SelectionLength = savedLen;
			}
		}

		void OnHelpClicked( object sender, EventArgs e )
		{
			// Copying the delegate to a local makes the null check and the call use the same
			// handler.
			var handler = Startup.PreviewHandler;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Double-clicking the text box opens the same editor as the button does.
		/// </summary>
		private void txtText_DoubleClick( object sender, EventArgs e )
		{
			LaunchTextEditor( this, EventArgs.Empty );
		}

		/// <summary>
		/// Index 1 is the Position tab, since the designer adds the General tab first and the
		/// Position tab second.
		/// </summary>
		public void ShowPositionTab()
		{
			tabCoordinates.SelectedIndex = 1;
		}
	}
}
