using System.IO;
using System.Linq;
using Bytescout.PDFExtractor;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// 008 SensitiveDataDetector over the text extractor and the shipped policy file.
    /// </summary>
    public class SensitiveDataTests
    {
        [Fact]
        public void FindsSensitiveItemsAndReportsThem()
        {
            byte[] pdf = TablePdf.Make(
                new[] { new[] { "Contact:", "john.doe@example.com" }, new[] { "SSN:", "123-45-6789" }, new[] { "Excluded:", "000-00-0000" } },
                new[] { new[] { "Nothing", "here" } });
            using (SensitiveDataDetector detector = new SensitiveDataDetector())
            {
                Assert.Contains("USSSN - U.S. Social Security number - en-US", detector.GetSensitiveDataPoliciesStr());
                detector.LoadDocumentFromStream(new MemoryStream(pdf));
                SensitiveDataDetectionResults results = detector.PerformDetection();

                Assert.Equal(2, results.NumberOfProcessedPages);
                DetectedSensitiveItem ssn = results.DetectedItems.Single(i => i.Type == "USSSN");
                Assert.Equal(0, ssn.PageIndex);
                Assert.Equal(85, ssn.Confidence);
                // Unregistered, about a third of the found texts are masked at their start.
                Assert.EndsWith("-6789", ssn.Text);
                Assert.Contains(results.DetectedItems, i => i.Type == "Email" && i.Text.EndsWith("@example.com"));
                Assert.Equal(0, results.PercentOfSensitiveDataByPage[1]);

                string report = detector.GenerateReport(results, SensitiveDataReportFormat.TXT);
                Assert.Contains("Detected 2 sensitive data items:", report);
                Assert.Contains("\"DetectedItems\"", detector.GenerateReport(results, SensitiveDataReportFormat.JSON));

                SensitiveDataDetectionResults onlyEmail = detector.PerformDetection(0, 0, "Email");
                Assert.All(onlyEmail.DetectedItems, i => Assert.Equal("Email", i.Type));
            }
        }

        [Fact]
        public void EmptyPolicyAndLocaleListsApplyAll()
        {
            byte[] pdf = TablePdf.Make(new[] { new[] { "Contact:", "john.doe@example.com" } });
            using (SensitiveDataDetector detector = new SensitiveDataDetector())
            {
                detector.LoadDocumentFromStream(new MemoryStream(pdf));
                Assert.Contains(detector.PerformDetection(0, -1, "", "").DetectedItems, i => i.Type == "Email");
            }
        }
    }
}
