/*
 * Reads and writes a file path stored as a string record in a byte buffer, where a leading kind
 * unit picks plain text or a coded path. Both readers share one walk: they read the kind at the
 * text start and return plain text for any kind other than 1. For kind 1 they scan the remaining
 * units, where codes 1 to 5 act as volume, separator, parent and skip markers. DecodeRelative also
 * resolves the segments against a base path. EncodePath builds the kind-1 form from a path string.
 */
using System;

internal class PathDecoder : StringRecord
{
 public PathDecoder(byte[] data,uint offset) : base(data,offset){}

 public PathDecoder(byte[] data,uint offset,bool isFormat32) : base(data,offset,isFormat32){}

 public PathDecoder(byte[] data,uint offset,ushort cch) : base(data,offset,cch){}

 /// <summary>
 /// Gives the path without a base path, with separators rendered as backslashes and code 4 as a
 /// fixed decoded string.
 /// </summary>
 public string DecodedName
 {
  get
  {
   System.Text.StringBuilder stringBuilder=new System.Text.StringBuilder();
   // The coded units begin after the kind unit, which is 2 bytes wide in Unicode records and 1
   // byte wide otherwise.
   uint start;
   if (this.IsUnicode)
   {
    start=this.offset+this.TextOffset+2;
   }
   else
   {
    start=this.offset+this.TextOffset+1;
   }
   ushort kind;
   if (this.IsUnicode)
   {
    kind=BitConverter.ToUInt16(this.data,(int)(this.offset+this.TextOffset));
   }
   else
   {
    kind=this.data[this.offset+this.TextOffset];
   }
   // Kind 2 returns the text after the kind unit. Any kind other than 1 or 2, including 0, returns
   // the whole text with the kind unit included. Only kind 1 falls through to the loop.
   switch (kind)
   {
    case 1:
     break;
    case 2:
     if (this.IsUnicode)
     {
      stringBuilder.Append(System.Text.Encoding.Unicode.GetString(this.data,(int)start,(int)this.ByteCount-2));
     }
     else
     {
      stringBuilder.Append(System.Text.Encoding.Default.GetString(this.data,(int)start,(int)this.ByteCount-1));
     }
     return stringBuilder.ToString();
    default:
     if (this.IsUnicode)
     {
      stringBuilder.Append(System.Text.Encoding.Unicode.GetString(this.data,(int)(this.offset+this.TextOffset),(int)this.ByteCount));
     }
     else
     {
      stringBuilder.Append(System.Text.Encoding.Default.GetString(this.data,(int)(this.offset+this.TextOffset),(int)this.ByteCount));
     }
     return stringBuilder.ToString();
   }
   // These flags carry over to the next ordinary character only; each is cleared once that
   // character is handled.
   bool volumeFollows=false;
   bool skipNext=false;
   // The kind unit is left out of the count. For example, a Unicode record with ByteCount 10 gives
   // (10-2)/2 = 4 units, and an ANSI record with ByteCount 5 gives 4 bytes.
   for (int index=0;index<(long)(ulong)(this.IsUnicode ? (this.ByteCount-2u)/2u : this.ByteCount-1u);index++)
   {
    int code=this.IsUnicode ? BitConverter.ToUInt16(this.data,(int)(start+index*2)) : this.data[start+index];
    switch (code)
    {
     case 1:
      volumeFollows=true;
      break;
     case 2:
     case 3:
      stringBuilder.Append('\\');
      break;
     case 4:
      stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("",58648),61136));
      break;
     case 5:
      skipNext=true;
      break;
     default:
     {
      string text;
      if (this.IsUnicode)
      {
       text=CellConversionHelper.CodePointToString(code);
      }
      else
      {
       byte[] bytes=new byte[]
       {
        (byte) code
       };
       text=System.Text.Encoding.Default.GetString(bytes,0,bytes.Length);
      }
      // The character after code 1 names a volume. One fixed value maps to a fixed replacement,
      // and any other character gets a fixed suffix, so it is not emitted as plain text.
      if (volumeFollows)
      {
       if (text==StringDecoder.Decode(XorHelper.XorString("",60065),62289))
       {
        stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("",62159),60837));
       }
       else
       {
        stringBuilder.Append(text+StringDecoder.Decode(XorHelper.XorString("",62983),59019));
       }
       volumeFollows=false;
       break;
      }
      // Code 5 drops exactly one following ordinary character.
      if (skipNext)
      {
       skipNext=false;
       break;
      }
      stringBuilder.Append(text);
      break;
     }
    }
   }
   return stringBuilder.ToString();
  }
 }

 /// <summary>
 /// Same walk as DecodedName, except that each separator is preceded by basePath, and code 4
 /// replaces everything built so far with the name of a parent directory. A leading ordinary
 /// segment is also prefixed with basePath.
 /// </summary>
 public string DecodeRelative(string basePath)
 {
  System.Text.StringBuilder stringBuilder=new System.Text.StringBuilder();
  uint start;
  if (this.IsUnicode)
  {
   start=this.offset+this.TextOffset+2;
  }
  else
  {
   start=this.offset+this.TextOffset+1;
  }
  ushort kind;
  if (this.IsUnicode)
  {
   kind=BitConverter.ToUInt16(this.data,(int)(this.offset+this.TextOffset));
  }
  else
  {
   kind=this.data[this.offset+this.TextOffset];
  }
  switch (kind)
  {
   case 1:
    break;
   case 2:
    if (this.IsUnicode)
    {
     stringBuilder.Append(System.Text.Encoding.Unicode.GetString(this.data,(int)start,(int)this.ByteCount-2));
    }
    else
    {
     stringBuilder.Append(System.Text.Encoding.Default.GetString(this.data,(int)start,(int)this.ByteCount-1));
    }
    return stringBuilder.ToString();
   default:
    if (this.IsUnicode)
    {
     stringBuilder.Append(System.Text.Encoding.Unicode.GetString(this.data,(int)(this.offset+this.TextOffset),(int)this.ByteCount));
    }
    else
    {
     stringBuilder.Append(System.Text.Encoding.Default.GetString(this.data,(int)(this.offset+this.TextOffset),(int)this.ByteCount));
    }
    return stringBuilder.ToString();
  }
  bool volumeFollows=false;
  bool skipNext=false;
  for (int index=0;index<(long)(ulong)(this.IsUnicode ? (this.ByteCount-2u)/2u : this.ByteCount-1u);index++)
  {
   int code=this.IsUnicode ? BitConverter.ToUInt16(this.data,(int)(start+index*2)) : this.data[start+index];
   switch (code)
   {
    case 1:
     volumeFollows=true;
     break;
    case 2:
    case 3:
     stringBuilder.Append(basePath+"\\");
     break;
    case 4:
     // Only the parent's Name is kept, not its full path, so any earlier prefix is discarded.
     if (stringBuilder.Length > 0)
     {
      stringBuilder=new System.Text.StringBuilder(new System.IO.DirectoryInfo(stringBuilder.ToString()).Parent.Name);
     }
     else
     {
      stringBuilder.Append(new System.IO.DirectoryInfo(basePath).Parent.Name);
     }
     break;
    case 5:
     skipNext=true;
     break;
    default:
    {
     string @string;
     if (this.IsUnicode)
     {
      @string=CellConversionHelper.CodePointToString(code);
     }
     else
     {
      byte[] bytes=new byte[]
      {
       (byte) code
      };
      @string=System.Text.Encoding.Default.GetString(bytes,0,bytes.Length);
     }
     if (volumeFollows)
     {
      if (@string==StringDecoder.Decode(XorHelper.XorString("",60065),62289))
      {
       stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("",62159),60837));
      }
      else
      {
       stringBuilder.Append(@string+StringDecoder.Decode(XorHelper.XorString("",62983),59019));
      }
      volumeFollows=false;
      break;
     }
     if (skipNext)
     {
      skipNext=false;
      break;
     }
     // Only the first character of an empty builder gets the basePath prefix; later characters are
     // appended as they are.
     if (stringBuilder.Length > 0)
     {
      stringBuilder.Append(@string);
     }
     else
     {
      stringBuilder.Append(basePath+"\\"+@string);
     }
     break;
    }
   }
  }
  return stringBuilder.ToString();
 }

 /// <summary>
 /// Emits kind 1, then a volume marker for a drive or UNC host, or code 2 for a rooted path.
 /// Segments are joined by code 3. For example, "\\srv\x" gives 1,1,"srv",3,"x", and "C:\a" gives
 /// 1,1,"C","a".
 /// </summary>
 public static byte[] EncodePath(string path)
 {
  new ByteWriter();
  System.Text.StringBuilder stringBuilder=new System.Text.StringBuilder();
  int start=0;
  stringBuilder.Append('\u0001');
  if (char.IsLetter(path[0]) && path[1]==58 && path[2]==92)
  {
   stringBuilder.Append('\u0001');
   stringBuilder.Append(path[0]);
   start=3;
  }
  else
  {
   if (path[0]=='\\' && path[1]=='\\')
   {
    stringBuilder.Append('\u0001');
    // start points at the backslash after the host, so the first loop pass adds an empty segment
    // followed by code 3.
    start=path.IndexOf('\\',2);
    stringBuilder.Append(path.Substring(2,start-2));
   }
   else
   {
    if (path[0]=='\\' || path[0]=='/')
    {
     stringBuilder.Append('\u0002');
     start=1;
    }
   }
  }
  int separatorIndex=path.IndexOf('\\',start);
  while (separatorIndex!=-1)
  {
   stringBuilder.Append(path.Substring(start,separatorIndex-start));
   stringBuilder.Append('\u0003');
   start=separatorIndex+1;
   separatorIndex=path.IndexOf('\\',start);
  }
  // Forward slashes are split only after the last backslash, so a forward slash before it stays
  // inside a segment.
  separatorIndex=path.IndexOf('/',start);
  while (separatorIndex!=-1)
  {
   stringBuilder.Append(path.Substring(start,separatorIndex-start));
   stringBuilder.Append('\u0003');
   start=separatorIndex+1;
   separatorIndex=path.IndexOf('/',start);
  }
  stringBuilder.Append(path.Substring(start));
  return StringCodec.EncodeShortString(stringBuilder.ToString());
 }
}
