/*
 * Decodes CCITT fax-compressed bitmap data into packed one-bit-per-pixel rows, served through Read
 * and ReadByte. Depending on K, rows are all 1D, mixed 1D and 2D, or all 2D. When LookChar finds
 * no pending output, it decodes one whole row into codingLine as a list of run end columns. It
 * then handles end-of-line, alignment and end-of-block markers, and ReadOutputByte turns the runs
 * into bytes. Input flows through LookBits and EatBits, which share the inputBuffer bit reservoir.
 * 2D rows are decoded against referenceLine, a copy of the previous row's runs.
 */
using System.IO;

 internal class FaxDecodeStream:BaseStreamFilter
 {
 private readonly System.IO.Stream input;
 private bool endOfData;
 private readonly int encodingK;
 private readonly bool endOfLine;
 private readonly bool byteAlign;
 private readonly int columns;
 private readonly int rows;
 private readonly bool endOfBlock;
 private readonly bool blackIs1;
 private bool nextLine2D;
 private int row;
 /// <summary>
 /// Bit reservoir: the low inputBits bits of inputBuffer are unread input, oldest bit highest, and
 /// LookBits refills it one byte at a time.
 /// </summary>
 private int inputBuffer;
 private int inputBits;
 /// <summary>
 /// Run end columns of the row being decoded; even slots end white runs and odd slots end black
 /// ones, so 3 white then 5 black pixels is {3, 8}. Sized columns+1 for the worst case of one run
 /// per pixel.
 /// </summary>
 private readonly int[] codingLine;
 /// <summary>
 /// Previous row's run ends followed by two columns sentinels, so lookups one or two slots past the
 /// last transition still land at the row end.
 /// </summary>
 private readonly int[] referenceLine;
 private int codingIndex;
 private bool error;
 /// <summary>
 /// Pixels still to emit from the run at codingIndex; zero means the next byte needs a new row.
 /// </summary>
 private int outputBits;
 /// <summary>
 /// Byte assembled by the last LookChar, or -1 when none is pending.
 /// </summary>
 private int lookahead;
 internal FaxDecodeStream(System.IO.Stream input , FaxDecodeParams parameters )
 {
 this.input=input ;
 endOfData=false;
 encodingK=parameters.K;
 endOfLine=parameters.EndOfLine;
 byteAlign=parameters.EncodedByteAlign;
 columns=parameters.Columns;
 // Keeps array sizes and the row loops valid for zero or negative widths.
 if(columns<1)columns=1;
 rows=parameters.Rows;
 endOfBlock=parameters.EndOfBlock;
 blackIs1=parameters.BlackIs1;
 codingLine=new int[columns+1];
 referenceLine=new int[columns+2];
 row=0;
 // A negative K means every row is 2D coded, so no tag bits are read.
 nextLine2D=encodingK<0;
 inputBits=0;
 // Makes the imaginary row before the first one all white, so the first 2D row gets a reference
 // line with no transitions.
 codingLine[0]=columns;
 codingIndex=0;
 outputBits=0;
 lookahead=-1;
 while(LookBits(12)==0)EatBits(1);
 if(LookBits(12)==1){EatBits(12);endOfLine=true;}
 // With K > 0 each row is preceded by a tag bit, and 0 selects 2D decoding.
 if(encodingK>0){nextLine2D=LookBits(1)==0;EatBits(1);}
 }
 public override int Read(byte[]buffer,int offset,int count)
 {
 int value;
 int read=0;
 while(read<count){value=ReadByte();if(value==-1){return read;}buffer[offset+read]=(byte)value;read++;}
 return count;
 }
 public override int ReadByte()
 {
 // Clearing lookahead after the call makes the next ReadByte produce a fresh byte instead of
 // repeating this one.
 int value=LookChar();
 int result=value;
 lookahead=-1;
 return result;
 }
 private void AddPixels(int newPosition,int color)
 {
 // Only moves forward: a position at or before the current run end leaves the coding line
 // unchanged.
 if(newPosition>codingLine[codingIndex])
 {
 if((newPosition > columns))
 {
 error = true;
 newPosition = columns;
 }
 // If slot parity differs from color, a new run starts in the next slot; otherwise the current run
 // is extended. E.g. codingIndex 0 with color 1 gives 0^1 = 1, so the black run end goes in slot
 // 1.
 if((codingIndex&1^color)!=0) ++codingIndex;
 codingLine[codingIndex] = newPosition;
 return;
 }
 }
 private void AddPixelsNegative(int newPosition, int color)
 {
 if (newPosition > codingLine[codingIndex])
 {
 if ((newPosition > columns))
 {
 error = true;
 newPosition = columns;
 }
 if ((codingIndex & 1 ^ color) != 0) ++codingIndex;
 codingLine[codingIndex] = newPosition;
 return;
 }
 if (newPosition < codingLine[codingIndex])
 {
 if ((newPosition < 0))
 {
 error = true;
 newPosition = 0;
 }
 while ((codingIndex > 0 && newPosition <= codingLine[codingIndex - 1])) --codingIndex;
 codingLine[codingIndex] = newPosition;
 return;
 }
 }
 private short LookBits(int count )
 {
 while(inputBits<count)
 {
 int next;
 if((next = input.ReadByte())==-1)
 {
  if(inputBits==0)return -1;
  // At end of input the remaining bits are padded with zeros on the right, so a short tail still
  // yields count bits; -1 comes only when no bits are left.
  return (short)((inputBuffer<<count-inputBits)&(0xFFFFFFFFu>>32-count));
 }
 inputBuffer = (inputBuffer << 8) + next;
 inputBits += 8;
 }
 // The mask keeps exactly count bits below the unread top, e.g. 0xFFF for count 12.
 return (short)((inputBuffer>>inputBits-count)&(0xFFFFFFFFu>>32-count));
 }
 private void EatBits( int count)
 {
 int check;
 int remaining;
 // Consumes count bits by shrinking the reservoir count, bottoming out at zero.
 remaining= inputBits-count;
 for (check= remaining;check >= 0; )
 {
  inputBits= remaining;
  return ;
 }
 inputBits= 0 ;
 }
 private short GetTwoDimCode()
 {
 int code;
 uint entry;
 if(endOfBlock)
 {
 // Each table entry holds the code length in its low 16 bits and the decoded value in its high 16
 // bits; a length of zero or less means no valid code.
 if((code=LookBits(7))!=-1)
 {
  entry=FaxCodeTables.TwoDimensional[code];
  if((short)entry>0)
  {
   EatBits((short)entry);
   return (short)(entry>>16);
  }
 }
 }
 else
 {
 int length=1;
 while(length<=7)
 {
  if((code=LookBits(length))==-1)break;
  // Tries lengths 1 to 7, left-aligning the partial code into the 7-bit index and accepting only
  // an entry whose stored length equals the bits tried.
  if(length<7)code<<=7-length;
  entry=FaxCodeTables.TwoDimensional[code];
  if((short)entry==length)
  {
   EatBits(length);
   return (short)(entry>>16);
  }
  length++;
 }
 }
 return -1;
 }
 private short GetWhiteCode()
 {
 int code;
 uint entry;
 if(endOfBlock)
 {
  // A failed read returns 1, which is below 64, so callers stop gathering makeup codes.
  if((code=LookBits(12))==-1)return 1;
  // Codes whose top seven of twelve bits are zero use the long table; the rest index WhiteShort by
  // their top 9 bits.
  entry=(code>>5==0)?FaxCodeTables.WhiteLong[code]:FaxCodeTables.WhiteShort[code>>3];
  if((short)entry>0)
  {
   EatBits((short)entry);
   return (short)(entry>>16);
  }
 }
 else
 {
  int length=1;
  while(length<=9)
  {
   if((code=LookBits(length))==-1)return 1;
   // Example: the 4 bits 0111 become index 011100000 = 224 in the 9-bit short table.
   if(length<9)code<<=9-length;
   entry=FaxCodeTables.WhiteShort[code];
   if((short)entry==length)
   {
    EatBits(length);
    return (short)(entry>>16);
   }
   length++;
  }
  length=11;
  while(length<=12)
  {
   if((code=LookBits(length))==-1)return 1;
   if(length<12)code<<=12-length;
   entry=FaxCodeTables.WhiteLong[code];
   if((short)entry==length)
   {
    EatBits(length);
    return (short)(entry>>16);
   }
   length++;
  }
 }
 // No code matched: one bit is skipped and a one-pixel run returned, so decoding keeps moving.
 EatBits(1);
 return 1;
 }
 private short GetBlackCode()
 {
  int code;
  uint entry;
  if (endOfBlock)
  {
   if ((code = LookBits(13)) == -1) return 1;
   // Leading zeros in the 13-bit window choose the long, medium or short black table.
   entry=(code>>7==0)?FaxCodeTables.BlackLong[code]:(code>>9==0&&code>>7!=0)?FaxCodeTables.BlackMedium[(code>>1)-64]:FaxCodeTables.BlackShort[code>>7];
   if((short)entry>0)
   {
    EatBits((short)entry);
    return (short)(entry>>16);
   }
  }
  else
  {
   int length=2;
   while(length<=6)
   {
    if((code=LookBits(length))==-1)return 1;
    if(length<6)code<<=6-length;
    entry=FaxCodeTables.BlackShort[code];
    if((short)entry==length)
    {
     EatBits(length);
     return (short)(entry>>16);
    }
    length++;
   }
   length=7;
   while(length<=12)
   {
    if((code=LookBits(length))==-1)return 1;
    if(length<12)code<<=12-length;
    // The medium table starts at index 64, so smaller indices have no medium code.
    if(code>=64)
    {
     entry=FaxCodeTables.BlackMedium[code-64];
     if((short)entry==length)
     {
      EatBits(length);
      return (short)(entry>>16);
     }
    }
    length++;
   }
   length=10;
   while(length<=13)
   {
    if((code=LookBits(length))==-1)return 1;
    if(length<13)code<<=13-length;
    entry=FaxCodeTables.BlackLong[code];
    if((short)entry==length)
    {
     EatBits(length);
     return (short)(entry>>16);
    }
    length++;
   }
  }
  EatBits(1);
  return 1;
 }
 private int LookChar()
 {
 int value;
 int code;
 int refIndex,color,counter;
 refIndex=color=counter=0;
 value=lookahead;
 code = 0;
 if(value!=-1)return value;
 // No pixels left in the current row, so the next row is decoded before emitting.
 if(outputBits==0)
 {
  int codeLength=0,run2=0;
  if(endOfData)return -1;
  error = false;
  if(nextLine2D)DecodeTwoDimRow(ref counter, ref refIndex, ref color, ref code, ref run2, ref codeLength);
  else DecodeOneDimRow(ref code, ref codeLength,ref color);
  bool foundEndOfLine = false;
  // Without end-of-block markers, the row count alone ends the data after the last row.
  if(!endOfBlock&&row==rows-1)endOfData=true;
  else if(endOfLine||!byteAlign)
  {
   code=LookBits(12);
   // When end-of-line codes are required, bits are skipped until the 12-bit code 1 appears or
   // input ends; otherwise only zero fill bits are skipped.
   if(endOfLine)while(code!=-1&&code!=1){EatBits(1);code=LookBits(12);}
   else while(code==0){EatBits(1);code=LookBits(12);}
   if(code==1)
   {
   EatBits(12);
   foundEndOfLine = true;
   }
  }
  // Without a consumed end-of-line, byte alignment discards the partial byte left in the
  // reservoir, so the next row starts on a byte boundary.
  if(byteAlign&&!foundEndOfLine) inputBits&=~7;
  if(LookBits(1)==-1)endOfData=true;
  if(!endOfData&&encodingK>0)
  {
   nextLine2D=LookBits(1)==0;
   EatBits( 1 );
  }
  if(endOfBlock&&!endOfLine&&byteAlign)
  {
  // Checks a fixed 24-bit pattern and, on a match, consumes its first 12 bits as an end-of-line.
  code=LookBits(24);
  if(code==4097)
  {
  EatBits(12);
  foundEndOfLine=true;
  }}
  if(endOfBlock&foundEndOfLine)
  {
 // A second end-of-line right after one ends the block; for K >= 0, four more must follow, each
 // with its tag bit when K > 0, and a mismatch sets error.
 code=LookBits(12);
 if(code==1)
 {
  EatBits( 12 );
  if(encodingK>0)
  {
   LookBits(1);
   EatBits(1);
  }
  if(encodingK>=0)
  {
   counter=0;while(counter<4)
   {
    code=LookBits( 12 );
    if(code!=1)error=true;
    EatBits(12);
    if(encodingK>0)
    {
     LookBits(1);
     EatBits(1);
    }
    ++counter;
   }
  }
  endOfData=true;
  }
 }
 else if(error&&endOfLine)
 {
  // After a damaged row, resynchronises on a 13-bit window whose top 12 bits are the end-of-line
  // code; its low bit is the next row's tag when K > 0.
  while(true){code=LookBits(13);if(code==-1){endOfData=true;return -1;}if(code>>1==1)break;EatBits(1);}
  EatBits(12);
  if(encodingK>0){EatBits(1);nextLine2D=(code&1)==0;}
 }
 // A row starting with black has an empty first white run, so output begins at the black run in
 // slot 1.
 if(codingLine[0]>0)
 {
  codingIndex=0;
  outputBits= codingLine[0];
 }
 else
 {
  codingIndex=1;
  outputBits=codingLine[1];
 }
 ++row;
 }
 return ReadOutputByte(value);
 }
 private int ReadOutputByte(int bits)
 {
 if(outputBits>=8)
 {
  // The whole byte lies in one run: even slots are white and give 255, odd slots give 0.
  lookahead = ((codingIndex&1 )==0?255:0);
  outputBits-=8;
  // When the run is used up and the row has more, the next run's length is the difference of
  // consecutive run ends.
  if(outputBits==0&&codingLine[codingIndex]<columns)
   {
    ++codingIndex;
    outputBits=codingLine[codingIndex]-codingLine[codingIndex-1];
   }
 }else
 {
  // Builds the byte from several runs. Example: white 3 then black 10 gives 111, then five black
  // bits, 11100000 = 224, leaving 5 black pixels.
  bits=8;
  lookahead=0;
  do
  {
   if(outputBits>bits)
   {
    lookahead<<=bits;
    if((codingIndex&1)==0)lookahead|=255>>8-bits;
    outputBits-=bits;
    bits=0;
   }else
   {
    lookahead<<=outputBits;
    if((codingIndex&1)==0)lookahead|=255>>8-outputBits;
    bits-=outputBits;
    outputBits=0;
    if(codingLine[codingIndex]<columns)
    {
     ++codingIndex;
     outputBits=codingLine[codingIndex]-codingLine[codingIndex-1];
    }
    else if(bits>0)
    {
     // The row ends inside this byte, so the remaining low bits are padded with zeros.
     lookahead<<=bits;
     bits=0;
    }
   }
  }while (bits !=0);
 }
 // Flips polarity so black pixels become 1 bits.
 if(blackIs1)lookahead^=255;
 return lookahead;
 }
 private int ReferenceAt(int index)
 {
  // Indices past the reference array read as the row end.
  return index<referenceLine.Length?referenceLine[index]:columns;
 }
 private void DecodeTwoDimRow(ref int position,ref int refIndex,ref int color,ref int code,ref int run2,ref int codeLength)
 {
  position=0;
  while(codingLine[position]<columns)
  {
   referenceLine[position]=codingLine[position];position++;
  }
  referenceLine[position++]=columns;
  referenceLine[position]=columns;
  codingLine[0]=0;
  codingIndex=0;
  refIndex=0;
  color=0;
  while(codingLine[codingIndex]<columns)
   {
    code=GetTwoDimCode();
    switch(code)
     {
     case 0:
      // Extends the current color to the reference transition after refIndex and skips two
      // reference slots without changing color.
      AddPixels(ReferenceAt(refIndex+1),color);
      if(ReferenceAt(refIndex+1)<columns)refIndex=refIndex+2;
      break;
     case 1:
      // Reads two explicit runs, first in the current color and then the opposite one, each
      // summing makeup codes until a code below 64. Color stays unchanged, and refIndex then skips
      // past the new position.
      code=run2=0;
      if(color!=0)
      {
       do{
        code+=codeLength=GetBlackCode();
       }while (codeLength>=64);
       do{
        run2+=codeLength=GetWhiteCode();
       }while (codeLength>=64);
      }
      else
      {
       do{
        code+=codeLength=GetWhiteCode();
       }while(codeLength>=64);
       do{
        run2+=codeLength=GetBlackCode();
       }while(codeLength>=64);
      }
      AddPixels(codingLine[codingIndex]+code,color);
      if(codingLine[codingIndex]<columns)AddPixels(codingLine[codingIndex]+run2,color^1);

      while((ReferenceAt( refIndex ) <= codingLine[ codingIndex ])&& ReferenceAt( refIndex )<columns)refIndex=refIndex+ 2 ;

      break;
     case 7:
      // Places the transition at the reference position plus an offset of 3, 2, 1 or 0, then flips
      // color. refIndex moves one slot to the opposite-color reference, then on in pairs past the
      // coding position.
      AddPixels(ReferenceAt(refIndex)+3,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       ++refIndex;
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case 5:
      AddPixels(ReferenceAt(refIndex)+2,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       ++refIndex;
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case 3:
      AddPixels(ReferenceAt(refIndex)+1,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       ++refIndex;
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns){refIndex=refIndex+2;
      }
      }
      break;
     case 2:
      AddPixels(ReferenceAt(refIndex),color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       ++refIndex;
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case 8:
      // Left offsets can move backwards, so AddPixelsNegative may drop earlier transitions, and
      // refIndex steps back one slot when it can.
      AddPixelsNegative(ReferenceAt(refIndex)-3,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       if(refIndex>0)--refIndex;else ++refIndex;
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case 6:
      AddPixelsNegative(ReferenceAt(refIndex)-2,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       if(refIndex>0){--refIndex;}else{++refIndex;}
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case 4:
      AddPixelsNegative(ReferenceAt(refIndex)-1,color);
      color=color^1;
      if(codingLine[codingIndex]<columns)
      {
       if(refIndex>0){--refIndex;}else{++refIndex;}
       while((ReferenceAt(refIndex)<=codingLine[codingIndex])&&ReferenceAt(refIndex)<columns)refIndex=refIndex+2;
      }
      break;
     case -1:
      // No readable mode code: fills the rest of the row white and ends decoding.
      AddPixels(columns,0);
      endOfData=true;
      break;
     default:
      // Unknown mode codes also fill the row white, but set error so end-of-line resynchronisation
      // can run.
      AddPixels(columns,0);
      error=true;
      break;
     }
   }
  }

  private void DecodeOneDimRow(ref int run,ref int codeLength,ref int color)
  {
   // A 1D row alternates white and black runs from color 0 until the row reaches columns.
   codingLine[0]=0;
   codingIndex=0;
   color=0;
   while(codingLine[codingIndex]<columns)
   {
    run=0;
    if(color!=0)
    {
     do{
      run+=codeLength=GetBlackCode();
     }while(codeLength>=64);
    }
    else
    {
     do{
      run+=codeLength=GetWhiteCode();
     }while(codeLength>=64);
    }
    AddPixels(codingLine[codingIndex]+run,color);
    color=color^1;
   }
  }
 }
