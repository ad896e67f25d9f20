/*
 * Builds and checks an integrity record for a package stream: a random HMAC key and the HMAC of
 * the stream. Each is zero-padded and then encrypted by the keyed transform factory, using its own
 * constant block argument. BuildVerifier stores the encrypted key as Key and the encrypted HMAC as
 * Iv. CheckVerifier decrypts both, trims them to the hash size, rejects nonzero padding,
 * recomputes the HMAC and compares the results.
 */
using System;
using System.Security.Cryptography;

static class VerifierCodec
{
    public static KeyMaterial BuildVerifier(EncryptionParameters _c, HashSettings _m, System.IO.Stream str)
    {
        DiagnosticLog.PushScope("generating keys and hash");

        byte[] vt1 = new byte[_m.HashSize / 8];

        var ra = RandomNumberGenerator.Create();

        ra.GetBytes(vt1);

        // Zero padding lets the block encryptor take the whole buffer; the first HashSize/8 bytes
        // stay the real key, which CheckVerifier relies on when it trims.
        vt1 = CryptoHelpers.PadTo(vt1, CryptoHelpers.RoundUp(vt1.Length, _c.BlockSize), 0);
        DiagnosticLog.LogBytes("newl", vt1);

        var hm = HMAC.Create();
        hm.HashName = (_m.Name);
        hm.Key = (vt1);
        hm.Initialize();

        // Rewinds so the HMAC covers the whole stream from its start.
        str.Position = 0;

        byte[] hash = hm.ComputeHash(str);

        hash = CryptoHelpers.PadTo(hash, CryptoHelpers.RoundUp(hash.Length, _c.BlockSize), 0);

        DiagnosticLog.LogBytes("hash", hash);

        using (var t = CryptoHelpers.CreateBlockEncryptor(_c, aa_keyenc))
        {
            CryptoHelpers.TransformInPlace(t, vt1, 0, vt1.Length);

            DiagnosticLog.LogBytes("fnkey", vt1);
        }

        using (var t = CryptoHelpers.CreateBlockEncryptor(_c, aa_hashenc))
        {
            CryptoHelpers.TransformInPlace(t, hash, 0, hash.Length);

            DiagnosticLog.LogBytes("fhash", hash);
        }

        KeyMaterial res = new KeyMaterial();

        // Key and Iv serve as the two slots of the record: the encrypted HMAC key and the
        // encrypted stream HMAC.
        res.Key = vt1;
        res.Iv = hash;

        DiagnosticLog.PopScope();

        return res;
    }

    public static bool CheckVerifier(EncryptionParameters _c, HashSettings _m, KeyMaterial _s, System.IO.Stream str)
    {
        DiagnosticLog.PushScope("checking _keys and hash");

        // Cloned because decryption works in place and the stored record must stay intact.
        var k = (byte[])_s.Key.Clone();

        using (var t = CryptoHelpers.CreateBlockDecryptor(_c, aa_keyenc))
        {
            DiagnosticLog.LogBytes("fnkey", k);

            CryptoHelpers.TransformInPlace(t, k, 0, k.Length);

            DiagnosticLog.LogBytes("newl", k);
        }

        var cmp = (byte[])_s.Iv.Clone();

        using (var t = CryptoHelpers.CreateBlockDecryptor(_c, aa_hashenc))
        {
            DiagnosticLog.LogBytes("fhash", cmp);

            CryptoHelpers.TransformInPlace(t, cmp, 0, cmp.Length);

            DiagnosticLog.LogBytes("hash", cmp);
        }

        if ((CryptoHelpers.IsAllZero(k) && CryptoHelpers.IsAllZero(cmp)))
        {
            DiagnosticLog.LogFormat("agile emptystring", new object[] { });
            DiagnosticLog.PopScope();

            return true;
        }

        var k2 = new byte[_m.HashSize / 8];

        Buffer.BlockCopy(k, 0, k2, 0, k2.Length);

        // Bytes past the hash size must be the zero padding added by BuildVerifier; anything else
        // fails the check.
        for (int ii = k2.Length; ii < k.Length; ii++)
        {
            if (k[ii] != 0)
            {
                DiagnosticLog.LogFormat("invalid agilek", new object[] { });
                DiagnosticLog.PopScope();

                return false;
            }
        }

        var hm = HMAC.Create();
        hm.HashName = (_m.Name);
        hm.Key = (k2);
        hm.Initialize();

        var sm = new byte[_m.HashSize / 8];

        Buffer.BlockCopy(cmp, 0, sm, 0, sm.Length);
        for (int ii = sm.Length; ii < cmp.Length; ii++)
        {
            if (cmp[ii] != 0)
            {
                DiagnosticLog.LogFormat("invalid agilek", new object[] { });
                DiagnosticLog.PopScope();

                return false;
            }
        }

        // Unlike BuildVerifier, the stream is not rewound here, so the HMAC starts at the caller's
        // current position.
        byte[] hash = hm.ComputeHash(str);

        // The freshly computed HMAC is compared with the stored one after trimming.
        var sok = CryptoHelpers.BytesEqual(hash, sm);

        DiagnosticLog.PopScope();

        return sok;
    }

    static readonly byte[] aa_keyenc =
    {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
    };

    static readonly byte[] aa_hashenc =
    {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };
}
