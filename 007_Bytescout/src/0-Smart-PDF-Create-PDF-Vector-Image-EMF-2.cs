/*
 * Builds PDF-side objects for two jobs: turning an enhanced metafile into a vector template, and
 * describing PDF function streams. MetafileTemplateHolder passes a file name to MetafileReader and
 * exposes the template it built. DocumentOptions is a plain bag of two strings and six flags.
 * PdfFunction sets the shape shared by the two function kinds. ExponentialFunction and
 * SampledFunction each keep their parameters twice: in private fields, and as PdfNumber or
 * PdfArray entries in the dictionary of the PdfStream returned by Output. Every setter updates its
 * field and then writes a new dictionary entry, and array properties are copied on the way in and
 * out, so callers never share the stored arrays.
 */
using System;
using System.IO;

internal class MetafileTemplateHolder
{
  private readonly MetafileReader reader;

  /// <summary>
  /// Null when MetafileReader could not open the file, because its constructor then returns before
  /// any template is created.
  /// </summary>
  internal Bytescout.PDF.GraphicsTemplate Template
  {
    get
    {
      return reader.Template;
    }
  }

  /// <summary>
  /// All reading happens here: MetafileReader parses the whole file inside its constructor, so
  /// Template is final once this returns.
  /// </summary>
  public MetafileTemplateHolder ( string fileName ) => reader = new MetafileReader ( fileName );
}

/// <summary>
/// Settings holder with no behaviour; strings start as empty rather than null, and every flag
/// starts false.
/// </summary>
internal class DocumentOptions
{
  public string Name
  {
    get => name;
    set => name = value;
  }
  public bool Enabled
  {
    get => enabled;
    set => enabled = value;
  }
  public bool Hidden
  {
    get => hidden;
    set => hidden = value;
  }
  public bool Locked
  {
    get => locked;
    set => locked = value;
  }
  public bool Dirty
  {
    get => dirty;
    set => dirty = value;
  }
  public bool Ready
  {
    get => ready;
    set => ready = value;
  }
  public bool Active
  {
    get => active;
    set => active = value;
  }
  public string Description
  {
    get => description;
    set => description = value;
  }
  private string name = "";
  private bool enabled = false;
  private bool hidden = false;
  private bool locked = false;
  private bool dirty = false;
  private bool ready = false;
  private bool active = false;
  private string description = "";

  public DocumentOptions ( )
  {
  }
}

/// <summary>
/// Common contract for function objects: each subclass reports its MarkerKind and serializes itself
/// into the PdfStream exposed by Output.
/// </summary>
internal abstract class PdfFunction
{
  public abstract MarkerKind FunctionType
  {
    get;
  }
  public abstract float[] Domain
  {
    get;
    set;
  }
  public abstract float[] Range
  {
    get;
    set;
  }
  public abstract PdfStream Output
  {
    get;
  }

  protected PdfFunction ( )
  {
  }
}

internal class ExponentialFunction : PdfFunction
{
  private PdfStream stream;
  private float[] domain;
  private float[] range;
  private float[] c0;
  private float[] c1;
  private float n;
  /// <summary>
  /// Default values are domain [0 1], an empty range, C0 [0], C1 [1] and N 2, and each one is
  /// written to the dictionary as soon as it is set.
  /// </summary>
  public ExponentialFunction ( )
  {
    stream = new PdfStream ( );
    PdfDictionary2 dictionary = stream.Dictionary;
    PdfArray array = new PdfArray ( );
    domain = new float[2];
    domain[0] = 0f;
    domain[1] = 1f;
    range = new float[0];
    c0 = new float[1];
    c0[0] = 0f;
    c1 = new float[1];
    c1[0] = 1f;
    n = 2f;
    dictionary.Set ( StringLookup.Get ( "", 61080 ), new PdfNumber ( 2.0 ) );
    for ( int k = 0; k < domain.Length; k++ )
      array.Add ( new PdfNumber ( domain[k] ) );
    dictionary.Set ( StringLookup.Get ( "", 58049 ), array );
    array = new PdfArray ( );
    for ( int p = 0; p < range.Length; p++ )
      array.Add ( new PdfNumber ( range[p] ) );
    // Range is zero length just above, so the Count check keeps an empty array out of the
    // dictionary; with these defaults this entry is never written.
    if ( array.Count != 0 ) dictionary.Set ( StringLookup.Get ( "", 58335 ), array );
    array = new PdfArray ( );
    for ( int x = 0; x < c0.Length; x++ )
      array.Add ( new PdfNumber ( c0[x] ) );
    dictionary.Set ( StringLookup.Get ( "", 59618 ), array );
    array = new PdfArray ( );
    for ( int z = 0; z < c1.Length; z++ )
      array.Add ( new PdfNumber ( c1[z] ) );
    dictionary.Set ( StringLookup.Get ( "", 60043 ), array );
    dictionary.Set ( StringLookup.Get ( "", 59244 ), new PdfNumber ( n ) );
  }

  public override MarkerKind FunctionType
  {
    get
    {
      return MarkerKind.Exponential;
    }
  }

  public override float[] Domain
  {
    get
    {
      // Getters return copies, so editing the returned array changes neither the field nor the
      // stream.
      return ( float[] )domain.Clone ( );
    }
    set
    {
      // Cloning the input means later edits to the caller's array leave the field and the written
      // entry untouched; a null value throws NullReferenceException from Clone.
      domain = ( float[] )value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < domain.Length; i++ )
        array.Add ( new PdfNumber ( domain[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 61207 ), array );
    }
  }

  public override float[] Range
  {
    get
    {
      return ( float[] )range.Clone ( );
    }
    set
    {
      range = ( float[] )value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < range.Length; i++ )
        array.Add ( new PdfNumber ( range[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 62587 ), array );
    }
  }

  public override PdfStream Output
  {
    get
    {
      return stream;
    }
  }

  public float[] C0
  {
    get
    {
      return ( float[] )c0.Clone ( );
    }
    set
    {
      c0 = ( float[] )value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < c0.Length; i++ )
        array.Add ( new PdfNumber ( c0[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 62697 ), array );
    }
  }

  public float[] C1
  {
    get
    {
      return ( float[] )c1.Clone ( );
    }
    set
    {
      c1 = ( float[] )value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < c1.Length; i++ )
        array.Add ( new PdfNumber ( c1[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 62583 ), array );
    }
  }

  /// <summary>
  /// N is a scalar, so unlike the array properties it is stored directly and written as a single
  /// PdfNumber.
  /// </summary>
  public float N
  {
    get
    {
      return n;
    }
    set
    {
      n = value;
      stream.Dictionary.Set ( StringLookup.Get ( "", 61186 ), new PdfNumber ( n ) );
    }
  }
}

/// <summary>
/// Keeps sample bytes in a MemoryStream that its PdfStream is built on; Stream and Output expose
/// the two objects.
/// </summary>
internal class SampledFunction : PdfFunction
{
  private readonly PdfStream stream;
  /// <summary>
  /// This is the same instance passed to the PdfStream constructor, and readonly keeps that pairing
  /// fixed.
  /// </summary>
  private readonly MemoryStream data;
  private float[] domain;
  private float[] range;
  private int[] size;
  private int bitsPerSample;
  private int order;
  private float[] encode;
  private float[] decode;

  public override MarkerKind FunctionType
  {
    get
    {
      return MarkerKind.Sampled;
    }
  }

  public override float[] Domain
  {
    get
    {
      return ( float[] ) domain.Clone ( );
    }
    set
    {
      domain = ( float[] ) value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < domain.Length; i++ )
        array.Add ( new PdfNumber ( domain[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 59254 ), array );
    }
  }

  public override float[] Range
  {
    get
    {
      return ( float[] ) range.Clone ( );
    }
    set
    {
      range = ( float[] ) value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < range.Length; i++ )
        array.Add ( new PdfNumber ( range[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 63428 ), array );
    }
  }

  public override PdfStream Output
  {
    get
    {
      return stream;
    }
  }

  /// <summary>
  /// Only the field and the dictionary entry change; bytes already in data are not repacked for the
  /// new width.
  /// </summary>
  public int BitsPerSample
  {
    get
    {
      return bitsPerSample;
    }
    set
    {
      bitsPerSample = value;
      stream.Dictionary.Set ( StringLookup.Get ( "", 59326 ), new PdfNumber ( bitsPerSample ) );
    }
  }

  /// <summary>
  /// Changing Size does not recompute Encode, so the pairs a constructor derived from the old sizes
  /// stay until Encode is set as well.
  /// </summary>
  public int[] Size
  {
    get
    {
      return ( int[] ) size.Clone ( );
    }
    set
    {
      size = ( int[] ) value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < size.Length; i++ )
        array.Add ( new PdfNumber ( size[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 61064 ), array );
    }
  }

  public int Order
  {
    get
    {
      return order;
    }
    set
    {
      order = value;
      stream.Dictionary.Set ( StringLookup.Get ( "", 61471 ), new PdfNumber ( order ) );
    }
  }

  public float[] Encode
  {
    get
    {
      return ( float[] ) encode.Clone ( );
    }
    set
    {
      encode = ( float[] ) value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < encode.Length; i++ )
        array.Add ( new PdfNumber ( encode[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 62506 ), array );
    }
  }

  public float[] Decode
  {
    get
    {
      return ( float[] ) decode.Clone ( );
    }
    set
    {
      decode = ( float[] ) value.Clone ( );
      PdfArray array = new PdfArray ( );
      for ( int i = 0; i < decode.Length; i++ )
        array.Add ( new PdfNumber ( decode[i] ) );
      stream.Dictionary.Set ( StringLookup.Get ( "", 57867 ), array );
    }
  }

  public MemoryStream Stream
  {
    get
    {
      return data;
    }
  }

  /// <summary>
  /// Default is one dimension over [0 1] with two 1-bit samples; encode becomes [0, size[0]-1],
  /// which is [0 1].
  /// </summary>
  public SampledFunction ( )
  {
    data = new MemoryStream ( );
    stream = new PdfStream ( new PdfDictionary2 ( ), data );
    domain = new float[2];
    domain[0] = 0f;
    domain[1] = 1f;
    range = new float[2];
    range[0] = 0f;
    range[1] = 1f;
    size = new int[1];
    size[0] = 2;
    bitsPerSample = 1;
    order = 1;
    encode = new float[size.Length * 2];
    encode[0] = 0f;
    encode[1] = size[0] - 1;
    decode = new float[2];
    decode[0] = 0f;
    decode[1] = 1f;
    // The dictionary is written from the finished fields first, and only then is the sample byte
    // appended to data.
    WriteDictionary ( );
    byte sample = 1;
    // 1 shifted left by 6 gives 64, binary 01000000, which is the only byte this constructor
    // writes.
    sample <<= 6;
    // Seeking to Length makes the write an append; the stream is new here, so the byte lands at
    // offset 0.
    data.Position = data.Length;
    data.WriteByte ( sample );
  }

  /// <summary>
  /// Encode is derived per dimension as [0, size[v]-1], so size {4, 3} gives {0, 3, 0, 2}. Order is
  /// not assigned and keeps its field default, and no sample bytes are written.
  /// </summary>
  public SampledFunction ( float[] domain, float[] range, int[] size, int bitsPerSample )
  {
    data = new MemoryStream ( );
    stream = new PdfStream ( new PdfDictionary2 ( ), data );
    this.domain = ( float[] ) domain.Clone ( );
    this.range = ( float[] ) range.Clone ( );
    this.size = ( int[] ) size.Clone ( );
    this.bitsPerSample = bitsPerSample;
    encode = new float[this.size.Length * 2];
    for ( int v = 0; v < this.size.Length; v++ )
    {
      encode[2 * v] = 0f;
      encode[2 * v + 1] = this.size[v] - 1;
    }
    // Clones the range argument, giving the same values as this.range but in a separate array.
    decode = ( float[] ) range.Clone ( );
    WriteDictionary ( );
  }

  /// <summary>
  /// Writes every field into the stream dictionary in one pass. Both constructors call it only
  /// after all fields are set, since it reads each of them.
  /// </summary>
  private void WriteDictionary ( )
  {
    PdfArray array = new PdfArray ( );
    PdfDictionary2 dictionary = stream.Dictionary;
    dictionary.Set ( StringLookup.Get ( "", 60927 ), new PdfNumber ( 0.0 ) );
    for ( int k = 0; k < domain.Length; k++ )
      array.Add ( new PdfNumber ( domain[k] ) );
    dictionary.Set ( StringLookup.Get ( "", 60970 ), array );
    array = new PdfArray ( );
    for ( int p = 0; p < range.Length; p++ )
      array.Add ( new PdfNumber ( range[p] ) );
    dictionary.Set ( StringLookup.Get ( "", 63641 ), array );
    array = new PdfArray ( );
    for ( int v = 0; v < size.Length; v++ )
      array.Add ( new PdfNumber ( size[v] ) );
    dictionary.Set ( StringLookup.Get ( "", 58564 ), array );
    dictionary.Set ( StringLookup.Get ( "", 60577 ), new PdfNumber ( bitsPerSample ) );
    dictionary.Set ( StringLookup.Get ( "", 63603 ), new PdfNumber ( order ) );
    array = new PdfArray ( );
    for ( int y = 0; y < encode.Length; y++ )
      array.Add ( new PdfNumber ( encode[y] ) );
    dictionary.Set ( StringLookup.Get ( "", 58489 ), array );
    array = new PdfArray ( );
    for ( int d = 0; d < decode.Length; d++ )
      array.Add ( new PdfNumber ( decode[d] ) );
    dictionary.Set ( StringLookup.Get ( "", 58653 ), array );
  }
}
