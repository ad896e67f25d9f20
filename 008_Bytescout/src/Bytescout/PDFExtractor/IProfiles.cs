/*
 * Declares loading profiles from a file or a JSON string, and creating a named profile.
 */
namespace Bytescout.PDFExtractor
{
    public interface IProfiles
    {
        string Profiles { get; set; }
        void LoadProfiles(string fileName);
        void LoadProfilesFromString(string jsonString);
        void LoadAndApplyProfiles(string jsonString);
        /// <summary>
        /// One overload takes an output file name and returns nothing, while the other returns a
        /// string. Both share the same optional formatting flags, which all default to false.
        /// </summary>
        void CreateProfile(
            string profileName,
            string outputFileName,
            bool indented = false,
            bool singleQuotes = false,
            bool simplifiedProfile = false);
        string CreateProfile(
            string profileName,
            bool indented = false,
            bool singleQuotes = false,
            bool simplifiedProfile = false);
    }
}
