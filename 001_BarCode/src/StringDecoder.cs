/*
 * Transforms strings by XORing each char with a mask built from a 16-byte key read from an
 * embedded resource. Decode forwards to the Decryptor singleton, whose constructor reads the key
 * from the stream named by BuildResourceName.
 */
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using FieldInfo = System.Reflection.FieldInfo;
using Assembly = System.Reflection.Assembly;

internal sealed class StringDecoder
{
	public static string Decode(string text, int seed)
	{
		return Decryptor.Instance.Decrypt(text, seed);
	}

	public static string BuildResourceName()
	{
		char[] chars = "{Hsxo|s~PmAslsh}CsqswEtedsoC|odMo~sg|dDjpCpgelrRin".ToCharArray();
		int index = chars.Length;
		while ((index = index - 1) >= 0)
		{
			chars[index] = (char)(chars[index] ^ 90);
		}
		return new string(chars);
	}

	private sealed class Decryptor
	{
		private static readonly ResourceNameProvider resourceNameProvider;
		public static readonly Decryptor Instance;

		static Decryptor()
		{
			// Must run before Instance is created, because the private constructor invokes this
			// provider.
			resourceNameProvider = new ResourceNameProvider(BuildResourceName);
			Instance = new Decryptor();
		}

		public string Decrypt(string text, int seed)
		{
			char[] chars = text.ToCharArray();
			int index = text.Length;
			while ((index = index - 1) >= 0)
			{
				// seed & 15 picks one of the 16 key bytes, which is ORed with seed into one mask
				// used for every char.
				chars[index] = (char)(chars[index] ^ (key[seed & 15] | seed));
			}
			return new string(chars);
		}

		private byte[] key;

		private Decryptor()
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNameProvider.Invoke());
			if (stream != null)
			{
				key = new byte[16];
				stream.Read(key, 0, key.Length);
			}
		}
	}

	private delegate string ResourceNameProvider();
}
