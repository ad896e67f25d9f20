/*
 * Sets the tiled text to a 45-degree slant, counterclockwise by default. TextRotation switches the
 * sign of the angle used when each tile is drawn.
 */
using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
    public class TiledTextDiagonal : TiledText
    {
        public TiledTextDiagonal() : base("")
        {
            base.Angle = -45;
        }

        public TiledTextDiagonal(string text)
            : base(text)
        {
            base.Angle = -45;
            
        }

        #region Text rotation

        /// <summary>
        /// The default matches the -45 that both constructors set.
        /// </summary>
        private TextRotation _textRotation = TextRotation.Counterclockwise;

        /// <summary>
        /// Diagonal watermark rotation
        /// </summary>
        [DefaultValue(TextRotation.Counterclockwise)]
        public TextRotation TextRotation
        {
            get { return _textRotation; }
            set
            {
                _textRotation = value;
                // Clockwise gives 45; every other value gives -45.
                if (_textRotation == TextRotation.Clockwise)
                {
                    Angle = 45;
                }
                else
                {
                    Angle = -45;
                }
            }
        }


        #endregion
    }
}
