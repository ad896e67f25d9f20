using System;
using System.IO;
using System.Security.Cryptography;
namespace Bytescout.PDF
{

public class StringFormat : ICloneable
{
    #region Variables
    /// <summary>
    /// Created lazily on first access with no locking, so concurrent first access could create more
    /// than one instance.
    /// </summary>
    private static StringFormat instance;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isEnabled;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float scale;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float origin;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float minValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float maxValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float offset;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private HorizontalAlign direction;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private VerticalAlign fill;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isDirty;
    #endregion

    #region Constructors
    public StringFormat()
    {
        origin = 0.0f;
        minValue = 0.0f;
        maxValue = 100.0f;
        offset = 0.0f;
        // Starts at 1.2 while origin, limits and offset start at zero or 100; WriteChanges does
        // not compare scale, so it never emits an operation for it.
        scale = 1.2f;
        direction = default(HorizontalAlign);
        fill = default(VerticalAlign);
        isEnabled = false;
        isDirty = false;
    }
    #endregion

    #region Properties
    public bool DirectionRightToLeft { get => isEnabled; set => isEnabled = value; }
    public float Leading { get => scale; set => scale = value; }
    public float CharacterSpacing { get => origin; set => origin = value; }
    public float WordSpacing { get => minValue; set => minValue = value; }
    public float Scaling { get => maxValue; set => maxValue = value; }
    public float Offset { get => offset; set => offset = value; }
    public HorizontalAlign HorizontalAlign { get => direction; set => direction = value; }
    public VerticalAlign VerticalAlign { get => fill; set => fill = value; }
    public bool DisableLigatures { get => isDirty; set => isDirty = value; }
    #endregion
    #region Gets
    internal static StringFormat Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StringFormat();
            }
            return instance;
        }
    }
    #endregion

    #region ICloneable impl
    /// <summary>
    /// Shallow copy; every field is a value type, so the clone shares nothing with this instance.
    /// </summary>
    public object Clone() => MemberwiseClone();
    #endregion
    #region Methods

    internal void WriteChanges(StringFormat target, MemoryStream stream, AcroFormState manager)
    {
        // Float Equals treats NaN as equal to NaN, so a pair of NaN values counts as unchanged;
        // 0.0 and -0.0 are treated as equal too.
        bool originChanged = origin.Equals(target.origin) == false;
        bool offsetChanged = offset.Equals(target.offset) == false;
        bool maxValueChanged = maxValue.Equals(target.maxValue) == false;
        bool minValueChanged = minValue.Equals(target.minValue) == false;
        // Operations take their values from target and are written in a fixed order: origin,
        // offset, max, min; only fields that differ are written.
        if (originChanged == true)
            WriteOperation(new RadiusSegment(target.origin), stream);
        if (offsetChanged == true)
            WriteOperation(new SizeSegment(target.offset), stream);
        if (maxValueChanged == true)
            WriteOperation(new AngleSegment(target.maxValue), stream);
        if (minValueChanged == true)
            WriteOperation(new ScaleSegment(target.minValue), stream);
    }
    private void WriteOperation(IStreamedObject operation, MemoryStream stream)
    {
        operation.Deserialize(stream);
    }
    #endregion
}
}
