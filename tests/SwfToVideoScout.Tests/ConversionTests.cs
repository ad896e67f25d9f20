using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Bytescout.SwfToVideoScout;
using BytescoutSWFToVideoLib;
using Xunit;

[Collection("AppHost")]
public class ConversionTests : IDisposable
{
	private readonly string _input = TestHelpers.NewFolder();
	private readonly string _output = TestHelpers.NewFolder();
	private readonly List<string> _statuses = new List<string>();
	private readonly List<double> _totals = new List<double>();

	public ConversionTests()
	{
		TestHelpers.ResetAppHost();
		AppHost.Settings.OutputDirectory = _output;
		AppHost.Settings.OutputFormat = OutputFormat.WMV;
		AppHost.Settings.ChangeBackColor = false;
		AppHost.Settings.VideoWidth = 640;
		AppHost.Settings.VideoHeight = 480;
		AppHost.Progress += delegate(double total, double percent, string status, string fileName, ref bool cancel)
		{
			_totals.Add(total);
			_statuses.Add(status + " " + Path.GetFileName(fileName));
		};
	}

	public void Dispose()
	{
		TestHelpers.ResetAppHost();
	}

	private void AddInput(string name)
	{
		AppHost.InputFiles.Add(new InputFile(TestHelpers.MakeFile(Path.Combine(_input, name))));
	}

	[Theory]
	[InlineData(FileExistsAction.Skip, "old", false, 2)]
	[InlineData(FileExistsAction.SkipAll, "old", false, 1)]
	[InlineData(FileExistsAction.Rename, "old", true, 2)]
	[InlineData(FileExistsAction.OverwriteAll, "new", false, 1)]
	[InlineData(FileExistsAction.Abort, "old", false, 1)]
	public void ExistingOutputsFollowTheAnswerToTheFileExistsQuestion(FileExistsAction answer, string firstOutput, bool renamed, int questions)
	{
		AddInput("a.swf");
		AddInput("b.swf");
		AddInput("c.swf");
		File.WriteAllText(Path.Combine(_output, "a.wmv"), "old");
		File.WriteAllText(Path.Combine(_output, "b.wmv"), "old");
		int asked = 0;
		AppHost.FileExists += delegate(string filePath, ref FileExistsAction action)
		{
			asked++;
			action = answer;
		};

		AppHost.ExecuteConversion();

		string a = File.ReadAllText(Path.Combine(_output, "a.wmv"));
		Assert.Equal(firstOutput, a == "old" ? "old" : "new");
		Assert.Equal(renamed, File.Exists(Path.Combine(_output, "a(1).wmv")));
		Assert.Equal(questions, asked);
		// Abort ends the batch, so the third input, which has no output yet, is not converted.
		Assert.Equal(answer != FileExistsAction.Abort, File.Exists(Path.Combine(_output, "c.wmv")));
	}

	[Fact]
	public void AFailingInputIsReportedAndTheUsersAnswerDecidesWhetherTheBatchGoesOn()
	{
		AppHost.InputFiles.Add(new InputFile(Path.Combine(_input, "missing.swf")));
		AddInput("b.swf");
		AddInput("c.swf");
		var failed = new List<string>();
		AppHost.UserActionRequired += delegate(string fileName, Exception error, ref bool cancel)
		{
			failed.Add(fileName);
			cancel = failed.Count > 1;
		};
		File.Delete(Path.Combine(_input, "c.swf"));

		AppHost.ExecuteConversion();

		Assert.Equal(new[] { Path.Combine(_input, "missing.swf"), Path.Combine(_input, "c.swf") }, failed);
		Assert.True(File.Exists(Path.Combine(_output, "b.wmv")));
		Assert.Equal("Stopped ", _statuses[_statuses.Count - 1]);
	}

	[Fact]
	public void CancelFromTheProgressHandlerStopsTheBatchAndTotalsStayWithinTheBar()
	{
		AddInput("a.swf");
		AddInput("b.swf");
		AppHost.Progress += delegate(double total, double percent, string status, string fileName, ref bool cancel)
		{
			cancel = Path.GetFileName(fileName) == "b.swf";
		};

		AppHost.ExecuteConversion();

		Assert.True(File.Exists(Path.Combine(_output, "a.wmv")));
		Assert.False(File.Exists(Path.Combine(_output, "b.wmv")));
		Assert.Equal("Stopped ", _statuses[_statuses.Count - 1]);
		Assert.All(_totals, t => Assert.InRange(t, 0, 100));
		Assert.Equal(_totals.OrderBy(t => t), _totals);
	}

	[Fact]
	public void ImageOutputsTakeTheChosenSizeAndTheBackColourOnlyWhenItIsSwitchedOn()
	{
		AddInput("a.swf");
		AppHost.Settings.OutputFormat = OutputFormat.PNG;
		AppHost.Settings.VideoWidth = 32;
		AppHost.Settings.VideoHeight = 24;
		AppHost.Settings.BackColor = Color.FromArgb(255, 0, 128, 0);

		AppHost.ExecuteConversion();
		using (Bitmap plain = new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(_output, "a.png")))))
		{
			Assert.Equal(new Size(32, 24), plain.Size);
			Assert.Equal(Color.White.ToArgb(), plain.GetPixel(5, 5).ToArgb());
		}

		AppHost.Settings.ChangeBackColor = true;
		AppHost.FileExists += delegate(string filePath, ref FileExistsAction action) { action = FileExistsAction.Overwrite; };
		AppHost.ExecuteConversion();
		using (Bitmap coloured = new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(_output, "a.png")))))
			Assert.Equal(Color.FromArgb(255, 0, 128, 0).ToArgb(), coloured.GetPixel(5, 5).ToArgb());
	}
}
