using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.SwfToVideoScout;
using BytescoutSWFToVideoLib;
using Xunit;

[Collection("AppHost")]
public class WizardTests
{
	private static T Field<T>(object owner, string name)
	{
		return (T) owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
	}

	[Fact]
	public void FinishWithStartAgainReturnsToAnEmptyFirstPage()
	{
		TestHelpers.ResetAppHost();
		string output = TestHelpers.NewFolder();
		Config settings = AppHost.Settings;
		settings.ExploreOutputFolder = false;
		settings.FinalAction = FinalActions.StartAgain;
		settings.OutputDirectory = output;
		AppHost.InputFiles.Add(new InputFile(TestHelpers.MakeFile(Path.Combine(TestHelpers.NewFolder(), "a.swf"))));
		try
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				Button next = Field<Button>(form, "btnNext");
				next.PerformClick();
				next.PerformClick();
				Assert.True(File.Exists(Path.Combine(output, "a.wmv")));

				next.PerformClick();
				Assert.True(form.Visible);
				Assert.Equal(0, Field<int>(form, "shownPageIndex"));
				Assert.True(Field<PageInputFiles>(form, "pageInputFiles").Visible);
				Assert.Empty(Field<PageInputFiles>(form, "pageInputFiles").lvFiles.Items);
				Assert.Empty(AppHost.InputFiles);
				Assert.False(Field<PageFinish>(form, "pageFinish").grpWhatsNext.Visible);
			}
		}
		finally
		{
			TestHelpers.ResetAppHost();
		}
	}

	[Fact]
	public void NextThenStartConvertsTheListedFilesIntoTheOutputFolder()
	{
		TestHelpers.ResetAppHost();
		string input = TestHelpers.NewFolder();
		string output = TestHelpers.NewFolder();
		TestHelpers.MakeFile(Path.Combine(input, "a.swf"));
		TestHelpers.MakeFile(Path.Combine(input, "sub", "b.swf"));
		Config settings = AppHost.Settings;
		settings.ExploreOutputFolder = false;
		settings.FinalAction = FinalActions.Close;
		settings.OutputDirectory = output;
		settings.OutputFormat = OutputFormat.WMV;
		try
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				PageInputFiles pageInputFiles = Field<PageInputFiles>(form, "pageInputFiles");
				typeof (PageInputFiles).GetMethod("BrowseSubFolder", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(pageInputFiles, new object[] { input, new DirectoryInfo(input), new[] { ".swf", ".flv" }, true, null });
				Application.DoEvents();
				Button next = Field<Button>(form, "btnNext");

				next.PerformClick();
				Application.DoEvents();
				Assert.Equal("Start!", next.Text);
				Assert.Equal(output, Field<PageOutputOptions>(form, "pageOutputOptions").tbOutputFolder.Text);

				next.PerformClick();
				Assert.True(File.Exists(Path.Combine(output, "a.wmv")));
				Assert.True(File.Exists(Path.Combine(output, "sub", "b.wmv")));
				PageFinish pageFinish = Field<PageFinish>(form, "pageFinish");
				Assert.Equal(100, Field<ProgressBar>(pageFinish, "pbProgress").Value);
				Assert.Equal(3, Field<ListView>(pageFinish, "lvLog").Items.Count);
				Assert.True(pageFinish.grpWhatsNext.Visible);
				Assert.Equal("Finish", next.Text);

				next.PerformClick();
				Assert.False(form.Visible);
			}
		}
		finally
		{
			TestHelpers.ResetAppHost();
		}
	}
}
