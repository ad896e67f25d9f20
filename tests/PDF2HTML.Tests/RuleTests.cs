using System;
using System.IO;
using System.Text;
using Bytescout.PDF2HTML;
using Xunit;

namespace PDF2HTML.Tests
{
    public class RuleTests
    {
        [Theory]
        [InlineData("1-3,5", new[] { 1, 2, 3, 5 })]
        [InlineData("4-2", new[] { 2, 3, 4 })]
        [InlineData("3-", new[] { 3, 4, 5 })]
        [InlineData(" 0 , 2 ", new[] { 0, 2 })]
        public void ParsesPageLists(string ranges, int[] pages)
        {
            Assert.Equal(pages, TextUtils.ParseIndexList(ranges, 6));
        }

        [Fact]
        public void RefusesPagesOutsideTheDocument()
        {
            Assert.Throws<ArgumentException>(() => TextUtils.ParseIndexList("1-9", 6));
            using (var extractor = new HTMLExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(TestPdf.Build(JobTests.ThreePages)));
                Assert.Throws<ArgumentOutOfRangeException>(() => extractor.GetPageRectangle(3));
                Assert.Throws<ArgumentOutOfRangeException>(() => extractor.GetPageRectangle(-1));
                Assert.Throws<PDF2HTMLException>(() => extractor.GetHTML(2, 1));
                Assert.Throws<ArgumentException>(() => extractor.GetHTML("5"));
            }
        }

        [Fact]
        public void RefusesWrongPasswordAndForbiddenCopying()
        {
            using (var extractor = new HTMLExtractor())
            {
                byte[] locked = TestPdf.Build(JobTests.ThreePages, userPassword: "secret");
                Assert.Throws<PDF2HTMLInvalidPasswordException>(() => extractor.LoadDocumentFromStream(new MemoryStream(locked)));
                extractor.PasswordRequired += (s, e) => extractor.Password = "wrong";
                Assert.Throws<PDF2HTMLInvalidPasswordException>(() => extractor.LoadDocumentFromStream(new MemoryStream(locked)));

                extractor.Password = "secret";
                byte[] noCopy = TestPdf.Build(JobTests.ThreePages, userPassword: "secret", permissions: -4 & ~0x10);
                Assert.Throws<PDF2HTMLPermissionsException>(() => extractor.LoadDocumentFromStream(new MemoryStream(noCopy)));
            }
        }

        [Fact]
        public void RefusesUnloadedOrDamagedDocuments()
        {
            using (var extractor = new HTMLExtractor())
            {
                Assert.Throws<PDF2HTMLException>(() => extractor.GetPageCount());
                Assert.Throws<PDF2HTMLException>(() => extractor.GetHTML());
                string path = TestPdf.Save(Encoding.ASCII.GetBytes("%PDF-1.4\nnot really a document"), "damaged.pdf");
                Assert.ThrowsAny<PDF2HTMLException>(() => extractor.LoadDocumentFromFile(path));
            }
        }

        [Fact]
        public void AllowsOneExtractorAtATime()
        {
            using (new HTMLExtractor())
                Assert.Throws<PDF2HTMLException>(() => new HTMLExtractor());
            new HTMLExtractor().Dispose();
        }
    }
}
