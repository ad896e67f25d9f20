/*
 * Names the successive stages of reading a symbol, from preprocessing to data decoding.
 */
namespace Bytescout.BarCodeReader.Internal.Almerix.General
{
    internal enum StepType
    {
        Preprocess,
        LocatePattern,
        CountModules,
        ReadSymbol,
        DecodeData,
    }
}
