/*
 * Holds a hash choice, a cipher and private copies of a key and an IV, and builds per-call
 * encryptors or decryptors. Each call hashes the stored key together with a caller-supplied block
 * key, passes that hash through bms.aacp, and hands the result with the stored IV to the cipher.
 */
using System.Security.Cryptography;

internal class KeyedTransformFactory:EncryptionParameters {private HashSettings hashSettings;
 private SymmetricAlgorithm cipher;
 private byte[] iv;
 private byte[] key;
 public byte[] Key {get {return (byte[])key.Clone();}}
 public byte[] IV {get {return (byte[])iv.Clone();}}
 public KeyedTransformFactory(HashSettings hashSettings,CipherSettings cipherSettings,byte[] key,byte[] iv)
 {
this.hashSettings=hashSettings;
cipher=cipherSettings.CreateCipher();
this.iv=(byte[])iv.Clone();
this.key=(byte[])key.Clone();}

 public int BlockSizeBytes {get {return cipher.BlockSize/8; }}
 public HashAlgorithm CreateHashAlgorithm()
 {
return hashSettings.CreateHash();}

 public ICryptoTransform CreateTransform(byte[] blockKey,bool encrypt)
 {
using(HashAlgorithm hash=CreateHashAlgorithm ())
{
 // The stored key is fed to the hash before the block key, so the result depends on both inputs;
 // BlockSizeBytes converts the cipher's bit count, for example 128 to 16.
 hash.TransformBlock(key,0,key.Length,null,0);
 hash.TransformFinalBlock(blockKey,0,blockKey.Length);
 byte[] derived=bms.aacp(hash.Hash,BlockSizeBytes);
 if(encrypt)
 {return cipher.CreateEncryptor(iv,derived); }
 return cipher.CreateDecryptor(iv,derived); }
}
 }
