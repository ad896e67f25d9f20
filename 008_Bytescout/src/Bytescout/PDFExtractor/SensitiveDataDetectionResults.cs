using System.Xml.Serialization;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// This class contains information about found sensitive data in a document
    /// </summary>
    public class SensitiveDataDetectionResults
    {
        private string m_FileName;
        private int m_NumberOfPagesInDocument;
        private int m_NumberOfProcessedPages;
        private double m_PercentOfSensitiveDataInDocument;
        private double[] m_PercentOfSensitiveDataByPage;
        private DetectedSensitiveItem[] m_DetectedItems;

        /// <summary>
        /// Gets the name of analyzed document
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
            internal set { m_FileName = value; }
        }

        /// <summary>
        /// Gets an actual number of pages in document
        /// </summary>
        public int NumberOfPagesInDocument
        {
            get { return m_NumberOfPagesInDocument; }
            internal set { m_NumberOfPagesInDocument = value; }
        }

        /// <summary>
        /// Gets a number of processed pages in document
        /// </summary>
        public int NumberOfProcessedPages
        {
            get { return m_NumberOfProcessedPages; }
            internal set { m_NumberOfProcessedPages = value; }
        }

        /// <summary>
        /// Gets a percent of sensitive data in document
        /// </summary>
        public double PercentOfSensitiveDataInDocument
        {
            get { return m_PercentOfSensitiveDataInDocument; }
            internal set { m_PercentOfSensitiveDataInDocument = value; }
        }

        /// <summary>
        /// Gets a percent of sensitive data by page
        /// </summary>
        public double[] PercentOfSensitiveDataByPage
        {
            get { return m_PercentOfSensitiveDataByPage; }
            internal set { m_PercentOfSensitiveDataByPage = value; }
        }

        /// <summary>
        /// Gets an array of detected sensitive data items in document
        /// </summary>
        public DetectedSensitiveItem[] DetectedItems
        {
            get { return m_DetectedItems; }
            internal set { m_DetectedItems = value; }
        }
    }
}
