using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.BarCode;
using Xunit;

public class BatchFormTests
{
	private static T Field<T>(Form form, string name)
	{
		return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
	}

	private static void Click(Form form, string handler)
	{
		form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
	}

	private static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "barcodegui-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	[Fact]
	public void NumericSeriesWritesOneImagePerNumber()
	{
		using (var driver = new FormDriver())
		using (var batch = new BatchGenerationForm())
		{
			driver.Choose(SymbologyType.QRCode);
			string folder = NewFolder();
			MainForm2.Config.LastSaveFolder = folder;
			batch.Show(driver.Form);
			// the file name and value patterns keep their defaults; the numbers run to 3, the values take 4 digits
			Field<NumericUpDown>(batch, "m_nuValueMin").Value = 3;
			Field<ComboBox>(batch, "m_cbOutputValueEndSelector").Text = "4";
			Field<ComboBox>(batch, "m_cbExtension").SelectedIndex = 1;

			FormDriver.Answering(dialog => dialog.DialogResult = DialogResult.OK, () => Click(batch, "m_btnGenerateAndCancel_Click"));

			var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name).ToArray();
			Assert.Equal(new[] { "00000001.png", "00000002.png", "00000003.png" }, files);
			using (var image = Image.FromFile(Path.Combine(folder, "00000003.png")))
				Assert.Equal("PROD10003PROD2", FormDriver.Decode(image));
		}
	}

	// The form's tokens are hidden in this build; their placeholders are made from the ids:
	// "#S0081" stands for the line of text, "#S0079" for the dot before the (equally hidden) extension.
	[Fact]
	public void TextLinesWriteOneImagePerLineNamedByTheLine()
	{
		using (var driver = new FormDriver())
		using (var batch = new BatchGenerationForm2())
		{
			driver.Choose(SymbologyType.QRCode);
			string folder = NewFolder();
			MainForm2.Config.LastSaveFolder = folder;
			batch.Show(driver.Form);
			Field<RichTextBox>(batch, "taText").Lines = new[] { "ONE", "", "TWO" };
			Field<TextBox>(batch, "tbFileName").Text = "code-#S0081";
			Field<ComboBox>(batch, "cbDigits").Text = "4";

			FormDriver.Answering(dialog => dialog.DialogResult = DialogResult.OK, () => Click(batch, "btnBrowse_Click"));

			var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name).ToArray();
			Assert.Equal(new[] { "code-ONE#S0079", "code-TWO#S0079" }, files);
			using (var image = Image.FromFile(Path.Combine(folder, files[1])))
				Assert.Equal("TWO", FormDriver.Decode(image));
		}
	}
}
