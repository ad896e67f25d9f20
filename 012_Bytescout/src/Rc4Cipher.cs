/*
 * Implements the RC4 stream cipher: the key permutes a 256-entry state, and each input byte is
 * XORed with the next keystream byte, so one call both encrypts and decrypts. SetKey must come
 * before Apply. Apply keeps the state and both indices between calls, so consecutive calls
 * continue one keystream, while Encrypt starts fresh each time.
 */
using Bytescout.Spreadsheet;

class Rc4Cipher
{
	int[] state;
	int i;
	int j;

	public Rc4Cipher()
	{ }

	public void SetKey(byte[] key)
	{
		int[] s = new int[256];
		for (int i = 0; i < 256; i++)
		{
			s[i] = i;
		}
		int j = 0;
		for (int i = 0; i < 256; i++)
		{
			// An empty key makes i % key.Length divide by zero.
			j = (j + s[i] + key[i % key.Length]) % 256;
			int swap = s[i];
			s[i] = s[j];
			s[j] = swap;
		}
		state = s;
		this.i = 0;
		this.j = 0;
	}

	public byte[] Apply(byte[] inp)
	{
		if (state == null)
		{
			throw new SpreadsheetProtectionException(StringDecoder.Decode(
				XorHelper.XorString("Encryption key isn't set", 60458), 62646));
		}
		int[] s = state;
		byte[] result = new byte[inp.Length];
		for (int k = 0; k < inp.Length; k++)
		{
			i = (i + 1) % 256;
			j = (j + s[i]) % 256;
			int swap = s[i];
			s[i] = s[j];
			s[j] = swap;
			byte key = (byte)s[(s[i] + s[j]) % 256];
			result[k] = (byte)(inp[k] ^ key);
		}
		return result;
	}

	public static byte[] Encrypt(byte[] key, byte[] inp)
	{
		int[] s = new int[256];
		for (int i = 0; i < 256; i++)
		{
			s[i] = i;
		}
		int j = 0;
		for (int i = 0; i < 256; i++)
		{
			j = (j + s[i] + key[i % key.Length]) % 256;
			int swap = s[i];
			s[i] = s[j];
			s[j] = swap;
		}

		int i1 = 0, j1 = 0;
		byte[] result = new byte[inp.Length];
		for (int i = 0; i < inp.Length; i++)
		{
			i1 = (i1 + 1) % 256;
			j1 = (j1 + s[i1]) % 256;
			int swap = s[i1];
			s[i1] = s[j1];
			s[j1] = swap;
			byte k = (byte)s[(s[i1] + s[j1]) % 256];
			result[i] = (byte)(inp[i] ^ k);
		}
		return result;
	}
}
