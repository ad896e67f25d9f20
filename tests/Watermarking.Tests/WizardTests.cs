using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Xunit;

namespace Watermarking.Tests
{
	// Drives the wizard's main form as a user would, under Xvfb. The program keeps its settings
	// in Mono's registry under HOME, so each run gets a fresh HOME.
	public class WizardTests
	{
		private const BindingFlags Member = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		static WizardTests()
		{
			string home = Path.Combine(Path.GetTempPath(), "wmhome_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(MainForm).Assembly.Location));
		}

		private static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, Member).GetValue(owner);
		}

		[Fact]
		public void WizardStartsUnregisteredWithEveryPreset()
		{
			using (MainForm form = new MainForm())
			{
				Assert.EndsWith("(Unregistered Evaluation Version)", form.Text);
				PageWatermarks page = Get<PageWatermarks>(form, "pageWatermarks");
				Assert.Equal(22, page.presetList.Count);
				Assert.All(page.presetList, p => Assert.NotNull(p.WatermarkObject));
			}
		}

		[Fact]
		public void BatchThroughTheWizardWritesWatermarkedFiles()
		{
			using (TempDir dir = new TempDir())
			using (MainForm form = new MainForm())
			{
				Directory.CreateDirectory(dir.File("in/sub"));
				Directory.CreateDirectory(dir.File("out"));
				dir.Image("in/a.png");
				dir.Image("in/sub/b.png");
				Config config = (Config)typeof(MainForm).Assembly.GetType("Startup").GetField("AppConfig").GetValue(null);
				config.ExploreOutputFolder = false;
				form.Show();
				Application.DoEvents();
				Button next = Get<Button>(form, "btnext");

				Get<PageInputFiles>(form, "pageFiles").AddFolder(dir.File("in"), true);
				next.PerformClick();
				ListBox presets = Get<PageWatermarks>(form, "pageWatermarks").lbPresets;
				presets.SelectedIndex = 1; // Simple Text
				Application.DoEvents();
				next.PerformClick();
				next.PerformClick();
				PageOutputOptions output = Get<PageOutputOptions>(form, "pageOutputOptions");
				output.tbOutputFolder.Text = dir.File("out");
				next.PerformClick();

				string[] files = Directory.GetFiles(dir.File("out"), "*", SearchOption.AllDirectories);
				Assert.Equal(2, files.Length);
				Assert.True(File.Exists(Path.Combine(dir.File("out/sub"), Path.GetFileName(files[1]))) || File.Exists(Path.Combine(dir.File("out/sub"), Path.GetFileName(files[0]))));
				foreach (string file in files)
					using (Bitmap b = new Bitmap(file))
						Assert.True(Pixels.Reddish(b, new Rectangle(100, 60, 100, 80)) > 30, file + ": TRIAL mark");
				form.Close();
			}
		}
	}
}
