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

    internal struct CloseSubpath : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.CloseSubpath; } }
    }

    internal struct EndText : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.EndText; } }
    }

    internal struct LineTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.LineTo; } }
    }

    internal struct MoveTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.MoveTo; } }
    }

    internal struct RectangleTo : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.Rectangle; } }
    }

    internal struct SaveGraphicsState : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.SaveGraphicsState; } }
    }

    internal struct UnknownOperator : IPDFContentOperator
    {
        public string Str { get; set; }
        public ContentOperators Type { get { return ContentOperators.UnknownOperator; } }
    }
}
