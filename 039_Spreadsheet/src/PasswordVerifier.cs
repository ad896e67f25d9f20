/*
 * Keeps the verifier key and the envelope that seals it under a password. A new verifier gets a
 * random key one cipher block long. A read verifier takes its key from ExtraData when present;
 * otherwise the key stays unset until CheckPassword unseals it.
 */
using System;
using System.Security.Cryptography;

class PasswordVerifier
{
    SecureEnvelope _kdr;

    byte[] _key = null;

    public bool IsUnset
    {
        get { return (null == _key); }
    }

    public bool IsSet
    {
        get { return !IsUnset; }
    }

    public byte[] VerifierSalt
    {
        get
        {
            return _key;
        }
    }

    public SecureEnvelope KeyEncryptor
    {
        get
        {
            return _kdr;
        }
    }

    public PasswordVerifier(EncryptionOptions info)
    {
        DiagnosticLog.PushScope("verifier");

        // One cipher block in bytes, e.g. a 128-bit block gives a 16-byte key.
        _key = new byte[info.Cipher.BlockSize / 8];

        RandomNumberGenerator.Create().GetBytes(_key);
        DiagnosticLog.LogBytes("KeyData", _key);

        _kdr = new SecureEnvelope(info.KeyDerivation);

        DiagnosticLog.PopScope();
    }

    public PasswordVerifier(EncryptionOptions info, EncryptedKeyEncryptor val)
    {
        _kdr = new SecureEnvelope(info.KeyDerivation, val);

        if (val.ExtraData == null)
            return;

        _key = (byte[])val.ExtraData.Clone();
    }

    public void SetPassword(string pwd)
    {
        if (_key == null)
            throw new InvalidOperationException("cannot use password details");

        // Sealing needs the key, so this only works on a verifier that already holds one.
        _kdr.Seal(pwd, _key);
    }

    public bool CheckPassword(string pwd)
    {
        if (_key != null)
            throw new System.InvalidOperationException("Unencrypted");

        // On success TryUnseal writes the recovered key into _key, which turns IsSet true.
        return _kdr.TryUnseal(pwd, out _key);
    }

    internal void WriteKeyInfo(EncryptionOptions rel, AgileEncryptionInfo sol)
    {
        rel.KeyDerivation = new KeyDerivationSettings();

        {
            sol.KeyEncryptor = new EncryptedKeyEncryptor();

            // ExtraData is the field the second constructor reads the key back from when the info
            // is loaded again.
            sol.KeyEncryptor.ExtraData = _key;

            _kdr.ExportTo(rel.KeyDerivation, sol.KeyEncryptor);
        }
    }
}
