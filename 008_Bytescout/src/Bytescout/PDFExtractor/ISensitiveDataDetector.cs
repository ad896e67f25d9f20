/*
 * Declares listing detection policies, running detection over a page range, and turning the
 * results into a report.
 */
namespace Bytescout.PDFExtractor
{
    public interface ISensitiveDataDetector
    {
        SensitiveDataPolicy[] GetSensitiveDataPolicies();
        string[] GetSensitiveDataPoliciesStr();
        SensitiveDataDetectionResults PerformDetection(int startPage = 0, int endPage = -1, string policies = null, string locales = null);
        string GenerateReport(SensitiveDataDetectionResults results, SensitiveDataReportFormat format);
    }
}
