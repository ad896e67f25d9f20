/*
 * Script enum: None is set to 0, then Latin is 1, Cjk 2 and Indic 3.
 */
using SharpFont.Internal;

namespace SharpFont
{
    enum AutoHinterScript
    {
        None = 0,
        Latin,
        Cjk,
        Indic,
    }
}
