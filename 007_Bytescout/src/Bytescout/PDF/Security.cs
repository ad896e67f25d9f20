using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents security settings of PDF file.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Security
    {
        /// <summary>
        /// Gets or sets password of user to open PDF.
        /// </summary>
        public string UserPassword
        {
            get { return userPassword; }
            set { userPassword = (value == null) ? "" : value; }
        }

        /// <summary>
        /// Gets or sets password of owner to open PDF.
        /// </summary>
        public string OwnerPassword
        {
            get { return ownerPassword; }
            set { ownerPassword = (value == null) ? "" : value; }
        }


        /// <summary>
        /// Gets or sets encryption algorithm used to encrypt file.
        /// </summary>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm; }
            set { encryptionAlgorithm = value; }
        }

        /// <summary>
        /// Gets or sets whether allow document printing for user with user password.
        /// </summary>
        public bool AllowPrintDocument
        {
            get { return allowPrint; }
            set { allowPrint = value; }
        }

        /// <summary>
        /// Gets or sets print quality to be allowed for printing.
        /// </summary>
        public PrintQuality PrintQuality
        {
            get { return printQuality; }
            set { printQuality = value; }
        }

        /// <summary>
        /// Gets or sets whether allow document modification for user with user password.
        /// </summary>
        public bool AllowModifyDocument
        {
            get { return allowModify; }
            set { allowModify = value; }
        }

        /// <summary>
        /// Gets or sets whether allow fill forms for user with user password.
        /// </summary>
        public bool AllowFillForms
        {
            get { return allowFillForms; }
            set { allowFillForms = value; }
        }

        /// <summary>
        /// Gets or sets whether allow document annotations modification for user with user password.
        /// </summary>
        public bool AllowModifyAnnotations
        {
            get { return allowModifyAnnotations; }
            set { allowModifyAnnotations = value; }
        }

        /// <summary>
        /// Gets or sets whether allow content extraction (copying some fragments of text content to clipboard or to external file) for user with user password.
        /// </summary>
        public bool AllowContentExtraction
        {
            get { return allowContentExtraction; }
            set { allowContentExtraction = value; }
        }


        /// <summary>
        /// Allow use of accessibility facilities such as screen readers.
        /// </summary>
        public bool AllowAccessibilitySupport
        {
            get { return allowAccessibility; }
            set { allowAccessibility = value; }
        }

        /// <summary>
        /// Gets or sets whether allow document assembling for user with user password.
        /// </summary>
        public bool AllowAssemlyDocument
        {
            get { return allowAssembly; }
            set { allowAssembly = value; }
        }
        /// <summary>
        /// User password.
        /// </summary>
        private string userPassword = "";

        /// <summary>
        /// Owner password.
        /// </summary>
        private string ownerPassword = "";

        /// <summary>
        /// Encryption algorithm.
        /// </summary>
        private EncryptionAlgorithm encryptionAlgorithm = EncryptionAlgorithm.None;

        /// <summary>
        /// Whether allow printing.
        /// </summary>
        private bool allowPrint = true;

        /// <summary>
        /// Print quality.
        /// </summary>
        private PrintQuality printQuality = PrintQuality.HightResolution;

        /// <summary>
        /// Whether allow document modification.
        /// </summary>
        private bool allowModify = true;

        /// <summary>
        /// Whether allow form filling.
        /// </summary>
        private bool allowFillForms = true;

        /// <summary>
        /// Whether allow annotations editing.
        /// </summary>
        private bool allowModifyAnnotations = true;

        /// <summary>
        /// Whether allow content extraction.
        /// </summary>
        private bool allowContentExtraction = true;

        /// <summary>
        /// Whether allow accessibility extraction.
        /// </summary>
        private bool allowAccessibility = true;

        /// <summary>
        /// Whether allow document assembling.
        /// </summary>
        private bool allowAssembly = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal Security()
        { }

        /// <summary>
        /// Parse document security settings from individual bits
        /// </summary>
        /// <param name="accessPermissions">int because there may be undefined flags</param>
        internal void ApplyPermissionFlags(int accessPermissions)
        {
            while (true)
            {
                this.allowPrint = ((accessPermissions >> 2) % 2 != 0) ? true : false;
                this.allowModify = ((accessPermissions >> 3) % 2 != 0) ? true : false;
                this.allowContentExtraction = ((accessPermissions >> 4) % 2 != 0) ? true : false;
                this.allowModifyAnnotations = ((accessPermissions >> 5) % 2 != 0) ? true : false;
                if (encryptionAlgorithm == EncryptionAlgorithm.RC4_40bit)
                {
                    allowFillForms = true;
                    allowAccessibility = true;
                    allowAssembly = true;
                    printQuality = PrintQuality.HightResolution;
                }
                else
                {
                    this.allowFillForms = ((accessPermissions >> 8) % 2 != 0) ? true : false;
                    this.allowAccessibility = ((accessPermissions >> 9) % 2 != 0) ? true : false;
                    this.allowAssembly = ((accessPermissions >> 10) % 2 != 0) ? true : false;
                    if (((accessPermissions >> 11) % 2 != 0))
                        this.printQuality = PrintQuality.HightResolution;
                    else
                        this.printQuality = PrintQuality.LowResolution;
                }
                break;
            }
        }

        /// <summary>
        /// For build access permissions
        /// </summary>
        internal int GetPermissionFlags()
        {
            int accessPermissions = unchecked((int)0xFFFFF0C0); // reserved bits

            if (allowPrint)
                accessPermissions |= 1 << 2;
            if (allowModify)
                accessPermissions |= 1 << 3;
            if (allowContentExtraction)
                accessPermissions |= 1 << 4;
            if (allowModifyAnnotations)
                accessPermissions |= 1 << 5;
            if (encryptionAlgorithm == EncryptionAlgorithm.RC4_40bit) // Old algorithm 40bit RC4
            {
                accessPermissions |= 0x00000F00;
                while (true) return accessPermissions;
            }
            if (allowFillForms)
                accessPermissions |= 1 << 8;
            if (allowAccessibility)
                accessPermissions |= 1 << 9;
            if (allowAssembly)
                accessPermissions |= 1 << 10;
            if (allowPrint && (printQuality == PrintQuality.HightResolution))
                accessPermissions |= 1 << 11;

            return accessPermissions;
        }


    }
}
