/*
 * Disposable decoder that reports which SymbologyType it reads.
 */
namespace BarcodeReader.Core
{
    using System;
    using Bytescout.BarCodeReader;

    internal interface IBarcodeDecoder : IDisposable
    {
        SymbologyType GetBarCodeType();
    }
}
