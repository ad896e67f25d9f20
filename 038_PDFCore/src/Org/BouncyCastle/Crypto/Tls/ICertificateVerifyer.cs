namespace Org.BouncyCastle.Crypto.Tls
{
    /**
     * An implementation for this can do additional certificate validation, over and above the
     * basic "is the certificate chain valid".
     */
    interface ICertificateVerifyer
    {
        /**
         * 
         * @param certs The certificates, which are presented, in order, by the peer.
         * @return True, if the certificate is accepted
         */
        bool IsValid(Org.BouncyCastle.Asn1.X509.X509CertificateStructure[] certs);
    }

}
