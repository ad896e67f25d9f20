/// <summary>y</summary>
internal struct FourValueSegment : IStreamedObject
{
    /// <summary>
    /// The four operands are stored in the order Serialize writes them: x1, y1, x2, y2. Because
    /// these are struct fields, a default instance holds zero in each.
    /// </summary>
    private float x1;
    private float y1;
    private float x2;
    private float y2;

    /// <summary>
    /// Captures the operands without checking them, so NaN, infinite or negative floats are stored
    /// as given and passed to TextHelper.WriteDouble as they are.
    /// </summary>
    public FourValueSegment(float x1, float y1, float x2, float y2)
    {
        // The assignments run x1, x2, y1, y2, which differs from the parameter order but not the
        // result, since each field takes the parameter of its own name.
        this.x1 = x1;
        this.x2 = x2;
        this.y1 = y1;
        this.y2 = y2;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            // Type reads no field, so every instance of this struct reports the same kind whatever
            // its operands.
            return ObjectKind.CurveToY;
        }
    }

    /// <summary>
    /// The read-only properties expose the operands without serializing them. There are no setters,
    /// so a segment's values are fixed once it is constructed.
    /// </summary>
    public float X1
    {
        get
        {
            return x1;
        }
    }

    public float Y1
    {
        get
        {
            return y1;
        }
    }

    public float X2
    {
        get
        {
            return x2;
        }
    }

    public float Y2
    {
        get
        {
            return y2;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Output is postfix, as PDF content syntax requires: each operand goes through
        // TextHelper.WriteDouble and is followed by a space (byte 32), and the operator comes
        // last. For operands 1, 2, 3, 4 the bytes are the four WriteDouble results, each followed
        // by a space, then the operator.
        TextHelper.WriteDouble(x1, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(y1, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(x2, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(y2, stream);
        stream.WriteByte(32);
        // Byte 121 is ASCII 'y'. Nothing is written after it, so any separator before the next
        // operator has to come from outside this method.
        stream.WriteByte(121);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        // Deserialize does not read anything. It passes this segment to ContentWriter.Serialize
        // along with the stream, and every segment type repeats this same call. Because these are
        // structs, the call receives a boxed copy of the segment.
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>h</summary>
internal struct ClosePathSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            // Segments with no operands, like this one, have no fields, so all instances are alike
            // and a default value writes the same bytes as any other.
            return ObjectKind.ClosePath;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes only the single byte 104, ASCII 'h', with no leading or trailing space.
        stream.WriteByte(104);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>re</summary>
internal struct RoundSegment : IStreamedObject
{
    /// <summary>
    /// x3, y3, x4 and y4 hold the four operands in the order Serialize emits them. The layout is
    /// the same four floats as in the first segment.
    /// </summary>
    private float x3;
    private float y3;
    private float x4;
    private float y4;

    /// <summary>
    /// Stores the values without range checks, so zero or negative operands are written as given.
    /// </summary>
    public RoundSegment(float x3, float y3, float x4, float y4)
    {
        this.x3 = x3;
        this.y3 = y3;
        this.x4 = x4;
        this.y4 = y4;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            // Reports Rectangle, the kind that goes with the two-byte operator Serialize writes
            // after the four operands.
            return ObjectKind.Rectangle;
        }
    }

    public float X3
    {
        get
        {
            return x3;
        }
    }

    public float Y3
    {
        get
        {
            return y3;
        }
    }

    public float X4
    {
        get
        {
            return x4;
        }
    }

    public float Y4
    {
        get
        {
            return y4;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Follows the same pattern as the four-operand segment above: four numbers, each followed
        // by a space, then a two-byte operator.
        TextHelper.WriteDouble(x3, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(y3, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(x4, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(y4, stream);
        stream.WriteByte(32);
        // Bytes 114 and 101 are ASCII 'r' and 'e'. They must stay adjacent and in this order,
        // because a space between them would split the operator into two tokens.
        stream.WriteByte(114);
        stream.WriteByte(101);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>S</summary>
internal struct SmoothCubicSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            // Reports Stroke. The operator is the uppercase byte 83, 'S', which is distinct from
            // the lowercase 's' written by the next segment, so case alone tells the two apart.
            return ObjectKind.Stroke;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        stream.WriteByte(83);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>s</summary>
internal struct SmoothCubicRelSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            // CloseStroke goes with lowercase 's' (115). Writing the other case would select a
            // different operator.
            return ObjectKind.CloseStroke;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        stream.WriteByte(115);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>f</summary>
internal struct FlipSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.Fill;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Byte 102 is 'f'. The even-odd variant below starts with the same byte, so its trailing
        // '*' is what sets the two apart.
        stream.WriteByte(102);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>star f*</summary>
internal struct CharCodeSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.FillEvenOdd;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes 'f' and then '*' (42) with no space between them, forming the single token 'f*'.
        // A space would instead produce 'f' followed by a stray '*'.
        stream.WriteByte(102);
        stream.WriteByte(42);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>B</summary>
internal struct BoundarySegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.FillStroke;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Byte 66 is 'B', which is also the first byte of the 'B*' and 'BT' operators written by
        // later segments. Each of those writes its second byte right after it.
        stream.WriteByte(66);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>star B*</summary>
internal struct BoundaryCodeSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.FillStrokeEvenOdd;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Emits 'B*' as one token. Like each even-odd variant here, it is the plain operator
        // followed directly by byte 42.
        stream.WriteByte(66);
        stream.WriteByte(42);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>b</summary>
internal struct BottomSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.CloseFillStroke;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Lowercase 'b' (98) is a different operator from uppercase 'B' (66) above, and it is
        // reported as CloseFillStroke rather than FillStroke.
        stream.WriteByte(98);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>star b*</summary>
internal struct BottomCodeSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.CloseFillStrokeEvenOdd;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes 'b' and then '*' with no separator, giving the single token 'b*'.
        stream.WriteByte(98);
        stream.WriteByte(42);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>end the path without filling or stroking it.</summary>
internal struct NoneSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.EndPath;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Byte 110 is 'n'. The operator has no operands, so the whole output is one byte.
        stream.WriteByte(110);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Set clip</summary>
internal struct WideSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.Clip;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Byte 87 is 'W'. In PDF content syntax a clip operator takes effect when the next
        // path-painting operator runs, so it belongs before such an operator, for example the 'n'
        // written by NoneSegment.
        stream.WriteByte(87);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>star W*</summary>
internal struct WideCodeSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.ClipEvenOdd;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes 'W' and then '*' as one token, the even-odd form of the clip operator.
        stream.WriteByte(87);
        stream.WriteByte(42);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>BT</summary>
internal struct TerminalSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.BeginText;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Bytes 66 and 84 spell 'BT'. The text operators written by the segments below belong
        // between this and the 'ET' written by TerminalClassSegment, so the two are emitted as a
        // pair, in that order.
        stream.WriteByte(66);
        stream.WriteByte(84);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>ET</summary>
internal class TerminalClassSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.EndText;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Bytes 69 and 84 spell 'ET', which closes the block opened by 'BT'.
        stream.WriteByte(69);
        stream.WriteByte(84);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        // This type is a class, unlike the structs around it, so passing this here hands over the
        // instance itself rather than a boxed copy.
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tc</summary>
internal struct RadiusSegment : IStreamedObject
{
    /// <summary>
    /// Holds the single operand that is written before the two-byte operator 'Tc'.
    /// </summary>
    private float radius;

    public RadiusSegment(float radius)
    {
        this.radius = radius;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.CharSpacing;
        }
    }

    public float Radius
    {
        get
        {
            return radius;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes one number, a space, then 'T' (84) and 'c' (99). For radius 0.5 the output is
        // WriteDouble's text for 0.5 followed by ' Tc'.
        TextHelper.WriteDouble(radius, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(99);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tw</summary>
internal struct ScaleSegment : IStreamedObject
{
    private float scale;

    public ScaleSegment(float scale)
    {
        this.scale = scale;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.WordSpacing;
        }
    }

    public float Scale
    {
        get
        {
            return scale;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Uses the same one-operand layout and ends with 'Tw' (84, 119), reported as WordSpacing.
        TextHelper.WriteDouble(scale, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(119);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tz</summary>
internal struct AngleSegment : IStreamedObject
{
    private float angle;

    public AngleSegment(float angle)
    {
        this.angle = angle;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.HorizontalScaling;
        }
    }

    public float Angle
    {
        get
        {
            return angle;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Ends with 'Tz' (84, 122), reported as HorizontalScaling. The operand is written as
        // given, with no conversion.
        TextHelper.WriteDouble(angle, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(122);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>TL</summary>
internal struct SweepSegment : IStreamedObject
{
    private float sweep;

    public SweepSegment(float sweep)
    {
        this.sweep = sweep;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.Leading;
        }
    }

    public float Sweep
    {
        get
        {
            return sweep;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // 'TL' uses an uppercase L (76). The two-byte T operators differ only in the letter and
        // case of the second byte, for example 'Td' versus 'TD' further down.
        TextHelper.WriteDouble(sweep, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(76);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tf</summary>
internal struct LabelWeightSegment : IStreamedObject
{
    /// <summary>
    /// label is a reference, so a default instance has a null label and a zero weight.
    /// </summary>
    private string label;
    private float weight;

    public LabelWeightSegment(string label, float weight)
    {
        this.label = label;
        this.weight = weight;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.Font;
        }
    }

    public string Label
    {
        get
        {
            return label;
        }
    }

    public float Weight
    {
        get
        {
            return weight;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // The name comes first and the number second, the operand order 'Tf' expects. The name is
        // written by PdfName2.WriteName rather than as text, so name encoding is left to that
        // helper.
        PdfName2.WriteName(stream, label);
        stream.WriteByte(32);
        TextHelper.WriteDouble(weight, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(102);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tr</summary>
internal struct CountSegment : IStreamedObject
{
    /// <summary>
    /// Held as an int, unlike the float operands of the other single-value segments.
    /// </summary>
    private int count;

    public CountSegment(int count)
    {
        this.count = count;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.RenderMode;
        }
    }

    public int Count
    {
        get
        {
            return count;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // The int is copied into a double before WriteDouble. Every int converts to double
        // exactly, so count 2 reaches WriteDouble as 2.0, and 'Tr' (84, 114) follows.
        double localCount = count;

        TextHelper.WriteDouble(localCount, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(114);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Ts</summary>
internal struct SizeSegment : IStreamedObject
{
    private float size;

    public SizeSegment(float size)
    {
        this.size = size;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.Rise;
        }
    }

    public float Size
    {
        get
        {
            return size;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Ends with 'Ts' (84, 115). A negative size is written as given, with no sign check.
        TextHelper.WriteDouble(size, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(115);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Td</summary>
internal struct RadiusPairSegment : IStreamedObject
{
    private float rx;
    private float ry;

    public RadiusPairSegment(float rx, float ry)
    {
        this.rx = rx;
        this.ry = ry;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.MoveText;
        }
    }

    public float Rx
    {
        get
        {
            return rx;
        }
    }

    public float Ry
    {
        get
        {
            return ry;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes rx and then ry, each followed by a space, then 'Td' (84, 100). Swapping the two
        // writes would swap the roles the two operands play in 'Td'.
        TextHelper.WriteDouble(rx, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(ry, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(100);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>TD</summary>
internal struct OffsetPairSegment : IStreamedObject
{
    private float ox;
    private float oy;

    public OffsetPairSegment(float ox, float oy)
    {
        this.ox = ox;
        this.oy = oy;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.MoveTextLeading;
        }
    }

    public float Ox
    {
        get
        {
            return ox;
        }
    }

    public float Oy
    {
        get
        {
            return oy;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Uses the same layout as the segment above but ends with uppercase 'D' (68). The result
        // is 'TD', a distinct operator reported as MoveTextLeading.
        TextHelper.WriteDouble(ox, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(oy, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(68);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tm</summary>
internal struct SixValueSegment : IStreamedObject
{
    /// <summary>
    /// Six operands kept in the order they are written, value1 first. 'Tm' reads them by position
    /// as the six matrix entries, so their order carries their whole meaning.
    /// </summary>
    private float value1;
    private float value2;
    private float value3;
    private float value4;
    private float value5;
    private float value6;

    /// <summary>
    /// No check is made on the values, so a matrix of all zeros is accepted and written like any
    /// other.
    /// </summary>
    public SixValueSegment(float value1, float value2, float value3, float value4, float value5, float value6)
    {
        this.value1 = value1;
        this.value2 = value2;
        this.value3 = value3;
        this.value4 = value4;
        this.value5 = value5;
        this.value6 = value6;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.TextMatrix;
        }
    }

    public float Value1
    {
        get
        {
            return value1;
        }
    }

    public float Value2
    {
        get
        {
            return value2;
        }
    }

    public float Value3
    {
        get
        {
            return value3;
        }
    }

    public float Value4
    {
        get
        {
            return value4;
        }
    }

    public float Value5
    {
        get
        {
            return value5;
        }
    }

    public float Value6
    {
        get
        {
            return value6;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes value1 through value6, each followed by a space, then 'T' (84) and 'm' (109). For
        // 1, 0, 0, 1, 0, 0 the six WriteDouble results appear in that order before 'Tm'.
        TextHelper.WriteDouble(value1, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(value2, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(value3, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(value4, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(value5, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(value6, stream);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(109);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>T*</summary>
internal struct TopSegment : IStreamedObject
{
    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.NextLine;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes 'T' and then '*' (42), giving the operand-free token 'T*'.
        stream.WriteByte(84);
        stream.WriteByte(42);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Tj</summary>
internal struct BlockSegment : IStreamedObject
{
    /// <summary>
    /// PdfString is a reference type (the 'as' cast in ItemsSegment requires one), so a default
    /// instance of this struct holds a null body.
    /// </summary>
    private PdfString body;

    public BlockSegment(PdfString body)
    {
        this.body = body;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.ShowText;
        }
    }

    public PdfString Body
    {
        get
        {
            return body;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // The string writes itself through Subscribe, using a new WriteContext wrapped around the
        // same stream. Its bytes therefore land directly before the space and the 'Tj' (84, 106)
        // written next.
        body.Subscribe(new WriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(106);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Moves to the start of the next line and shows the text.</summary>
internal struct InnerBlockSegment : IStreamedObject
{
    private PdfString inner;

    public InnerBlockSegment(PdfString inner)
    {
        this.inner = inner;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.NextLineShowText;
        }
    }

    public PdfString Inner
    {
        get
        {
            return inner;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Works like the 'Tj' segment, but the operator is the single byte 39, an apostrophe, and
        // the string is its only operand.
        inner.Subscribe(new WriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(39);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>Sets word and character spacing, moves to the start of the next line and shows the text.</summary>
internal struct TargetSegment : IStreamedObject
{
    /// <summary>
    /// lead and trail are the two numbers written before the string, and target is the string
    /// written after them.
    /// </summary>
    private float lead;
    private float trail;
    private PdfString target;

    public TargetSegment(float lead, float trail, PdfString target)
    {
        this.lead = lead;
        this.trail = trail;
        this.target = target;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.NextLineShowTextSpacing;
        }
    }

    public float Lead
    {
        get
        {
            return lead;
        }
    }

    public float Trail
    {
        get
        {
            return trail;
        }
    }

    public PdfString Target
    {
        get
        {
            return target;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // The order is lead, trail, the string, then the double-quote byte 34. The operator reads
        // the two numbers by position, so exchanging lead and trail would change which spacing
        // each one sets.
        TextHelper.WriteDouble(lead, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(trail, stream);
        stream.WriteByte(32);
        target.Subscribe(new WriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(34);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>TJ</summary>
internal struct ItemsSegment : IStreamedObject
{
    /// <summary>
    /// Serialize handles only two kinds of element: PdfString, or a boxed float.
    /// </summary>
    private object[] items;

    public ItemsSegment(object[] items)
    {
        this.items = items;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.ShowTextArray;
        }
    }

    public object[] Items
    {
        get
        {
            return items;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        stream.WriteByte(91);

        // Items are written in array order, and the loop adds one space between adjacent items.
        // The order matters because each number adjusts the position of the text that follows it.
        // An empty array still yields "[] TJ".
        for (int i = 0; i < items.Length; i++)
        {
            if (i > 0)
            {
                stream.WriteByte(32);
            }

            // Anything that is not a PdfString, including a null element, goes to the float
            // branch.
            bool isString = items[i] is PdfString;

            if (isString)
            {
                (items[i] as PdfString).Subscribe(new WriteContext(stream));
            }
            else
            {
                // Unboxing with (float) needs a boxed float exactly. A boxed double or int throws
                // InvalidCastException, and a null element throws NullReferenceException.
                TextHelper.WriteDouble((float)items[i], stream);
            }
        }

        // After the last item come ']' (93), a space and 'TJ' (84, 74). For items {a PdfString,
        // -120f} the output is '[', the string's bytes, a space, the number, then '] TJ'.
        stream.WriteByte(93);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(74);
    }

    /// <summary>
    /// The same hand-off to ContentWriter.Serialize as in the other segments.
    /// </summary>
    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}

/// <summary>d0</summary>
internal struct FactorSegment : IStreamedObject
{
    private float factor;
    /// <summary>
    /// factor and offset are written in that order as the two operands of 'd0'.
    /// </summary>
    private float offset;

    public FactorSegment(float factor, float offset)
    {
        this.factor = factor;
        this.offset = offset;
    }

    /// <summary>Content operator type</summary>
    public ObjectKind Type
    {
        get
        {
            return ObjectKind.GlyphWidth;
        }
    }

    public float Factor
    {
        get
        {
            return factor;
        }
    }

    public float Offset
    {
        get
        {
            return offset;
        }
    }

    /// <summary>Write to stream.</summary>
    public void Serialize(System.IO.MemoryStream stream)
    {
        // Writes two numbers, each followed by a space, then 'd' (100) and the digit '0' (48). The
        // zero is part of the operator's name, not a numeric operand.
        TextHelper.WriteDouble(factor, stream);
        stream.WriteByte(32);
        TextHelper.WriteDouble(offset, stream);
        stream.WriteByte(32);
        stream.WriteByte(100);
        stream.WriteByte(48);
    }

    public void Deserialize(System.IO.MemoryStream stream)
    {
        ContentWriter.Serialize(stream, this);
    }
}
