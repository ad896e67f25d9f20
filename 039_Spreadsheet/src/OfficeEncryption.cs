/*
 * Decrypts and encrypts password-protected package data in two schemes, chosen by info.IsAgile.
 * The standard path derives a key with a fixed 50000-round hash chain, checks the password against
 * an encrypted verifier and its hash, then AES-CBC decrypts the whole package in one pass. The
 * agile path hashes for a spin count taken from the key data and uses three block keys to derive
 * separate keys for the verifier input, the verifier hash and the wrapped secret key. It then
 * decrypts the package in 4096-byte segments, each with its own IV. Both decrypt paths trim output
 * to the size stored in the package, and both encrypt paths zero-pad input to 16 bytes and prefix
 * an 8-byte length.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Bytescout.MSCompoundFile;
using Bytescout.Spreadsheet;
using System.IO;

internal class  OfficeEncryption
{
	/// <summary>
	/// These arrays are passed as block keys to DeriveAgileKey, so one password hash yields
	/// distinct keys for the verifier input, the verifier hash and the wrapped secret key; the
	/// encrypt and decrypt sides must use the same array for each role.
	/// </summary>
	private static readonly byte[] VerifierInputBlockKey = new byte[] { 254, 167, 210, 118, 59, 75, 158, 121 };
	
	private static readonly byte[] VerifierHashBlockKey = new byte[] { 215, 170, 15, 109, 48, 97, 52, 78 };
	
	private static readonly byte[] EncryptedKeyBlockKey = new byte[] { 20, 110, 11, 231, 171, 172, 208, 214 };
	
	/// <summary>
	/// Rejects info whose flag bit sixteen is set before anything else and routes agile info to
	/// DecryptAgilePackage. Otherwise it verifies the password before decrypting, so a wrong
	/// password throws InvalidPasswordException rather than returning garbage.
	/// </summary>
	internal static byte[] DecryptStandardPackage(string password, AgileEncryptionInfo2 info, EncryptedPackage2 package)
	{
		if ( info.Flags.BitSixteenSet )
			throw new  SpreadsheetProtectionException( StringTable3.GetString( "", 60625 ) ) ;
		
		if ( info.IsAgile )
		{
			byte[] agileResult = DecryptAgilePackage( password , info , package );
			
			return  agileResult ;
		}
		
		 HashAlgorithmID hashAlgorithm = info.PasswordKeyEncryptorInfo.atcv;
		
		 int  keyBits = ( int ) info.PasswordKeyEncryptorInfo.atcx;
		
		 byte[] salt = info.KeyDataSettings.atdd;
		
		 byte[] encryptedVerifier = info.KeyDataSettings.atde;
		
		 int  saltSize = ( int ) info.KeyDataSettings.atdf;
		
		 byte[] encryptedVerifierHash = info.KeyDataSettings.atdg;
		
		 byte[] key = DeriveStandardKey( password , salt , keyBits , saltSize , hashAlgorithm );
		
		if ( key == null )
			return null ;
		
		if ( !VerifyStandardPassword( key , keyBits , encryptedVerifier , encryptedVerifierHash , hashAlgorithm ) )
			throw new  InvalidPasswordException( StringTable3.GetString( "", 62728 ) ) ;
		
		 // The whole payload is decrypted as one CBC stream with no padding removed, so any
		 // trailing fill bytes remain until the trim below.
		 byte[] decrypted = DecryptAes( package.atdk , keyBits , key );
		
		 byte[] result = decrypted;
		
		 long  packageSize = ( long ) package.atdj;
		
		// The ciphertext is block-aligned and can be longer than the stored size atdj. For
		// example, a 100-byte package is stored as 112 ciphertext bytes, decrypts to 112 and is
		// cut back to 100 here; a shorter result is returned as is.
		if ( decrypted . Length > packageSize )
		{
			result = new byte[ packageSize ];
			System.Array.Copy( (Array) decrypted , (Array) result , result.  Length ) ;
		}
		
		return  result ;
	}
	
	/// <summary>
	/// Builds fresh standard-scheme info for the password: AES-128 with SHA-1, a new salt, and a
	/// verifier encrypted under the derived key. The package is laid out as an 8-byte plaintext
	/// length followed by ciphertext, and the ref info is replaced rather than read.
	/// </summary>
	internal static void EncryptPackage(byte[] data, string password, ref AgileEncryptionInfo2 info, out EncryptedPackage2 package)
	{
		 EncryptionVerifier verifier = new EncryptionVerifier( ProtectionKind.RsaAes );
		
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		verifier.atdc = ( uint ) 16;
		
		// The salt is HashUtility.ahod applied to a freshly generated Rijndael IV; its actual
		// length, not a constant, goes into atdf and into key derivation.
		byte[] salt = HashUtility.ahod( rijndael . IV );
		
		verifier.atdd = salt;
		
		verifier.atdf = ( uint ) salt.  Length;
		
		 // This must follow the salt assignment because it reads verifier.atdd;
		 // DecryptStandardPackage later reads the same salt and the 128-bit size back from the
		 // info.
		 byte[] key = DeriveStandardKey( password , verifier.atdd , 128 , ( int ) verifier.atdf , HashAlgorithmID.SHA1 );
		
		CreateStandardVerifier( 128 , key , verifier , HashAlgorithmID.SHA1 );
		
		 int  dataLength = data.  Length;
		
		 // AES runs with no padding, so input is zero-filled up to a multiple of 16; for example,
		 // 100 bytes gains 12 zero bytes to make 112. The original length is kept in dataLength so
		 // readers can drop the fill.
		 int remainder = data.  Length % 16;
		
		if ( remainder != 0 )
		{
			byte[] padded = new byte[ data.Length + 16 - remainder ] ;
			
			System.Array.Copy( (Array) data , (Array) padded , data.  Length ) ;
			
			data = padded;
		}
		
		 byte[] encrypted = EncryptAes( data , 128 , key );
		
		 byte[] packageData = new byte[ encrypted.  Length + 8 ] ;
		
		// The first 8 bytes hold the unpadded length as a long in BitConverter's byte order, and
		// the ciphertext follows at offset 8.
		System.Array.Copy( (Array) System.BitConverter.GetBytes( (long) dataLength ) , (Array) packageData , 8 ) ;
		
		System.Array.Copy( (Array) encrypted , 0 , (Array) packageData , 8 , encrypted.  Length ) ;
		
		package = new EncryptedPackage2( packageData ) ;
		
		 // The header records the same AES-128, SHA-1 and 128-bit settings used above, so
		 // decryption derives an identical key from it.
		 EncryptionHeader header = new EncryptionHeader( StringTable3.GetString( "", 59292 ) );
		
		header.atct = new PackedFlags( 36u ) ;
		
		 header.atcu = AlgorithmID.AES128;
		
		header.atcv = HashAlgorithmID.SHA1;
		
		 header.atcx = 128u;
		
		 header.atcy = ProtectionKind.RsaAes;
		
		info = new AgileEncryptionInfo2( new UShortPair( 4 , 2 ) , header.atct , header , verifier ) ;
	}
	
	/// <summary>
	/// Encrypts new data under the existing info's salt, spin count and algorithms. It rewrites the
	/// verifier and wrapped-key fields through GenerateAgileVerifier, then lays out the package
	/// with the same padding and 8-byte length prefix as EncryptPackage.
	/// </summary>
	internal static void ReencryptPackage(byte[] data, string password, ref AgileEncryptionInfo2 info, out EncryptedPackage2 package)
	{
		 EncryptionVerifier verifier = info.KeyDataSettings;
		
		 HashAlgorithmID hashAlgorithm = info.PasswordKeyEncryptorInfo.atcv;
		
		 int  keyBits = ( int ) info.PasswordKeyEncryptorInfo.atcx;
		
		byte[] key = ExpandHash( password , verifier.atdd , verifier.atdi , hashAlgorithm ) ;
		
		// With a null block key, DeriveIv returns the salt array itself, so the verifier IV is
		// exactly the stored salt.
		byte[] iv = DeriveIv( hashAlgorithm , info.PasswordKeyEncryptorInfo.atcu , verifier.atdd , null , 0 );
		
		GenerateAgileVerifier( key , iv , info ) ;
		
		 int  dataLength = data.  Length;
		
		 int remainder = data.  Length % 16;
		
		if ( remainder != 0 )
		{
			byte[] padded = new byte[ data.Length + 16 - remainder ] ;
			
			System.Array.Copy( (Array) data , (Array) padded , data.  Length ) ;
			
			data = padded;
		}
		
		 byte[] encrypted = EncryptAes( data , keyBits , key );
		
		 byte[] packageData = new byte[ encrypted.  Length + 8 ] ;
		
		System.Array.Copy( (Array) System.BitConverter.GetBytes( (long) dataLength ) , (Array) packageData , 8 ) ;
		
		System.Array.Copy( (Array) encrypted , 0 , (Array) packageData , 8 , encrypted.  Length ) ;
		
		package = new EncryptedPackage2( packageData ) ;
	}
	
	/// <summary>
	/// Hashes the salt with the password, runs 50000 rounds of ahnu (each fed the round number and
	/// the previous hash), finishes with ahnr passing 0, then expands the result through
	/// DeriveKeyFromHash. It keeps the first keyBits/8 bytes; for example, 128 bits keeps 16 bytes.
	/// </summary>
	private static byte[] DeriveStandardKey(string password, byte[] salt, int keyBits, int saltSize, HashAlgorithmID hashAlgorithm)
	{
		byte[] hash = HashUtility.ahns( salt , password , hashAlgorithm );
		
		for ( int  iteration = 0 ; iteration < 50000 ; iteration++ )
		{
			hash = HashUtility.ahnu( iteration , hash , hashAlgorithm );
		}
		
		hash = HashUtility.ahnr( hash , 0 , hashAlgorithm );
		
		byte[] derived = DeriveKeyFromHash( hash , keyBits , saltSize , hashAlgorithm );
		
		byte[] key = new byte[ keyBits / 8 ] ;
		
		System.Array.Copy( (Array) derived , (Array) key , key.  Length ) ;
		
		return  key ;
	}
	
	/// <summary>
	/// Uses the same salted hash and iteration chain as DeriveStandardKey, but the round count
	/// comes from spinCount and the raw final hash is returned. A spinCount of zero returns the
	/// initial salted hash.
	/// </summary>
	internal static byte[] ExpandHash(string password, byte[] salt, uint spinCount, HashAlgorithmID hashAlgorithm)
	{
		byte[] hash = HashUtility.ahns( salt , password , hashAlgorithm );
		
		for ( int  iteration = 0 ; iteration < ( long ) spinCount ; iteration++ )
		{
			hash = HashUtility.ahnu( iteration , hash , hashAlgorithm );
		}
		
		return  hash;
	}
	
	/// <summary>
	/// Uses a freshly generated 16-byte Rijndael IV as the verifier input and stores it encrypted
	/// in atde. Its hash is zero-filled or cut to 32 bytes so it stays block-aligned for unpadded
	/// AES, then stored encrypted in atdg.
	/// </summary>
	private static void CreateStandardVerifier(int keyBits, byte[] key, EncryptionVerifier verifier, HashAlgorithmID hashAlgorithm)
	{
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		byte[] verifierInput = rijndael . IV;
		
		verifier.atde = EncryptAes( verifierInput , keyBits , key ) ;
		
		byte[] verifierHash = HashUtility.ahnt( verifierInput , hashAlgorithm );
		
		byte[] paddedHash = new byte[ 32 ] ;
		
		System.Array.Copy( (Array) verifierHash , (Array) paddedHash , System.Math.Min( verifierHash.Length , paddedHash.Length ) ) ;
		
		verifier.atdg = EncryptAes( paddedHash , keyBits , key ) ;
	}
	
	/// <summary>
	/// Decrypts the verifier, keeps its first 16 bytes, rehashes them and compares the result
	/// against the decrypted stored hash over the hash length only, so zero fill after a 20-byte
	/// SHA-1 hash is ignored. Returns false at the first differing byte.
	/// </summary>
	private static bool VerifyStandardPassword(byte[] key, int keyBits, byte[] encryptedVerifier, byte[] encryptedVerifierHash, HashAlgorithmID hashAlgorithm)
	{
		byte[] decryptedVerifier = DecryptAes( encryptedVerifier , keyBits , key );
		
		byte[] verifier = new byte[ 16 ] ;
		
		System.Array.Copy( (Array) decryptedVerifier , (Array) verifier , verifier.  Length ) ;
		
		byte[] decryptedHash = DecryptAes( encryptedVerifierHash , keyBits , key );
		
		 byte[] expectedHash = HashUtility.ahnt( verifier , hashAlgorithm );
		
		for ( int  index = 0 ; index < expectedHash.  Length ; index++ )
		{
			if ( !( decryptedHash [ index ] == expectedHash [ index ] ) )
				return false ;
		}
		
		return  true ;
	}
	
	/// <summary>
	/// Fills a 64-byte buffer with the hash bytes XORed with 0x36 (with 0x36 beyond the hash) and
	/// hashes it. When a second hash is needed, it repeats with 0x5c and returns both hashes
	/// joined, for example 40 bytes for SHA-1; callers take their key from the front.
	/// </summary>
	private static byte[] DeriveKeyFromHash(byte[] hash, int keyBits, int saltSize, HashAlgorithmID hashAlgorithm)
	{
		byte[] buffer = new byte[ 64 ] ;
		
		for ( int index = 0 ; index < buffer.  Length ; index++ )
		{
			buffer[ index ] = (byte)( ( index < hash.Length ? 0x36 ^ hash[ index ]: 0x36 ) );
		}
		
		byte[] firstHash = HashUtility.ahnt( buffer , hashAlgorithm );
		
		// The second hash is skipped only when saltSize exceeds the key byte count: saltSize 16
		// with 128 bits gives 16 > 16, which is false, so both hashes are built.
		if ( saltSize > keyBits / 8 )
			return  firstHash ;
		
		for ( int index = 0 ; index < buffer.  Length ; index++ )
		{
			buffer[ index ] = (byte)( ( index < hash.Length ? 0x5c ^ hash[ index ]: 0x5c ) );
		}
		
		byte[] secondHash = HashUtility.ahnt( buffer , hashAlgorithm );
		
		byte[] result = new byte[ firstHash.Length + secondHash.Length ] ;
		
		System.Array.Copy( (Array) firstHash , 0 , (Array) result , 0 , firstHash.  Length ) ;
		
		System.Array.Copy( (Array) secondHash , 0 , (Array) result , firstHash.  Length , secondHash.  Length ) ;
		
		return  result ;
	}
	
	/// <summary>
	/// Decrypts in CBC mode with no padding and a null IV argument, reading through a CryptoStream
	/// into a buffer the same size as the input.
	/// </summary>
	internal static byte[] DecryptAes(byte[] data, int keyBits, byte[] key)
	{
		byte[] result = null;
		
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		rijndael.Mode = CipherMode.CBC;
		
		rijndael.Padding = PaddingMode.None;
		
		rijndael.KeySize = keyBits;
		
		 ICryptoTransform decryptor = rijndael.CreateDecryptor( key , null );
		
		using ( MemoryStream input = new MemoryStream( data ) )
		{
			using ( CryptoStream cryptoStream = new CryptoStream( (Stream) input , decryptor , CryptoStreamMode.Read ) )
			{
				result = new byte[ data.  Length ];
				
				 int  bytesRead = cryptoStream.Read( result , 0 , result.  Length );
				
				return  result ;
			}
		}
	}
	
	/// <summary>
	/// Uses CBC with no padding, so data must already be a multiple of 16 bytes, as every caller
	/// here arranges. FlushFinalBlock has to run before ToArray or the last block is not written to
	/// the output.
	/// </summary>
	private static byte[] EncryptAes(byte[] data, int keyBits, byte[] key)
	{
		byte[] result = null;
		
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		rijndael.Mode = CipherMode.CBC;
		
		rijndael.Padding = PaddingMode.None;
		
		rijndael.KeySize = keyBits;
		
		 ICryptoTransform encryptor = rijndael.CreateEncryptor( key , null );
		
		using ( MemoryStream output = new MemoryStream() )
		{
			using ( CryptoStream cryptoStream = new CryptoStream( (Stream) output , encryptor , CryptoStreamMode.Write ) )
			{
				cryptoStream.Write( data , 0 , data.  Length ) ;
				
				cryptoStream.FlushFinalBlock();
				
				result = output.ToArray();
				
				return  result ;
			}
		}
	}
	
	/// <summary>
	/// Derives the password hash with spin count atdi, uses the salt as the IV and checks the
	/// password. It then unwraps the stored secret key aflj with the key derived from
	/// EncryptedKeyBlockKey, decrypts the package segments with it and trims to the stored size as
	/// the standard path does.
	/// </summary>
	internal static byte[] DecryptAgilePackage(string password, AgileEncryptionInfo2 info, EncryptedPackage2 package)
	{
		if ( info.Flags.BitSixteenSet )
			throw new  SpreadsheetProtectionException( StringTable3.GetString( "", 60286 ) ) ;
		
		 AlgorithmID algorithm = info.PasswordKeyEncryptorInfo.atcu;
		
		 HashAlgorithmID hashAlgorithm = info.PasswordKeyEncryptorInfo.atcv;
		
		 int  keyBits = ( int ) info.PasswordKeyEncryptorInfo.atcx;
		
		 EncryptionVerifier keyData = info.KeyDataSettings;
		
		 byte[] passwordHash = ExpandHash( password , keyData.atdd , keyData.atdi , hashAlgorithm );
		
		 byte[] iv = DeriveIv( hashAlgorithm , algorithm , keyData.atdd , null , 0 );
		
		if ( !VerifyAgilePassword( passwordHash , iv , info ) )
			throw new  InvalidPasswordException( StringTable3.GetString( "", 63576 ) ) ;
		
		 // The cipher mode comes from afkp in the info rather than being fixed to CBC, and no
		 // padding is stripped from the unwrapped key.
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		rijndael.Mode = info.PasswordKeyEncryptorInfo.afkp;
		
		rijndael.Padding = PaddingMode.None;
		
		 ICryptoTransform decryptor = rijndael.CreateDecryptor( DeriveAgileKey( passwordHash , EncryptedKeyBlockKey , hashAlgorithm , algorithm , 0 ) , iv );
		
		 byte[] decryptedKey = decryptor.TransformFinalBlock( keyData.aflj , 0 , keyData.aflj.  Length );
		
		 // The unwrapped key can carry bytes beyond the key size; a 256-bit key keeps only the
		 // first 32 bytes.
		 byte[] secretKey = new byte[ keyBits / 8 ] ;
		
		System.Array.Copy( (Array) decryptedKey , (Array) secretKey , secretKey.  Length ) ;
		
		 byte[] decrypted = DecryptSegments( package.atdk , info , keyBits , secretKey );
		
		 byte[] result = decrypted;
		
		 long  packageSize = ( long ) package.atdj;
		
		if ( decrypted . Length > packageSize )
		{
			result = new byte[ packageSize ];
			System.Array.Copy( (Array) decrypted , (Array) result , result.  Length ) ;
		}
		
		return  result ;
	}
	
	/// <summary>
	/// Decrypts atde with the verifier-input key, keeps as many bytes as the salt holds and hashes
	/// them. It then decrypts atdg with the verifier-hash key and compares the two byte by byte;
	/// any mismatch means a wrong password.
	/// </summary>
	internal static bool VerifyAgilePassword(byte[] passwordHash, byte[] iv, AgileEncryptionInfo2 info)
	{
		 EncryptionVerifier keyData = info.KeyDataSettings;
		
		 AlgorithmID algorithm = info.PasswordKeyEncryptorInfo.atcu;
		
		 HashAlgorithmID hashAlgorithm = info.PasswordKeyEncryptorInfo.atcv;
		
		 RijndaelManaged rijndael = new RijndaelManaged();
		
		rijndael.Mode = info.PasswordKeyEncryptorInfo.afkp;
		
		rijndael.Padding = PaddingMode.None;
		
		 ICryptoTransform decryptor = rijndael.CreateDecryptor( DeriveAgileKey( passwordHash , VerifierInputBlockKey , hashAlgorithm , algorithm , 0 ) , iv ) ;
		
		 byte[] decryptedInput = decryptor.TransformFinalBlock( keyData.atde , 0 , keyData.atde.  Length );
		
		 byte[] verifierInput = new byte[ keyData.atdd.Length ] ;
		
		System.Array.Copy( (Array) decryptedInput , (Array) verifierInput , verifierInput.  Length ) ;
		
		 byte[] expectedHash = HashUtility.ahnt( verifierInput , hashAlgorithm );
		
		decryptor = rijndael.CreateDecryptor( DeriveAgileKey( passwordHash , VerifierHashBlockKey , hashAlgorithm , algorithm , 0 ) , iv ) ;
		
		 byte[] decryptedHash = decryptor.TransformFinalBlock( keyData.atdg , 0 , keyData.atdg.  Length );
		
		 byte[] actualHash = new byte[ expectedHash.Length ] ;
		
		// The decrypted hash is cut or zero-filled to the fresh hash's length, so block fill after
		// the hash is ignored: a 20-byte SHA-1 hash decrypted from 32 bytes is compared on its
		// first 20 only.
		System.Array.Copy( (Array) decryptedHash , (Array) actualHash , System.Math.Min( decryptedHash.Length , actualHash.Length ) ) ;
		
		for ( int  index = 0 ; index < System.Math.Min( decryptedHash.Length , actualHash.Length ) ; index++ )
		{
			if ( !( expectedHash[ index ] == actualHash[ index ] ) )
				return false ;
		}
		
		return  true ;
	}
	
	/// <summary>
	/// Creates a random verifier input of atdc bytes and a random secret key of atcx/8 bytes. It
	/// stores the encrypted verifier, its encrypted hash and the encrypted key in atde, atdg and
	/// aflj, each encrypted with its own block-key-derived key and the given IV.
	/// </summary>
	internal static void GenerateAgileVerifier(byte[] passwordHash, byte[] iv, AgileEncryptionInfo2 info)
	{
	    EncryptionVerifier keyData = info.KeyDataSettings;
	    AlgorithmID algorithm = info.PasswordKeyEncryptorInfo.atcu;
	    HashAlgorithmID hashAlgorithm = info.PasswordKeyEncryptorInfo.atcv;
	    byte[] verifierInput = new byte[(int) keyData.atdc];
	    RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
	    rng.GetBytes(verifierInput);
	    RijndaelManaged rijndaelManaged = new RijndaelManaged();
	    rijndaelManaged.Mode = info.PasswordKeyEncryptorInfo.afkp;
	    rijndaelManaged.Padding = PaddingMode.None;
	    ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor(DeriveAgileKey(passwordHash, VerifierInputBlockKey, hashAlgorithm, algorithm, 0), iv);
	    
	    byte[] encryptedVerifier = cryptoTransform.TransformFinalBlock(verifierInput, 0, verifierInput.Length);
	    byte[] verifierHash = HashUtility.ahnt(verifierInput, hashAlgorithm);
	    cryptoTransform = rijndaelManaged.CreateEncryptor(DeriveAgileKey(passwordHash, VerifierHashBlockKey, hashAlgorithm, algorithm, 0), iv);
	    
	    byte[] encryptedVerifierHash = cryptoTransform.TransformFinalBlock(verifierHash, 0, verifierHash.Length);
	    byte[] secretKey = new byte[(int) (info.PasswordKeyEncryptorInfo.atcx / 8u)];
	    rng.GetBytes(secretKey);
	    cryptoTransform = rijndaelManaged.CreateEncryptor(DeriveAgileKey(passwordHash, EncryptedKeyBlockKey, hashAlgorithm, algorithm, 0), iv);
	    
	    byte[] encryptedKey = cryptoTransform.TransformFinalBlock(secretKey, 0, secretKey.Length);
	    keyData.atde = encryptedVerifier;
	    keyData.atdg = encryptedVerifierHash;
	    keyData.aflj = encryptedKey;
	}
	
	/// <summary>
	/// Decrypts data in 4096-byte segments, each with an IV derived from the salt afkq and the
	/// segment number and sized by atcw; offset 8192, for example, is segment 2. The last segment
	/// takes whatever remains, so a 10000-byte input splits into 4096, 4096 and 1808.
	/// </summary>
	internal static byte[] DecryptSegments(byte[] data, AgileEncryptionInfo2 info, int keyBits, byte[] key)
	{
		byte[] result = new byte[ data.  Length ] ;
		
		RijndaelManaged rijndael = new RijndaelManaged();
		
		rijndael.Mode = info.PasswordKeyEncryptorInfo.afkp;
		
		rijndael.Padding = PaddingMode.None;
		
		rijndael.KeySize = keyBits;
		
		byte[] blockIndex = new byte[ 4 ];
		
		for ( int  offset = 0 ; offset < data.  Length ; offset += 4096 )
		{
			byte[] segment;
			
			if ( offset + 4096 < data.  Length )
				segment = new byte[ 4096 ];
			else
				segment = new byte[ data.  Length - offset ] ;
			
			// The segment number is written into blockIndex in BitConverter's byte order,
			// overwriting the previous segment's value each round.
			System.BitConverter.GetBytes( offset / 4096 ).CopyTo( (Array) blockIndex , 0 ) ;
			
			byte[] segmentIv = DeriveIv( info.PasswordKeyEncryptorInfo.atcv , info.PasswordKeyEncryptorInfo.atcu , info.PasswordKeyEncryptorInfo.afkq , blockIndex , info.PasswordKeyEncryptorInfo.atcw );
			
			ICryptoTransform decryptor = rijndael.CreateDecryptor( key , segmentIv );
			
			segment = decryptor.TransformFinalBlock( data , offset , segment.  Length );
			
			System.Array.Copy( (Array) segment , 0 , (Array) result , offset , segment.  Length ) ;
		}
		
		return  result ;
	}
	
	/// <summary>
	/// Combines the password hash with a block key through ahnq and fits the result to the key
	/// size; a length of 0 means the algorithm's key size is used.
	/// </summary>
	private static byte[] DeriveAgileKey(byte[] passwordHash, byte[] blockKey, HashAlgorithmID hashAlgorithm, AlgorithmID algorithm, int length)
	{
		byte[] hash = HashUtility.ahnq( passwordHash , blockKey , hashAlgorithm );
		
		return  FitToKeyLength ( algorithm , hash , length ) ;
	}
	
	/// <summary>
	/// A null block key returns the salt array unchanged and ignores length. Otherwise the salt and
	/// block key are combined as in DeriveAgileKey and fitted to length, or to the key size when
	/// length is 0.
	/// </summary>
	private static byte[] DeriveIv(HashAlgorithmID hashAlgorithm, AlgorithmID algorithm, byte[] salt, byte[] blockKey, int length)
	{
		if ( blockKey == null )
		    return  salt;
		
		byte[] hash = HashUtility.ahnq( salt , blockKey , hashAlgorithm );
		
		return  FitToKeyLength ( algorithm , hash , length ) ;
	}
	
	/// <summary>
	/// Truncates or extends value to the target size, filling any added bytes with 54; for example,
	/// a 20-byte hash fitted for AES-256 becomes 32 bytes ending in twelve 54s.
	/// </summary>
	private static byte[] FitToKeyLength(AlgorithmID algorithm, byte[] value, int length)
	{
		byte[] result;
		
		if ( length == 0 )
			result = new byte[ GetKeyLength( algorithm ) ];
		else
			result = new byte[ length ] ;
		
		System.Array.Copy( (Array) value , (Array) result , System.Math.Min( result.  Length , value.  Length ) ) ;
		
		for ( int  index = value . Length ; index < result.  Length ; index++ )
		{
			result[ index ] = (byte)( 54 );
		}
		
		return  result ;
	}
	
	/// <summary>
	/// Returns the key size in bytes for the three AES IDs and throws
	/// SpreadsheetProtectionException for any other algorithm.
	/// </summary>
	private static int GetKeyLength(AlgorithmID algorithm)
	{
		switch( algorithm )
		{
			case AlgorithmID.AES128:
			return 16;
			
			case AlgorithmID.AES192:
			return 24;
			
			case AlgorithmID.AES256:
			return 32;
		}
		
		throw new  SpreadsheetProtectionException( StringTable3.GetString( "", 59328 ) ) ;
	}
}
