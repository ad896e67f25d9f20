/// <summary>
/// Pairs two 16-bit unsigned values, Low and High, set together by the constructor.
/// </summary>
internal struct WordPair
{
 public ushort Low;

 public ushort High;

 public WordPair(ushort low,ushort high)
 {
  this.Low=low;
  this.High=high;
 }
}
