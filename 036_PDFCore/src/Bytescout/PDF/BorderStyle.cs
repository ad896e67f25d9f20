namespace Bytescout.PDF
{
    /// <summary>
    /// Defines a border style of the annotation
    /// </summary>
    internal enum BorderStyle
    {
        /// <summary>
        /// A solid rectangle surrounding the annotation.
        /// </summary>
        Solid,
        /// <summary>
        /// A dashed rectangle surrounding the annotation.
        /// </summary>
        Dashed,    
        /// <summary>
        /// A simulated embossed border effect.
        /// </summary>
        Beveled,    
        /// <summary>
        /// A simulated engraved border effect.
        /// </summary>
        Inset,    
        /// <summary>
        /// A single line along the bottom of the annotation rectangle.
        /// </summary>
        Underline
    }
}
