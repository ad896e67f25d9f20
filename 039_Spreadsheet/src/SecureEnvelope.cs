/*
 * Seals data under a password and checks a password before unsealing it. Seal derives a key, makes
 * random IV bytes and encrypts them, computes a tag from them, and then encrypts the payload. Each
 * step uses a transform built from the same derived key but a different fixed block key. TryUnseal
 * recomputes the tag from the stored IV and decrypts only if it matches. The two-argument
 * constructor loads these three values and ExportTo writes them back, so Seal or that constructor
 * must run before TryUnseal or ExportTo.
 */
using System.Security.Cryptography;

internal class SecureEnvelope {
 /// <summary>
 /// Each role (checksum, key, payload) has its own fixed block key, so the three transforms built
 /// from one derived key all differ.
 /// </summary>
 private static readonly byte[] checksumBlockKey = {
 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };

 private static readonly byte[] keyBlockKey = {
 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };

 private static readonly byte[] payloadBlockKey = {
 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };

 private byte[] iv;
 private byte[] tag;
 private byte[] payload;
 private PasswordKeyDerivation settings;
 internal byte[] Iv {get{ return(byte[])iv;}}
 internal byte[] Tag {get{ return(byte[])tag;}}
 internal byte[] Payload {get{ return(byte[])payload;}}
 internal PasswordKeyDerivation Settings {get{ return settings;}}
 public SecureEnvelope(KeyDerivationSettings keySettings)
 {
settings=new PasswordKeyDerivation(keySettings);}

 public SecureEnvelope(KeyDerivationSettings keySettings,EncryptedKeyEncryptor keyInfo)
 {
settings=new PasswordKeyDerivation(keySettings,keyInfo);
// Cloning means later changes to keyInfo's arrays do not alter this envelope.
iv=(byte[])keyInfo.EncryptedVerifierHashInput.Clone();
tag=(byte[])keyInfo.EncryptedVerifierHashValue.Clone();
payload=(byte[])keyInfo.EncryptedKeyValue.Clone();}

 public static byte[] CreateIv(PasswordKeyDerivation derivation,string password)
 {
DiagnosticLog.PushScope(StringTable3.GetString("",58289));
// The length comes from bms.aaco of the salt length and the key length in bytes; the random bytes
// are then encrypted in place.
byte[] result=new byte[bms.aaco(derivation.SaltValue.Length,derivation.KeyLengthBytes)];
using(RandomNumberGenerator rng=RandomNumberGenerator.Create())
{
 rng.GetBytes(result);}

DiagnosticLog.LogBytes(StringTable3.GetString("",60201),result);
using(ICryptoTransform transform=bms.aact(derivation,keyBlockKey))
{
 bms.aacw(transform,result,0,result.Length);
 DiagnosticLog.LogBytes(StringTable3.GetString("",59720),result);}

DiagnosticLog.PopScope();
return result;}

 public static byte[] ComputeTag(PasswordKeyDerivation derivation,byte[] data)
 {
DiagnosticLog.PushScope(StringTable3.GetString("",60577));
// The input is copied so that the in-place decryption does not change the caller's array, such as
// the stored iv.
byte[] buffer=(byte[])data.Clone();
using(ICryptoTransform decryptor=bms.aacv(derivation,checksumBlockKey))
{
 DiagnosticLog.LogBytes(StringTable3.GetString("",61757),buffer);
 bms.aacw(decryptor,buffer,0,buffer.Length);
 DiagnosticLog.LogBytes(StringTable3.GetString("",59300),buffer);}

byte[] result;
int hashLength;
using(HashAlgorithm hash=derivation.CreateHashAlgorithm())
{
 // HashSize is in bits, so 512 gives 64 bytes; any bytes of result beyond the hash stay zero
 // before encryption.
 hashLength=hash.HashSize/8;
 result=new byte[bms.aaco(hashLength,derivation.KeyLengthBytes)];
 hash.TransformFinalBlock(buffer,0,buffer.Length);
 System.Buffer.BlockCopy(hash.Hash,0,result,0,hashLength);}

using(ICryptoTransform encryptor=bms.aact(derivation,keyBlockKey))
{
 DiagnosticLog.LogBytes(StringTable3.GetString("",59932),result);
 bms.aacw(encryptor,result,0,result.Length);
 DiagnosticLog.LogBytes(StringTable3.GetString("",63501),result);}

DiagnosticLog.PopScope();
return result;}

 public void Seal(string password,byte[] data)
 {
DiagnosticLog.PushScope(StringTable3.GetString("",60023));
// The key must be derived first, because CreateIv and ComputeTag build their transforms from
// settings.
settings.DeriveKey(password);
iv=CreateIv(settings,password);
// The tag is computed from the encrypted IV, so TryUnseal can recompute it from the stored IV
// alone.
tag=ComputeTag(settings,iv);
byte[] buffer=(byte[])data.Clone();
using(ICryptoTransform encryptor=bms.aact(settings,payloadBlockKey))
{
 DiagnosticLog.LogBytes(StringTable3.GetString("",59530),buffer);
 bms.aacw(encryptor,buffer,0,buffer.Length);
 DiagnosticLog.LogBytes(StringTable3.GetString("",61525),buffer);}

payload=buffer;
DiagnosticLog.PopScope();}

 public bool TryUnseal(string password,out byte[] data)
 {
data=null;
// Calling this before Seal or loading throws instead of returning false.
if(iv == null || tag == null)
{throw new System.InvalidOperationException(StringTable3.GetString("",59148));}
if(payload == null)
{throw new System.InvalidOperationException(StringTable3.GetString("",59839));}
DiagnosticLog.PushScope(StringTable3.GetString("",61425));
settings.DeriveKey(password);
byte[] expected=ComputeTag(settings,iv);
// On a mismatch, such as a wrong password, data stays null, and the scope is popped here because
// this early return skips the later PopScope.
if(!bms.aacx(expected,tag))
{
 DiagnosticLog.LogFormat(StringTable3.GetString("",60043),new object[0]);
 DiagnosticLog.PopScope();
 return false;}

// The stored payload stays encrypted, so unsealing can be repeated.
byte[] buffer=(byte[])payload.Clone();
using(ICryptoTransform decryptor=bms.aacv(settings,payloadBlockKey))
{
 DiagnosticLog.LogBytes(StringTable3.GetString("",61973),buffer);
 bms.aacw(decryptor,buffer,0,buffer.Length);
 DiagnosticLog.LogBytes(StringTable3.GetString("",63742),buffer);}

data=buffer;
DiagnosticLog.LogFormat(StringTable3.GetString("",61070),new object[0]);
DiagnosticLog.PopScope();
return true;}

 internal void ExportTo(KeyDerivationSettings keySettings,EncryptedKeyEncryptor keyInfo)
 {
// Every stored value must be set, since cloning a null array throws.
settings.ExportKeyInfo(keySettings,keyInfo);
keyInfo.EncryptedVerifierHashInput=(byte[])iv.Clone();
keyInfo.EncryptedVerifierHashValue=(byte[])tag.Clone();
keyInfo.EncryptedKeyValue=(byte[])payload.Clone();}

}
