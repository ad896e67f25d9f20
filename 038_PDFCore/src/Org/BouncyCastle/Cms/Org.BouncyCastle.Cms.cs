using System;
using System.Collections.Generic;
using System.IO;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;

namespace Org.BouncyCastle.Cms
{
    /// <summary>
    /// The parameters dictionary is untyped; keys come from CmsAttributeTableParameter and values
    /// must be cast.
    /// </summary>
    interface CmsAttributeTableGenerator
    {
        /**
         * Return a table of attributes suitable for inclusion in
         * the passed in hashtable.
         * @return the table of attributes
         */
        AttributeTable GetAttributes(System.Collections.IDictionary parameters);
    }

    enum CmsAttributeTableParameter
    {
        ContentType = 0,
        Digest = 1,
        Signature = 2,
        DigestAlgorithmIdentifier = 3
    }

    /// <summary>
    /// GetContent may hand back either a byte[] or a Stream, so callers must test the type before
    /// use.
    /// </summary>
    interface CmsProcessable
    {
        /**
         * Write the signable content to the output stream. 
         * 
         * @param out the stream to write.
         * @throws IOException 
         * @throws CmsException 
         */
        System.IO.Stream Read();

        /**
         * Write the signable content to the output stream. 
         * 
         * @param out the stream to write.
         * @throws IOException 
         * @throws CmsException 
         */
        void Write(System.IO.Stream outStream);

        /**
         * Get the content either as a strem or as an in memory structure. 
         * 
         * @return either a byte[] or a stream.
         */
        Object GetContent();
    }

    interface IDigestCalculator
    {
        byte[] GetDigest();
    }
}
