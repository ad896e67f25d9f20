/*
 * Holds the cipher and hash settings, salt, password verifier and optional integrity record of an
 * encrypted package, either created fresh with a random salt or read from a stream. Transforms,
 * decryption streams and integrity checks need the keyed transform factory. That factory exists
 * when a read verifier already holds a key, or after VerifyPassword succeeds. Save and ExportInfo
 * rebuild the same option and info records from current state, copying the settings and carrying
 * integrity data only when both of its parts are present.
 */
using System.Security.Cryptography;

class EncryptedPackage
{
    HashSettings _km;
    CipherSettings _ei;
    byte[] _keyData;
    PasswordVerifier _kd;
    KeyedTransformFactory _kv;

    KeyMaterial _kdv = null;

    public bool HasVerifier
    {
        get
        {
            return _kd.IsSet;
        }
    }

    public int KeySizeBytes
    {
        // Derived from the cipher's block size in bits, e.g. 128 bits gives 16.
        get
        {
            return _ei.BlockSize / 8;
        }
    }

    public static EncryptedPackage Open(System.IO.Stream str, bool saveStream)
    {
        EncryptionOptions _ced;

        // The reader fills _ced with the parsed options and returns the info record; saveStream is
        // passed through unchanged.
        AgileEncryptionInfo _cpd = AgileEncryptionInfo.ReadWithOptionalIntegrity(str, saveStream, out _ced);

        return new EncryptedPackage(_ced, _cpd);
    }

    public static EncryptedPackage Open(System.IO.Stream str)
    {
        return Open(str, true);
    }

    public EncryptedPackage(EncryptionOptions info)
    {
        DiagnosticLog.PushScope("package");

        _ei = info.Cipher.Clone();
        _km = info.Hash.Clone();

        // The salt length comes from info.Iterations, which is why Save and ExportInfo write
        // _keyData.Length back into Iterations.
        _keyData = new byte[info.Iterations];

        RandomNumberGenerator.Create().GetBytes(_keyData);
        DiagnosticLog.LogBytes("KeyData", _keyData);
        _kd = new PasswordVerifier(info);

        DiagnosticLog.PopScope();
    }

    internal EncryptedPackage(EncryptionOptions info, AgileEncryptionInfo sol)
    {
        _ei = info.Cipher.Clone();
        _km = info.Hash.Clone();

        _keyData = sol.SaltValue;

        _kd = new PasswordVerifier(info, sol.KeyEncryptor);

        _kdv = sol.DataIntegrity;

        // Without an embedded verifier key the factory stays null and can only be created later by
        // VerifyPassword.
        if (_kd.IsUnset)
            return;

        _kv = new KeyedTransformFactory(_km, _ei, _keyData, _kd.VerifierSalt);
    }

    public bool VerifyPassword(string pw)
    {
        // Throws once a factory exists, so a password is checked at most once per instance.
        if (_kv != null)
            throw new System.InvalidOperationException("tried to open decrypting");

        if (!_kd.CheckPassword(pw))
            return false;

        // Built only after the verifier accepts the password, since the factory needs the
        // verifier's recovered key.
        _kv = new KeyedTransformFactory(_km, _ei, _keyData, _kd.VerifierSalt);

        return true;
    }

    public void Save(System.IO.Stream str)
    {
        EncryptionOptions info = new EncryptionOptions();

        info.Cipher = _ei.Clone();
        info.Hash = _km.Clone();
        info.Iterations = _keyData.Length;

        AgileEncryptionInfo solutions = new AgileEncryptionInfo();

        if (_kdv != null)
        {
            if (_kdv.Key != null && _kdv.Iv != null)
                solutions.DataIntegrity = _kdv.Clone();
        }

        solutions.SaltValue = _keyData;

        _kd.WriteKeyInfo(info, solutions);

        AgileEncryptionInfo.Write(str, info, solutions);
    }

    public EncryptedStream CreateDecryptionStream(System.IO.Stream str)
    {
        if (_kv == null)
            throw new System.InvalidOperationException("stream needs _decrypt mode");

        return new EncryptedStream(_kv, str);
    }

    public void CreateVerifier(System.IO.Stream str)
    {
        if (_kv == null)
            throw new System.InvalidOperationException("validator needs _decrypt mode");

        _kdv = VerifierCodec.BuildVerifier(_kv, _km, str);
    }

    public bool ValidateVerifier(System.IO.Stream str)
    {
        if (_kv == null)
            throw new System.InvalidOperationException("validation needs _decrypt mode");

        // With no integrity record there is nothing to compare, so the stream is accepted.
        if (_kdv == null)
            return true;

        return VerifierCodec.CheckVerifier(_kv, _km, _kdv, str);
    }

    public ICryptoTransform CreateEncryptor()
    {
        return CryptoHelpers.CreateEncryptor(_kv, 0, 0);
    }

    public ICryptoTransform CreateDecryptor()
    {
        return CryptoHelpers.CreateDecryptor(_kv, 0, 0);
    }

    internal void ExportInfo(out EncryptionOptions rpt, out AgileEncryptionInfo sol)
    {
        rpt = new EncryptionOptions();

        rpt.Cipher = _ei.Clone();
        rpt.Hash = _km.Clone();
        rpt.Iterations = _keyData.Length;

        sol = new AgileEncryptionInfo();

        if (_kdv != null)
        {
            if (_kdv.Key != null && _kdv.Iv != null)
                sol.DataIntegrity = _kdv.Clone();
        }
        sol.SaltValue = _keyData;

        _kd.WriteKeyInfo(rpt, sol);
    }
}
