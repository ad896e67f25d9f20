using System.IO;

namespace Org.BouncyCastle.Asn1
{
    /// <summary>
    /// Contents come back as a Stream, read incrementally rather than as one byte array.
    /// </summary>
    interface Asn1OctetStringParser : IAsn1Convertible
	{
		System.IO.Stream GetOctetStream();
	}

    interface Asn1SequenceParser : IAsn1Convertible
	{
		/**
	     * read the next object from the sequence, return null if there are no more
		 * objects.
		 **/
		IAsn1Convertible ReadObject();
	}

    interface Asn1SetParser : IAsn1Convertible
    {
        /**
         * read the next object from the set, return null if there are no more
         * objects.
         **/
        IAsn1Convertible ReadObject();
    }

    interface Asn1TaggedObjectParser : IAsn1Convertible
	{
		/**
		 * Return the tagNumber of the object being read.
		 */
		int TagNo { get; }

		/**
		 * Get an object parser for the contained element.
		 *
		 * @param tag the tag number for the object.
		 * @param isExplicit true if the object is explicitly tagged.
		 * @throws IOException if there is an issue converting the underlying encoding object into a parser.
		 */
        IAsn1Convertible GetObjectParser(
			int	 tag,
			bool isExplicit);
	}

    interface IAsn1ApplicationSpecificParser : IAsn1Convertible
	{
		/**
		 * read the next object from the sequence, return null if there are no more
		 * objects.
		 */
		IAsn1Convertible ReadObject();
	}

    /// <summary>
    /// Every parser here extends this, so any of them can also be turned into a complete
    /// Asn1Object.
    /// </summary>
    interface IAsn1Convertible
	{
		/**
		 * Return the current object as in ASN.1 object
		 */
		Asn1Object ToAsn1Object();
	}

    /// <summary>
    /// Lets callers read text from any ASN.1 string type without knowing which one.
    /// </summary>
    interface IAsn1String
	{
		string GetString();
	}
}
