using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.SwfToVideoScout;
using Xunit;

[Collection("AppHost")]
public class PageTests : IDisposable
{
	public PageTests()
	{
		TestHelpers.ResetAppHost();
	}

	public void Dispose()
	{
		TestHelpers.ResetAppHost();
	}

	private static void Scan(PageInputFiles page, string folder, bool includeSubfolders)
	{
		typeof (PageInputFiles).GetMethod("BrowseSubFolder", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(page, new object[] { folder, new DirectoryInfo(folder), new[] { ".swf", ".flv" }, includeSubfolders, null });
	}

	[Fact]
	public void AFolderScanListsMoviesBelowThePickedFolderWithTheirRoot()
	{
		string folder = TestHelpers.NewFolder();
		TestHelpers.MakeFile(Path.Combine(folder, "a.swf"));
		TestHelpers.MakeFile(Path.Combine(folder, "notes.txt"));
		TestHelpers.MakeFile(Path.Combine(folder, "sub", "b.flv"));
		using (PageInputFiles page = new PageInputFiles())
		{
			Scan(page, folder, false);
			Assert.Equal(new[] { "a.swf" }, page.lvFiles.Items.Cast<ListViewItem>().Select(i => i.Text));

			Scan(page, folder, true);
			Assert.Equal(new[] { "a.swf", "a.swf", Path.Combine("sub", "b.flv") }, page.lvFiles.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal(3, AppHost.InputFiles.Count);
			Assert.All(AppHost.InputFiles, f => Assert.Equal(folder, f.Root));
			Assert.Same(AppHost.InputFiles[2], page.lvFiles.Items[2].Tag);
		}
	}

	[Fact]
	public void RemoveDropsTheSelectedRowsAndTheirInputsAndClearEmptiesBoth()
	{
		string folder = TestHelpers.NewFolder();
		TestHelpers.MakeFile(Path.Combine(folder, "a.swf"));
		TestHelpers.MakeFile(Path.Combine(folder, "b.swf"));
		TestHelpers.MakeFile(Path.Combine(folder, "c.swf"));
		AppHost.Settings.DoNotAskRemove = true;
		AppHost.Settings.DoNotAskClear = true;
		using (Form form = new Form())
		using (PageInputFiles page = new PageInputFiles())
		{
			form.Controls.Add(page);
			form.Show();
			Scan(page, folder, false);
			foreach (ListViewItem item in page.lvFiles.Items)
				item.Selected = item.Text != "b.swf";
			typeof (PageInputFiles).GetMethod("btnRemove_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty });

			Assert.Equal(new[] { "b.swf" }, page.lvFiles.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal(new[] { Path.Combine(folder, "b.swf") }, AppHost.InputFiles.Select(f => f.Path));

			typeof (PageInputFiles).GetMethod("btnClear_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty });
			Assert.Empty(page.lvFiles.Items);
			Assert.Empty(AppHost.InputFiles);
		}
	}

	[Fact]
	public void TheChosenAudioLineIsKeptAndShownWhenTheOptionsOpenAgain()
	{
		string chosen;
		using (AdvancedOutputOptionsForm form = new AdvancedOutputOptionsForm(1))
		{
			ComboBox lines = (ComboBox) typeof (AdvancedOutputOptionsForm).GetField("cmbAudioLines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			Assert.True(lines.Items.Count > 1);
			lines.SelectedIndex = 1;
			chosen = (string) lines.Items[1];
		}
		Assert.Equal(chosen, AppHost.Settings.AudioLine);

		using (AdvancedOutputOptionsForm form = new AdvancedOutputOptionsForm(1))
		{
			ComboBox lines = (ComboBox) typeof (AdvancedOutputOptionsForm).GetField("cmbAudioLines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			Assert.Equal(chosen, lines.SelectedItem);
		}
	}
}
