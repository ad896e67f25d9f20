using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.BarCode;
using ZXing;
using ZXing.Common;

/// <summary>
/// Drives the generator's main form as a user would, through its own controls and handlers.
/// </summary>
internal sealed class FormDriver : IDisposable
{
	private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	public readonly MainForm2 Form = new MainForm2();

	public FormDriver()
	{
		Form.Show();
		Application.DoEvents();
	}

	public T Get<T>(string field)
	{
		return (T)typeof(MainForm2).GetField(field, Members).GetValue(Form);
	}

	public object Call(string method, params object[] args)
	{
		return typeof(MainForm2).GetMethod(method, Members).Invoke(Form, args);
	}

	public void Choose(SymbologyType symbology)
	{
		ListBox list = Get<ListBox>("symbologyList");
		list.SelectedItem = list.Items.Cast<object>().First(item =>
			(SymbologyType)item.GetType().GetProperty("Symbology").GetValue(item) == symbology);
	}

	/// <summary>Types a value and applies it with Ctrl+Enter.</summary>
	public void Type(string value)
	{
		TextBox valueTextBox = Get<TextBox>("valueTextBox");
		valueTextBox.Text = value;
		Call("OnValueKeyDown", valueTextBox, new KeyEventArgs(Keys.Control | Keys.Enter));
	}

	public Image Preview
	{
		get { return Get<PictureBox>("previewPanel").Image; }
	}

	public static string Decode(Image image)
	{
		var reader = new BarcodeReader { Options = new DecodingOptions { TryHarder = true } };
		Result result = reader.Decode(new Bitmap(image));
		return result == null ? null : result.Text;
	}

	/// <summary>
	/// Runs an action that opens modal dialogs and answers each dialog with the given handler
	/// (called from a timer inside the dialog's message loop).
	/// </summary>
	public static void Answering(Action<Form> answer, Action action)
	{
		var timer = new Timer { Interval = 200 };
		var known = Application.OpenForms.Cast<Form>().ToList();
		timer.Tick += delegate
		{
			foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !known.Contains(f)).ToList())
				answer(dialog);
		};
		timer.Start();
		try
		{
			action();
		}
		finally
		{
			timer.Stop();
			timer.Dispose();
		}
	}

	public void Dispose()
	{
		Form.Dispose();
	}
}
