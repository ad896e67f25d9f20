using System;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents base class for watermarks
    /// </summary>
    public abstract class Watermark : ICloneable
    {
        abstract public object Clone();
    }
}
