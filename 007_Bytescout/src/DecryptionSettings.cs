using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

/// <summary>
/// Builds the detached PKCS#7 (CMS) signature of a signed document: the signed byte ranges are
/// collected with Update, Compute signs them with the private key of the signing certificate
/// (first of the chain) and returns the encoded signature with the certificate chain.
/// </summary>
internal class DecryptionSettings
{
	private readonly AsymmetricKeyParameter key;

	private readonly X509Certificate[] chain;

	private readonly string digestAlgorithm;

	private readonly MemoryStream content = new MemoryStream();

	internal DecryptionSettings(AsymmetricKeyParameter key, X509Certificate[] chain, object crls, string hashAlgorithm, bool hasRsaData)
	{
		this.key = key;
		this.chain = chain;
		digestAlgorithm = hashAlgorithm != null && hashAlgorithm.ToUpperInvariant().Contains("256") ? CmsSignedGenerator.DigestSha256 : CmsSignedGenerator.DigestSha1;
	}

	/// <summary>
	/// Gets the signing certificate.
	/// </summary>
	internal X509Certificate Value => chain[0];

	/// <summary>
	/// The subject fields of a certificate.
	/// </summary>
	internal static SubjectFields Create(X509Certificate certificate)
	{
		return new SubjectFields(certificate.SubjectDN);
	}

	internal void Update(byte[] data, int offset, int count)
	{
		content.Write(data, offset, count);
	}

	internal byte[] Compute(byte[] secondDigest, DateTime signingTime, object timeStamp)
	{
		CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
		Asn1EncodableVector signed = new Asn1EncodableVector();
		signed.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(signingTime))));
		generator.AddSigner(key, chain[0], digestAlgorithm, new Org.BouncyCastle.Asn1.Cms.AttributeTable(signed), null);
		generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(chain)));
		CmsSignedData data = generator.Generate(new CmsProcessableByteArray(content.ToArray()), false);
		return data.GetEncoded();
	}

	internal class SubjectFields
	{
		private readonly X509Name name;

		internal SubjectFields(X509Name name)
		{
			this.name = name;
		}

		/// <summary>
		/// The value of the named field (CN, O, E...), or "" when the subject has none.
		/// </summary>
		internal string Format(string field)
		{
			DerObjectIdentifier oid = field == null ? null : X509Name.DefaultLookup[field.ToLowerInvariant()] as DerObjectIdentifier;
			if (oid == null)
				return "";
			var values = name.GetValueList(oid);
			return values.Count == 0 ? "" : values[0].ToString();
		}
	}
}
