using Org.BouncyCastle.Security;
using Org.BouncyCastle.Math;

namespace Org.BouncyCastle.Crypto
{
    /// <summary>
    /// Call Init before GenerateKeyPair; each GenerateKeyPair call yields a fresh pair from the
    /// same parameters.
    /// </summary>
    interface IAsymmetricCipherKeyPairGenerator
    {
        /// <summary>Intialise the generator.</summary>
        /// <param name="parameters">The parameters for generation (including the source of randomness).</param>
        void Init(KeyGenerationParameters parameters);

        /// <summary>Generate a new key pair.</summary>
        /// <returns>A new <see cref="AsymmetricCipherKeyPair"/>.</returns>
        AsymmetricCipherKeyPair GenerateKeyPair();
    }

    /// <summary>
    /// Init takes this party's private key and CalculateAgreement the peer's public key. The
    /// BigInteger drops leading zero bytes, so a 32-byte secret whose top byte is zero converts to
    /// 31 bytes; pad before using it as a key.
    /// </summary>
    interface IBasicAgreement
    {
        /// <summary>
        /// Initialise the agreement engine.
        /// </summary>
        void Init(ICipherParameters parameters);

        /// <summary>
        /// Given a public key from a given party calculate the next
        /// message in the agreement sequence. 
        /// </summary>
        BigInteger CalculateAgreement(ICipherParameters pubKey);
    }

    /// <summary>
    /// Call Init(true, ...) before GenerateSignature and Init(false, ...) before VerifySignature.
    /// The message is normally a digest computed beforehand. GenerateSignature returns r at index 0
    /// and s at index 1, matching VerifySignature's argument order.
    /// </summary>
    interface IDsa
    {
        /// <summary>
        /// The name of the algorithm this cipher implements.
        /// </summary>
        string AlgorithmName
        {
            get;
        }

        /// <summary>
        /// Initialise the signer for signing or verification.
        /// </summary>
        /// <param name="forSigning">
        /// If true the signer is initialised for signing, otherwise it is initialised for verifying.
        /// </param>
        /// <param name="parameters">
        /// The key and other data required by the signer.
        /// </param>
        void Init(bool forSigning, ICipherParameters parameters);

        /// <summary>
        /// Generate a signature for the given message.
        /// </summary>
        /// <param name="message">
        /// The message to be signed.
        /// </param>
        BigInteger[] GenerateSignature(byte[] message);

        /// <summary>
        /// Return true if the internal state represents the signature described
        /// in the passed in array.
        /// </summary>
        /// <param name="message">
        /// The message that was supposed to have been signed.
        /// </param>
        /// <param name="r">
        /// The signature r value.
        /// </param>
        /// <param name="s">
        /// The signature s value.
        /// </param>
        bool VerifySignature(byte[] message, BigInteger r, BigInteger s);
    }

    /// <summary>
    /// Cipher interface that allows the cipher to be used for signing and verification rather than en/decrypiton.
    /// <p>If the cipher is initialised with a <code>ParametersWithRandom</code> the random parameters passed
    /// to it will be used.</p>
    /// </summary>
    interface ISignerWithRecovery
        : ISigner
    {
        /// <summary>
        /// Returns true if the signature has come from a message sent by the corresponding
        /// signer and the whole message has been loaded into the signer via the normal
        /// update methods.
        /// </summary>
        /// <returns>True if full message loaded and signature verifies, false and signature doesn't verify or not all message loaded.</returns>
        bool HasFullMessage();

        /// <summary>
        /// Returns a reference to what message was recoverd during the verification stage or null
        /// if the signature is invalid.
        /// <p>
        /// The return value is only guaranteed to be valid if the message was fully consumed while
        /// verifying the signature and the signature is valid - returns true from HasFullMessage.
        /// </p>
        /// </summary>
        byte[] GetRecoveredMessage();
    }
}
