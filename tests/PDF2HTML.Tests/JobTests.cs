using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Bytescout.PDF2HTML;
using Xunit;

// One extractor per process at a time (the library's SingleInstance lock): tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDF2HTML.Tests
{
    // Each HTML call of the unregistered library waits 20 s and converts the first page only (its demo traits).
    public class JobTests
    {
        internal static readonly string[] ThreePages = { "First page text", "Second page text", "Third page text" };

        [Fact]
        public void LoadsDocumentAndReportsPagesAndSizes()
        {
            string path = TestPdf.Save(TestPdf.Build(ThreePages), "three.pdf");
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromFile(path);
                Assert.True(extractor.IsDocumentLoaded);
                Assert.Equal(3, extractor.GetPageCount());
                Assert.Equal(new RectangleF(0, 0, 300, 200), extractor.GetPageRectangle(2));
                Assert.Equal(300f, extractor.GetPageRect_Width(0));
                Assert.Equal(200f, extractor.GetPageRect_Height(1));
            }
        }

        [Fact]
        public async Task LoadsAndConvertsPageWithoutResourcesWhoseParentChainLoops()
        {
            byte[] pdf = TestPdf.Build(new[] { "Loop" }, resources: "", pagesEntries: "/Parent 2 0 R");
            var load = Task.Run(() =>
            {
                using (var extractor = new HTMLExtractor())
                {
                    extractor.LoadDocumentFromStream(new MemoryStream(pdf));
                    Assert.Equal(1, extractor.GetPageCount());
                    return extractor.GetHTML();
                }
            });
            Assert.Same(load, await Task.WhenAny(load, Task.Delay(60000)));
            Assert.Contains("Loop", await load);
        }

        [Fact]
        public void PageRectangleIsTheCropBoxUnlessIgnored()
        {
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages, boxes: "/MediaBox[0 0 595 842]/CropBox[50 50 300 400]")));
                Assert.Equal(new RectangleF(0, 0, 250, 350), extractor.GetPageRectangle(0, false));
                Assert.Equal(new RectangleF(0, 0, 595, 842), extractor.GetPageRectangle(0, true));
            }
        }

        [Fact]
        public void PasswordRequiredEventSuppliesThePassword()
        {
            int asked = 0;
            using (var extractor = new HTMLExtractor())
            {
                extractor.PasswordRequired += (s, e) => { asked++; extractor.Password = "secret"; };
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages, userPassword: "secret")));
                Assert.Equal(1, asked);
                Assert.Equal(3, extractor.GetPageCount());
            }
        }

        [Fact]
        public void ConvertsAllPagesToCssHtml()
        {
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages)));
                string html = extractor.GetHTML();
                Assert.Contains("class=\"page\"", html);
                Assert.Contains("First page text", html);
                Assert.DoesNotContain("Second page text", html);
            }
        }

        [Fact]
        public void ConvertsRangeListAndSinglePage()
        {
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages)));
                Assert.Contains("First page text", extractor.GetHTML(1, 2));
                Assert.Contains("First page text", extractor.GetHTML("1-2,0"));
                Assert.Contains("First page text", extractor.GetHTMLPage(2));
            }
        }

        [Fact]
        public void ExtractionAreaLimitsTheText()
        {
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages)));
                extractor.SetExtractionArea(0, 0, 300, 100);
                string html = extractor.GetHTML();
                Assert.Contains("First page text", html);
                Assert.DoesNotContain("Bottom note", html);
            }
        }

        [Fact]
        public void SavesHtmlFileWithImagesBesideIt()
        {
            string pdf = TestPdf.Save(TestPdf.Build(ThreePages, image: true), "pictures.pdf");
            string output = Path.Combine(Path.GetDirectoryName(pdf), "pictures.html");
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromFile(pdf);
                extractor.SaveHtmlPageToFile(0, output);
            }
            string html = File.ReadAllText(output);
            Assert.StartsWith("<!doctype html", html);
            Assert.Contains("First page text", html);
            Assert.Contains("<img", html);
            Assert.NotEmpty(Directory.GetFiles(Path.GetDirectoryName(pdf), "*.png", SearchOption.AllDirectories));
        }

        [Fact]
        public void SavesHtmlToStream()
        {
            var stream = new MemoryStream();
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(ThreePages)));
                extractor.SaveHtmlToStream("0-2", stream);
            }
            string html = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("<html>", html);
            Assert.Contains("First page text", html);
        }

        [Fact]
        public void AppliesAndCreatesProfiles()
        {
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadAndApplyProfiles("{'profiles':[{'topHalf':{'extractionArea':[0,0,300,100],'password':'secret'}}]}");
                Assert.Equal("topHalf", extractor.Profiles);
                Assert.Equal(new RectangleF(0, 0, 300, 100), extractor.ExtractionAreaRect);
                Assert.Equal("secret", extractor.Password);
                Assert.Contains("'topHalf'", extractor.CreateProfile("topHalf", singleQuotes: true));
            }
        }
    }
}
