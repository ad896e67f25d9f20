using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bytescout.BarCode;
using Xunit;

public class MainFormTests
{
	[Fact]
	public void TypedValueIsPreviewedAsAReadableBarcode()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.QRCode);
			driver.Type("HELLO 123");

			Assert.Equal("HELLO 123", FormDriver.Decode(driver.Preview));
		}
	}

	[Fact]
	public void SavedImageDecodesToTheTypedValue()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.PDF417);
			driver.Type("SAVE ME 42");
			string folder = Path.Combine(Path.GetTempPath(), "barcodegui-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "saved.png");
			// Mono's file dialog deadlocks when Save is pressed while it still makes thumbnails of the images in its
			// folder, so it opens in an empty one
			MainForm2.Config.LastSaveFolder = Directory.CreateDirectory(Path.Combine(folder, "start")).FullName;

			// answers the Save As dialog: types the file name and presses Save
			FormDriver.Answering(dialog =>
			{
				dialog.Controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				dialog.Controls.OfType<Button>().First(button => button.Text == "Save").PerformClick();
			}, () => driver.Call("OnSaveImageClicked", driver.Form, EventArgs.Empty));

			using (var image = Image.FromFile(file))
				Assert.Equal("SAVE ME 42", FormDriver.Decode(image));
			Assert.Equal(folder, MainForm2.Config.LastSaveFolder);
		}
	}
}

public class CodeTabTests
{
	// The code tab colours its text with keyword lists that are hidden in this build (each reads as empty),
	// which takes minutes on Mono; the tests read the snippet builder that the tab shows, without the colouring.
	[Fact]
	public void SnippetHoldsTheCurrentSettingsInTheChosenSyntax()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.QRCode);
			driver.Type("HELLO 123");
			var syntaxCombo = driver.Get<ComboBox>("syntaxCombo");
			syntaxCombo.SelectedIndexChanged -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), driver.Form, "OnSyntaxChanged");

			string csharp = (string)driver.Call("BuildSettingsReport");
			Assert.Contains("barCode.Value = @\"HELLO 123\";", csharp);
			Assert.Contains("barCode.QRVersion = 0;", csharp);
			Assert.Contains("barCode.SaveImage(fileName);", csharp);

			syntaxCombo.SelectedIndex = 1;
			string vbscript = (string)driver.Call("BuildSettingsReport");
			Assert.Contains("barCode.Value = @\"HELLO 123\";", vbscript);
			Assert.Contains("form.ShowDialog();", vbscript);
		}
	}

	[Fact]
	public void IsbnCaptionTemplateIsAClosedStringInBothSyntaxes()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.ISBN);
			var syntaxCombo = driver.Get<ComboBox>("syntaxCombo");
			syntaxCombo.SelectedIndexChanged -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), driver.Form, "OnSyntaxChanged");
			string line = "barCode.ISBNCaptionTemplate = @\"" + MainForm2.ExtraProps[SymbologyType.ISBN].ISBNCaptionTemplate + "\";" + Environment.NewLine;

			Assert.Contains(line, (string)driver.Call("BuildSettingsReport"));
			syntaxCombo.SelectedIndex = 1;
			Assert.Contains(line, (string)driver.Call("BuildSettingsReport"));
		}
	}
}

public class SettingsTests
{
	[Fact]
	public void RotationTurnsThePreview()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.QRCode);
			driver.Type("HELLO");
			Size upright = driver.Preview.Size;

			driver.Get<ComboBox>("rotationCombo").SelectedIndex = 1;

			Assert.Equal(new Size(upright.Height, upright.Width), driver.Preview.Size);
			Assert.Equal("HELLO", FormDriver.Decode(driver.Preview));
		}
	}

	[Fact]
	public void FitIntoStartsFromTheMinimalSizeAndSizesThePreview()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.QRCode);
			driver.Type("HELLO");
			Size minimal = driver.Preview.Size;

			driver.Get<CheckBox>("customSizeCheckBox").Checked = true;
			Assert.Equal(minimal.Width.ToString(), driver.Get<TextBox>("widthTextBox").Text);
			Assert.Equal(minimal.Height.ToString(), driver.Get<TextBox>("heightTextBox").Text);

			driver.Get<TextBox>("widthTextBox").Text = (minimal.Width * 2).ToString();
			driver.Get<TextBox>("heightTextBox").Text = (minimal.Height * 2).ToString();

			Assert.Equal(new Size(minimal.Width * 2, minimal.Height * 2), driver.Preview.Size);
			Assert.Equal("HELLO", FormDriver.Decode(driver.Preview));
		}
	}

	[Fact]
	public void SymbologyOptionFrameChangesTheOptionsAndThePreview()
	{
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.PDF417);
			driver.Type("OPTIONS");
			var frame = driver.Get<Panel>("extraPropsPanel").Controls.OfType<ExtraPropsPDF417>().Single();
			var levelCombo = frame.Controls.OfType<ComboBox>().First();
			levelCombo.SelectedItem = PDF417ErrorCorrectionLevel.Level1;
			Size before = driver.Preview.Size;

			levelCombo.SelectedItem = PDF417ErrorCorrectionLevel.Level8;

			Assert.Equal(PDF417ErrorCorrectionLevel.Level8, MainForm2.ExtraProps[SymbologyType.PDF417].PDF417ErrorCorrectionLevel);
			Assert.True(driver.Preview.Width * driver.Preview.Height > before.Width * before.Height);
			Assert.Equal("OPTIONS", FormDriver.Decode(driver.Preview));
		}
	}

	[Fact]
	public void SettingsAreKeptFromOneSessionToTheNext()
	{
		string value = "KEEP " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.Code93);
			driver.Type(value);
			driver.Get<NumericUpDown>("barHeightNumeric").Value = 77;
			driver.Form.Close();
		}

		Assert.Equal(value, new SymbologyConfig("Code93").Value);
		using (var driver = new FormDriver())
		{
			driver.Choose(SymbologyType.Code93);
			Assert.Equal(value, driver.Get<TextBox>("valueTextBox").Text);
			Assert.Equal(77, driver.Get<NumericUpDown>("barHeightNumeric").Value);
		}
	}

	[Fact]
	public void ControlCharacterMacrosAreEncodedAsTheirCodes()
	{
		Assert.Equal("A\u001dB\r", MainForm2.ReplaceMacrosToCodes("A" + Macros.Gs + "B" + Macros.Cr));
		Assert.Equal("A" + Macros.Gs + "B" + Macros.Cr, MainForm2.ReplaceCodesToMacros("A\u001dB\r"));
		// a longer macro that starts like a shorter one is read whole
		Assert.Equal("\u0001", MainForm2.ReplaceMacrosToCodes(Macros.Soh));
	}
}

public class LicenceTests
{
	private static Action<Form> Enter(string name, string key)
	{
		return dialog =>
		{
			foreach (var field in new[] { "textBoxTitle", "textBoxNote" })
			{
				var box = (TextBox)dialog.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
				box.Text = field == "textBoxTitle" ? name : key;
			}
			dialog.DialogResult = DialogResult.OK;
		};
	}

	[Fact]
	public void EnteredLicenceIsCheckedAndAWrongKeyStaysUnregistered()
	{
		using (var driver = new FormDriver())
		{
			FormDriver.Answering(Enter("Somebody", "abcde-12345-abcde-12345"), () => driver.Call("EditLicense", driver.Form, EventArgs.Empty));

			Assert.Equal("ABCDE-12345-ABCDE-12345", MainForm2.Config.LicenseKey);
			Assert.True(MainForm2.IsTrial());
			Assert.Contains("unregistered", driver.Form.Text);

			FormDriver.Answering(Enter("Somebody", "not a key"), () => driver.Call("EditLicense", driver.Form, EventArgs.Empty));

			Assert.Equal("", MainForm2.Config.LicenseKey);
			Assert.True(MainForm2.IsTrial());
		}
	}
}
