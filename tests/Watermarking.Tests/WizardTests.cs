using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace Watermarking.Tests
{
	// The wizard runs in a child process (WizardDriver) under the same display, with a fresh
	// HOME, since the program keeps its settings in Mono's registry there.
	public class WizardTests
	{
		private static string RunWizard(TempDir dir, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(WizardDriver).Assembly.CodeBase).LocalPath + "\" " + arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.EnvironmentVariables["HOME"] = Directory.CreateDirectory(dir.File("home")).FullName;
			using (Process p = Process.Start(start))
			{
				System.Text.StringBuilder errors = new System.Text.StringBuilder();
				p.ErrorDataReceived += delegate (object sender, DataReceivedEventArgs e) { errors.AppendLine(e.Data); };
				p.BeginErrorReadLine();
				string output = p.StandardOutput.ReadToEnd();
				if (!p.WaitForExit(120000))
					p.Kill();
				Assert.True(p.ExitCode == 0, output + errors);
				return output;
			}
		}

		[Fact]
		public void BatchThroughTheWizardWritesWatermarkedFiles()
		{
			using (TempDir dir = new TempDir())
			{
				Directory.CreateDirectory(dir.File("in/sub"));
				Directory.CreateDirectory(dir.File("out"));
				dir.Image("in/a.png");
				dir.Image("in/sub/b.png");
				dir.Image("in/c.png");
				File.WriteAllText(dir.File("out/c.jpg"), "old"); // asked about, and skipped
				File.WriteAllText(dir.File("in/broken.png"), "no image"); // fails; its row keeps the reason

				string output = RunWizard(dir, "\"" + dir.File("in") + "\" \"" + dir.File("out") + "\" 1"); // 1: SimpleText

				Assert.Contains("(Unregistered Evaluation Version)", output);
				Assert.Contains("presets: 22", output);
				Assert.Contains("done", output);
				Assert.Contains("failed: broken.png: ", output);
				Assert.NotEqual("Skipping...", output.Substring(output.IndexOf("failed: broken.png: ") + 20).Split('\n')[0].Trim());
				string preview = output.Substring(output.IndexOf("preview: ") + 9).Split('\n')[0].Trim();
				using (Bitmap b = new Bitmap(preview))
					Assert.Equal(new Size(400, 300), b.Size);
				File.Delete(preview);
				Assert.Equal("old", File.ReadAllText(dir.File("out/c.jpg")));
				File.Delete(dir.File("out/c.jpg"));
				string[] files = Directory.GetFiles(dir.File("out"), "*", SearchOption.AllDirectories);
				Array.Sort(files);
				Assert.Equal(2, files.Length);
				Assert.Equal(dir.File("out/sub"), Path.GetDirectoryName(files[1]));
				foreach (string file in files)
				{
					Assert.Equal(".jpg", Path.GetExtension(file));
					using (Bitmap b = new Bitmap(file))
					{
						Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, b.RawFormat.Guid);
						Assert.Equal(new Size(200, 150), b.Size);
						Assert.True(Pixels.Reddish(b, new Rectangle(75, 50, 50, 50)) > 10, file + ": TRIAL mark");
					}
				}
			}
		}

		[Fact]
		public void SavedWizardSettingsLoadBack()
		{
			using (TempDir dir = new TempDir())
			{
				string output = RunWizard(dir, "settings \"" + dir.File("settings.xml") + "\"");
				Assert.True(File.Exists(dir.File("settings.xml")), output);
				Assert.Contains("text: saved text", output);
				Assert.Contains("percent: 37", output);
				Assert.Contains("quality: 55", output);
				Assert.Contains("preset: preset text, 33", output);
				Assert.Contains("tiled: 44", output); // the tiled text pane's transparency
			}
		}
	}
}
