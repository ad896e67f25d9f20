using System.Drawing;
using Bytescout.SwfToVideoScout;
using BytescoutSWFToVideoLib;
using Xunit;

[Collection("AppHost")]
public class SettingsTests
{
	[Fact]
	public void SavedSettingsAreReadBackByTheNextStart()
	{
		Config config = new Config();
		config.WindowPlacement = new Rectangle(10, 20, 800, 600);
		config.BackColor = Color.FromArgb(255, 1, 2, 3);
		config.OutputFormat = OutputFormat.BMP;
		config.VideoFPS = 29.97F;
		config.Save();

		Config next = new Config();
		Assert.Equal(new Rectangle(10, 20, 800, 600), next.WindowPlacement);
		Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), next.BackColor.ToArgb());
		Assert.Equal(OutputFormat.BMP, next.OutputFormat);
		Assert.Equal(29.97F, next.VideoFPS);
	}
}
