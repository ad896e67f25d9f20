using System;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// The shared random source of the parser (demo output sampling).
    /// </summary>
    internal static class RandomSource
    {
        private static readonly Random _random = new Random();

        internal static Random GetRandom()
        {
            return _random;
        }
    }
}
