/*
 * Declares a single-member contract: implementers expose Close and nothing else.
 */
namespace Org.BouncyCastle.Bcpg.OpenPgp
{
    interface IStreamGenerator
    {
        void Close();
    }
}
