namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// This class contains information about sensitive data policy
    /// </summary>
    public class SensitiveDataPolicy
    {
        private string m_Id = null;
        private string m_Description = null;
        private string m_Locale = null;

        /// <summary>
        /// Gets the policy ID
        /// </summary>
        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Gets the policy description
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// Gets the policy locale
        /// </summary>
        public string Locale
        {
            get { return m_Locale; }
            set { m_Locale = value; }
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Description;
        }  
    }
}
