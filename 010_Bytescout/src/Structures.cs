using System;
using System.Diagnostics;

namespace PDFCore.Rendering
{
/// <summary>
/// Each operator struct carries one string plus a Type that never changes for that struct.
/// Because these are value types, assignment, passing by value and returning from a method all copy
/// the struct. Setting Str on a copy leaves the original untouched, so an instance read out of a
/// collection or a readonly field must be written back after it is changed. Storing one in an
/// IPDFContentOperator variable boxes it into a separate copy on the heap, and later changes to the
/// unboxed original do not reach it.
/// </summary>
internal struct RestoreGraphicsState : IPDFContentOperator
{
    /// <summary>
    /// Never hides the backing field in the debugger's variable windows, so an instance shows its
    /// string once, through Str, instead of twice.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    /// <summary>
    /// The setter stores the value exactly as given, with no check. Null and empty strings are both
    /// kept. default(RestoreGraphicsState), and any new array of these structs, starts with Str null.
    /// </summary>
    public string Str { get => text; set => text = value; }
    /// <summary>
    /// Type is a constant per struct and does not read Str. It is therefore valid on a default
    /// instance and costs nothing to call repeatedly.
    /// </summary>
    public ContentOperators Type => ContentOperators.RestoreGraphicsState;
}

internal struct Transform : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.Transform;
}

internal struct ColorSpaceForStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorSpaceForStroking;
}

internal struct ColorSpaceForNonStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorSpaceForNonStroking;
}

internal struct ColorForStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorForStroking;
}

internal struct ColorForStrokingEx : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorForStrokingEx;
}

internal struct ColorForNonStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorForNonStroking;
}

internal struct ColorForNonStrokingEx : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ColorForNonStrokingEx;
}

internal struct GrayColorSpaceForStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.GrayColorSpaceForStroking;
}

internal struct GrayColorSpaceForNonStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.GrayColorSpaceForNonStroking;
}

internal struct RGBColorSpaceForStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.RGBColorSpaceForStroking;
}

internal struct RGBColorSpaceForNonStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.RGBColorSpaceForNonStroking;
}

internal struct CMYKColorSpaceForStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CMYKColorSpaceForStroking;
}

internal struct CMYKColorSpaceForNonStroking : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CMYKColorSpaceForNonStroking;
}

internal struct StrokePath : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.StrokePath;
}

internal struct CloseStrokePath : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CloseStrokePath;
}

internal struct FillPathNonZero : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.FillPathNonZero;
}

internal struct FillPathEvenOdd : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.FillPathEvenOdd;
}

internal struct FillStrokePathNonZero : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.FillStrokePathNonZero;
}

internal struct FillStrokePathEvenOdd : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.FillStrokePathEvenOdd;
}

internal struct CloseFillStrokePathNonZero : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CloseFillStrokePathNonZero;
}

internal struct CloseFillStrokePathEvenOdd : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CloseFillStrokePathEvenOdd;
}

internal struct EndPath : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.EndPath;
}

internal struct ClipPathNonZero : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ClipPathNonZero;
}

internal struct ClipPathEvenOdd : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ClipPathEvenOdd;
}

internal struct LineWidth : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.LineWidth;
}

internal struct LineCapStyle : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.LineCap;
}

internal struct LineJoinStyle : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.LineJoin;
}

internal struct MiterLimit : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MiterLimit;
}

/// <summary>
/// LineDash is a class, unlike every other entry here, so it has reference semantics. Two
/// variables can point at one instance, and setting Str through either is seen by both. An
/// unassigned field or array slot of this type is null rather than an object with null Str, so it
/// must be created with new before Type or Str is read. Turning it back into a struct would change
/// what callers see after a copy.
/// </summary>
internal class LineDash : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    /// <summary>
    /// Str starts null on a new LineDash as well. The setter accepts null and empty strings
    /// unchanged, the same as in the structs.
    /// </summary>
    public string Str
    {
        get => text; set => text = value;
    }
    /// <summary>
    /// Type does not depend on Str, so it is the same for every LineDash instance.
    /// </summary>
    public ContentOperators Type => ContentOperators.LineDash;
}

internal struct RenderingIntent : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.RenderingIntent;
}

internal struct FlatnessTolerance : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.FlatnessTolerance;
}

internal struct GraphicsState : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.GraphicsState;
}

internal struct MarkedContentPoint : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MarkedContentPoint;
}

internal struct MarkedContentPointWithProperties : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MarkedContentPointWithProperties;
}

internal struct EndMarkedContentSequence : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.EndMarkedContentSequence;
}

internal struct Shading : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.Shading;
}

internal struct SetWidthForType3 : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.SetWidthForType3;
}

internal struct SetWidthAndBBoxForType3 : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.SetWidthAndBBoxForType3;
}

internal struct DoXObject : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.DoXObject;
}

internal struct CharacterSpacing : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.CharacterSpacing;
}

internal struct WordSpacing : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.WordSpacing;
}

internal struct HorizontalScaling : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.HorizontalScaling;
}

internal struct TextLeading : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.TextLeading;
}

internal struct TextFont : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.TextFont;
}

internal struct TextRenderingMode : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.TextRenderingMode;
}

internal struct TextRise : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.TextRise;
}

internal struct MoveTextPos : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MoveTextPos;
}

internal struct MoveTextPosWithLeading : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MoveTextPosWithLeading;
}

internal struct TextMatrix : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.TextMatrix;
}

internal struct MoveTextPosToNextLine : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.MoveTextPosToNextLine;
}

internal struct ShowText : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowText;
}

internal struct ShowTextStrings : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowTextStrings;
}

internal struct ShowTextFromNewLine : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowTextFromNewLine;
}

internal struct TextMember70 : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowTextFromNewLineWithSpacing;
}

/// <summary>
/// Type returns ContentOperators.ShowTextFromNewLine, the same value ShowTextFromNewLine reports. Code that branches on
/// Type treats the two alike. Only a type test such as "is TextMember69Alt" tells them apart.
/// </summary>
internal struct TextMember69Alt : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowTextFromNewLine;
}

/// <summary>
/// Type returns ContentOperators.ShowTextFromNewLineWithSpacing, shared with TextMember70. As with TextMember69Alt, only the
/// CLR type distinguishes the pair.
/// </summary>
internal struct TextMember70Alt : IPDFContentOperator
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    public string Str { get => text; set => text = value; }
    public ContentOperators Type => ContentOperators.ShowTextFromNewLineWithSpacing;
}
}
