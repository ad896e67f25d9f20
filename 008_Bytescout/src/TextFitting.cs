/*
 * Returns the horizontal scaling percent that stretches text to a target width. For example, a
 * target of 50 over a text width of 40 gives 125, and zero-width text gives 100.
 */
using System;

internal static class TextFitting
{
    public static float GetTextSizeScale(FontDescriptor font, float width, string text)
    {
        float textWidth = font.GetTextWidth(text);
        if (Math.Abs(textWidth) < float.Epsilon)
        {
            textWidth = width;
        }

        return width / textWidth * 100f;
    }
}
