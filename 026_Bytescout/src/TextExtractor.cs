/*
 * Extracts plain text from a page-style content stream by interpreting its matrix, state and text
 * operations, collecting positioned TextRun records, and then laying those runs out as
 * space-padded lines. ExtractText starts ProcessContent with an identity matrix and passes the
 * collected runs to BuildText. ProcessContent walks operations from a ContentParser and keeps a
 * transformation matrix, a text matrix and a GraphicsState, each with its own save/restore stack.
 * It recomputes renderMatrix, the text matrix times the transformation matrix, whenever either one
 * changes. Form XObjects that pass a dictionary check are processed recursively into the same run
 * list. BuildText sorts the runs, estimates a character width and a line height, and turns
 * horizontal gaps into spaces and vertical jumps into CRLF breaks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class TextExtractor
{
    /// <summary>
    /// Starts from the identity transformation. The result is an empty string when no show-text
    /// operation produced a run.
    /// </summary>
    public static string ExtractText(ResourceSource source, ResourceContext resources)
    {
        List<TextRun> runs = new List<TextRun>();
        ProcessContent(runs, new float[6] { 1f, 0f, 0f, 1f, 0f, 0f }, source, resources);
        return BuildText(runs);
    }

    /// <summary>
    /// Callers pass their own run list, so runs from several streams can be gathered before a
    /// single BuildText call. Each call starts with an empty set of active forms.
    /// </summary>
    public static void ProcessContent(List<TextRun> runs, float[] matrix, ResourceSource source, ResourceContext resources)
    {
        ProcessContent(runs, matrix, source, resources, new HashSet<FormObject>());
    }

    /// <summary>
    /// activeForms holds the forms on the current recursion path. A form already in the set is
    /// skipped, so a form that invokes itself cannot recurse without end. Because the form is
    /// removed in the finally block, it can still be drawn again later in the same stream.
    /// </summary>
    private static void ProcessContent(List<TextRun> runs, float[] matrix, ResourceSource source, ResourceContext resources, HashSet<FormObject> activeForms)
    {
        ContentParser parser = new ContentParser(source);
        parser.SetFlags(ParseFlags.TextOnly);
        Stack<float[]> ctmStack = new Stack<float[]>();
        Stack<float[]> textMatrixStack = new Stack<float[]>();
        Stack<GraphicsState> stateStack = new Stack<GraphicsState>();
        // Copies the caller's matrix because ConcatMatrix overwrites ctm in place through
        // MultiplyInto; without the copy, the caller's array (for example a parent form's
        // formMatrix) would change.
        float[] ctm = new float[6] { matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5] };
        float[] textMatrix = new float[6] { 1f, 0f, 0f, 1f, 0f, 0f };
        GraphicsState state = new GraphicsState();
        // renderMatrix is textMatrix × ctm. Every branch that changes either matrix recomputes it,
        // and runs take their origin from it.
        float[] renderMatrix = new float[6] { 1f, 0f, 0f, 1f, 0f, 0f };
        Multiply(textMatrix, ctm, ref renderMatrix);
        // Sequence number stored in each new run. TextRunComparer uses it as the final
        // tie-breaker, so runs at the same position keep stream order. It is local to each call,
        // so runs from a nested form count again from zero.
        int index = 0;
        // True after a show operation until the next positioning operation. While it is true,
        // AddText and AddTextArray append to the last run instead of starting a new one.
        bool continued = false;
        Operation operation;
        while ((operation = parser.NextOperation()) != null)
        {
            switch (operation.Type)
            {
                case OperationKind.ConcatMatrix:
                    ConcatMatrix(ref ctm, (MatrixOp)operation);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.SaveState:
                    // Pushes copies because SetTextMatrix, MoveText, NextLine and ConcatMatrix
                    // mutate the live arrays in place; pushing the arrays themselves would let
                    // later operations alter the saved state.
                    textMatrixStack.Push(new float[6] { textMatrix[0], textMatrix[1], textMatrix[2], textMatrix[3], textMatrix[4], textMatrix[5] });
                    ctmStack.Push(new float[6] { ctm[0], ctm[1], ctm[2], ctm[3], ctm[4], ctm[5] });
                    stateStack.Push(new GraphicsState(state));
                    break;
                case OperationKind.RestoreState:
                    // The three stacks are always pushed and popped together, so checking one
                    // count covers all three. A restore with nothing saved is ignored.
                    if (textMatrixStack.Count == 0)
                    {
                        break;
                    }
                    textMatrix = textMatrixStack.Pop();
                    ctm = ctmStack.Pop();
                    state = stateStack.Pop();
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.InvokeXObject:
                    {
                        NamedResourceOp namedOp = (NamedResourceOp)operation;
                        // A missing resource, or a resource that is not a FormObject, gives null
                        // through the as-cast and is skipped.
                        FormObject form = resources.GetResource(namedOp.Name, ResourceKind.XObject) as FormObject;
                        if (form == null)
                        {
                            break;
                        }
                        // Only forms whose dictionary holds the name "AppName" with the value
                        // "XrefStates" are processed. All other forms are skipped.
                        NameObject subtype = form.Dictionary["AppName"] as NameObject;
                        if (subtype == null || subtype.GetValue() != "XrefStates")
                        {
                            break;
                        }
                        // HashSet.Add returns false when the form is already on the current path,
                        // which ends the recursion.
                        if (!activeForms.Add(form))
                        {
                            break;
                        }
                        form.Load();
                        // The form matrix defaults to identity. Up to six numeric entries of the
                        // looked-up array overwrite it slot by slot, and a non-number entry leaves
                        // that slot's identity value. For example, the array [2 0 0 2 10 20] gives
                        // a scale of 2 translated by (10, 20).
                        float[] formMatrix = new float[6] { 1f, 0f, 0f, 1f, 0f, 0f };
                        ArrayObject matrixArray = form.Dictionary[ResourceStrings.GetString("", 62569)] as ArrayObject;
                        if (matrixArray != null)
                        {
                            for (int i = 0; i < matrixArray.Count && i < 6; i++)
                            {
                                NumberObject number = matrixArray[i] as NumberObject;
                                if (number != null)
                                {
                                    formMatrix[i] = (float)number.GetValue();
                                }
                            }
                        }
                        // Computes formMatrix × ctm. The left operand is a clone because Multiply
                        // writes result[0] before it reads left[0] again for result[1], so passing
                        // the same array as both left and result would corrupt the product.
                        Multiply((float[])formMatrix.Clone(), ctm, ref formMatrix);
                        try
                        {
                            // The nested call gets the form as its source and a resource context
                            // built from one of the form's dictionary entries. It adds to the same
                            // runs list and starts its own matrices and state from formMatrix.
                            ProcessContent(runs, formMatrix, form, new ResourceContext(form.Dictionary[ResourceStrings.GetString("", 62125)] as DictionaryObject, false), activeForms);
                        }
                        finally
                        {
                            activeForms.Remove(form);
                        }
                        break;
                    }
                // Both BeginText and EndText reset the text matrix to identity and end any
                // continued run.
                case OperationKind.BeginText:
                    continued = false;
                    ResetMatrix(ref textMatrix);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.EndText:
                    continued = false;
                    ResetMatrix(ref textMatrix);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.SetTextMatrix:
                    continued = false;
                    SetTextMatrix(ref textMatrix, (SetMatrixOp)operation);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.MoveText:
                    continued = false;
                    MoveText(ref textMatrix, (MoveTextOp)operation);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.NextLine:
                    continued = false;
                    // Steps down by the current leading in text space, then the render matrix is
                    // refreshed.
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.MoveTextSetLeading:
                    continued = false;
                    // Stores the negated Y offset as the new leading before moving, so later
                    // NextLine operations step by the same distance. For example, Y = -14 gives
                    // leading 14.
                    state.Leading = -((MoveTextLeadingOp)operation).Y;
                    MoveTextLeading(ref textMatrix, (MoveTextLeadingOp)operation);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;
                case OperationKind.SetFont:
                    SetFont(ref state, resources, (SetFontOp)operation);
                    break;
                case OperationKind.SetLeading:
                    state.Leading = ((SetLeadingOp)operation).Leading;
                    break;
                case OperationKind.SetRise:
                    state.Rise = ((SetRiseOp)operation).Rise;
                    break;
                case OperationKind.SetWordSpacing:
                    state.WordSpacing = ((SetWordSpacingOp)operation).WordSpacing;
                    break;
                case OperationKind.SetCharSpacing:
                    state.CharSpacing = ((SetCharSpacingOp)operation).CharSpacing;
                    break;
                case OperationKind.SetHorizontalScale:
                    state.HorizontalScale = ((SetHorizontalScaleOp)operation).Scale;
                    break;
                case OperationKind.ShowText:
                    // Show operations are ignored until a font has been set. Such text adds no run
                    // and does not set continued.
                    if (state.Font == null)
                    {
                        break;
                    }
                    // index is passed by reference because AddText increments it only when it
                    // creates a new run; appending to the previous run leaves index unchanged.
                    AddText(runs, renderMatrix, ref index, state, continued, (ShowTextOp)operation);
                    continued = true;
                    break;
                case OperationKind.ShowTextArray:
                    if (state.Font == null)
                    {
                        break;
                    }
                    AddTextArray(runs, renderMatrix, ref index, state, continued, (ShowTextArrayOp)operation);
                    continued = true;
                    break;
                case OperationKind.NextLineShowText:
                    if (state.Font == null)
                    {
                        break;
                    }
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    // This operation always creates a new run, so the caller increments index here
                    // instead of inside the helper. continued is set afterwards so that a
                    // following plain show appends to this run.
                    AddNextLineText(runs, renderMatrix, index, state, (MoveNextLineShowOp)operation);
                    index++;
                    continued = true;
                    break;
                case OperationKind.NextLineShowTextSpaced:
                    if (state.Font == null)
                    {
                        break;
                    }
                    // The spacing values go into the state before the move, so they stay in effect
                    // for later text as well as for this operation.
                    state.CharSpacing = ((NextLineShowSpacedOp)operation).CharSpacing;
                    state.WordSpacing = ((NextLineShowSpacedOp)operation).WordSpacing;
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    AddNextLineSpacedText(runs, renderMatrix, index, state, (NextLineShowSpacedOp)operation);
                    index++;
                    continued = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Sorts the caller's list in place before laying it out. An empty list returns an empty string
    /// before any averaging is done.
    /// </summary>
    public static string BuildText(List<TextRun> runs)
    {
        if (runs.Count == 0)
        {
            return "";
        }
        StringBuilder builder = new StringBuilder();
        runs.Sort(new TextRunComparer());
        float charWidth = 0f;
        float lineHeight = 0f;
        int charCount = 0;
        // The first pass sums widths, character counts and heights, finds the leftmost X to use as
        // the left margin, and finds the highest Y.
        float minX = runs[0].Position.X;
        float maxY = runs[0].Position.Y;
        for (int i = 0; i < runs.Count; i++)
        {
            charWidth += runs[i].Width;
            charCount += runs[i].Text.Length;
            lineHeight += runs[i].Height;
            if (runs[i].Position.X < minX)
            {
                minX = runs[i].Position.X;
            }
            if (maxY < runs[i].Position.Y)
            {
                maxY = runs[i].Position.Y;
            }
        }
        // Average width per character. For example, runs of width 30 and 20 with 5 characters each
        // give charWidth 5.
        charWidth /= charCount;
        // Refines charWidth from a pair on the same line when the current run is narrower than its
        // character count predicts and the next run starts past its end but before the predicted
        // end. Example: current at X 0 with 4 characters and width 10, charWidth 5, next at X 16;
        // 10 < 16, 10 < 20 and 16 < 20, so charWidth becomes 16 / 4 = 4. Later pairs are tested
        // against the updated value.
        for (int i = 0; i < runs.Count - 1; i++)
        {
            TextRun current = runs[i];
            TextRun next = runs[i + 1];
            if (current.Position.X + current.Width < next.Position.X && current.Width < current.Text.Length * charWidth && IsSameLine(current, next))
            {
                if (next.Position.X < current.Position.X + current.Text.Length * charWidth)
                {
                    if (Math.Abs(next.Position.X - current.Position.X) != 0f)
                    {
                        charWidth = Math.Abs(next.Position.X - current.Position.X) / current.Text.Length;
                    }
                }
            }
        }
        lineHeight /= runs.Count;
        float lastY = maxY;
        int spaces = 0;
        int column = 0;
        // Indents the first run by its distance from the left margin in characters. A run at the
        // margin gets no spaces.
        if (runs[0].Position.X - minX > 0f)
        {
            spaces = Round((runs[0].Position.X - minX) / charWidth);
        }
        builder.Append(' ', spaces);
        float lastHeight = runs[0].Height;
        builder.Append(runs[0].Text);
        column += runs[0].Text.Length + spaces;
        PdfFont lastFont = runs[0].Font;
        for (int i = 1; i < runs.Count; i++)
        {
            if (lastY != runs[i].Position.Y)
            {
                // A change of Y combined with a move to the left starts a new line. A vertical
                // jump larger than twice the average height adds a blank line; for example, with
                // lineHeight 12 a jump of 30 exceeds 24 and gives two CRLFs.
                if (runs[i].Position.X < runs[i - 1].Position.X)
                {
                    if (Math.Abs(lastY - runs[i].Position.Y) > lineHeight * 2f)
                    {
                        builder.Append("\r\n");
                    }
                    builder.Append("\r\n");
                    column = 0;
                    // column has just been reset to zero, so the padding is the run's absolute
                    // distance from the left margin in characters.
                    spaces = Round((runs[i].Position.X - minX) / charWidth) - column;
                    if (spaces < 0)
                    {
                        spaces = 0;
                    }
                    builder.Append(' ', spaces);
                }
                else if (lastY - lastHeight / 2f < runs[i].Position.Y)
                {
                    // The object cast makes this a reference comparison of the two font instances.
                    if ((object)lastFont == runs[i].Font)
                    {
                        spaces = ComputeSpaceCount(runs, i, charWidth, minX, column);
                        if (spaces < 0)
                        {
                            spaces = 0;
                        }
                        // A gap worth more than two spaces is recomputed against the absolute
                        // column grid, so wide gaps line up with the left margin instead of
                        // accumulating rounding error.
                        if (spaces > 2)
                        {
                            spaces = Round((runs[i].Position.X - minX) / charWidth) - column;
                        }
                        if (spaces < 0)
                        {
                            spaces = 0;
                        }
                        builder.Append(' ', spaces);
                    }
                    else
                    {
                        spaces = ComputeSpaceCount(runs, i, charWidth, minX, column);
                        if (spaces < 0)
                        {
                            spaces = 0;
                        }
                        builder.Append(' ', spaces);
                    }
                }
                else
                {
                    if (Math.Abs(lastY - runs[i].Position.Y) > lineHeight * 2f)
                    {
                        builder.Append("\r\n");
                    }
                    builder.Append("\r\n");
                    column = 0;
                    spaces = Round((runs[i].Position.X - minX) / charWidth) - column;
                    if (spaces < 0)
                    {
                        spaces = 0;
                    }
                    builder.Append(' ', spaces);
                }
            }
            else if ((object)lastFont == runs[i].Font)
            {
                spaces = ComputeSpaceCount(runs, i, charWidth, minX, column);
                if (spaces < 0)
                {
                    spaces = 0;
                }
                if (spaces > 2)
                {
                    spaces = Round((runs[i].Position.X - minX) / charWidth) - column;
                }
                if (spaces < 0)
                {
                    spaces = 0;
                }
                builder.Append(' ', spaces);
            }
            else
            {
                spaces = ComputeSpaceCount(runs, i, charWidth, minX, column);
                if (spaces < 0)
                {
                    spaces = 0;
                }
                builder.Append(' ', spaces);
            }
            builder.Append(runs[i].Text);
            // column counts the characters written on the current line, padding included. The
            // absolute-position branches subtract it to get the spaces still needed.
            column += runs[i].Text.Length + spaces;
            lastY = runs[i].Position.Y;
            lastHeight = runs[i].Height;
            lastFont = runs[i].Font;
        }
        return builder.ToString();
    }

    /// <summary>
    /// When font size and scale match, the gap between the previous run's end and this run's start
    /// is divided by an assumed space of 0.2 × size × scale. Example: size 10, scale 1 and gap 2
    /// give 1. A result above 1 is recomputed with the average charWidth. Otherwise the count is
    /// the absolute column minus the current column. The result can be negative, and callers clamp
    /// it.
    /// </summary>
    private static int ComputeSpaceCount(List<TextRun> runs, int index, float charWidth, float minX, int column)
    {
        int count = 0;
        TextRun previous = runs[index - 1];
        TextRun current = runs[index];
        if (previous.FontSize == current.FontSize && previous.Scale == current.Scale)
        {
            float scale = current.Scale;
            float gap = -previous.Width + current.Position.X - previous.Position.X;
            count = Round(gap * 1000f / (current.FontSize * 200f * scale));
            if (count > 1)
            {
                count = Round(gap / charWidth);
            }
        }
        else
        {
            count = Round((current.Position.X - minX) / charWidth) - column;
        }
        return count;
    }

    /// <summary>
    /// Adds 0.5 and truncates toward zero. Non-negative values round half up (2.5 gives 3), while
    /// values between -1.5 and 0.5 give 0 (-1.2 gives 0).
    /// </summary>
    private static int Round(float value)
    {
        return (int)(value + 0.5f);
    }

    /// <summary>
    /// Returns the translation part of the matrix, adjusted for the dominant rotation. If both
    /// diagonal scales are negative it negates both coordinates; if the off-diagonal terms dominate
    /// it swaps the coordinates with a sign flip. Example: [0 1 -1 0 50 70] has antiDiagonal 2 &gt;
    /// 0 and matrix[2] &lt; 0, so the origin is (70, -50).
    /// </summary>
    private static PointF GetOrigin(float[] matrix)
    {
        float diagonal = Math.Abs(matrix[0]) + Math.Abs(matrix[3]);
        float antiDiagonal = Math.Abs(matrix[1]) + Math.Abs(matrix[2]);
        if (diagonal > antiDiagonal && matrix[0] < 0f && matrix[3] < 0f)
        {
            return new PointF(-matrix[4], -matrix[5]);
        }
        if (diagonal < antiDiagonal && matrix[1] < 0f)
        {
            return new PointF(-matrix[5], matrix[4]);
        }
        if (diagonal < antiDiagonal && matrix[2] < 0f)
        {
            return new PointF(matrix[5], -matrix[4]);
        }
        return new PointF(matrix[4], matrix[5]);
    }

    /// <summary>
    /// X positions closer than this are treated as equal by MergeRuns.
    /// </summary>
    private static float Tolerance()
    {
        return 0.01f;
    }

    /// <summary>
    /// Overlays the non-whitespace characters of the narrower run onto the wider one, starting at
    /// the character offset that the X difference maps to. Example: first at X 0 with width 50 and
    /// 10 characters, second at X 20, gives offset 20 × 10 / 50 = 4. It returns 0 after writing
    /// into first and 1 after writing into second. With equal widths nothing is changed, and the
    /// result is 0 when first has fewer spaces.
    /// </summary>
    private static int MergeRuns(TextRun first, TextRun second)
    {
        if (first.Width > second.Width)
        {
            int target = (int)(Math.Abs(second.Position.X - first.Position.X) * first.Text.Length / first.Width);
            int source = 0;
            if (Math.Abs(first.Position.X - second.Position.X) < Tolerance())
            {
                target = 0;
            }
            while (target < first.Text.Length && source < second.Text.Length)
            {
                if (!IsWhitespace(second.Text[source]))
                {
                    first.Text[target] = second.Text[source];
                }
                target++;
                source++;
            }
            while (source < second.Text.Length)
            {
                first.Text.Append(second.Text[source]);
                source++;
            }
            // The wider run is extended only when the narrower one reaches past its right edge.
            if (second.Position.X + second.Width > first.Position.X + first.Width)
            {
                first.Width = first.Width + (second.Position.X + second.Width - (first.Position.X + first.Width));
            }
            return 0;
        }
        if (first.Width < second.Width)
        {
            int source = (int)(Math.Abs(second.Position.X - first.Position.X) * first.Text.Length / first.Width);
            int target = 0;
            if (Math.Abs(first.Position.X - second.Position.X) < Tolerance())
            {
                source = 0;
            }
            while (source < first.Text.Length && target < second.Text.Length)
            {
                if (!IsWhitespace(first.Text[source]))
                {
                    second.Text[target] = first.Text[source];
                }
                source++;
                target++;
            }
            source = (int)(Math.Abs(second.Position.X - first.Position.X) * first.Text.Length / first.Width);
            for (int i = 0; i < source; i++)
            {
                second.Text.Insert(0, first.Text[i]);
            }
            second.Width = second.Width + (second.Position.X - first.Position.X);
            return 1;
        }
        if (CountSpaces(first.Text.ToString()) < CountSpaces(second.Text.ToString()))
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Only space, tab and carriage return count as whitespace here.
    /// </summary>
    private static bool IsWhitespace(char c)
    {
        return c == ' ' || c == '\t' || c == '\r';
    }

    /// <summary>
    /// Runs are on the same line when their Y values are equal, or when the second run does not
    /// start left of the first and its Y is above the first's Y minus half its height.
    /// </summary>
    private static bool IsSameLine(TextRun first, TextRun second)
    {
        if (first.Position.Y == second.Position.Y)
        {
            return true;
        }
        if (second.Position.X < first.Position.X)
        {
            return false;
        }
        if (first.Position.Y - first.Height / 2f < second.Position.Y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Concatenates the decoded string items. A numeric item n becomes an offset of -n × size /
    /// 1000. Example: -250 at size 12 gives 3; with a space width of 3 this passes the half-space
    /// test of 1.5 and adds (int)(3 / 3 + 0.5) = 1 space. A numeric item in last position is
    /// ignored for both spaces and width.
    /// </summary>
    private static void AddTextArray(List<TextRun> runs, float[] matrix, ref int index, GraphicsState state, bool continued, ShowTextArrayOp operation)
    {
        StringBuilder builder = new StringBuilder();
        float scale = GetScale(matrix);
        float height = state.Font.GetHeight(state.FontSize) * scale;
        float width = 0f;
        for (int j = 0; j < operation.Items.Length; j++)
        {
            if (operation.Items[j] is StringObject)
            {
                string text = state.Font.DecodeText(operation.Items[j] as StringObject);
                float textWidth = state.Font.GetTextWidth(operation.Items[j] as StringObject, state.FontSize);
                float wordSpacing = GetWordSpacingWidth(state, text);
                StringBuilder part = new StringBuilder(text);
                float charSpacing = ApplyCharSpacing(state, part);
                // Each part's width is scaled by the horizontal scale percentage and by the render
                // matrix scale.
                width += (textWidth + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
                builder.Append(part);
            }
            else
            {
                float adjustment = -(float)operation.Items[j] * state.FontSize / 1000f;
                if (j != operation.Items.Length - 1)
                {
                    if (adjustment > 0f)
                    {
                        float spaceWidth = GetSpaceWidth(state);
                        if (adjustment >= spaceWidth / 2f)
                        {
                            builder.Append(' ', (int)(adjustment / spaceWidth + 0.5f));
                        }
                    }
                    width += adjustment * state.HorizontalScale * scale / 100f;
                }
            }
        }
        // A new run is created at the render origin unless the previous show was not followed by a
        // repositioning operation.
        if (!continued)
        {
            runs.Add(new TextRun(GetOrigin(matrix), builder, state.Font, state.FontSize, width, height, index, scale));
            index++;
            return;
        }
        // When appending, a nonzero word spacing inserts round(wordSpacing / spaceWidth) spaces
        // between the pieces. For example, 6 / 3 gives 2 spaces, and the spacing is added to the
        // width.
        if (state.WordSpacing != 0f)
        {
            runs[runs.Count - 1].Text.Append(' ', (int)(state.WordSpacing / GetSpaceWidth(state) + 0.5f));
            width += state.WordSpacing * state.HorizontalScale * scale / 100f;
        }
        runs[runs.Count - 1].Text.Append(builder);
        runs[runs.Count - 1].Width += width;
    }

    private static void AddText(List<TextRun> runs, float[] matrix, ref int index, GraphicsState state, bool continued, ShowTextOp operation)
    {
        float textWidth = state.Font.GetTextWidth(operation.Text, state.FontSize);
        string text = state.Font.DecodeText(operation.Text);
        float wordSpacing = GetWordSpacingWidth(state, text);
        StringBuilder builder = new StringBuilder(text);
        float charSpacing = ApplyCharSpacing(state, builder);
        float scale = GetScale(matrix);
        // Example: a text width of 40 with no spacing, a horizontal scale of 100 and a matrix
        // scale of 1 gives a run width of 40.
        float width = (textWidth + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
        float height = state.Font.GetHeight(state.FontSize) * scale;
        if (!continued)
        {
            runs.Add(new TextRun(GetOrigin(matrix), builder, state.Font, state.FontSize, width, height, index, scale));
            index++;
            return;
        }
        if (state.WordSpacing != 0f)
        {
            runs[runs.Count - 1].Text.Append(' ', (int)(state.WordSpacing / GetSpaceWidth(state) + 0.5f));
            width += state.WordSpacing * state.HorizontalScale * scale / 100f;
        }
        runs[runs.Count - 1].Text.Append(builder);
        runs[runs.Count - 1].Width += width;
    }

    /// <summary>
    /// Always adds a new run, and index is passed by value because the caller increments it.
    /// </summary>
    private static void AddNextLineText(List<TextRun> runs, float[] matrix, int index, GraphicsState state, MoveNextLineShowOp operation)
    {
        float textWidth = state.Font.GetTextWidth(operation.Text, state.FontSize);
        string text = state.Font.DecodeText(operation.Text);
        float wordSpacing = GetWordSpacingWidth(state, text);
        StringBuilder builder = new StringBuilder(text);
        float charSpacing = ApplyCharSpacing(state, builder);
        float scale = GetScale(matrix);
        float width = (textWidth + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
        float height = state.Font.GetHeight(state.FontSize) * scale;
        runs.Add(new TextRun(GetOrigin(matrix), builder, state.Font, state.FontSize, width, height, index, scale));
    }

    private static void AddNextLineSpacedText(List<TextRun> runs, float[] matrix, int index, GraphicsState state, NextLineShowSpacedOp operation)
    {
        float textWidth = state.Font.GetTextWidth(operation.Text, state.FontSize);
        string text = state.Font.DecodeText(operation.Text);
        float wordSpacing = GetWordSpacingWidth(state, text);
        StringBuilder builder = new StringBuilder(text);
        float charSpacing = ApplyCharSpacing(state, builder);
        float scale = GetScale(matrix);
        float width = (textWidth + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
        float height = state.Font.GetHeight(state.FontSize) * scale;
        runs.Add(new TextRun(GetOrigin(matrix), builder, state.Font, state.FontSize, width, height, index, scale));
    }

    /// <summary>
    /// Word spacing adds width once per space character, and only when the font has a space
    /// character.
    /// </summary>
    private static float GetWordSpacingWidth(GraphicsState state, string text)
    {
        if (state.WordSpacing != 0f)
        {
            CompositeFont compositeFont = state.Font as CompositeFont;
            if (compositeFont != null && state.Font is SimpleFont)
            {
                return 0f;
            }
            if (state.Font.HasChar(' '))
            {
                return CountSpaces(text) * state.WordSpacing;
            }
        }
        return 0f;
    }

    /// <summary>
    /// When character spacing is at least half a space width, it inserts `count` hair spaces
    /// (U+200A) after every original character except the last, and adds CharSpacing once per
    /// insertion. Example: "abc" with count 1 becomes a·b·c and adds 2 × CharSpacing. Otherwise
    /// CharSpacing is added only once, whatever the text length.
    /// </summary>
    private static float ApplyCharSpacing(GraphicsState state, StringBuilder text)
    {
        float spaceWidth = GetSpaceWidth(state);
        float total = 0f;
        if (state.CharSpacing >= spaceWidth / 2f)
        {
            int count = (int)(state.CharSpacing / spaceWidth + 0.5f);
            for (int i = 0; i < text.Length - 1; i += count + 1)
            {
                text.Insert(i + 1, "\u200a", count);
                total += state.CharSpacing;
            }
        }
        else
        {
            total += state.CharSpacing;
        }
        return total;
    }

    /// <summary>
    /// Falls back to 0.4 × font size when the font reports zero (size 10 gives 4), so callers that
    /// divide by this value get a nonzero width whenever the font size is nonzero.
    /// </summary>
    private static float GetSpaceWidth(GraphicsState state)
    {
        float width = state.Font.GetCharWidth(' ', state.FontSize);
        if (width == 0f)
        {
            width = 0.4f * state.FontSize;
        }
        return width;
    }

    /// <summary>
    /// Counts only U+0020. Tabs and other whitespace are not counted.
    /// </summary>
    private static int CountSpaces(string text)
    {
        int count = 0;
        int position = text.IndexOf(' ', 0);
        while (position != -1)
        {
            count++;
            position = text.IndexOf(' ', position + 1);
        }
        return count;
    }

    /// <summary>
    /// Length of the vector (a + c, b + d) divided by √2. Identity gives 1, a uniform scale of 2
    /// gives 2, and the 90° rotation [0 1 -1 0] gives √(2/2) = 1.
    /// </summary>
    private static float GetScale(float[] matrix)
    {
        return (float)Math.Sqrt(((matrix[0] + matrix[2]) * (matrix[0] + matrix[2]) + (matrix[1] + matrix[3]) * (matrix[1] + matrix[3])) / 2f);
    }

    /// <summary>
    /// Translates by (X, Y) in text space, mapped through the linear part of the current text
    /// matrix.
    /// </summary>
    private static void MoveText(ref float[] matrix, MoveTextOp operation)
    {
        matrix[4] += operation.X * matrix[0] + operation.Y * matrix[2];
        matrix[5] += operation.X * matrix[1] + operation.Y * matrix[3];
    }

    /// <summary>
    /// Same arithmetic as MoveText; the caller has already stored the leading from Y.
    /// </summary>
    private static void MoveTextLeading(ref float[] matrix, MoveTextLeadingOp operation)
    {
        matrix[4] += operation.X * matrix[0] + operation.Y * matrix[2];
        matrix[5] += operation.X * matrix[1] + operation.Y * matrix[3];
    }

    /// <summary>
    /// Moves by (0, -leading) in text space. With identity and leading 14, Y drops by 14.
    /// </summary>
    private static void NextLine(ref float[] matrix, float leading)
    {
        matrix[4] -= leading * matrix[2];
        matrix[5] -= leading * matrix[3];
    }

    /// <summary>
    /// The font is replaced only when the resource is a dictionary; otherwise the previous font
    /// stays. The size is updated in both cases.
    /// </summary>
    private static void SetFont(ref GraphicsState state, ResourceContext resources, SetFontOp operation)
    {
        ResourceSource fontResource = resources.GetResource(operation.FontName, ResourceKind.Font);
        if (fontResource is DictionaryObject)
        {
            state.Font = PdfFont.Create(fontResource as DictionaryObject);
        }
        state.FontSize = operation.FontSize;
    }

    /// <summary>
    /// Replaces the text matrix outright instead of concatenating with its previous value.
    /// </summary>
    private static void SetTextMatrix(ref float[] matrix, SetMatrixOp operation)
    {
        matrix[0] = operation.A;
        matrix[1] = operation.B;
        matrix[2] = operation.C;
        matrix[3] = operation.D;
        matrix[4] = operation.E;
        matrix[5] = operation.F;
    }

    private static void ResetMatrix(ref float[] matrix)
    {
        matrix[0] = 1f;
        matrix[1] = 0f;
        matrix[2] = 0f;
        matrix[3] = 1f;
        matrix[4] = 0f;
        matrix[5] = 0f;
    }

    /// <summary>
    /// ctm becomes operation × ctm, written into the same array.
    /// </summary>
    private static void ConcatMatrix(ref float[] matrix, MatrixOp operation)
    {
        MultiplyInto(new float[6] { operation.A, operation.B, operation.C, operation.D, operation.E, operation.F }, ref matrix);
    }

    /// <summary>
    /// Affine product in six-element form [a b c d e f], where left is applied first and then
    /// right. The result is written element by element while left and right are still being read,
    /// so result must not be the same array as either operand.
    /// </summary>
    private static void Multiply(float[] left, float[] right, ref float[] result)
    {
        result[0] = left[0] * right[0] + left[1] * right[2];
        result[1] = left[0] * right[1] + left[1] * right[3];
        result[2] = left[2] * right[0] + left[3] * right[2];
        result[3] = left[2] * right[1] + left[3] * right[3];
        result[4] = left[4] * right[0] + left[5] * right[2] + right[4];
        result[5] = left[4] * right[1] + left[5] * right[3] + right[5];
    }

    /// <summary>
    /// All six products go into temporaries before right is overwritten, so right can be both an
    /// input and the output.
    /// </summary>
    private static void MultiplyInto(float[] left, ref float[] right)
    {
        float m0 = left[0] * right[0] + left[1] * right[2];
        float m1 = left[0] * right[1] + left[1] * right[3];
        float m2 = left[2] * right[0] + left[3] * right[2];
        float m3 = left[2] * right[1] + left[3] * right[3];
        float m4 = left[4] * right[0] + left[5] * right[2] + right[4];
        float m5 = left[4] * right[1] + left[5] * right[3] + right[5];
        right[0] = m0;
        right[1] = m1;
        right[2] = m2;
        right[3] = m3;
        right[4] = m4;
        right[5] = m5;
    }

    /// <summary>
    /// Orders runs top to bottom (higher Y first) and left to right, with stream index as the last
    /// tie-breaker. A run that is slightly higher but further right still sorts after a run to its
    /// left when the Y gap is within half that run's height. Example: A at (50, 102) and B at (10,
    /// 100) with height 10 give 105 ≥ 102, so B sorts first.
    /// </summary>
    private class TextRunComparer : IComparer<TextRun>
    {
        public int Compare(TextRun textA, TextRun textB)
        {
            if (textA.Position.Y > textB.Position.Y)
            {
                if (textA.Position.X < textB.Position.X)
                {
                    return -1;
                }
                if (textA.Position.X > textB.Position.X)
                {
                    if (textB.Position.Y + textB.Height / 2f >= textA.Position.Y)
                    {
                        return 1;
                    }
                    return -1;
                }
                if (textA.Index < textB.Index)
                {
                    return -1;
                }
                if (textA.Index > textB.Index)
                {
                    return 1;
                }
            }
            if (textA.Position.Y < textB.Position.Y)
            {
                if (textA.Position.X < textB.Position.X)
                {
                    if (textA.Position.Y + textA.Height / 2f >= textB.Position.Y)
                    {
                        return -1;
                    }
                    return 1;
                }
                if (textA.Position.X > textB.Position.X)
                {
                    return 1;
                }
                if (textA.Index < textB.Index)
                {
                    return -1;
                }
                if (textA.Index > textB.Index)
                {
                    return 1;
                }
            }
            if (textA.Position.X < textB.Position.X)
            {
                return -1;
            }
            if (textA.Position.X > textB.Position.X)
            {
                return 1;
            }
            if (textA.Index < textB.Index)
            {
                return -1;
            }
            if (textA.Index > textB.Index)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Text state that is copied on save and restored on restore. HorizontalScale is a percentage;
    /// its default of 100 leaves widths unscaled.
    /// </summary>
    private class GraphicsState
    {
        private float charSpacing;
        private float wordSpacing;
        private float horizontalScale;
        private float leading;
        private float fontSize;
        private PdfFont font;
        private TextRenderMode renderMode;
        private float rise;

        public float CharSpacing
        {
            get
            {
                return charSpacing;
            }
            set
            {
                charSpacing = value;
            }
        }

        public float WordSpacing
        {
            get
            {
                return wordSpacing;
            }
            set
            {
                wordSpacing = value;
            }
        }

        public float HorizontalScale
        {
            get
            {
                return horizontalScale;
            }
            set
            {
                horizontalScale = value;
            }
        }

        public float Leading
        {
            get
            {
                return leading;
            }
            set
            {
                leading = value;
            }
        }

        public float FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
            }
        }

        public TextRenderMode RenderMode
        {
            get
            {
                return renderMode;
            }
            set
            {
                renderMode = value;
            }
        }

        public float Rise
        {
            get
            {
                return rise;
            }
            set
            {
                rise = value;
            }
        }

        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        public void Reset()
        {
            charSpacing = 0f;
            wordSpacing = 0f;
            horizontalScale = 100f;
            leading = 0f;
            fontSize = 0f;
            renderMode = TextRenderMode.Fill;
            rise = 0f;
            font = null;
        }

        public GraphicsState()
        {
            charSpacing = 0f;
            wordSpacing = 0f;
            horizontalScale = 100f;
            leading = 0f;
            fontSize = 0f;
            renderMode = TextRenderMode.Fill;
            rise = 0f;
            font = null;
        }

        /// <summary>
        /// Copies every value. The font is shared by reference, so a saved state and the live state
        /// point to the same font object.
        /// </summary>
        public GraphicsState(GraphicsState other)
        {
            charSpacing = other.charSpacing;
            wordSpacing = other.wordSpacing;
            horizontalScale = other.horizontalScale;
            leading = other.leading;
            fontSize = other.fontSize;
            renderMode = other.renderMode;
            rise = other.rise;
            font = other.font;
        }
    }
}
