using System.Drawing;
using Bytescout.PDFRenderer;
using Xunit;

namespace PDFRenderer.Tests
{
	public class ProfileTests
	{
		[Fact]
		public void CreatedProfileLoadsAndAppliesUnderItsName()
		{
			using (var renderer = new RasterRenderer())
			{
				string json = renderer.CreateProfile("dark", new RenderingOptions { NightMode = true, JPEGQuality = 50 });
				var options = new RenderingOptions();
				renderer.LoadAndApplyProfiles(json, options);

				Assert.Equal("dark", renderer.Profiles);
				Assert.True(options.NightMode);
				Assert.Equal(50, options.JPEGQuality);
			}
		}

		[Fact]
		public void ProfilesPropertyAppliesEveryNamedProfileToTheDefaultOptions()
		{
			using (var renderer = RasterRendererTests.Load(TestPdf.TextAndSquare))
			{
				renderer.LoadAndApplyProfiles("{'Profiles':[{'small':{'JPEGQuality':10}},{'night':{'NightMode':true}}]}", new RenderingOptions());
				Assert.Equal("small|night", renderer.Profiles);

				renderer.Profiles = renderer.Profiles;
				using (var image = (Bitmap) renderer.GetImage(0, 72f))
					Assert.True(PageImage.IsDark(image.GetPixel(10, 10)));

				Assert.Throws<PDFRendererProfileException>(() => renderer.Profiles = "missing");
			}
		}

		[Fact]
		public void NamedProfileAppliesItsNestedProfilesAndItsOwnSettings()
		{
			using (var renderer = new RasterRenderer())
			{
				renderer.LoadProfilesFromString("{'Profiles':[{'night':{'NightMode':true}},{'small':{'nested':['night'],'JPEGQuality':10}}]}");
				renderer.Profiles = "small";

				string json = renderer.CreateProfile("now");
				Assert.Contains("\"NightMode\":true", json);
				Assert.Contains("\"JPEGQuality\":10", json);
			}
		}
	}
}
