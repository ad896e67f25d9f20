internal struct WordPair
{
 public ushort Low;

 public ushort High;

 public WordPair(ushort b,ushort c)
 {
  this.Low=b;
  this.High=c;
 }
}
