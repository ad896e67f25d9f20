using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    ///   <para>Abstract base for all colorspace classes.</para>
    /// </summary>
    /// <remarks>
    /// <para>Colorspace classizes is a middle-level abstraction layer on top of different color models. Please see the PDF Reference, 
    ///	sixth edition, section 4.5.4 Color Spaces Used in PDF for additional information.</para>
    /// </remarks>
    /// <ver>2.1</ver>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public abstract class Colorspace : ICloneable
    {

        /// <summary>
        /// Gets the name of this colorspace, as defined in the PDF Reference
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the number of used color components, not including the alpha component if it’s used
        /// </summary>
        public abstract int N { get; }

        /// <summary>
        /// Creates a copy of this <see cref="Colorspace"/> object.
        /// </summary>
        public abstract object Clone();

        // write the stroke colorspace operator to the stream
        internal abstract void Write(MemoryStream stream, AcroFormState state);
        // write the fill colorspace operator to the stream
        internal abstract void WriteReference(MemoryStream stream, AcroFormState state);

        // compare with colorspace other and write the stroke colorspace operator when needed
        internal abstract bool CompareAndWrite(Colorspace other, MemoryStream stream, AcroFormState state);
        // compare with colorspace other and write the fill colorspace operator when needed
        internal abstract bool CompareAndWriteReference(Colorspace other, MemoryStream stream, AcroFormState state);

        /// <summary>
        /// Initializes a new instance of the <see cref="Colorspace"/> class.
        /// </summary>
        protected Colorspace()
        {

        }
    }
}
