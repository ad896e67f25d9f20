/*
 * Pairs a byte-array key with a byte-array value, holding both arrays by reference.
 */
namespace PDFCore.Font
{
    class Bytes2Bytes
    {
        public byte[] Key;
        public byte[] Value;

        public Bytes2Bytes(byte[] key, byte[] value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
