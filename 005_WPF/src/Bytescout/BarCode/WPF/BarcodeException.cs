using System;

namespace Bytescout.BarCode.WPF
{
    /// <summary>
    /// Exception dedicated for barcode errors
    /// </summary>
    public class BarcodeException
    {

    }
}
