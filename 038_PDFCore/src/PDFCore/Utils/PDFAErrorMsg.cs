/*
 * Holds conformance message texts, one public static string per breach, grouped under section
 * comments. A field containing {0} is a format string that needs one argument. The fields are
 * neither const nor readonly, so reassigning one changes the text for every later reader.
 */
using System;

namespace PDFCore.Utils
{
    class PDFAErrorMsg
    {

        public static string InvalidHeader = "Invalid file header";
        public static string InvalidTrailer = "Invalid file trailer";

        /// <summary>
        /// The stream messages cover content held in an external file, the separators around the
        /// stream data, and a Length entry with a wrong value.
        /// </summary>
        public static string ExternalFile = "The content of the stream is in an external file";
        public static string InvalidSeparatorAfterStream = "Invalid separator after 'stream'";
        public static string InvalidSeparatorBeforeEndStream = "Invalid separator before 'endstream'";
        public static string IncorrectValueLengthKey = "Incorrect value of the 'Length' key specified in the stream dictionary";

        public static string InvalidSubsectionHeaderInCRT = "Invalid subsection header in a cross reference table";
        
        /// <summary>
        /// The four header variants are positions in an object header. 3 is before the object
        /// number, 1 is between the object and generation numbers, 2 is between the generation
        /// number and obj, and 4 is after obj. The endobj pair covers each side of endobj.
        /// </summary>
        public static string InvalidSeparatorInObjHeader1 = "The object number and generation number must separated by a single white-space character";
        public static string InvalidSeparatorInObjHeader2 = "The generation number and obj keyword must separated by a single white-space character";
        public static string InvalidSeparatorInObjHeader3 = "The separator before the object number must be an EOL";
        public static string InvalidSeparatorInObjHeader4 = "The separator after an 'obj' must be an EOL";
        public static string InvalidSeparatorBeforeAnEndobj = "The separator before an 'endobj' must be an EOL.";
        public static string InvalidSeparatorAfterAnEndobj = "The separator after an 'endobj' must be an EOL";

        /// <summary>
        /// Each of these three messages reports a feature that is present: an LZWDecode filter,
        /// embedded files, or an OCProperties key.
        /// </summary>
        public static string LZWDecodeShallNotBePermitted = "The 'LZWDecode' filter shall not be permitted";
        public static string EmbeddedFilesNotBePermitted = "Embedded files shall not be permitted";
        public static string OptionalContentNotBePermitted = "The dictionary shall not contain the key 'OCProperties'";

        // 6.2.3
        public static string OutputIntent1 = "A device-specific color space (DeviceRGB) without an appropriate output intent is used";
        /// <summary>
        /// OutputIntent1 covers DeviceRGB with no fitting output intent, OutputIntent2 more than
        /// one distinct profile, and OutputIntent3 a bad ICC profile stream.
        /// </summary>
        public static string OutputIntent2 = "Multiple different output intent profiles used";
        public static string OutputIntent3 = "Output Intent has invalid ICC profile stream";

        // 6.2.4
        public static string ImageWithAlternate = "Image with alternate image used";
        public static string ImageWithOPI = "Image with OPI used";
        public static string ImageWithInterpolation = "Image with interpolation used";
        public static string ImageWithBadIntent = "Image with bad intent used";
        
        // 6.2.5
        public static string XObjectWithOPI = "XObject with OPI used";
        public static string XObjectWithPS1 = "XObject with Subtype2 == PS used";
        public static string PostScriptXObject = "PostScript XObject used";
        public static string PostScriptXObject2 = "PostScript XObject used with Subtype2";

        // 6.2.6
        public static string TRKey = "An ExtGState dictionary shall not contain the TR key";
        /// <summary>
        /// TR is rejected outright, while TR2 is accepted only with the value Default.
        /// </summary>
        public static string TR2Key = "An ExtGState dictionary shall not contain the TR2 key with a value other than Default";
        public static string SMaskNotNone = "The value of the key SMask shall be None";
        public static string TransparencyFormXObject = "Form XObject with transparency group";
    
        /// <summary>
        /// The BM, CA and ca messages take the value found as {0}. Formatted with "Multiply",
        /// BMKeyValue reads "The value of the key BM is Multiply but must be Normal or Compatible".
        /// CAKeyValue and caKeyValue differ only in case, just as the two keys do.
        /// </summary>
        public static string BMKeyValue = "The value of the key BM is {0} but must be Normal or Compatible";
        public static string CAKeyValue = "The value of the key CA is {0} but must be 1.0";
        public static string caKeyValue = "The value of the key ca is {0} but must be 1.0";

        // 6.3.1
        public static string ProhibitedAnnotationType = "Prohibited annotation type {0}";
        public static string AnnotationDictionaryCAKey = "An annotation dictionary shall not contain the CA key with a value other than 1.0";
        public static string AnnotationDictionaryFKeyMissing = "F key is missing in annotation dictionary";
        /// <summary>
        /// Each F flag problem has its own text: Print not set, or Invisible, Hidden or NoView set.
        /// </summary>
        public static string AnnotationDictionaryFKeyPrint = "Annotation dictionary key F has Print flag not set";
        public static string AnnotationDictionaryFKeyInvisible = "Annotation dictionary key F entry has Invisible flag set";
        public static string AnnotationDictionaryFKeyHidden = "Annotation dictionary key F entry has Hidden flag set";
        public static string AnnotationDictionaryFKeyNoView = "Annotation dictionary key F entry has NoView flag set";
        /// <summary>
        /// C and IC each have two cases: no output intent at all, or one whose destination profile
        /// is not RGB.
        /// </summary>
        public static string AnnotationDictionaryCKey1 = "Annotation dictionary key C is present but no OutputIntent present";
        public static string AnnotationDictionaryCKey2 = "Annotation dictionary key C is present but OutputIntent has non-RGB destination profile";
        public static string AnnotationDictionaryICKey1 = "Annotation dictionary key IC is present but no OutputIntent present";
        public static string AnnotationDictionaryICKey2 = "Annotation dictionary key IC is present but OutputIntent has non-RGB destination profile";
        /// <summary>
        /// The AP cases in order are: entries besides N, entries but no N, no N, and an N that is
        /// not a stream.
        /// </summary>
        public static string AnnotationDictionaryAPKey1 = "Annotation dictionary key AP has entries other than the N entry";
        public static string AnnotationDictionaryAPKey2 = "Annotation dictionary key AP has entries but no N entry";
        public static string AnnotationDictionaryAPKey3 = "Annotation dictionary key AP has no N entry";
        public static string AnnotationDictionaryAPKey4 = "Annotation dictionary key AP has an N entry whose value is not a stream";

        // 6.5.2
        public static string ActionsTypes = "{0} action not allowed";
        /// <summary>
        /// ActionsTypes takes the action type as {0}. The next two cover named actions outside the
        /// predefined set and an AA entry in the catalog.
        /// </summary>
        public static string ActionsNamedType = "Named action other than predefined not allowed";
        public static string ActionsInCatalog = "Catalog must not contain AA action";

        // 6.6.2
        public static string MetadataKeyMissing = "Metadata key missing in catalog";
        public static string MetadataUsesStreamFilter = "Metadata dictionary uses stream filter";
        public static string InvalidXMPmetadata = "Invalid XMP metadata";
        public static string UnknownMetadataProperty = "Unknown property in predefined Metadata schema";

        // 6.7
        public static string NeedAppearancesMustBeFalse = "NeedAppearances entry for form fields must be false";
        public static string ActionsInFormField1 = "Form field must not contain A actions";
        public static string ActionsInFormField2 = "Form field must not contain AA actions";

        // 6.8.3.3
        public static string DeviceSpecificColor1 = "It is impossible to use both DeviceRGB and DeviceCMYK colour space";
        public static string DeviceSpecificColor2 = "Device-specific color space used in path ({0}), but no OutputIntent";
        /// <summary>
        /// The same argument fills both {0} slots: with "DeviceCMYK" the text ends "used in path
        /// (DeviceCMYK), but OutputIntent not DeviceCMYK".
        /// </summary>
        public static string DeviceSpecificColor3 = "Device-specific color space used in path ({0}), but OutputIntent not {0}";

        // 6.9 symbolic and non-symbolic fonts
        public static string EmbeddedFontIsDamaged = "Embedded {0} font is damaged";
        public static string CIDFontType2WithoutCIDToGIDMap = "Type 2 CIDFont without CIDToGIDMap";
        
        // 6.9 - composite fonts  
        public static string CMapNotEmbedded = "CMap not embedded";
        public static string InconsistentWMode = "Inconsistent WMode in embedded CMap dict and stream";

        //6.9 all fonts
        public static string FontNotEmbedded = "Font '{0}' not embedded";

        // 6.9 - Type 1 fonts
        public static string FontType1CharSet = "For the Type 1 font subset, the font descriptor dictionary does not include a CharSet string";
    }
}
