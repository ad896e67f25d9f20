/*
 * Declares YCbCr positioning codes 1 and 2, and an internal record of a field's info, count and
 * raw bytes.
 */
namespace BitMiracle.LibTiff.Classic
{
    enum YCbCrPosition
    {
        CENTERED = 1,
        COSITED = 2
    }
}

namespace BitMiracle.LibTiff.Classic.Internal
{
    #region TIFFTagMethods support

    struct TiffTagValue
    {
        public TiffFieldInfo info;
        public int count;
        public byte[] value;
    }

    #endregion
}
