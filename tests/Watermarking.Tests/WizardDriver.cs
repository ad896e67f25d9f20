using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;

namespace Watermarking.Tests
{
	// Runs the wizard as a user would, in a process of its own: the program finds its data/
	// folder beside the running executable, which under the test host is not this one.
	// Usage: Watermarking.Tests.exe <input folder> <output folder> <preset index>
	// It also asks for a resize to 50% on the adjustments page and for JPEG output, and answers
	// Skip when asked about an existing output file; it prints the failed rows of the log.
	// Or: Watermarking.Tests.exe settings <file>: saves the wizard settings to the file, changes
	// them, loads the file again and prints what the settings are then.
	public static class WizardDriver
	{
		private const BindingFlags Member = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		private static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, Member).GetValue(owner);
		}

		// Answers the next dialog by pressing its button with the given text.
		private static void AnswerDialog(string button)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					foreach (Control c in All(dialog))
						if (!(dialog is MainForm) && c is Button && c.Text == button)
						{
							timer.Stop();
							((Button)c).PerformClick();
							return;
						}
			};
			timer.Start();
		}

		// Answers the next file dialog with the given path, as a user typing it and pressing Save/Open.
		private static void AnswerFileDialog(string path)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
				{
					if (dialog is MainForm)
						continue;
					timer.Stop();
					Button accept = null;
					foreach (Control c in All(dialog))
					{
						if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList)
							c.Text = path;
						if (c is Button && (c.Text == "Save" || c.Text == "Open"))
							accept = (Button)c;
					}
					accept.PerformClick();
					return;
				}
			};
			timer.Start();
		}

		private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in All(c))
					yield return child;
			}
		}

		private static int SaveAndLoadSettings(string file)
		{
			using (MainForm form = new MainForm())
			{
				Config config = (Config)typeof(MainForm).Assembly.GetType("Startup").GetField("AppConfig").GetValue(null);
				form.Show();
				Application.DoEvents();
				config.WatermarkText = "saved text";
				config.ResizePercent = 37;
				config.JpegQuality = 55;
				Config preset = Get<PageWatermarks>(form, "pageWatermarks").presetList2[4].Cfg; // TextFitsPage, of the multi list
				preset.WatermarkText = "preset text";
				preset.TextFitsPageTransparency = 33;
				PresetInfo tiled = Get<PageWatermarks>(form, "pageWatermarks").presetList2[11]; // TiledText
				new Form().Controls.Add(tiled.OptionsPane);
				TrackBar tiledBar = Get<TrackBar>(tiled.OptionsPane, "m_transparencyTrackBar");
				tiledBar.Value = 44;
				AnswerFileDialog(file);
				typeof(MainForm).GetMethod("SaveSettings", Member).Invoke(form, null);
				config.WatermarkText = "changed";
				config.ResizePercent = 80;
				config.JpegQuality = 90;
				preset.WatermarkText = "changed";
				preset.TextFitsPageTransparency = 70;
				tiledBar.Value = 80;
				AnswerFileDialog(file);
				typeof(MainForm).GetMethod("LoadSettings", Member).Invoke(form, null);
				Console.WriteLine("text: " + config.WatermarkText);
				Console.WriteLine("percent: " + config.ResizePercent);
				Console.WriteLine("quality: " + config.JpegQuality);
				Console.WriteLine("preset: " + preset.WatermarkText + ", " + preset.TextFitsPageTransparency);
				tiled.OptionsPane.Parent.Controls.Remove(tiled.OptionsPane);
				new Form().Controls.Add(tiled.OptionsPane);
				Console.WriteLine("tiled: " + Get<TrackBar>(tiled.OptionsPane, "m_transparencyTrackBar").Value);
				form.Close();
			}
			return 0;
		}

		[STAThread]
		public static int Main(string[] args)
		{
			if (args[0] == "settings")
				return SaveAndLoadSettings(args[1]);
			using (MainForm form = new MainForm())
			{
				Config config = (Config)typeof(MainForm).Assembly.GetType("Startup").GetField("AppConfig").GetValue(null);
				config.ExploreOutputFolder = false;
				form.Show();
				Application.DoEvents();
				Console.WriteLine("title: " + form.Text);
				PageWatermarks watermarks = Get<PageWatermarks>(form, "pageWatermarks");
				Console.WriteLine("presets: " + watermarks.presetList.Count);

				Button next = Get<Button>(form, "btnext");
				Get<PageInputFiles>(form, "pageFiles").AddFolder(args[0], true);
				next.PerformClick();
				watermarks.lbPresets.SelectedIndex = int.Parse(args[2]);
				Application.DoEvents();
				Console.WriteLine("preview: " + watermarks.MakePreviewImage());
				next.PerformClick();
				PageAdjustments adjustments = Get<PageAdjustments>(form, "pageAdjustments");
				Get<CheckBox>(adjustments, "chkResize").Checked = true;
				Get<ComboBox>(adjustments, "cmbResizeType").SelectedIndex = 1; // percentage of original
				Get<NumericUpDown>(Get<ResizePercentsSubpage>(adjustments, "percentsSubpage"), "percentUpDown").Value = 50;
				next.PerformClick();
				PageOutputOptions output = Get<PageOutputOptions>(form, "pageOutputOptions");
				output.tbOutputFolder.Text = args[1];
				Get<RadioButton>(output, "rbChooseFormat").Checked = true;
				Get<ComboBox>(output, "cmbImageFormats").SelectedItem = "jpeg";
				AnswerDialog("Skip");
				next.PerformClick();
				foreach (ListViewItem row in Get<ListView>(Get<PageFinish>(form, "pageFinish"), "lvLog").Items)
					if (row.ForeColor == System.Drawing.Color.Red)
						Console.WriteLine("failed: " + Path.GetFileName(row.Text) + ": " + row.SubItems[1].Text);
				Console.WriteLine("done");
				form.Close();
			}
			return 0;
		}
	}
}
