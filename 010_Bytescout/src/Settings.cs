/*
 * StringFormat holds text layout settings: direction, leading, character and word spacing,
 * scaling, offset, alignment and ligature switch, with defaults set by the constructor. Instance
 * hands out one shared default object, created on first use, and Clone gives an independent copy
 * to change. WriteChanges compares four numeric settings of this object with a target object and
 * writes one segment to a stream for each setting that differs. Comparing against the shared
 * default, for example, writes only what a caller has changed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace Bytescout.PDF
{

public class StringFormat : ICloneable
{
    #region Variables
    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read and is then reused
    /// for every later read.
    /// </summary>
    private static StringFormat instance;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool directionRightToLeft;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float leading;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float characterSpacing;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float wordSpacing;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float scaling;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float offset;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private HorizontalAlign horizontalAlign;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private VerticalAlign verticalAlign;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool disableLigatures;
    #endregion

    #region Constructors
    public StringFormat()
    {
        characterSpacing = 0.0f;
        wordSpacing = 0.0f;
        scaling = 100.0f;
        offset = 0.0f;
        // Starts at 1.2 while characterSpacing, wordSpacing, scaling and offset start at zero or 100; WriteChanges does
        // not compare leading, so it never emits an operation for it.
        leading = 1.2f;
        // default of an enum is the member whose value is zero.
        horizontalAlign = default(HorizontalAlign);
        verticalAlign = default(VerticalAlign);
        directionRightToLeft = false;
        disableLigatures = false;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Setters store whatever is given, with no range check, so negative spacing or zero scaling
    /// pass through unchanged.
    /// </summary>
    public bool DirectionRightToLeft { get => directionRightToLeft; set => directionRightToLeft = value; }
    public float Leading { get => leading; set => leading = value; }
    public float CharacterSpacing { get => characterSpacing; set => characterSpacing = value; }
    public float WordSpacing { get => wordSpacing; set => wordSpacing = value; }
    public float Scaling { get => scaling; set => scaling = value; }
    public float Offset { get => offset; set => offset = value; }
    public HorizontalAlign HorizontalAlign { get => horizontalAlign; set => horizontalAlign = value; }
    public VerticalAlign VerticalAlign { get => verticalAlign; set => verticalAlign = value; }
    public bool DisableLigatures { get => disableLigatures; set => disableLigatures = value; }
    #endregion
    #region Gets
    /// <summary>
    /// Every caller receives the same object, so setting a property on it changes the defaults seen
    /// by all later users.
    /// </summary>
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
    /// Every instance field is a bool, float or enum, so the shallow copy shares no state with the
    /// source.
    /// </summary>
    public object Clone() => MemberwiseClone();
    #endregion
    #region Methods

    /// <summary>
    /// Example: with this.scaling at 100 and target.scaling at 90 and the other three fields equal,
    /// only an AngleSegment built with 90 is written. float.Equals treats NaN as equal to NaN, so
    /// two NaN values count as unchanged.
    /// </summary>
    internal void WriteChanges(StringFormat target, MemoryStream stream, AcroFormState manager)
    {
        bool characterSpacingChanged = characterSpacing.Equals(target.characterSpacing) == false;
        bool offsetChanged = offset.Equals(target.offset) == false;
        bool scalingChanged = scaling.Equals(target.scaling) == false;
        bool wordSpacingChanged = wordSpacing.Equals(target.wordSpacing) == false;
        // Operations take their values from target and are written in a fixed order: characterSpacing,
        // offset, scaling, wordSpacing; only fields that differ are written.
        if (characterSpacingChanged == true)
            WriteOperation(new RadiusSegment(target.characterSpacing), stream);
        if (offsetChanged == true)
            WriteOperation(new SizeSegment(target.offset), stream);
        if (scalingChanged == true)
            WriteOperation(new AngleSegment(target.scaling), stream);
        if (wordSpacingChanged == true)
            WriteOperation(new ScaleSegment(target.wordSpacing), stream);
    }
    /// <summary>
    /// Each segment writes itself by having the stream passed to its Deserialize method.
    /// </summary>
    private void WriteOperation(IStreamedObject operation, MemoryStream stream)
    {
        operation.Deserialize(stream);
    }
    #endregion
}
}
