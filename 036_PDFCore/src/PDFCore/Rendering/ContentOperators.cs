using System;

namespace PDFCore.Rendering
{
    /// <summary>
    /// Kinds of content stream operators read by PDFContentStreamParser.
    /// </summary>
    internal enum ContentOperators
    {
        BeginInlineImage,
        BeginMarkedContentSequence,
        BeginMarkedContentSequenceWithProperties,
        BeginText,
        BezierCurve,
        BezierCurve2,
        BezierCurve3,
        CMYKColorSpaceForNonStroking,
        CMYKColorSpaceForStroking,
        CharacterSpacing,
        ClipPathEvenOdd,
        ClipPathNonZero,
        CloseFillStrokePathEvenOdd,
        CloseFillStrokePathNonZero,
        CloseStrokePath,
        CloseSubpath,
        ColorForNonStroking,
        ColorForNonStrokingEx,
        ColorForStroking,
        ColorForStrokingEx,
        ColorSpaceForNonStroking,
        ColorSpaceForStroking,
        DoXObject,
        EndMarkedContentSequence,
        EndPath,
        EndText,
        FillPathEvenOdd,
        FillPathNonZero,
        FillStrokePathEvenOdd,
        FillStrokePathNonZero,
        FlatnessTolerance,
        GraphicsState,
        GrayColorSpaceForNonStroking,
        GrayColorSpaceForStroking,
        HorizontalScaling,
        LineCap,
        LineDash,
        LineJoin,
        LineTo,
        LineWidth,
        MarkedContentPoint,
        MarkedContentPointWithProperties,
        MiterLimit,
        MoveTextPos,
        MoveTextPosToNextLine,
        MoveTextPosWithLeading,
        MoveTo,
        RGBColorSpaceForNonStroking,
        RGBColorSpaceForStroking,
        Rectangle,
        RenderingIntent,
        RestoreGraphicsState,
        SaveGraphicsState,
        SetWidthAndBBoxForType3,
        SetWidthForType3,
        Shading,
        ShowText,
        ShowTextFromNewLine,
        ShowTextFromNewLineWithSpacing,
        ShowTextStrings,
        StrokePath,
        TextFont,
        TextLeading,
        TextMatrix,
        TextRenderingMode,
        TextRise,
        Transform,
        UnknownOperator,
        WordSpacing,
    }

    /// <summary>
    /// An operator read from a content stream: its operand text and its kind.
    /// </summary>
    internal interface IPDFContentOperator
    {
        string Str { get; set; }
        ContentOperators Type { get; }
    }

    internal struct BeginInlineImage : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BeginInlineImage; } }
    }

    internal struct BeginMarkedContentSequence : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BeginMarkedContentSequence; } }
    }

    internal struct BeginMarkedContentSequenceWithProperties : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BeginMarkedContentSequenceWithProperties; } }
    }

    internal struct BeginText : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BeginText; } }
    }

    internal struct BezierCurve : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BezierCurve; } }
    }

    internal struct BezierCurve2 : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BezierCurve2; } }
    }

    internal struct BezierCurve3 : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.BezierCurve3; } }
    }

    internal struct CMYKColorSpaceForNonStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CMYKColorSpaceForNonStroking; } }
    }

    internal struct CMYKColorSpaceForStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CMYKColorSpaceForStroking; } }
    }

    internal struct CharacterSpacing : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CharacterSpacing; } }
    }

    internal struct ClipPathEvenOdd : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ClipPathEvenOdd; } }
    }

    internal struct ClipPathNonZero : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ClipPathNonZero; } }
    }

    internal struct CloseFillStrokePathEvenOdd : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CloseFillStrokePathEvenOdd; } }
    }

    internal struct CloseFillStrokePathNonZero : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CloseFillStrokePathNonZero; } }
    }

    internal struct CloseStrokePath : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CloseStrokePath; } }
    }

    internal struct CloseSubpath : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CloseSubpath; } }
    }

    internal struct ColorForNonStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorForNonStroking; } }
    }

    internal struct ColorForNonStrokingEx : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorForNonStrokingEx; } }
    }

    internal struct ColorForStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorForStroking; } }
    }

    internal struct ColorForStrokingEx : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorForStrokingEx; } }
    }

    internal struct ColorSpaceForNonStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorSpaceForNonStroking; } }
    }

    internal struct ColorSpaceForStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ColorSpaceForStroking; } }
    }

    internal struct DoXObject : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.DoXObject; } }
    }

    internal struct EndMarkedContentSequence : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.EndMarkedContentSequence; } }
    }

    internal struct EndPath : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.EndPath; } }
    }

    internal struct EndText : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.EndText; } }
    }

    internal struct FillPathEvenOdd : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.FillPathEvenOdd; } }
    }

    internal struct FillPathNonZero : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.FillPathNonZero; } }
    }

    internal struct FillStrokePathEvenOdd : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.FillStrokePathEvenOdd; } }
    }

    internal struct FillStrokePathNonZero : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.FillStrokePathNonZero; } }
    }

    internal struct FlatnessTolerance : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.FlatnessTolerance; } }
    }

    internal struct GraphicsState : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.GraphicsState; } }
    }

    internal struct GrayColorSpaceForNonStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.GrayColorSpaceForNonStroking; } }
    }

    internal struct GrayColorSpaceForStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.GrayColorSpaceForStroking; } }
    }

    internal struct HorizontalScaling : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.HorizontalScaling; } }
    }

    internal struct LineCapStyle : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineCap; } }
    }

    internal struct LineDash : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineDash; } }
    }

    internal struct LineJoinStyle : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineJoin; } }
    }

    internal struct LineTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineTo; } }
    }

    internal struct LineWidth : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineWidth; } }
    }

    internal struct MarkedContentPoint : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MarkedContentPoint; } }
    }

    internal struct MarkedContentPointWithProperties : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MarkedContentPointWithProperties; } }
    }

    internal struct MiterLimit : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MiterLimit; } }
    }

    internal struct MoveTextPos : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MoveTextPos; } }
    }

    internal struct MoveTextPosToNextLine : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MoveTextPosToNextLine; } }
    }

    internal struct MoveTextPosWithLeading : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MoveTextPosWithLeading; } }
    }

    internal struct MoveTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MoveTo; } }
    }

    internal struct RGBColorSpaceForNonStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.RGBColorSpaceForNonStroking; } }
    }

    internal struct RGBColorSpaceForStroking : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.RGBColorSpaceForStroking; } }
    }

    internal struct RectangleTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.Rectangle; } }
    }

    internal struct RenderingIntent : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.RenderingIntent; } }
    }

    internal struct RestoreGraphicsState : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.RestoreGraphicsState; } }
    }

    internal struct SaveGraphicsState : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.SaveGraphicsState; } }
    }

    internal struct SetWidthAndBBoxForType3 : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.SetWidthAndBBoxForType3; } }
    }

    internal struct SetWidthForType3 : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.SetWidthForType3; } }
    }

    internal struct Shading : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.Shading; } }
    }

    internal struct ShowText : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ShowText; } }
    }

    internal struct ShowTextFromNewLine : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ShowTextFromNewLine; } }
    }

    internal struct ShowTextStrings : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.ShowTextStrings; } }
    }

    internal struct StrokePath : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.StrokePath; } }
    }

    internal struct TextFont : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.TextFont; } }
    }

    internal struct TextLeading : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.TextLeading; } }
    }

    internal struct TextMatrix : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.TextMatrix; } }
    }

    internal struct TextRenderingMode : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.TextRenderingMode; } }
    }

    internal struct TextRise : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.TextRise; } }
    }

    internal struct Transform : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.Transform; } }
    }

    internal struct UnknownOperator : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.UnknownOperator; } }
    }

    internal struct WordSpacing : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.WordSpacing; } }
    }
}
