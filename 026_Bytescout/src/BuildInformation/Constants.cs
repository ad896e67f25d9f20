/*
 * Holds the build date string that the key checker parses as ddMMyyyy.
 */
namespace BuildInformation
{
    internal class Constants
    {
        public Constants() { }

        internal static string BUILD_DATE
        {
            get
            {
                return "10022017";
            }
        }
    }
}
