using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PDFCore.Utils;

namespace PDFCore
{
    /// <summary>
    /// Standard security handler of encrypted files: the file key is made from the password
    /// (user password, or owner password) and the /Encrypt dictionary (revisions 2 to 4 with RC4 or
    /// AES-128, revisions 5 and 6 with AES-256); streams and strings are decrypted as they are read
    /// (strings are handed on as hex strings).
    /// </summary>
    internal partial class PDFDocument
    {
        private static readonly byte[] Padding = new byte[]
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        private byte[] encryptionKey;
        private string streamMethod = "/V2";
        private string stringMethod = "/V2";
        private bool encryptMetadata = true;
        private int encryptionRevision;
        private int encryptObjectId = -1;
        private long permissions;

        /// <summary>
        /// Whether the permissions of an encrypted document allow copying text and graphics
        /// (bit 5 of /P); always true for documents that are not encrypted.
        /// </summary>
        public bool CanCopy
        {
            get { return !Encrypted || (permissions & 16L) == 16L; }
        }

        /// <summary>
        /// Set when the file is encrypted and the password given opens it.
        /// </summary>
        public bool PasswordAccepted
        {
            get { return encryptionKey != null; }
        }

        /// <summary>
        /// An encrypted document whose content is not open (no password matched); the
        /// constructor refuses such a document with InvalidPasswordException.
        /// </summary>
        public bool IsPasswordProtected
        {
            get { return Encrypted && encryptionKey == null; }
        }

        public bool PasswordRejected
        {
            get { return IsPasswordProtected && UserPasswords.Count > 0; }
        }

        /// <summary>
        /// The passwords given to open the document.
        /// </summary>
        public List<string> UserPasswords = new List<string>();

        private void InitEncryption(string password)
        {
            if (!string.IsNullOrEmpty(password))
                UserPasswords.Add(password);
            string encrypt = trailer["/Encrypt"];
            encryptObjectId = PDFUtils.getObjectID(encrypt);
            PDFDictionary e = getDictionaryFromString(encrypt);
            if (e == null || e["/Filter"] != "/Standard")
                throw new PDFException("Unsupported security handler.");
            int v = PDFUtils.IntParseFast(e["/V"] ?? "0");
            encryptionRevision = PDFUtils.IntParseFast(e["/R"]);
            int length = PDFUtils.IntParseFast(e["/Length"] ?? "40") / 8;
            if (v == 1 || length == 0)
                length = 5;
            encryptMetadata = e["/EncryptMetadata"] != "false";
            if (v >= 4)
            {
                PDFDictionary filters = getDictionaryFromString(e["/CF"]);
                streamMethod = CryptFilterMethod(filters, e["/StmF"]);
                stringMethod = CryptFilterMethod(filters, e["/StrF"]);
                if (streamMethod == "/AESV3")
                    length = 32;
            }
            byte[] o = StringBytes(e["/O"]);
            byte[] u = StringBytes(e["/U"]);
            int p = (int)long.Parse(getObjectAsStringFromString(e["/P"]).Trim(), CultureInfo.InvariantCulture);
            permissions = p;
            byte[] id = new byte[0];
            if (trailer["/ID"] != null)
            {
                string[] ids = PDFUtils.PDFArrayToStringArray(getObjectAsStringFromString(trailer["/ID"]));
                if (ids.Length > 0)
                    id = StringBytes(ids[0]);
            }
            byte[] pw = Encoding.UTF8.GetBytes(password ?? "");
            if (encryptionRevision >= 5)
            {
                encryptionKey = AuthenticateAes256(pw, o, u, StringBytes(e["/OE"]), StringBytes(e["/UE"]));
                if (encryptionKey == null)
                    throw new InvalidPasswordException("The password is invalid or missing.");
                return;
            }
            pw = Encoding.GetEncoding(28591).GetBytes(password ?? "");
            byte[] key = FileKey(pw, o, p, id, length);
            if (CheckUserKey(key, u, id))
            {
                encryptionKey = key;
                return;
            }
            byte[] user = UserPasswordFromOwner(pw, o, length);
            key = FileKey(user, o, p, id, length);
            if (!CheckUserKey(key, u, id))
                throw new InvalidPasswordException("The password is invalid or missing.");
            encryptionKey = key;
        }

        private string CryptFilterMethod(PDFDictionary filters, string name)
        {
            if (name == null || name == "/Identity" || filters == null)
                return name == "/Identity" ? "/None" : "/V2";
            PDFDictionary filter = getDictionaryFromString(filters[name]);
            return filter != null && filter["/CFM"] != null ? filter["/CFM"] : "/V2";
        }

        private byte[] StringBytes(string s)
        {
            if (s == null)
                return new byte[0];
            s = s.Trim();
            if (s.StartsWith("<"))
                return PDFUtils.HexToBytes(s.Substring(1, s.Length - 2));
            if (s.StartsWith("("))
                return PDFUtils.StringtoBytes(UnescapeLiteral(s.Substring(1, s.Length - 2)));
            return PDFUtils.StringtoBytes(s);
        }

        private static byte[] Pad(byte[] password)
        {
            byte[] padded = new byte[32];
            int n = Math.Min(32, password.Length);
            Array.Copy(password, padded, n);
            Array.Copy(Padding, 0, padded, n, 32 - n);
            return padded;
        }

        private byte[] FileKey(byte[] password, byte[] o, int p, byte[] id, int length)
        {
            using (MD5 md5 = MD5.Create())
            {
                List<byte> input = new List<byte>(Pad(password));
                input.AddRange(o);
                input.AddRange(BitConverter.GetBytes(p));
                input.AddRange(id);
                if (encryptionRevision >= 4 && !encryptMetadata)
                    input.AddRange(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
                byte[] hash = md5.ComputeHash(input.ToArray());
                if (encryptionRevision >= 3)
                    for (int i = 0; i < 50; i++)
                        hash = md5.ComputeHash(hash, 0, length);
                byte[] key = new byte[length];
                Array.Copy(hash, key, length);
                return key;
            }
        }

        private bool CheckUserKey(byte[] key, byte[] u, byte[] id)
        {
            if (encryptionRevision == 2)
                return Same(RC4(key, Padding), u, 32);
            using (MD5 md5 = MD5.Create())
            {
                List<byte> input = new List<byte>(Padding);
                input.AddRange(id);
                byte[] value = RC4(key, md5.ComputeHash(input.ToArray()));
                for (int i = 1; i <= 19; i++)
                    value = RC4(XorKey(key, i), value);
                return Same(value, u, 16);
            }
        }

        private byte[] UserPasswordFromOwner(byte[] owner, byte[] o, int length)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Pad(owner));
                if (encryptionRevision >= 3)
                    for (int i = 0; i < 50; i++)
                        hash = md5.ComputeHash(hash);
                byte[] key = new byte[length];
                Array.Copy(hash, key, length);
                if (encryptionRevision == 2)
                    return RC4(key, o);
                byte[] value = o;
                for (int i = 19; i >= 0; i--)
                    value = RC4(XorKey(key, i), value);
                return value;
            }
        }

        private static byte[] XorKey(byte[] key, int value)
        {
            byte[] result = new byte[key.Length];
            for (int i = 0; i < key.Length; i++)
                result[i] = (byte)(key[i] ^ value);
            return result;
        }

        private static bool Same(byte[] a, byte[] b, int length)
        {
            if (a.Length < length || b.Length < length)
                return false;
            for (int i = 0; i < length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        private static byte[] RC4(byte[] key, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] result = new byte[data.Length];
            for (int k = 0, i = 0, j = 0; k < data.Length; k++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[k] = (byte)(data[k] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }

        private static byte[] Aes(byte[] key, byte[] iv, byte[] data, bool encrypt, PaddingMode padding)
        {
            using (Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = padding;
                using (ICryptoTransform t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return t.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Revisions 5 and 6: the file key from the user (or owner) password, or null.
        /// </summary>
        private byte[] AuthenticateAes256(byte[] password, byte[] o, byte[] u, byte[] oe, byte[] ue)
        {
            if (password.Length > 127)
                Array.Resize(ref password, 127);
            byte[] none = new byte[0];
            if (u.Length >= 48 && Same(Hash2B(password, Slice(u, 32, 8), none), u, 32))
                return Aes(Hash2B(password, Slice(u, 40, 8), none), new byte[16], ue, false, PaddingMode.None);
            byte[] u48 = Slice(u, 0, 48);
            if (o.Length >= 48 && Same(Hash2B(password, Slice(o, 32, 8), u48), o, 32))
                return Aes(Hash2B(password, Slice(o, 40, 8), u48), new byte[16], oe, false, PaddingMode.None);
            return null;
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, start, result, 0, Math.Max(0, Math.Min(length, data.Length - start)));
            return result;
        }

        private byte[] Hash2B(byte[] password, byte[] salt, byte[] userKey)
        {
            byte[] k;
            using (SHA256 sha = SHA256.Create())
            {
                List<byte> input = new List<byte>(password);
                input.AddRange(salt);
                input.AddRange(userKey);
                k = sha.ComputeHash(input.ToArray());
            }
            if (encryptionRevision < 6)
                return k;
            for (int round = 0; ; round++)
            {
                List<byte> one = new List<byte>(password);
                one.AddRange(k);
                one.AddRange(userKey);
                byte[] k1 = new byte[one.Count * 64];
                for (int i = 0; i < 64; i++)
                    one.CopyTo(k1, i * one.Count);
                byte[] e = Aes(Slice(k, 0, 16), Slice(k, 16, 16), k1, true, PaddingMode.None);
                int sum = 0;
                for (int i = 0; i < 16; i++)
                    sum += e[i];
                HashAlgorithm hash = sum % 3 == 0 ? (HashAlgorithm)SHA256.Create() : sum % 3 == 1 ? (HashAlgorithm)SHA384.Create() : SHA512.Create();
                using (hash)
                    k = hash.ComputeHash(e);
                if (round >= 63 && e[e.Length - 1] <= round + 1 - 32)
                    break;
            }
            return Slice(k, 0, 32);
        }

        private byte[] ObjectKey(int id, bool aes)
        {
            if (encryptionRevision >= 5)
                return encryptionKey;
            int generation = 0;
            foreach (PDFXref x in xrefs)
            {
                int index = x.ObjNumbers.IndexOf(id);
                if (index > -1)
                {
                    generation = x.XRefs[index].Type == 'n' ? x.XRefs[index].GenNo : 0;
                    break;
                }
            }
            List<byte> input = new List<byte>(encryptionKey);
            input.AddRange(new byte[] { (byte)id, (byte)(id >> 8), (byte)(id >> 16), (byte)generation, (byte)(generation >> 8) });
            if (aes)
                input.AddRange(new byte[] { 0x73, 0x41, 0x6C, 0x54 });
            using (MD5 md5 = MD5.Create())
                return Slice(md5.ComputeHash(input.ToArray()), 0, Math.Min(encryptionKey.Length + 5, 16));
        }

        private byte[] Decrypt(byte[] data, int id, string method)
        {
            if (method == "/None" || data.Length == 0)
                return data;
            if (method == "/AESV2" || method == "/AESV3")
            {
                if (data.Length < 32)
                    return new byte[0];
                try
                {
                    return Aes(ObjectKey(id, true), Slice(data, 0, 16), Slice(data, 16, (data.Length - 16) / 16 * 16), false, PaddingMode.PKCS7);
                }
                catch (CryptographicException)
                {
                    return Aes(ObjectKey(id, true), Slice(data, 0, 16), Slice(data, 16, (data.Length - 16) / 16 * 16), false, PaddingMode.None);
                }
            }
            return RC4(ObjectKey(id, false), data);
        }

        private byte[] DecryptStream(byte[] data, int id, PDFDictionary dict)
        {
            if (encryptionKey == null || data == null || id == encryptObjectId || dict.IsType("/XRef"))
                return data;
            if (!encryptMetadata && dict.IsType("/Metadata"))
                return data;
            return Decrypt(data, id, streamMethod);
        }

        /// <summary>
        /// The object text with its literal and hex strings decrypted (written back as hex).
        /// </summary>
        private string DecryptStringsIn(string body, int id)
        {
            if (encryptionKey == null || body == null || id == encryptObjectId || (body.IndexOf('(') < 0 && body.IndexOf('<') < 0))
                return body;
            StringBuilder sb = new StringBuilder(body.Length);
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c == '(')
                {
                    int depth = 0, start = i;
                    for (; i < body.Length; i++)
                    {
                        if (body[i] == '\\') { i++; continue; }
                        if (body[i] == '(') depth++;
                        if (body[i] == ')' && --depth == 0) break;
                    }
                    string literal = body.Substring(start + 1, Math.Min(i, body.Length) - start - 1);
                    sb.Append('<').Append(BitConverter.ToString(Decrypt(PDFUtils.StringtoBytes(UnescapeLiteral(literal)), id, stringMethod)).Replace("-", "")).Append('>');
                }
                else if (c == '<' && i + 1 < body.Length && body[i + 1] != '<')
                {
                    int end = body.IndexOf('>', i);
                    if (end < 0)
                        end = body.Length;
                    sb.Append('<').Append(BitConverter.ToString(Decrypt(PDFUtils.HexToBytes(body.Substring(i + 1, end - i - 1)), id, stringMethod)).Replace("-", "")).Append('>');
                    i = end;
                }
                else if (c == '<')
                {
                    sb.Append("<<");
                    i++;
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
