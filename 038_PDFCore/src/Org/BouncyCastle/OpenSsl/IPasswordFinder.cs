/*
 * Declares one callback, GetPassword, which supplies a password as a char array.
 */
using Org.BouncyCastle.Crypto;

namespace Org.BouncyCastle.OpenSsl
{
    interface IPasswordFinder
    {
        char[] GetPassword();
    }
}
