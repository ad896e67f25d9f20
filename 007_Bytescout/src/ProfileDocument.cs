using System.Collections;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

internal class ProfileDocument
{
	/// <summary>
	/// Path of the store file
	/// </summary>
	private string _path;

	/// <summary>
	/// Password of the store file
	/// </summary>
	private string _password;

	private AsymmetricKeyParameter _profile;

	private X509Certificate[] _tables;

	public AsymmetricKeyParameter Profile
	{
		get { return _profile; }
	}

	public X509Certificate[] Tables
	{
		get { return _tables; }
	}

	public ProfileDocument(string path, string password)
	{
		_path = path;
		_password = password;
		load();
	}

	/// <summary>
	/// Read the first key entry and its records from the store file
	/// </summary>
	private void load()
	{
		var parser = new Pkcs12Store(new FileStream(_path, FileMode.Open, FileAccess.Read), _password.ToCharArray());
		IEnumerator names = parser.Aliases.GetEnumerator();
		string name = null;
		while (names.MoveNext())
		{
			name = (string)names.Current;
			if (parser.IsKeyEntry(name))
				break;
		}

		_profile = parser.GetKey(name).Key;
		X509CertificateEntry[] records = parser.GetCertificateChain(name);
		_tables = new X509Certificate[records.Length];
		for (int i = 0; i < records.Length; i++)
		{
			_tables[i] = records[i].Certificate;
		}
	}
}
