/*
 * Holds one ActiveX control part of a spreadsheet package: its part path, its control binary bytes
 * and two strings exposed as ClassId and ProgId. The first constructor advances the package's
 * ActiveX counter and starts an empty relationship collection for the new path. The second fixes
 * the path and leaves the relationships null until LoadControlPart runs. LoadControlPart replaces
 * the path, reads that part's relationships and parses its XML root. It copies two root attributes
 * into the string fields and follows a relationship id in a third attribute to load the binary
 * part that sits beside it.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Bytescout.Spreadsheet
{
    internal class ActiveXControlPart
    {
        #region public members

        public const string ActiveXControlRelationshipType = "http://schemas.microsoft.com/office/2006/activeX";
        public const string ActiveXControlBinaryRelationshipType = "http://schemas.microsoft.com/office/2006/relationships/activeXControlBinary";
        
        #endregion

        #region private members

        private PackageContext m_Pkg;

        private RelationshipCollection m_Res = null;
        private string m_sPath = "xl/activeX/activeX1.xml";
        private byte[] m_Data;
        private string m_sImageResPath;
        private string m_sImageType;

        #endregion

        #region constructors and destructors

        public ActiveXControlPart(PackageContext Pkg, ActiveXContext Ctrl)
        {
            m_Pkg = Pkg;
            // Pre-increments the package's ActiveXCount, so each control built with this
            // constructor advances that shared counter once.
            m_sPath = string.Format(m_sPath, ++Pkg.ActiveXCount);
            // Starts a relationship collection keyed to this part's path before any relationships
            // have been added.
            m_Res = new RelationshipCollection(m_sPath);
        }

        public ActiveXControlPart(PackageContext Pkg)
        {
            // m_Res stays null here and is only created by LoadControlPart, so relationship
            // lookups must wait until that call.
            m_Res = null;
            m_sPath = "xl/drawings/drawing1.xml";
            m_Pkg = Pkg;
        }

        #endregion

        #region public properties

        
        public byte[] ControlBinary
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        /// <summary>
        /// Backed by m_sImageResPath, which LoadControlPart fills from a root attribute.
        /// </summary>
        public string ClassId
        {
            get
            {
                return m_sImageResPath;
            }
            set
            {
                m_sImageResPath = value;
            }
        }

        /// <summary>
        /// Backed by m_sImageType, which LoadControlPart fills from a root attribute.
        /// </summary>
        public string ProgId
        {
            get
            {
                return m_sImageType;
            }
            set
            {
                m_sImageType = value;
            }
        }

        public string PartName
        {
             get
            {
                return m_sPath;
            }
        }

        #endregion

        #region public methods

        public void LoadControlPart(string s)
        {
            m_sPath = s;
            // The path and relationships are replaced before the stream is checked, so they
            // already point at s even if loading then fails.
            m_Res = new RelationshipCollection(m_Pkg, m_sPath);
            Stream stm = m_Pkg.GetPartStream(m_sPath);
            // A part with no stream is treated as a parse error, and the part path is included in
            // the message.
            if (stm == null) throw new OpenXMLParserException(string.Format(StringTable3.GetString("", 58637), m_sPath));
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the document from fetching external resources while it loads.
            doc.XmlResolver = null;
            doc.Load(stm);
            XmlNode x = doc.DocumentElement;
            // With no root or a root of a different name, the method returns silently and leaves
            // the data and string fields unchanged.
            if (x == null || x.Name != ("üþú°ÿüýùû")) return;
            foreach (XmlAttribute xa in x.Attributes)
            {
                switch (xa.Name)
                {
                    case "ûýöúýý":
                        m_sImageResPath = xa.Value;
                        break;
                    case "äúûýúýüýý":
                        m_sImageType = xa.Value;
                        break;
                    case "ÿûðüÿüõúÿ":
                        // The binary part is resolved relative to this part's folder: the path up
                        // to and including the last '/' plus the relationship Target. For example,
                        // "xl/activeX/activeX1.xml" with Target "activeX1.bin" gives
                        // "xl/activeX/activeX1.bin".
                        string sBinaryPath = m_sPath.Substring(0, m_sPath.LastIndexOf('/') + 1) + m_Res[xa.Value].Target;
                        Stream stm1 = m_Pkg.GetPartStream(sBinaryPath);
                        if (stm1 != null)
                        {
                            // The buffer is sized from the stream's Length and filled by a single
                            // Read, so the stream must report its Length.
                            m_Data = new byte[stm1.Length];
                            stm1.Read(m_Data, 0, (int)stm1.Length);
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
