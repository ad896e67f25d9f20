/*
 * Plain data carriers for text. TextRun pairs a string with a list of widths and left and top
 * offsets, all freely settable. TextElement records a text fragment with its location, font, size,
 * scale and width and height. Font, width, height and index are fixed at construction, while the
 * other fields can change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class TextRun
{
  private string text;
  private List<float> widths;
  private float leftOffset;
  private float topOffset;
  public string Text
  {
    get => text;
    set => text = value;
  }
  public List<float> Widths
  {
    get => widths;
    set => widths = value;
  }
  public float LeftOffset
  {
    get => leftOffset;
    set => leftOffset = value;
  }
  public float TopOffset
  {
    get => topOffset;
    set => topOffset = value;
  }

  public TextRun ( )
  {
  }
}

internal class TextElement
{
  private float size;
  private float scale;
  private readonly FontBackend font;
  private readonly float width;
  /// <summary>
  /// The StringBuilder is held by reference, so edits made through the builder passed in show up
  /// here and the other way round.
  /// </summary>
  private StringBuilder text;
  private PointF location;
  private readonly int index;
  private readonly float height;
  public float Size
  {
    get
    {
      return size;
    }
    set
    {
      size = value;
    }
  }

  public StringBuilder Text
  {
    get
    {
      return text;
    }
    set
    {
      text = value;
    }
  }

  public PointF Location
  {
    get
    {
      return location;
    }
    set
    {
      location = value;
    }
  }

  public int Index
  {
    get
    {
      return index;
    }
  }

  public float Scale
  {
    get
    {
      return scale;
    }
    set
    {
      scale = value;
    }
  }

  public FontBackend Font
  {
    get
    {
      return font;
    }
  }

  public float Width
  {
    get
    {
      return width;
    }
  }

  public float Height
  {
    get
    {
      return height;
    }
  }

  public TextElement ( PointF location, StringBuilder text, FontBackend font, float width, float scale, float size, int index, float height )
  {
    this.text = text;
    this.location = location;
    this.index = index;
    this.scale = scale;
    this.font = font;
    this.size = size;
    this.width = width;
    this.height = height;
  }

  public override string ToString ( )
  {
    // text?.ToString() yields null when the builder is null, and concatenation treats that as
    // empty, so this never throws on missing text.
    return StringLookup.Get ( "", 60964 ) + text?.ToString ( ) + StringLookup.Get ( "", 60463 ) + location.ToString ( ) + StringLookup.Get ( "", 60362 ) + index.ToString ( );
  }
}
