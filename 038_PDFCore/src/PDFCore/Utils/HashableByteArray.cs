/*
 * Compares and hashes byte arrays by their content instead of by reference.
 */
using System;

namespace PDFCore.Utils
{
    class HashableByteArray
    {

        public HashableByteArray(byte[] b)
        {
            // Because the array is copied, later changes to the caller's array do not affect
            // hashing or equality.
            _b = new byte[b.Length];
            Array.Copy(b, 0, _b, 0, b.Length);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (byte x in _b)
                hash = hash * 31 ^ x;

            return hash;
        }

        public override bool Equals(object ob)
        {
            HashableByteArray b = (HashableByteArray)ob;
            if (b._b.Length != this._b.Length) return false;
            for (int i = 0; i < _b.Length; i++)
                if (_b[i] != b._b[i]) return false;
            return true;
        }

        private byte[] _b;
    }
}
