/*
 * Holds one run of text with its font, position, metrics and index. Location, Text, LineHeight and
 * Baseline can change after construction, while Font, Ascent, Descent and Index are fixed by the
 * constructor.
 */
using System;
using System.Drawing;
using System.Text;

internal class TextRun
{
    // private vars for the property
    private float lineHeight;
    private float baseline;
    private readonly FontBase font;
    private readonly float ascent;
    private StringBuilder text;
    private PointF location;
    private readonly int index;
    private readonly float descent;

    // no auto-implemented properties
    public float LineHeight { set { lineHeight = value; } get { return lineHeight; } }
    /// <summary>
    /// Text is shared, not copied: edits made through the StringBuilder are seen by every holder of
    /// it.
    /// </summary>
    public StringBuilder Text { set { text = value; } get { return text; } }
    /// <summary>
    /// PointF is a struct, so Location returns a copy; assign a whole new point to move the run.
    /// </summary>
    public PointF Location { set { location = value; } get { return location; } }
    public int Index { get { return index; } }
    public float Baseline { set { baseline = value; } get { return baseline; } }
    public FontBase Font { get { return font; } }
    public float Ascent { get { return ascent; } }
    public float Descent { get { return descent; } }

    // constructor
    public TextRun(
      PointF runLocation,
      StringBuilder runText,
      FontBase runFont,
      float runAscent,
      float runBaseline,
      float runLineHeight,
      int runIndex,
      float runDescent)
    {

        location = runLocation;
        text = runText;
        lineHeight = runLineHeight;
        index = runIndex;
        baseline = runBaseline;
        font = runFont;
        ascent = runAscent;
        descent = runDescent;
    }

    /// <summary>
    /// A null Text adds an empty string through ?. instead of throwing; the pieces are joined with
    /// resource-key separators.
    /// </summary>
    public override string ToString()
    {
        return ResourceKeys.GetString("", 61096) +
                text?.ToString() +
                 ResourceKeys.GetString("", 60180) +
                 location.ToString() +
                 ResourceKeys.GetString("", 62022) +
                 index.ToString();
    }
}
