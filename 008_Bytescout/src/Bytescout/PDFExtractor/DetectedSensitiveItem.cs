using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// This class contains information about sensitive data item detected in a document
    /// </summary>
    public class DetectedSensitiveItem
    {
        private string m_Type;
        private string m_Description;
        private string m_Locale;
        private int m_Confidence;
        private int m_PageIndex;
        private RectangleF m_Rectangle;
        private string m_Text;

        /// <summary>
        /// Gets the ID of sensitive data type
        /// </summary>
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Gets the description of sensitive data type
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// Gets the locale of sensitive data type
        /// </summary>
        public string Locale
        {
            get { return m_Locale; }
            set { m_Locale = value; }
        }

        /// <summary>
        /// Gets the confidence percent of sensitive data item detected in a document
        /// </summary>
        public int  Confidence
        {
            get { return m_Confidence; }
            set { m_Confidence = value; }
        }

        /// <summary>
        /// Gets the zero-based index of the document page that contains the Sensitive Data item
        /// </summary>
        public int PageIndex
        {
            get { return m_PageIndex; }
            set { m_PageIndex = value; }
        }

        /// <summary>
        /// Gets the sensitive data item's bounding rectangle
        /// </summary>
        public RectangleF Rectangle
        {
            get { return m_Rectangle; }
            set { m_Rectangle = value; }
        }

        /// <summary>
        /// Gets the string representation of sensitive data item
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Type {0}, Confidence: {1}, Page: {2}, Text: {3}, Rect: {4}"
                , Type, Confidence, PageIndex, Text, Rectangle);
        }
    }
}
