/*
 * Turns page content bytes into a sequence of operator objects, one per call to ReadContent.
 * Numbers, names, strings, arrays and dictionaries are pushed onto an operand stack as they are
 * read. When an operator token appears, ReadOperator matches it against a fixed token set and
 * checks the current ParseFlags, and a Create method pops the operands it needs and builds the
 * result. The stack is cleared after every operator token, whether or not it produced an object.
 * Content comes from one stream, from an array of streams read in order through MoveToNextStream,
 * or from a caller-supplied Stream, and SetMode can narrow which operators are produced.
 */
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

internal class PdfContentParser
{
    /// <summary>
    /// Operands read since the last operator token. The top is the operand written last, so Create
    /// methods pop in reverse of source order.
    /// </summary>
    private Stack<IChainNode> operands;
    /// <summary>
    /// Tokenizer shared by every read. Its current byte is the one-byte lookahead that ReadContent
    /// and the inline-image readers dispatch on.
    /// </summary>
    private PdfParser parser;
    /// <summary>
    /// Decides for each operator whether ReadOperator builds an object or returns null. SetMode
    /// replaces it whole.
    /// </summary>
    private ParseFlags flags;
    /// <summary>
    /// Content not yet handed to the parser: a stream, an array of streams, or null once nothing
    /// more remains to load.
    /// </summary>
    private IChainNode source;
    /// <summary>
    /// Position in an array source of the next element MoveToNextStream will try. It is unused when
    /// the source is a single stream.
    /// </summary>
    private int arrayIndex = 0;

    /// <summary>
    /// Starts the parser on an empty stream so that it exists before MoveToNextStream swaps in the
    /// first real stream of content. Basic mode enables every operator.
    /// </summary>
    internal PdfContentParser(IChainNode content)
    {
        flags = new ParseFlags(ParseMode.Basic);
        source = content;
        parser = new PdfParser(Stream.Null, null, null, 512);
        operands = new Stack<IChainNode>();
        // Loads the first stream. If the content holds none, the parser stays on the empty stream
        // and ReadContent finds no further stream to switch to.
        MoveToNextStream();
    }

    /// <summary>
    /// Reads one caller-supplied stream. The source stays null, so reaching the end of this stream
    /// ends parsing instead of moving on to more content.
    /// </summary>
    internal PdfContentParser(Stream stream)
    {
        flags = new ParseFlags(ParseMode.Basic);
        // Rewinds the stream, so the caller's position is ignored. Setting Position requires a
        // seekable stream.
        stream.Position = 0;
        parser = new PdfParser(stream, null, null, 512);
        operands = new Stack<IChainNode>();
    }

    /// <summary>
    /// Takes effect from the next operator read. Operands already on the stack are kept.
    /// </summary>
    internal void SetMode(ParseMode mode)
    {
        flags = new ParseFlags(mode);
    }

    /// <summary>
    /// Returns the next operator object, or null once every stream is exhausted. Operator tokens
    /// that are unknown, disabled by the flags, or lacking valid operands yield nothing, and the
    /// loop reads on. Operands are not cleared when moving between streams, so numbers at the end
    /// of one stream can feed an operator at the start of the next.
    /// </summary>
    internal IStreamedObject ReadContent()
    {
        for (; ; )
        {
            if (PdfParser.IsWhitespace(parser.CurrentByte))
            {
                parser.SkipWhitespace();
            }
            int current = parser.CurrentByte;
            // A value of -1 marks the end of the current stream's data. A successful switch just
            // repeats the loop on the new stream.
            if (current == -1)
            {
                if (!MoveToNextStream())
                {
                    return null;
                }
            }
            else
            {
                switch (current)
                {
                    // 37 is '%'. The rest of the comment is skipped without touching the operand
                    // stack.
                    case 37:
                        parser.SkipComment();
                        break;
                    // 47 is '/', the start of a name operand.
                    case 47:
                        PushName();
                        break;
                    // 60 is '<'. Both '<<' dictionaries and '<...>' hex strings start with it, so
                    // the parser decides which one follows.
                    case 60:
                        PushDictionaryOrHexString();
                        break;
                    // 91 is '[', the start of an array operand.
                    case 91:
                        PushArray();
                        break;
                    // 40 is '(', the start of a literal string.
                    case 40:
                        PushString();
                        break;
                    // '+', '-', '.' and the digits '0' through '9' all start a number.
                    case 43:
                    case 45:
                    case 46:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        PushNumber();
                        break;
                    // Any other byte is taken as the start of an operator token.
                    default:
                        IStreamedObject result = ReadOperator();
                        // Clearing after every operator token keeps leftover or rejected operands
                        // from pairing with the next operator. For example, if a six-number
                        // operator finds a name fifth from the top, the sixth operand it never
                        // popped is dropped here as well.
                        operands.Clear();
                        if (result != null)
                        {
                            return result;
                        }
                        break;
                }
            }
            // This end check runs after each token as well as at -1. A stream whose last token
            // ends exactly at its length therefore moves on, or finishes, without another pass
            // through the loop.
            if (parser.StreamPosition >= parser.Length && !MoveToNextStream())
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Loads the next stream of content into the parser and reports whether one was loaded. A
    /// single stream is used once and then forgotten. An array is walked from arrayIndex, skipping
    /// elements that are not streams: for [stream A, dictionary, stream B], successive calls load
    /// A, then skip the dictionary and load B, then return false. Any other source gives false.
    /// Each stream has ApplyFilters applied and is rewound before the parser takes it.
    /// </summary>
    private bool MoveToNextStream()
    {
        if (source == null)
        {
            return false;
        }
        if (source is PdfStream)
        {
            PdfStream stream = source as PdfStream;
            stream.ApplyFilters();
            Stream data = stream.GetStream();
            data.Position = 0;
            parser.SetSource(data);
            // Nulling the source makes the next call return false, so a single stream is never
            // read twice.
            source = null;
            return true;
        }
        if (!(source is PdfArray))
        {
            source = null;
            return false;
        }
        PdfArray array = source as PdfArray;
        // Past the last element, the array is dropped so that later calls return false at once.
        if (!(array.Count > arrayIndex))
        {
            source = null;
            return false;
        }
        PdfStream item = array[arrayIndex] as PdfStream;
        if (item == null)
        {
            // Non-stream entries are skipped by recursion, one call per consecutive non-stream
            // element.
            arrayIndex++;
            return MoveToNextStream();
        }
        item.ApplyFilters();
        Stream itemData = item.GetStream();
        itemData.Position = 0;
        parser.SetSource(itemData);
        // The index advances only after a load, so arrayIndex always names the next element to
        // try.
        arrayIndex++;
        return true;
    }

    /// <summary>
    /// The number's first byte is already held as the lookahead, so it is handed to ReadNumber.
    /// </summary>
    private void PushNumber()
    {
        operands.Push(parser.ReadNumber(parser.CurrentByte));
    }

    private void PushArray()
    {
        // The whole array, nested values included, becomes one operand.
        operands.Push(parser.ReadArray(0, 0));
    }

    /// <summary>
    /// The result is pushed whichever kind it turns out to be. Create methods that expect a
    /// dictionary or a string check the type when they pop it.
    /// </summary>
    private void PushDictionaryOrHexString()
    {
        operands.Push(parser.ReadDictionaryOrHexString(0, 0));
    }

    /// <summary>
    /// A null result pushes nothing, so the operator that follows sees one operand fewer.
    /// </summary>
    private void PushString()
    {
        PdfString text = parser.ReadLiteralString(0, 0);
        if (text != null)
        {
            operands.Push(text);
        }
    }

    /// <summary>
    /// The name node itself is pushed. Create methods read its text with GetValue.
    /// </summary>
    private void PushName()
    {
        operands.Push(parser.ReadName());
    }

    /// <summary>
    /// Needs one number on top. A missing or wrongly typed operand returns null, and ReadContent
    /// drops the operator.
    /// </summary>
    private IStreamedObject CreateLineWidth()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new LineWidthOperator((float)value.GetValue());
    }

    /// <summary>
    /// The number is truncated to int before the enum cast, so 1.9 becomes style 1. Values with no
    /// named member are still cast.
    /// </summary>
    private IStreamedObject CreateLineCap()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new LineCapOperator((LineCapStyle)(int)value.GetValue());
    }

    /// <summary>
    /// Same truncation as CreateLineCap: 2.5 becomes style 2.
    /// </summary>
    private IStreamedObject CreateLineJoin()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new LineJoinOperator((LineJoinStyle)(int)value.GetValue());
    }

    private IStreamedObject CreateMiterLimit()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new MiterLimitOperator((float)value.GetValue());
    }

    /// <summary>
    /// Expects a number on top of an array, so the phase is popped first. Operands [3 5] and then 2
    /// give dashes {3, 5} with phase 2. An empty array gives a zero-length dash array. Any
    /// non-number element rejects the whole operator.
    /// </summary>
    private IStreamedObject CreateDash()
    {
        if (operands.Count < 2) return null;
        PdfNumber phase = operands.Pop() as PdfNumber;
        if (phase == null) return null;
        PdfArray array = operands.Pop() as PdfArray;
        if (array == null) return null;
        float[] dashes = new float[array.Count];
        for (int i = 0; i < dashes.Length; i++)
        {
            PdfNumber item = array[i] as PdfNumber;
            if (item == null) return null;
            dashes[i] = (float)item.GetValue();
        }
        DashPattern pattern = new DashPattern(dashes, (float)phase.GetValue());
        return new DashOperator(pattern);
    }

    /// <summary>
    /// Needs one name operand. Its text goes to the operator.
    /// </summary>
    private IStreamedObject CreateRenderingIntent()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new RenderingIntentOperator(name.GetValue());
    }

    private IStreamedObject CreateFlatness()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new FlatnessOperator((float)value.GetValue());
    }

    /// <summary>
    /// Needs one name operand, passed as text to the operator.
    /// </summary>
    private IStreamedObject CreateGraphicsState()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new GraphicsStateOperator(name.GetValue());
    }

    /// <summary>
    /// Takes no operands. The result is the default value of its type, and nothing is popped.
    /// </summary>
    private IStreamedObject CreateSaveState()
    {
        return default(SaveStateOperator);
    }

    private IStreamedObject CreateRestoreState()
    {
        return default(RestoreStateOperator);
    }

    /// <summary>
    /// Pops six numbers top first, so value6 is the last one written. Operands 1 2 3 4 5 6 reach
    /// the constructor as 1, 2, 3, 4, 5, 6. A non-number anywhere in the top six rejects the
    /// operator, and deeper operands are left for the clear in ReadContent.
    /// </summary>
    private IStreamedObject CreateCurveTo()
    {
        if (operands.Count < 6) return null;
        PdfNumber value6 = operands.Pop() as PdfNumber;
        if (value6 == null) return null;
        PdfNumber value5 = operands.Pop() as PdfNumber;
        if (value5 == null) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new CurveToOperator((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue(), (float)value5.GetValue(), (float)value6.GetValue());
    }

    /// <summary>
    /// Needs two numbers with y on top: operands 10 20 give x = 10 and y = 20.
    /// </summary>
    private IStreamedObject CreateMoveTo()
    {
        if (operands.Count < 2) return null;
        PdfNumber y = operands.Pop() as PdfNumber;
        if (y == null) return null;
        PdfNumber x = operands.Pop() as PdfNumber;
        if (x == null) return null;
        return new MoveToOperator((float)x.GetValue(), (float)y.GetValue());
    }

    /// <summary>
    /// Same operand order as CreateMoveTo: the first number written becomes x.
    /// </summary>
    private IStreamedObject CreateLineTo()
    {
        if (operands.Count < 2) return null;
        PdfNumber y = operands.Pop() as PdfNumber;
        if (y == null) return null;
        PdfNumber x = operands.Pop() as PdfNumber;
        if (x == null) return null;
        return new LineToOperator((float)x.GetValue(), (float)y.GetValue());
    }

    /// <summary>
    /// Same six-number pop order as CreateCurveTo, but builds a different operator type.
    /// </summary>
    private IStreamedObject CreateBezierCurve()
    {
        if (operands.Count < 6) return null;
        PdfNumber value6 = operands.Pop() as PdfNumber;
        if (value6 == null) return null;
        PdfNumber value5 = operands.Pop() as PdfNumber;
        if (value5 == null) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new BezierCurveOperator((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue(), (float)value5.GetValue(), (float)value6.GetValue());
    }

    /// <summary>
    /// Pops four numbers, last written first, so the constructor receives them in source order: 1 2
    /// 3 4 arrive as value1..value4 = 1..4.
    /// </summary>
    private IStreamedObject CreateCurveToFinal()
    {
        if (operands.Count < 4) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new CurveToFinalOperator((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue());
    }

    /// <summary>
    /// Same four-number order as CreateCurveToFinal.
    /// </summary>
    private IStreamedObject CreateFourValueSegment()
    {
        if (operands.Count < 4) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new FourValueSegment((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue());
    }

    /// <summary>
    /// Like the other operand-free Create methods, this one returns its type's default value.
    /// </summary>
    private IStreamedObject CreateClosePath()
    {
        return default(ClosePathSegment);
    }

    /// <summary>
    /// Same four-number order as CreateCurveToFinal.
    /// </summary>
    private IStreamedObject CreateRoundSegment()
    {
        if (operands.Count < 4) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new RoundSegment((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue());
    }

    private IStreamedObject CreateSmoothCubic()
    {
        return default(SmoothCubicSegment);
    }

    private IStreamedObject CreateSmoothCubicRel()
    {
        return default(SmoothCubicRelSegment);
    }

    private IStreamedObject CreateFlip()
    {
        return default(FlipSegment);
    }

    private IStreamedObject CreateCharCode()
    {
        return default(CharCodeSegment);
    }

    private IStreamedObject CreateBoundary()
    {
        return default(BoundarySegment);
    }

    private IStreamedObject CreateBoundaryCode()
    {
        return default(BoundaryCodeSegment);
    }

    private IStreamedObject CreateBottom()
    {
        return default(BottomSegment);
    }

    private IStreamedObject CreateBottomCode()
    {
        return default(BottomCodeSegment);
    }

    private IStreamedObject CreateNone()
    {
        return default(NoneSegment);
    }

    private IStreamedObject CreateWide()
    {
        return default(WideSegment);
    }

    private IStreamedObject CreateWideCode()
    {
        return default(WideCodeSegment);
    }

    private IStreamedObject CreateTerminal()
    {
        return default(TerminalSegment);
    }

    /// <summary>
    /// Unlike the operand-free methods around it, this one builds a new instance instead of
    /// returning a default value.
    /// </summary>
    private IStreamedObject CreateTerminalClass()
    {
        return new TerminalClassSegment();
    }

    /// <summary>
    /// Needs one number, passed on as a float.
    /// </summary>
    private IStreamedObject CreateRadius()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new RadiusSegment((float)value.GetValue());
    }

    /// <summary>
    /// Needs one number, passed on as a float.
    /// </summary>
    private IStreamedObject CreateScale()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new ScaleSegment((float)value.GetValue());
    }

    /// <summary>
    /// Needs one number, passed on as a float.
    /// </summary>
    private IStreamedObject CreateAngle()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new AngleSegment((float)value.GetValue());
    }

    /// <summary>
    /// Needs one number, passed on as a float.
    /// </summary>
    private IStreamedObject CreateSweep()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new SweepSegment((float)value.GetValue());
    }

    /// <summary>
    /// Expects a number on top of a name. A name followed by 0.5 gives that name's text and weight
    /// 0.5. The reverse order fails because the top must be a number.
    /// </summary>
    private IStreamedObject CreateLabelWeight()
    {
        if (operands.Count < 2) return null;
        PdfNumber weight = operands.Pop() as PdfNumber;
        if (weight == null) return null;
        PdfName2 label = operands.Pop() as PdfName2;
        if (label == null) return null;
        return new LabelWeightSegment(label.GetValue(), (float)weight.GetValue());
    }

    /// <summary>
    /// The int cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
    /// </summary>
    private IStreamedObject CreateCount()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new CountSegment((int)value.GetValue());
    }

    private IStreamedObject CreateSize()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new SizeSegment((float)value.GetValue());
    }

    /// <summary>
    /// Keeps two numbers in source order: operands 4 7 give first 4 and second 7.
    /// </summary>
    private IStreamedObject CreateRadiusPair()
    {
        if (operands.Count < 2) return null;
        PdfNumber second = operands.Pop() as PdfNumber;
        if (second == null) return null;
        PdfNumber first = operands.Pop() as PdfNumber;
        if (first == null) return null;
        return new RadiusPairSegment((float)first.GetValue(), (float)second.GetValue());
    }

    /// <summary>
    /// Same two-number order as CreateRadiusPair.
    /// </summary>
    private IStreamedObject CreateOffsetPair()
    {
        if (operands.Count < 2) return null;
        PdfNumber second = operands.Pop() as PdfNumber;
        if (second == null) return null;
        PdfNumber first = operands.Pop() as PdfNumber;
        if (first == null) return null;
        return new OffsetPairSegment((float)first.GetValue(), (float)second.GetValue());
    }

    /// <summary>
    /// Six numbers arrive in source order, popped as in CreateCurveTo.
    /// </summary>
    private IStreamedObject CreateSixValue()
    {
        if (operands.Count < 6) return null;
        PdfNumber value6 = operands.Pop() as PdfNumber;
        if (value6 == null) return null;
        PdfNumber value5 = operands.Pop() as PdfNumber;
        if (value5 == null) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new SixValueSegment((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue(), (float)value5.GetValue(), (float)value6.GetValue());
    }

    private IStreamedObject CreateTop()
    {
        return default(TopSegment);
    }

    /// <summary>
    /// Needs one string operand. It is passed on as the string node itself, not converted to text.
    /// </summary>
    private IStreamedObject CreateBlock()
    {
        if (operands.Count < 1) return null;
        PdfString text = operands.Pop() as PdfString;
        if (text == null) return null;
        return new BlockSegment(text);
    }

    /// <summary>
    /// Needs one array. Number elements become floats and string elements are kept as nodes. Any
    /// other element kind, such as a name or a nested array, rejects the whole operator. An array
    /// [(ab) -120 (cd)] gives three items: a string node, -120f and a string node.
    /// </summary>
    private IStreamedObject CreateItems()
    {
        if (operands.Count < 1) return null;
        PdfArray array = operands.Pop() as PdfArray;
        if (array == null) return null;
        object[] items = new object[array.Count];
        for (int i = 0; i < items.Length; i++)
        {
            IChainNode item = array[i];
            if (item is PdfNumber)
            {
                items[i] = (float)(item as PdfNumber).GetValue();
            }
            else if (item is PdfString)
            {
                items[i] = item;
            }
            else
            {
                return null;
            }
        }
        return new ItemsSegment(items);
    }

    /// <summary>
    /// Needs one string operand, passed on as the node, as in CreateBlock.
    /// </summary>
    private IStreamedObject CreateInnerBlock()
    {
        if (operands.Count < 1) return null;
        PdfString text = operands.Pop() as PdfString;
        if (text == null) return null;
        return new InnerBlockSegment(text);
    }

    /// <summary>
    /// Expects a string on top of two numbers. Operands 10 20 (x) give first 10, second 20 and the
    /// string node. The string must be written last.
    /// </summary>
    private IStreamedObject CreateTarget()
    {
        if (operands.Count < 3) return null;
        PdfString text = operands.Pop() as PdfString;
        if (text == null) return null;
        PdfNumber second = operands.Pop() as PdfNumber;
        if (second == null) return null;
        PdfNumber first = operands.Pop() as PdfNumber;
        if (first == null) return null;
        return new TargetSegment((float)first.GetValue(), (float)second.GetValue(), text);
    }

    /// <summary>
    /// Keeps two numbers in source order, as in CreateRadiusPair.
    /// </summary>
    private IStreamedObject CreateFactor()
    {
        if (operands.Count < 2) return null;
        PdfNumber second = operands.Pop() as PdfNumber;
        if (second == null) return null;
        PdfNumber first = operands.Pop() as PdfNumber;
        if (first == null) return null;
        return new FactorSegment((float)first.GetValue(), (float)second.GetValue());
    }

    /// <summary>
    /// Six numbers in source order, popped as in CreateCurveTo.
    /// </summary>
    private IStreamedObject CreateType3GlyphMetrics()
    {
        if (operands.Count < 6) return null;
        PdfNumber value6 = operands.Pop() as PdfNumber;
        if (value6 == null) return null;
        PdfNumber value5 = operands.Pop() as PdfNumber;
        if (value5 == null) return null;
        PdfNumber value4 = operands.Pop() as PdfNumber;
        if (value4 == null) return null;
        PdfNumber value3 = operands.Pop() as PdfNumber;
        if (value3 == null) return null;
        PdfNumber value2 = operands.Pop() as PdfNumber;
        if (value2 == null) return null;
        PdfNumber value1 = operands.Pop() as PdfNumber;
        if (value1 == null) return null;
        return new Type3GlyphMetrics((float)value1.GetValue(), (float)value2.GetValue(), (float)value3.GetValue(), (float)value4.GetValue(), (float)value5.GetValue(), (float)value6.GetValue());
    }

    /// <summary>
    /// Needs one name operand. Its text is the color space.
    /// </summary>
    private IStreamedObject CreateStrokeColorSpace()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new SetStrokeColorSpace(name.GetValue());
    }

    /// <summary>
    /// Needs one name operand, as in CreateStrokeColorSpace.
    /// </summary>
    private IStreamedObject CreateFillColorSpace()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new SetFillColorSpace(name.GetValue());
    }

    /// <summary>
    /// Uses every operand on the stack instead of a fixed count, up to four numbers. The array is
    /// filled from the end because the last operand written is popped first. Operands 0.1 0.5 0.9
    /// give {0.1, 0.5, 0.9}. No operands give an empty array. Five or more operands, or any
    /// non-number, give null.
    /// </summary>
    private IStreamedObject CreateStrokeColor()
    {
        if (operands.Count > 4) return null;
        float[] components = new float[operands.Count];
        for (int i = components.Length - 1; i >= 0; i--)
        {
            PdfNumber value = operands.Pop() as PdfNumber;
            if (value == null) return null;
            components[i] = (float)value.GetValue();
        }
        return new SetStrokeColor(components);
    }

    /// <summary>
    /// Works like CreateStrokeColor but allows an optional name on top and up to five operands
    /// counting the name. Operands 0.2 0.4 with a name on top give components {0.2, 0.4} and that
    /// name. Without a name, the name is empty and every operand must be a number. A lone name
    /// gives an empty component array.
    /// </summary>
    private IStreamedObject CreateStrokeColorN()
    {
        if (operands.Count < 1 || operands.Count > 5) return null;
        string name = null;
        IChainNode top = operands.Peek();
        if (top is PdfName2)
        {
            name = (top as PdfName2).GetValue();
            operands.Pop();
        }
        else
        {
            name = "";
        }
        float[] components = new float[operands.Count];
        for (int i = components.Length - 1; i >= 0; i--)
        {
            PdfNumber value = operands.Pop() as PdfNumber;
            if (value == null) return null;
            components[i] = (float)value.GetValue();
        }
        return new SetStrokeColorN(components, name);
    }

    /// <summary>
    /// Same component rule as CreateStrokeColor: all stacked operands, at most four, in source
    /// order.
    /// </summary>
    private IStreamedObject CreateFillColor()
    {
        if (operands.Count > 4) return null;
        float[] components = new float[operands.Count];
        for (int i = components.Length - 1; i >= 0; i--)
        {
            PdfNumber value = operands.Pop() as PdfNumber;
            if (value == null) return null;
            components[i] = (float)value.GetValue();
        }
        return new SetFillColor(components);
    }

    /// <summary>
    /// Same name and component rule as CreateStrokeColorN.
    /// </summary>
    private IStreamedObject CreateFillColorN()
    {
        if (operands.Count < 1 || operands.Count > 5) return null;
        string name = null;
        IChainNode top = operands.Peek();
        if (top is PdfName2)
        {
            name = (top as PdfName2).GetValue();
            operands.Pop();
        }
        else
        {
            name = "";
        }
        float[] components = new float[operands.Count];
        for (int i = components.Length - 1; i >= 0; i--)
        {
            PdfNumber value = operands.Pop() as PdfNumber;
            if (value == null) return null;
            components[i] = (float)value.GetValue();
        }
        return new SetFillColorN(components, name);
    }

    /// <summary>
    /// Needs one number, the gray level, as a float.
    /// </summary>
    private IStreamedObject CreateStrokeGray()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new SetStrokeGray((float)value.GetValue());
    }

    /// <summary>
    /// Needs one number, as in CreateStrokeGray.
    /// </summary>
    private IStreamedObject CreateFillGray()
    {
        if (operands.Count < 1) return null;
        PdfNumber value = operands.Pop() as PdfNumber;
        if (value == null) return null;
        return new SetFillGray((float)value.GetValue());
    }

    /// <summary>
    /// Expects three numbers with blue on top: operands 1 0 0.5 give red 1, green 0 and blue 0.5.
    /// </summary>
    private IStreamedObject CreateStrokeRgb()
    {
        if (operands.Count < 3) return null;
        PdfNumber blue = operands.Pop() as PdfNumber;
        if (blue == null) return null;
        PdfNumber green = operands.Pop() as PdfNumber;
        if (green == null) return null;
        PdfNumber red = operands.Pop() as PdfNumber;
        if (red == null) return null;
        return new SetStrokeRgb((float)red.GetValue(), (float)green.GetValue(), (float)blue.GetValue());
    }

    /// <summary>
    /// Same operand order as CreateStrokeRgb.
    /// </summary>
    private IStreamedObject CreateFillRgb()
    {
        if (operands.Count < 3) return null;
        PdfNumber blue = operands.Pop() as PdfNumber;
        if (blue == null) return null;
        PdfNumber green = operands.Pop() as PdfNumber;
        if (green == null) return null;
        PdfNumber red = operands.Pop() as PdfNumber;
        if (red == null) return null;
        return new SetFillRgb((float)red.GetValue(), (float)green.GetValue(), (float)blue.GetValue());
    }

    /// <summary>
    /// Expects four numbers with black on top, so the constructor gets cyan, magenta, yellow and
    /// black in source order.
    /// </summary>
    private IStreamedObject CreateStrokeCmyk()
    {
        if (operands.Count < 4) return null;
        PdfNumber black = operands.Pop() as PdfNumber;
        if (black == null) return null;
        PdfNumber yellow = operands.Pop() as PdfNumber;
        if (yellow == null) return null;
        PdfNumber magenta = operands.Pop() as PdfNumber;
        if (magenta == null) return null;
        PdfNumber cyan = operands.Pop() as PdfNumber;
        if (cyan == null) return null;
        return new SetStrokeCmyk((float)cyan.GetValue(), (float)magenta.GetValue(), (float)yellow.GetValue(), (float)black.GetValue());
    }

    /// <summary>
    /// Same operand order as CreateStrokeCmyk.
    /// </summary>
    private IStreamedObject CreateFillCmyk()
    {
        if (operands.Count < 4) return null;
        PdfNumber black = operands.Pop() as PdfNumber;
        if (black == null) return null;
        PdfNumber yellow = operands.Pop() as PdfNumber;
        if (yellow == null) return null;
        PdfNumber magenta = operands.Pop() as PdfNumber;
        if (magenta == null) return null;
        PdfNumber cyan = operands.Pop() as PdfNumber;
        if (cyan == null) return null;
        return new SetFillCmyk((float)cyan.GetValue(), (float)magenta.GetValue(), (float)yellow.GetValue(), (float)black.GetValue());
    }

    /// <summary>
    /// Needs one name operand, passed on as text.
    /// </summary>
    private IStreamedObject CreateShading()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new ShadingOperator(name.GetValue());
    }

    /// <summary>
    /// Reads the inline image that follows its start operator: a run of /Key value pairs, the
    /// two-byte marker 'I' 'D', then raw image bytes up to an end marker. It returns null if a key
    /// does not start with '/', a value cannot be read, or the data ends first. In that case the
    /// parser is left wherever reading stopped, and ReadContent carries on from there.
    /// </summary>
    private IStreamedObject ReadInlineImage()
    {
        PdfDictionary2 dictionary = new PdfDictionary2();
        for (; ; )
        {
            // Whitespace between pairs and before the marker is skipped.
            if (PdfParser.IsWhitespace(parser.CurrentByte))
            {
                parser.SkipWhitespace();
            }
            // 73 is 'I' and must be followed by 68 'D'. One more byte after the marker is then
            // consumed, so the image data starts at the byte after it.
            if (parser.CurrentByte == 73)
            {
                if (parser.ReadByte() != 68) return null;
                parser.ReadByte();
                break;
            }
            // Every key must begin with 47 '/'. Anything else ends the read with null.
            if (parser.CurrentByte != 47) return null;
            PdfName2 key = parser.ReadName();
            if (key == null) return null;
            IChainNode value = parser.ReadCurrentObject();
            if (value == null) return null;
            dictionary.Set(key.GetValue(), value);
        }
        // Holds the image bytes as stored, without decoding.
        MemoryStream data = new MemoryStream();
        // With that filter named, the data is read up to and including the pair 126 62 ('~' '>'),
        // which stays in the data. A token read after it must then match an expected string, or
        // the image is dropped.
        if (HasEndMarkerFilter(dictionary))
        {
            int current = parser.ReadByte();
            int next = parser.ReadByte();
            if (current == -1 || next == -1) return null;
            for (; ; )
            {
                // Two-byte window: current is written each step and next slides in, so the pair is
                // recognised only when whole. For bytes "ab~>", the data becomes "ab~>".
                if (current == 126 && next == 62)
                {
                    data.WriteByte((byte)current);
                    data.WriteByte((byte)next);
                    break;
                }
                data.WriteByte((byte)current);
                current = next;
                next = parser.ReadByte();
                if (next == -1) return null;
            }
            // Reads the token after the data and compares it with the expected closing token.
            parser.ReadToken();
            if (!parser.BufferEquals(StringLookup.agku("", 60207))) return null;
        }
        else
        {
            // Without that filter, a three-byte window looks for 69 'E' and 73 'I' followed by
            // whitespace or end of data. The bytes before them are the image. For bytes "xyEI\n"
            // the data becomes "xy", and the newline is consumed. Requiring whitespace keeps an
            // 'E' 'I' pair followed by another byte inside the data from ending it.
            int first = parser.ReadByte();
            int second = parser.ReadByte();
            int third = parser.ReadByte();
            if (first == -1 || second == -1) return null;
            while (!(first == 69 && second == 73 && (PdfParser.IsWhitespace(third) || third == -1)))
            {
                data.WriteByte((byte)first);
                first = second;
                second = third;
                third = parser.ReadByte();
                // If second reaches -1, the window ran past the data without finding the marker.
                if (second == -1) return null;
            }
        }
        // Reloads the lookahead byte so that ReadContent resumes right after the image.
        parser.CurrentByte = parser.ReadByte();
        return new InlineImage(dictionary, data);
    }

    /// <summary>
    /// Needs one name operand, the XObject to use, as text.
    /// </summary>
    private IStreamedObject CreateXObject()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new XObjectOperator(name.GetValue());
    }

    /// <summary>
    /// Needs one name operand, passed on as text.
    /// </summary>
    private IStreamedObject CreateMarkedPoint()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new MarkedPoint(name.GetValue());
    }

    /// <summary>
    /// Expects a properties operand, either a name or a dictionary, on top of a tag name, so the
    /// tag must be written first. Any other properties kind rejects the operator.
    /// </summary>
    private IStreamedObject CreateMarkedPointWithProperties()
    {
        if (operands.Count < 2) return null;
        IChainNode properties = operands.Pop();
        if (!(properties is PdfName2) && !(properties is PdfDictionary2)) return null;
        PdfName2 tag = operands.Pop() as PdfName2;
        if (tag == null) return null;
        return new MarkedPointWithProperties(tag.GetValue(), properties);
    }

    /// <summary>
    /// Needs one name operand, passed on as text.
    /// </summary>
    private IStreamedObject CreateBeginMarkedContent()
    {
        if (operands.Count < 1) return null;
        PdfName2 name = operands.Pop() as PdfName2;
        if (name == null) return null;
        return new BeginMarkedContent(name.GetValue());
    }

    /// <summary>
    /// Same operand rule as CreateMarkedPointWithProperties, but builds a different object.
    /// </summary>
    private IStreamedObject CreateTextBlock()
    {
        if (operands.Count < 2) return null;
        IChainNode properties = operands.Pop();
        if (!(properties is PdfName2) && !(properties is PdfDictionary2)) return null;
        PdfName2 tag = operands.Pop() as PdfName2;
        if (tag == null) return null;
        return new TextBlock(tag.GetValue(), properties);
    }

    /// <summary>
    /// Takes no operands and returns its type's default value.
    /// </summary>
    private IStreamedObject CreateDataBlock()
    {
        return default(DataBlock2);
    }

    private IStreamedObject CreateShortBlock()
    {
        return default(ShortBlock);
    }

    private IStreamedObject CreateExtendedBlock()
    {
        return default(ExtendedBlock);
    }

    /// <summary>
    /// Reads one operator token and maps it to a result. Tokens are grouped by length (1, 2 or 3
    /// characters) and compared in order with looked-up strings. The first match decides, and its
    /// flag chooses between building the object and returning null. Longer tokens and unmatched
    /// tokens also return null. A null result is not an error: ReadContent clears the operands and
    /// reads on.
    /// </summary>
    private IStreamedObject ReadOperator()
    {
        parser.ReadTokenWithLookahead();
        string token = parser.BufferText();
        switch (token.Length)
        {
            case 1:
                if (token == StringLookup.agku("", 63395)) return flags.AllowLineWidthOperator ? CreateLineWidth() : null;
                if (token == StringLookup.agku("", 61165)) return flags.AllowRestoreState ? CreateLineCap() : null;
                if (token == StringLookup.agku("", 61764)) return flags.AllowLineWidth ? CreateLineJoin() : null;
                if (token == StringLookup.agku("", 58190)) return flags.AllowLineCap ? CreateMiterLimit() : null;
                if (token == StringLookup.agku("", 59591)) return flags.AllowDashOperator ? CreateDash() : null;
                if (token == StringLookup.agku("", 62951)) return flags.AllowDashPattern ? CreateFlatness() : null;
                if (token == StringLookup.agku("", 60582)) return flags.AllowFlatness ? CreateSaveState() : null;
                if (token == StringLookup.agku("", 62693)) return flags.AllowGraphicsStateDict ? CreateRestoreState() : null;
                if (token == StringLookup.agku("", 58775)) return flags.AllowLineTo ? CreateMoveTo() : null;
                if (token == StringLookup.agku("", 62838)) return flags.AllowCurveTo ? CreateLineTo() : null;
                if (token == StringLookup.agku("", 57729)) return flags.AllowClosePath ? CreateBezierCurve() : null;
                if (token == StringLookup.agku("", 60340)) return flags.AllowCurveToFinal ? CreateCurveToFinal() : null;
                if (token == StringLookup.agku("", 57636)) return flags.AllowFourValueSegment ? CreateFourValueSegment() : null;
                if (token == StringLookup.agku("", 62625)) return flags.AllowFill ? CreateClosePath() : null;
                if (token == StringLookup.agku("", 62384)) return flags.AllowEndPath ? CreateSmoothCubicRel() : null;
                if (token == StringLookup.agku("", 59735)) return flags.AllowClip ? CreateSmoothCubic() : null;
                // Two distinct tokens produce the same result under the same flag.
                if (token == StringLookup.agku("", 59690)) return flags.AllowFlip ? CreateFlip() : null;
                if (token == StringLookup.agku("", 58108)) return flags.AllowFlip ? CreateFlip() : null;
                if (token == StringLookup.agku("", 63520)) return flags.AllowHorizontalScale ? CreateBottom() : null;
                if (token == StringLookup.agku("", 61067)) return flags.AllowNoneSegment ? CreateNone() : null;
                if (token == StringLookup.agku("", 62319)) return flags.AllowTextRender ? CreateWide() : null;
                if (token == StringLookup.agku("", 63379)) return flags.AllowCmykStroke ? CreateInnerBlock() : null;
                if (token == StringLookup.agku("", 60737)) return flags.AllowNamedColor ? CreateTarget() : null;
                if (token == StringLookup.agku("", 63083)) return flags.AllowCharWidth ? CreateFillGray() : null;
                if (token == StringLookup.agku("", 60208)) return flags.AllowStrokeGray ? CreateStrokeGray() : null;
                if (token == StringLookup.agku("", 59389)) return flags.AllowDashOp ? CreateFillCmyk() : null;
                if (token == StringLookup.agku("", 57574)) return flags.AllowStrokeCmyk ? CreateStrokeCmyk() : null;
                return null;
            case 2:
                if (token == StringLookup.agku("", 61266)) return flags.AllowMiterLimit ? CreateRenderingIntent() : null;
                if (token == StringLookup.agku("", 60167)) return flags.AllowGraphicsStateOperator ? CreateGraphicsState() : null;
                // This token is split further by its NameHasher value. One value leads to
                // CreateCurveTo, another to CreateBottomCode, and any other gives null. In Text
                // mode only the first path can produce an object, because AllowLeading stays
                // false.
                if (token == StringLookup.agku("", 62832))
                {
                    uint hash = NameHasher.Compute(token);
                    if (hash == 1680451373u) return flags.AllowCurveToOperator ? CreateCurveTo() : null;
                    if (hash == 2267815133u) return flags.AllowLeading ? CreateBottomCode() : null;
                    return null;
                }
                if (token == StringLookup.agku("", 58835)) return flags.AllowEvenOddFill ? CreateRoundSegment() : null;
                if (token == StringLookup.agku("", 61495)) return flags.AllowTextState ? CreateCharCode() : null;
                if (token == StringLookup.agku("", 60195)) return flags.AllowWordSpacing ? CreateBoundaryCode() : null;
                if (token == StringLookup.agku("", 59844)) return flags.AllowTextRise ? CreateWideCode() : null;
                if (token == StringLookup.agku("", 57531)) return flags.AllowTextMove ? CreateTerminal() : null;
                if (token == StringLookup.agku("", 61097)) return flags.AllowTextMoveLeading ? CreateTerminalClass() : null;
                if (token == StringLookup.agku("", 58225)) return flags.AllowTextMatrix ? CreateRadius() : null;
                if (token == StringLookup.agku("", 60692)) return flags.AllowNextLine ? CreateScale() : null;
                if (token == StringLookup.agku("", 59781)) return flags.AllowShowText ? CreateAngle() : null;
                if (token == StringLookup.agku("", 62036)) return flags.AllowShowTextArray ? CreateSweep() : null;
                if (token == StringLookup.agku("", 59550)) return flags.AllowColorSpaceOp ? CreateLabelWeight() : null;
                if (token == StringLookup.agku("", 63428)) return flags.AllowCountSegment ? CreateCount() : null;
                if (token == StringLookup.agku("", 60443)) return flags.AllowSizeSegment ? CreateSize() : null;
                if (token == StringLookup.agku("", 60474)) return flags.AllowColorFill ? CreateRadiusPair() : null;
                if (token == StringLookup.agku("", 58075)) return flags.AllowColorStroke ? CreateOffsetPair() : null;
                if (token == StringLookup.agku("", 60666)) return flags.AllowSixValueSegment ? CreateSixValue() : null;
                if (token == StringLookup.agku("", 59840)) return flags.AllowRgbFill ? CreateTop() : null;
                if (token == StringLookup.agku("", 61921)) return flags.AllowRgbStroke ? CreateBlock() : null;
                if (token == StringLookup.agku("", 62043)) return flags.AllowCmykFill ? CreateItems() : null;
                if (token == StringLookup.agku("", 62063)) return flags.AllowFactorSegment ? CreateFactor() : null;
                if (token == StringLookup.agku("", 59095)) return flags.AllowXObject ? CreateType3GlyphMetrics() : null;
                if (token == StringLookup.agku("", 59740)) return flags.AllowMarkedContent ? CreateFillColorSpace() : null;
                if (token == StringLookup.agku("", 62855)) return flags.AllowStrokeColorSpace ? CreateStrokeColorSpace() : null;
                if (token == StringLookup.agku("", 62312)) return flags.AllowStrokeColor ? CreateStrokeColor() : null;
                if (token == StringLookup.agku("", 61655)) return flags.AllowFillColor ? CreateFillColor() : null;
                if (token == StringLookup.agku("", 57926)) return flags.AllowPatternOp ? CreateFillRgb() : null;
                if (token == StringLookup.agku("", 60998)) return flags.AllowStrokeRgb ? CreateStrokeRgb() : null;
                if (token == StringLookup.agku("", 61774)) return flags.AllowNamedOp ? CreateShading() : null;
                // With the flag on, the inline image becomes the result. With it off,
                // SkipInlineImage still reads past the image, so its raw bytes are never tokenized
                // as operands or operators.
                if (token == StringLookup.agku("", 63064))
                {
                    if (flags.AllowInlineImage) return ReadInlineImage();
                    SkipInlineImage();
                    return null;
                }
                if (token == StringLookup.agku("", 61397)) return flags.AllowXObjectOperator ? CreateXObject() : null;
                if (token == StringLookup.agku("", 61192)) return flags.AllowBeginText ? CreateMarkedPoint() : null;
                if (token == StringLookup.agku("", 59455)) return flags.AllowFormXObject ? CreateMarkedPointWithProperties() : null;
                if (token == StringLookup.agku("", 61186)) return flags.AllowSetLineWidthOp ? CreateShortBlock() : null;
                if (token == StringLookup.agku("", 59100)) return flags.AllowFinalOp ? CreateExtendedBlock() : null;
                return null;
            case 3:
                if (token == StringLookup.agku("", 58845)) return flags.AllowStrokeColorN ? CreateStrokeColorN() : null;
                if (token == StringLookup.agku("", 57840)) return flags.AllowFillColorN ? CreateFillColorN() : null;
                if (token == StringLookup.agku("", 60583)) return flags.AllowMeasure ? CreateBeginMarkedContent() : null;
                if (token == StringLookup.agku("", 62778)) return flags.AllowTextBlock ? CreateTextBlock() : null;
                if (token == StringLookup.agku("", 60087)) return flags.AllowDataBlock ? CreateDataBlock() : null;
                return null;
            // Tokens longer than three characters match no operator.
            default:
                return null;
        }
    }

    /// <summary>
    /// Reports whether the image dictionary's filter entry names one particular filter, either as a
    /// single name or as the first element of an array. Later array elements are not examined. The
    /// answer decides which end rule the image readers use for the data.
    /// </summary>
    private bool HasEndMarkerFilter(PdfDictionary2 dictionary)
    {
        IChainNode filter = dictionary[StringLookup.agku("", 57799)];
        if (filter == null)
        {
            return false;
        }
        if (filter is PdfName2)
        {
            if ((filter as PdfName2).GetValue() == StringLookup.agku("", 61323)) return true;
            return false;
        }
        if (!(filter is PdfArray))
        {
            return false;
        }
        PdfArray array = filter as PdfArray;
        PdfName2 first = array[0] as PdfName2;
        return first != null && first.GetValue() == StringLookup.agku("", 61323);
    }

    /// <summary>
    /// Reads past an inline image with the same byte rules as ReadInlineImage but keeps no data,
    /// leaving the parser after the image. On malformed input it stops where reading failed. The
    /// dictionary is still built because HasEndMarkerFilter needs its filter entry to choose the
    /// end rule.
    /// </summary>
    private void SkipInlineImage()
    {
        PdfDictionary2 dictionary = new PdfDictionary2();
        for (; ; )
        {
            if (PdfParser.IsWhitespace(parser.CurrentByte))
            {
                parser.SkipWhitespace();
            }
            if (parser.CurrentByte == 73)
            {
                if (parser.ReadByte() != 68) return;
                parser.ReadByte();
                break;
            }
            if (parser.CurrentByte != 47) return;
            PdfName2 key = parser.ReadName();
            if (key == null) return;
            IChainNode value = parser.ReadCurrentObject();
            if (value == null) return;
            dictionary.Set(key.GetValue(), value);
        }
        if (HasEndMarkerFilter(dictionary))
        {
            int current = parser.ReadByte();
            int next = parser.ReadByte();
            if (current == -1 || next == -1) return;
            for (; ; )
            {
                // Same end-pair test as ReadInlineImage, but nothing is written.
                if (current == 126 && next == 62)
                {
                    break;
                }
                current = next;
                next = parser.ReadByte();
                if (next == -1) return;
            }
            parser.ReadToken();
            // The token after the data is compared with the expected closing token. On a mismatch
            // the method returns without reloading the lookahead.
            if (!parser.BufferEquals(StringLookup.agku("", 62910))) return;
        }
        else
        {
            int first = parser.ReadByte();
            int second = parser.ReadByte();
            int third = parser.ReadByte();
            if (first == -1 || second == -1) return;
            // Same three-byte window as ReadInlineImage: stops at 'E' 'I' followed by whitespace
            // or end of data.
            while (!(first == 69 && second == 73 && (PdfParser.IsWhitespace(third) || third == -1)))
            {
                first = second;
                second = third;
                third = parser.ReadByte();
                if (second == -1) return;
            }
        }
        // Reloads the lookahead so that ReadContent resumes after the skipped image.
        parser.CurrentByte = parser.ReadByte();
    }

    /// <summary>
    /// Chooses which operators ParseFlags enables: Basic turns on every flag and Text a subset.
    /// </summary>
    internal enum ParseMode
    {
        Basic = 0,
        Text = 1
    }

    /// <summary>
    /// Each flag gates one or more operator paths in ReadOperator. A false flag makes that operator
    /// return null. In this class it is set only through the mode constructor.
    /// </summary>
    private struct ParseFlags
    {
        internal bool AllowLineWidthOperator;
        internal bool AllowRestoreState;
        internal bool AllowLineWidth;
        internal bool AllowLineCap;
        internal bool AllowDashOperator;
        internal bool AllowMiterLimit;
        internal bool AllowDashPattern;
        internal bool AllowGraphicsStateOperator;
        internal bool AllowFlatness;
        internal bool AllowGraphicsStateDict;
        internal bool AllowCurveToOperator;
        internal bool AllowLineTo;
        internal bool AllowCurveTo;
        internal bool AllowClosePath;
        internal bool AllowCurveToFinal;
        internal bool AllowFourValueSegment;
        internal bool AllowFill;
        internal bool AllowEvenOddFill;
        internal bool AllowClip;
        internal bool AllowEndPath;
        internal bool AllowFlip;
        internal bool AllowTextState;
        internal bool AllowUnusedOp;
        internal bool AllowWordSpacing;
        internal bool AllowHorizontalScale;
        internal bool AllowLeading;
        internal bool AllowNoneSegment;
        internal bool AllowTextRender;
        internal bool AllowTextRise;
        internal bool AllowTextMove;
        internal bool AllowTextMoveLeading;
        internal bool AllowTextMatrix;
        internal bool AllowNextLine;
        internal bool AllowShowText;
        internal bool AllowShowTextArray;
        internal bool AllowColorSpaceOp;
        internal bool AllowCountSegment;
        internal bool AllowSizeSegment;
        internal bool AllowColorFill;
        internal bool AllowColorStroke;
        internal bool AllowSixValueSegment;
        internal bool AllowRgbFill;
        internal bool AllowRgbStroke;
        internal bool AllowCmykFill;
        internal bool AllowCmykStroke;
        internal bool AllowNamedColor;
        internal bool AllowFactorSegment;
        internal bool AllowXObject;
        internal bool AllowStrokeColorSpace;
        internal bool AllowMarkedContent;
        internal bool AllowStrokeColor;
        internal bool AllowStrokeColorN;
        internal bool AllowFillColor;
        internal bool AllowFillColorN;
        internal bool AllowStrokeGray;
        internal bool AllowCharWidth;
        internal bool AllowStrokeRgb;
        internal bool AllowPatternOp;
        internal bool AllowStrokeCmyk;
        internal bool AllowDashOp;
        internal bool AllowNamedOp;
        internal bool AllowInlineImage;
        internal bool AllowXObjectOperator;
        internal bool AllowBeginText;
        internal bool AllowFormXObject;
        internal bool AllowMeasure;
        internal bool AllowTextBlock;
        internal bool AllowDataBlock;
        internal bool AllowSetLineWidthOp;
        internal bool AllowFinalOp;

        /// <summary>
        /// Every field is assigned before either Enable method runs, because a struct constructor
        /// must fully assign the instance before calling its own instance methods.
        /// </summary>
        internal ParseFlags(ParseMode mode)
        {
            AllowLineWidthOperator = false;
            AllowRestoreState = false;
            AllowLineWidth = false;
            AllowLineCap = false;
            AllowDashOperator = false;
            AllowMiterLimit = false;
            AllowDashPattern = false;
            AllowGraphicsStateOperator = false;
            AllowFlatness = false;
            AllowGraphicsStateDict = false;
            AllowCurveToOperator = false;
            AllowLineTo = false;
            AllowCurveTo = false;
            AllowClosePath = false;
            AllowCurveToFinal = false;
            AllowFourValueSegment = false;
            AllowFill = false;
            AllowEvenOddFill = false;
            AllowClip = false;
            AllowEndPath = false;
            AllowFlip = false;
            AllowTextState = false;
            AllowUnusedOp = false;
            AllowWordSpacing = false;
            AllowHorizontalScale = false;
            AllowLeading = false;
            AllowNoneSegment = false;
            AllowTextRender = false;
            AllowTextRise = false;
            AllowTextMove = false;
            AllowTextMoveLeading = false;
            AllowTextMatrix = false;
            AllowNextLine = false;
            AllowShowText = false;
            AllowShowTextArray = false;
            AllowColorSpaceOp = false;
            AllowCountSegment = false;
            AllowSizeSegment = false;
            AllowColorFill = false;
            AllowColorStroke = false;
            AllowSixValueSegment = false;
            AllowRgbFill = false;
            AllowRgbStroke = false;
            AllowCmykFill = false;
            AllowCmykStroke = false;
            AllowNamedColor = false;
            AllowFactorSegment = false;
            AllowXObject = false;
            AllowStrokeColorSpace = false;
            AllowMarkedContent = false;
            AllowStrokeColor = false;
            AllowStrokeColorN = false;
            AllowFillColor = false;
            AllowFillColorN = false;
            AllowStrokeGray = false;
            AllowCharWidth = false;
            AllowStrokeRgb = false;
            AllowPatternOp = false;
            AllowStrokeCmyk = false;
            AllowDashOp = false;
            AllowNamedOp = false;
            AllowInlineImage = false;
            AllowXObjectOperator = false;
            AllowBeginText = false;
            AllowFormXObject = false;
            AllowMeasure = false;
            AllowTextBlock = false;
            AllowDataBlock = false;
            AllowSetLineWidthOp = false;
            AllowFinalOp = false;
            // Only Text selects the subset. Any other mode value, Basic included, enables
            // everything.
            if (mode == ParseMode.Text)
            {
                EnableTextOperators();
            }
            else
            {
                EnableAll();
            }
        }

        /// <summary>
        /// Turns on the operators kept in Text mode. Traced through ReadOperator, these allow
        /// CreateSaveState, CreateRestoreState, CreateCurveTo, CreateTerminal, CreateTerminalClass,
        /// CreateRadius, CreateScale, CreateAngle, CreateSweep, CreateLabelWeight, CreateSize,
        /// CreateRadiusPair, CreateOffsetPair, CreateSixValue, CreateTop, CreateBlock, CreateItems,
        /// CreateInnerBlock, CreateTarget and CreateXObject. Every other operator returns null, and
        /// inline images are skipped.
        /// </summary>
        private void EnableTextOperators()
        {
            AllowCurveToOperator = true;
            AllowFlatness = true;
            AllowGraphicsStateDict = true;
            AllowTextMove = true;
            AllowTextMoveLeading = true;
            AllowSixValueSegment = true;
            AllowColorSpaceOp = true;
            AllowColorFill = true;
            AllowShowTextArray = true;
            AllowRgbFill = true;
            AllowColorStroke = true;
            AllowRgbStroke = true;
            AllowCmykFill = true;
            AllowCmykStroke = true;
            AllowNamedColor = true;
            AllowTextMatrix = true;
            AllowNextLine = true;
            AllowShowText = true;
            AllowSizeSegment = true;
            AllowXObjectOperator = true;
        }

        /// <summary>
        /// Basic mode: every flag is turned on, so every operator token ReadOperator knows can
        /// produce an object.
        /// </summary>
        private void EnableAll()
        {
            AllowLineWidthOperator = true;
            AllowRestoreState = true;
            AllowLineWidth = true;
            AllowLineCap = true;
            AllowDashOperator = true;
            AllowMiterLimit = true;
            AllowDashPattern = true;
            AllowGraphicsStateOperator = true;
            AllowFlatness = true;
            AllowGraphicsStateDict = true;
            AllowCurveToOperator = true;
            AllowLineTo = true;
            AllowCurveTo = true;
            AllowClosePath = true;
            AllowCurveToFinal = true;
            AllowFourValueSegment = true;
            AllowFill = true;
            AllowEvenOddFill = true;
            AllowClip = true;
            AllowEndPath = true;
            AllowFlip = true;
            AllowTextState = true;
            AllowUnusedOp = true;
            AllowWordSpacing = true;
            AllowHorizontalScale = true;
            AllowLeading = true;
            AllowNoneSegment = true;
            AllowTextRender = true;
            AllowTextRise = true;
            AllowTextMove = true;
            AllowTextMoveLeading = true;
            AllowTextMatrix = true;
            AllowNextLine = true;
            AllowShowText = true;
            AllowShowTextArray = true;
            AllowColorSpaceOp = true;
            AllowCountSegment = true;
            AllowSizeSegment = true;
            AllowColorFill = true;
            AllowColorStroke = true;
            AllowSixValueSegment = true;
            AllowRgbFill = true;
            AllowRgbStroke = true;
            AllowCmykFill = true;
            AllowCmykStroke = true;
            AllowNamedColor = true;
            AllowFactorSegment = true;
            AllowXObject = true;
            AllowStrokeColorSpace = true;
            AllowMarkedContent = true;
            AllowStrokeColor = true;
            AllowStrokeColorN = true;
            AllowFillColor = true;
            AllowFillColorN = true;
            AllowStrokeGray = true;
            AllowCharWidth = true;
            AllowStrokeRgb = true;
            AllowPatternOp = true;
            AllowStrokeCmyk = true;
            AllowDashOp = true;
            AllowNamedOp = true;
            AllowInlineImage = true;
            AllowXObjectOperator = true;
            AllowBeginText = true;
            AllowFormXObject = true;
            AllowMeasure = true;
            AllowTextBlock = true;
            AllowDataBlock = true;
            AllowSetLineWidthOp = true;
            AllowFinalOp = true;
        }
    }
}
