namespace BarcodeReader.Core.MSI
{
    /// <summary>
    /// Identifies the Checksum calculcation method used in the barcode.
    /// </summary>
    internal enum MSIChecksum
    {
        /// <summary>
        /// MSIChecksum.ALL is used to identify which barcodes might possibly be MSISymbology
        /// Must be used with one of the following indicators to determine the exact format
        /// </summary>
        ALL, 
        /// <summary>
        /// For barcodes with a single character checksum which calculated with a sum of the
        /// digits multiplied by their relative weight. All integers are then summed and if remainder
        /// when divided by 10 is zero the checksum passes
        /// </summary>
        MOD10,
        /// <summary>
        /// For barcodes with a single character checksum which calculated with a sum of the digits
        /// multiplied by their relative weight. All integers are then summed and if remainder when
        /// divided by 11 is zero the checksum passes.
        /// </summary>
        MOD11_IBM,
        /// <summary>
        /// For barcodes with a single character checksum which calculated with a sum of the digits
        /// multiplied by their relative weight. All integers are then summed and added to the
        /// number of integers that make up the barcode, if remainder equals 10 when divded by 11
        /// than barcode passes checksum
        /// </summary>
        MOD11_NCR,
        /// <summary>
        /// For barcodes with a double character checksum which calculated with a sum of the digits
        /// multiplied by their relative weight. All integers are then summed and 1 is added if resulting
        /// integer is odd. 10 is subtracted from resulting integer and remainder when divided by 10 is
        /// check sum
        /// </summary>
        MOD1010,
        /// <summary>
        /// For barcodes with a double character checksum which calculated with a sum of the digits
        /// multiplied by their relative weight. All integers are then summed. 10 is subtracted from
        /// resulting integer and remainder when divided by 11 is check sum
        /// </summary>
        MOD1110_IBM,
        /// <summary>
        /// For barcodes with a double character checksum which calculated with a sum of the digits
        /// multiplied by their relative weight. All integers are then summed and added to the total
        /// number of digits in the barcode, 10 is subtracted from the result and the remainder when
        /// divded by 11 is the check sum
        /// </summary>
        MOD1110_NCR,
    }
}
