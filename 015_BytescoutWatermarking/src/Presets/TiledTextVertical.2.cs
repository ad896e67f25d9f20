/*
 * Sets the tiled text to a quarter turn, -90 degrees by default, with TextRotation choosing
 * between 90 and -90 for every tile.
 */
using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
    public class TiledTextVertical : TiledText
    {
       
        /// <summary>
        /// Runs the parameterless TiledText constructor first, then replaces its zero angle with
        /// -90.
        /// </summary>
        public TiledTextVertical()
        {
            
            base.Angle = -90;
        }

        public TiledTextVertical(string text)
            : base(text)
        {
            
            base.Angle = -90;
        }


        #region Text rotation

        /// <summary>
        /// The default matches the -90 that both constructors set.
        /// </summary>
        private TextRotation _textRotation = TextRotation.Counterclockwise;

        /// <summary>
        /// Vertical watermark rotation
        /// </summary>
        [DefaultValue(TextRotation.Counterclockwise)]
        public TextRotation TextRotation
        {
            get { return _textRotation; }
            set
            {
                _textRotation = value;
                // Clockwise gives 90; every other value gives -90.
                if (_textRotation == TextRotation.Clockwise)
                {
                    Angle = 90;
                }
                else
                {
                    Angle = -90;
                }
            }
        }


        #endregion
    }
}
