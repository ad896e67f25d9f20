/*
 * Declares read access to PDF document information, encryption state, permission flags, custom
 * properties and form fields. Most information fields appear twice: once as a property and once as
 * a matching Get method. Each date exists in local, UTC and ISO forms.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IInfoExtractor
    {
        // "Document information" fields:

        string Bookmarks { get; }
        string Metadata { get; }
        string Title { get; }
        string Author { get; }
        string Producer { get; }
        string Creator { get; }
        string Keywords { get; }
        string Subject { get; }
        string CreationDate { get; }
        string CreationDateUTC { get; }
        string CreationDateISO { get; }
        string ModificationDate { get; }
        string ModificationDateUTC { get; }
        string ModificationDateISO { get; }
        int PageCount { get; }

        /// <summary>
        /// RectangleF and generic List members are hidden from COM, so COM clients see only the
        /// string, number, bool, enum and array members of this interface.
        /// </summary>
        [ComVisible(false)]
        RectangleF PageRectangle { get; } // Rectangle of first document-related page

        [ComVisible(false)]
        List<KeyValuePair<string, string>> CustomProperties { get; }

        // Encryption:

        bool Encrypted { get; }
        bool PasswordProtected { get; }
        /// <summary>
        /// The algorithm type is an enum nested in InfoExtractor, not a top-level type.
        /// </summary>
        InfoExtractor.PDFEncryptionAlgorithm EncryptionAlgorithm { get; }

        /// <summary>
        /// Each permission is exposed as its own boolean rather than as a combined flags value.
        /// </summary>
        bool PermissionPrinting { get; }
        bool PermissionModifyDocument { get; }
        bool PermissionContentExtraction { get; }
        bool PermissionModifyAnnotations { get; }
        bool PermissionFillForms { get; }
        bool PermissionAccessibility { get; }
        bool PermissionAssemble { get; }
        bool PermissionHighQualityPrint { get; }

        // Callers of functions retrieving "document information" fields:

        string GetAuthor();
        string GetBookmarks();
        string GetMetadata();
        string GetCreationDate();
        [ComVisible(false)]
        string GetCreationDate(CultureInfo cultureInfo);
        string GetCreationDateUTC();
        [ComVisible(false)]
        string GetCreationDateUTC(CultureInfo cultureInfo);
        /// <summary>
        /// The ISO getters have no CultureInfo overload, unlike the local and UTC date getters.
        /// </summary>
        string GetCreationDateISO();
        string GetModificationDate();
        [ComVisible(false)]
        string GetModificationDate(CultureInfo cultureInfo);
        string GetModificationDateUTC();
        [ComVisible(false)]
        string GetModificationDateUTC(CultureInfo cultureInfo);
        string GetModificationDateISO();
        string GetCreator();
        string GetKeywords();
        string GetProducer();
        string GetSubject();
        string GetTitle();

        // Metadata-related functions:

        [ComVisible(false)]
        List<KeyValuePair<string, string>> GetCustomProperties();

        // Forms-related functions:

        FormFieldInfo[] GetFormFields();
    }
}
