using ProfileParser = Org.BouncyCastle.Pkcs.Pkcs12Store;
using ProfileRecord = Org.BouncyCastle.Pkcs.X509CertificateEntry;
using ProfileSource = Org.BouncyCastle.Crypto.AsymmetricKeyParameter;
using ProfileTable = Org.BouncyCastle.X509.X509Certificate;
using System.Collections;
using System.IO;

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

	private ProfileSource _profile;

	private ProfileTable[] _tables;

	public ProfileSource Profile
	{
		get { return _profile; }
	}

	public ProfileTable[] Tables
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
		var parser = new ProfileParser(new FileStream(_path, FileMode.Open, FileAccess.Read), _password.ToCharArray());
		IEnumerator names = parser.Aliases.GetEnumerator();
		string name = null;
		while (names.MoveNext())
		{
			name = (string)names.Current;
			if (parser.IsKeyEntry(name))
				break;
		}

		_profile = parser.GetKey(name).Key;
		ProfileRecord[] records = parser.GetCertificateChain(name);
		_tables = new ProfileTable[records.Length];
		for (int i = 0; i < records.Length; i++)
		{
			_tables[i] = records[i].Certificate;
		}
	}
}
