/*
 * Handles the main form's menu, button, keyboard and editor events: copying editor text or the
 * preview image to the clipboard, switching custom size on and off, validating size input, setting
 * margins and round dots, editing the license, and opening dialogs and web pages. Most setting
 * handlers write into the current symbology's entry in MainProps or into the size controls, then
 * call UpdatePreview so the preview shows the change. Two static helpers map between the control
 * characters 0x00 to 0x1F and the macro strings in Macros, in opposite directions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;

namespace Bytescout.BarCode
{
	///<summary>
	/// Main Form class
	///</summary>
	public sealed partial class MainForm2 : Form
	{
		/// <summary>
		/// Copies only the selected editor text when there is a selection, otherwise the whole
		/// editor text, as plain text.
		/// </summary>
		private void CopyTextToClipboard(object sender, EventArgs e)
		{
			Clipboard.SetData(DataFormats.Text, this.codeEditor.SelectionLength > 0 ? this.codeEditor.SelectedText : this.codeEditor.Text);
		}

		private void HandleCopyShortcut(object sender, KeyEventArgs e)
		{
			// Ctrl+C goes through the same copy routine as the menu command, so a shortcut with
			// nothing selected copies the whole text. Other Ctrl combinations fall through
			// unchanged.
			if (e.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.C:
						this.CopyTextToClipboard(this, EventArgs.Empty);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Turns each macro string into its control character, covering codes 0x00 to 0x1F in
		/// ascending order. A null value gives an empty result, because StringBuilder treats a null
		/// string as empty.
		/// </summary>
		public static string ReplaceMacrosToCodes(string value)
		{
			var sb = new StringBuilder(value);
			sb.Replace(Macros.Nul, '\0'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Soh, '\x01'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Stx, '\x02'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Etx, '\x03'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Eot, '\x04'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Enq, '\x05'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Ack, '\x06'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Bel, '\x07'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Bs, '\x08'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Tab, '\x09'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Lf, '\x0a'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Vt, '\x0b'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Ff, '\x0c'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Cr, '\x0d'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.So, '\x0e'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Si, '\x0f'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Dle, '\x10'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Dc1, '\x11'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Dc2, '\x12'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Dc3, '\x13'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Dc4, '\x14'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Nak, '\x15'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Syn, '\x16'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Etb, '\x17'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Can, '\x18'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Em, '\x19'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Sub, '\x1a'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Esc, '\x1b'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Fs, '\x1c'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Gs, '\x1d'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Rs, '\x1e'.ToString(CultureInfo.InvariantCulture));
			sb.Replace(Macros.Us, '\x1f'.ToString(CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		/// <summary>
		/// Inverse direction of ReplaceMacrosToCodes: every control character from 0x00 to 0x1F,
		/// including tab, line feed and carriage return, is rewritten as its macro text. A
		/// multi-line value therefore comes back as a single line with the line breaks spelled out
		/// as macros.
		/// </summary>
		public static string ReplaceCodesToMacros(string value)
		{
			var sb = new StringBuilder(value);
			sb.Replace('\0'.ToString(CultureInfo.InvariantCulture), Macros.Nul);
			sb.Replace('\x01'.ToString(CultureInfo.InvariantCulture), Macros.Soh);
			sb.Replace('\x02'.ToString(CultureInfo.InvariantCulture), Macros.Stx);
			sb.Replace('\x03'.ToString(CultureInfo.InvariantCulture), Macros.Etx);
			sb.Replace('\x04'.ToString(CultureInfo.InvariantCulture), Macros.Eot);
			sb.Replace('\x05'.ToString(CultureInfo.InvariantCulture), Macros.Enq);
			sb.Replace('\x06'.ToString(CultureInfo.InvariantCulture), Macros.Ack);
			sb.Replace('\x07'.ToString(CultureInfo.InvariantCulture), Macros.Bel);
			sb.Replace('\x08'.ToString(CultureInfo.InvariantCulture), Macros.Bs);
			sb.Replace('\x09'.ToString(CultureInfo.InvariantCulture), Macros.Tab);
			sb.Replace('\x0a'.ToString(CultureInfo.InvariantCulture), Macros.Lf);
			sb.Replace('\x0b'.ToString(CultureInfo.InvariantCulture), Macros.Vt);
			sb.Replace('\x0c'.ToString(CultureInfo.InvariantCulture), Macros.Ff);
			sb.Replace('\x0d'.ToString(CultureInfo.InvariantCulture), Macros.Cr);
			sb.Replace('\x0e'.ToString(CultureInfo.InvariantCulture), Macros.So);
			sb.Replace('\x0f'.ToString(CultureInfo.InvariantCulture), Macros.Si);
			sb.Replace('\x10'.ToString(CultureInfo.InvariantCulture), Macros.Dle);
			sb.Replace('\x11'.ToString(CultureInfo.InvariantCulture), Macros.Dc1);
			sb.Replace('\x12'.ToString(CultureInfo.InvariantCulture), Macros.Dc2);
			sb.Replace('\x13'.ToString(CultureInfo.InvariantCulture), Macros.Dc3);
			sb.Replace('\x14'.ToString(CultureInfo.InvariantCulture), Macros.Dc4);
			sb.Replace('\x15'.ToString(CultureInfo.InvariantCulture), Macros.Nak);
			sb.Replace('\x16'.ToString(CultureInfo.InvariantCulture), Macros.Syn);
			sb.Replace('\x17'.ToString(CultureInfo.InvariantCulture), Macros.Etb);
			sb.Replace('\x18'.ToString(CultureInfo.InvariantCulture), Macros.Can);
			sb.Replace('\x19'.ToString(CultureInfo.InvariantCulture), Macros.Em);
			sb.Replace('\x1a'.ToString(CultureInfo.InvariantCulture), Macros.Sub);
			sb.Replace('\x1b'.ToString(CultureInfo.InvariantCulture), Macros.Esc);
			sb.Replace('\x1c'.ToString(CultureInfo.InvariantCulture), Macros.Fs);
			sb.Replace('\x1d'.ToString(CultureInfo.InvariantCulture), Macros.Gs);
			sb.Replace('\x1e'.ToString(CultureInfo.InvariantCulture), Macros.Rs);
			sb.Replace('\x1f'.ToString(CultureInfo.InvariantCulture), Macros.Us);
			return sb.ToString();
		}
		
		private void OnLayoutChanged(object sender, EventArgs e)
		{
			UpdatePreview();
		}
		
		private void OnCustomSizeChanged(object sender, EventArgs e)
		{
			// One checkbox state drives the enabled state of all five size controls, so they can
			// only be edited while custom size is on.
			bool enabled = this.customSizeCheckBox.Checked;
			this.widthTextBox.Enabled = enabled;
			this.heightTextBox.Enabled = enabled;
			this.unitCombo.Enabled = enabled;
			this.dpiComboBox.Enabled = enabled;
			this.preserveMinSizeCheck.Enabled = enabled;
			// Detaching the validators first stops the two programmatic Text assignments below
			// from each running validation and UpdatePreview. A single preview refresh happens at
			// the end instead. Removing a handler that is not attached does nothing.
			this.widthTextBox.TextChanged -= new EventHandler(this.ValidateWidthText);
			this.heightTextBox.TextChanged -= new EventHandler(this.ValidateHeightText);
			if (enabled)
			{
				var unit = (UnitOfMeasure)this.unitCombo.SelectedItem;
				// The DPI combo text must parse as an integer here, or int.Parse throws before the
				// size fields are filled.
				var dpi = int.Parse(this.dpiComboBox.Text);
				// Turning custom size on seeds the width and height boxes with the minimal size
				// for the chosen DPI and unit. Turning it off blanks them.
				var size = this.CalculateMinimalSize(dpi, unit);
				this.widthTextBox.Text = size.Width.ToString(CultureInfo.InvariantCulture);
				this.heightTextBox.Text = size.Height.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				this.widthTextBox.Text = "";
				this.heightTextBox.Text = "";
			}
			// Reattached only after both texts are set, so later typing is validated again.
			this.widthTextBox.TextChanged += new EventHandler(this.ValidateWidthText);
			this.heightTextBox.TextChanged += new EventHandler(this.ValidateHeightText);

			this.UpdatePreview();
		}
		
		private void OnSizeSettingsChanged(object sender, EventArgs e)
		{
			this.UpdatePreview();
		}
				
		private void ValidateWidthText(object sender, EventArgs e)
		{
			float value;
			// Parsing uses the invariant culture, so "12.5" is accepted and "12,5" is rejected.
			// Invalid text is shown in red and the preview is not refreshed, so the last good
			// preview stays visible.
			if (float.TryParse(this.widthTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				this.widthTextBox.ForeColor = SystemColors.WindowText;
			else
			{
				this.widthTextBox.ForeColor = Color.Red;
				return;
			}
			this.UpdatePreview();
		}
		
		private void ValidateHeightText(object sender, EventArgs e)
		{
			float value;
			// Same rule as the width box: invariant-culture float, red and no refresh on failure.
			if (float.TryParse(this.heightTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				this.heightTextBox.ForeColor = SystemColors.WindowText;
			else
			{
				this.heightTextBox.ForeColor = Color.Red;
				return;
			}
			this.UpdatePreview();
		}
		
		private void ShowAboutDialog(object sender, EventArgs e)
		{
			using (var aboutForm = new AboutDialog())
			{
				aboutForm.ShowDialog();
			}
		}

		private void OnMarginsCheckedChanged(object sender, EventArgs e)
		{
			// Margins are stored per symbology, so each symbology keeps its own setting: 5 on
			// every side when checked, 0 otherwise. The settings view is refreshed before the
			// preview so both show the new value.
			MainProps[this.currentSymbology].Margins = this.marginsCheck.Checked ? new Margins(5, 5, 5, 5) : new Margins(0, 0, 0, 0);
			this.RefreshSettingsView();
			this.UpdatePreview();
		}
		
		private void OnRoundDotsChanged(object sender, EventArgs e)
		{
			// Updates only the current symbology's properties, following the same
			// refresh-then-preview order as the margins handler.
			var props = MainProps[this.currentSymbology];
			props.RoundDots = this.roundDotsCheck.Checked;
			this.RefreshSettingsView();
			this.UpdatePreview();
		}
		
		private void OnPreviewOptionChanged(object sender, EventArgs e)
		{
			this.UpdatePreview();
		}
	
		private void ShowBatchGeneration(object sender, EventArgs e)
		{
			using (var bgf = new BatchGenerationForm())
			{
				bgf.ShowDialog(this);
			}
		}
		
		private void ShowAdvancedBatchGeneration(object sender, EventArgs e)
		{
			using (var bgf = new BatchGenerationForm2())
			{
				bgf.ShowDialog(this);
			}
		}
		
		private void CopyPreviewImage(object sender, EventArgs e)
		{
			// Does nothing when there is no preview image. Clipboard failures are reported in a
			// message box instead of being thrown.
			if (this.previewPanel.Image != null)
				try
				{
					Clipboard.SetImage(this.previewPanel.Image);
					MessageBox.Show("Image has been copied to clipboard!");
				}
				catch (Exception err)
				{
					MessageBox.Show(err.Message);
				}
		}
		
		private void OnExitClicked(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void EditLicense(object sender, EventArgs e)
		{
			using (var dialog = new InputDialog())
			{
				// The dialog is prefilled only when both name and key are stored, so a half-set
				// license opens an empty dialog.
				if (!string.IsNullOrEmpty(Config.LicenseName) && !string.IsNullOrEmpty(Config.LicenseKey))
				{
					dialog.InputText = Config.LicenseName;
					dialog.DetailText = Config.LicenseKey;
				}
				// Cancelling leaves the stored license untouched. Only OK validates and stores the
				// entry.
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string text1 = dialog.InputText.Trim();
					// The key is upper-cased before matching, so lower-case hex digits are
					// accepted.
					string text2 = dialog.DetailText.ToUpper().Trim();
					// The first key form is three groups of five hex digits each followed by a
					// hyphen, then five more hex digits. With the length fixed at 23 (3 × 6 + 5),
					// the optional leading digit run must be empty.
					string format1 = "^(?>[0-9]*)(?>[0-9A-F]{5}-){3}[0-9A-F]{5}$";
					string format2 = "^\\*LIC2-(?>[0-9A-F]+)-((?>[0-9]*)(?>[0-9A-F]{10}-)+[0-9A-F]{6}\\*)$";
					Match match1 = Regex.Match(text2, format1);
					Match match2 = Regex.Match(text2, format2);
					// The && checks bind tighter than ||, so a key is accepted if it matches the
					// first form at length 23 or the second form at length 33. Any other key
					// clears both the name and the key, and ApplyLicense runs in either case.
					if (match1.Success && text2.Length == 23 || match2.Success && text2.Length == 33)
					{
						Config.LicenseName = text1;
						Config.LicenseKey = text2;
					}
					else
					{
						Config.LicenseName = string.Empty;
						Config.LicenseKey = string.Empty;
					}
					this.ApplyLicense();
				}
			}
		}

		private void OpenFirstLink(object sender, EventArgs e)
		{
			// ProcessStartInfo is a local alias of process.StartInfo, so both assignments
			// configure the same start info.
			var process = new Process();
			var ProcessStartInfo = process.StartInfo;
			var ProcessURL = "http://bytescout.com/download/web-installer?utm_source=kak_vnutri&utm_medium=softver_vnutri&utm_campaign=urok1_v_barkod_obemny#2d";
			// Shell execution lets the system's default handler open the web address rather than
			// treating it as an executable. Any start failure is shown with the product name as
			// the caption.
			process.StartInfo.UseShellExecute = true;
			ProcessStartInfo.FileName = ProcessURL;
			try
			{
				process.Start();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, Application.ProductName);
			}
		}

		private void OpenSecondLink(object sender, EventArgs e)
		{
			// Same launch pattern as OpenFirstLink, with a different fixed web address.
			var process = new Process();
			var ProcessStartInfo = process.StartInfo;
			var ProcessURL = "http://uslugi.visit.ua/?1260218#delayAcceptTerms";
			process.StartInfo.UseShellExecute = true;
			ProcessStartInfo.FileName = ProcessURL;
			try
			{
				process.Start();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, Application.ProductName);
			}
		}

		private void OpenThirdLink(object sender, EventArgs e)
		{
			// Same launch pattern as OpenFirstLink. The address carries its parameters in
			// percent-encoded form.
			var process = new Process();
			var ProcessStartInfo = process.StartInfo;
			var ProcessURL = "http://sravni.ua/stoimost/bytescout-barcode-sdk#d=%7B%22vendor%22%3A%22Bytescout%22%2C%22product%22%3A%22Bytescout+Barcode+SDK%22%7D";
			process.StartInfo.UseShellExecute = true;
			ProcessStartInfo.FileName = ProcessURL;
			try
			{
				process.Start();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, Application.ProductName);
			}
		}
	}
}
