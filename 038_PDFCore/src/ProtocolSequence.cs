/*
 * Converts between a parsed ASN.1 sequence and a typed object that holds a version integer plus
 * optional parameters and extensions, using BouncyCastle ASN.1 types. GetInstance and
 * GetInstanceTagged accept an existing instance, a plain sequence or a tagged wrapper. The
 * constructors build the object from values. ToAsn1Object writes the fields back in a fixed order
 * and leaves out any that are null.
 */
using System;

using Org.BouncyCastle.Math;

internal class ProtocolSequence
    : Asn1Encodable
{
    /// <summary>
    /// Unwraps the tagged object to its inner sequence (explicit or implicit tagging per the flag),
    /// then parses that sequence through GetInstance.
    /// </summary>
    public static ProtocolSequence GetInstanceTagged(
        Asn1TaggedObject obj,
        bool explicitly)
    {
        return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
    }

    /// <summary>
    /// An existing instance is returned as is and an Asn1Sequence is wrapped in a new object;
    /// anything else throws ArgumentException, and a null argument fails at obj.GetType().
    /// </summary>
    public static ProtocolSequence GetInstance(
        object obj)
    {
        if (obj is ProtocolSequence)
            return (ProtocolSequence) obj;

        if (obj is Asn1Sequence)
            return new ProtocolSequence((Asn1Sequence) obj);

        throw new ArgumentException(Messages.Get("", 63274) + obj.GetType().Name, Messages.Get("", 61383));
    }

    public ProtocolSequence(
        Asn1Sequence seq)
    {
        // Element 0 is always read as the version, so an empty sequence fails here.
        version = DerInteger.GetInstance(seq[0]);
        parameters = null;
        extension = null;

        // With three or more elements, element 1 is taken as parameters and element 2 as
        // extensions; later elements are ignored.
        if (seq.Count > 2)
        {
            parameters = ProtocolParameters.GetInstance(seq[1]);
            extension = X509Extensions.GetInstance(seq[2]);
        }
        else if (seq.Count > 1)
        {
            // With exactly two elements, the runtime type of the second decides whether it becomes
            // the extensions or the parameters.
            object next = seq[1];
            if (next is X509Extensions)
            {
                extension = X509Extensions.GetInstance(next);
                return;
            }

            parameters = ProtocolParameters.GetInstance(next);
        }
    }

    public ProtocolSequence(
        int version)
    {
        this.version = new DerInteger(version);
    }

    public ProtocolSequence(
        int version,
        ProtocolParameters parameters)
    {
        this.version = new DerInteger(version);
        this.parameters = parameters;
    }

    public ProtocolSequence(
        int version,
        ProtocolParameters parameters,
        ProtocolExtensions extension)
    {
        this.version = new DerInteger(version);
        this.parameters = parameters;
        this.extension = extension;
    }

    public BigInteger Version
    {
        get { return version.Value; }
    }

    public ProtocolParameters Parameters
    {
        get { return parameters; }
    }

    public X509Extensions Extension
    {
        get { return extension; }
    }

    public override Asn1Object ToAsn1Object()
    {
        // The version comes first, then parameters, then extension; a version-only object encodes
        // as a one-element sequence.
        Asn1EncodableVector entries = new Asn1EncodableVector(version);
        if (parameters != null)
            entries.Add(parameters);
        if (extension != null)
            entries.Add(extension);
        return new DerSequence(entries);
    }

    #region Fields

    private DerInteger version;

    private ProtocolParameters parameters;

    private X509Extensions extension;

    #endregion
}
