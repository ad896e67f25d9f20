using System;
using System.IO;
using System.Security.Cryptography;

internal class Settings : ICloneable
{
    #region Variables
    /// <summary>
    /// Created lazily on first access with no locking, so concurrent first access could create more
    /// than one instance.
    /// </summary>
    private static Settings instance;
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
    private HorizontalAlignment direction;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private VerticalAlignment fill;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isDirty;
    #endregion

    #region Constructors
    public Settings()
    {
        origin = 0.0f;
        minValue = 0.0f;
        maxValue = 100.0f;
        offset = 0.0f;
        // Starts at 1.2 while origin, limits and offset start at zero or 100; WriteChanges does
        // not compare scale, so it never emits an operation for it.
        scale = 1.2f;
        direction = default(HorizontalAlignment);
        fill = default(VerticalAlignment);
        isEnabled = false;
        isDirty = false;
    }
    #endregion

    #region Properties
    public bool IsEnabled { get => isEnabled; set => isEnabled = value; }
    public float Scale { get => scale; set => scale = value; }
    public float Origin { get => origin; set => origin = value; }
    public float MinValue { get => minValue; set => minValue = value; }
    public float MaxValue { get => maxValue; set => maxValue = value; }
    public float Offset { get => offset; set => offset = value; }
    public HorizontalAlignment Direction { get => direction; set => direction = value; }
    public VerticalAlignment Fill { get => fill; set => fill = value; }
    public bool IsDirty { get => isDirty; set => isDirty = value; }
    #endregion
    #region Gets
    internal static Settings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Settings();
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

    internal void WriteChanges(Settings target, MemoryStream stream, AcroFormManager manager)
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
            WriteOperation(new StartEntry(target.origin), stream);
        if (offsetChanged == true)
            WriteOperation(new OffsetEntry(target.offset), stream);
        if (maxValueChanged == true)
            WriteOperation(new MaxEntry(target.maxValue), stream);
        if (minValueChanged == true)
            WriteOperation(new MinEntry(target.minValue), stream);
    }
    private void WriteOperation(ContentOperation operation, MemoryStream stream)
    {
        operation.WriteTo(stream);
    }
    #endregion
}
