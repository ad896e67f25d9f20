/*
 * Implements a shape-based pattern element. Its settings are kept in a dictionary on its
 * RenderTarget, and its content is recorded into its own memory stream through a BoundsBox. The
 * constructor fills that dictionary with defaults, and the Mode, Height, Width, ScaleX, ScaleY and
 * Transform setters rewrite their entries at once, while Color is read only when output is
 * written. WriteFill and WriteStroke register the target and a color-space name list with
 * writer.aumz, then emit a name operation and a data operation. WriteDelta and WriteDeltaStroke
 * write less when pattern or color match, relying on patternName, which starts empty and is set by
 * each write method.
 */
using System;

     internal class ShapeElement : ElementBase 
       {
          private ColorModel color;
          private readonly BoundsBox recording;
          private readonly PdfWriter contentWriter;
          private readonly System.IO.MemoryStream stream;
          private readonly RenderTarget target;
          private readonly CapStyle cap;
          private FillMode mode;
          private float height;
          private float width;
          private float scaleX;
          private float scaleY;
          private float[] transform;
          private string patternName;
          public override int Depth
            { 
            // Taken from the current color's geometry, so replacing Color can change Depth.
            get { return color.Geometry.Depth; }
          }
          public ColorModel Color
            { 
            get { return color; }
            // The setter writes nothing to the dictionary. The new color takes effect at the next
            // write call, which reads its geometry name and components.
            set { color=value; }
          }
          public BoundsBox Recording
            { 
            get { return recording; }
          }
          public override CapStyle Cap
            { 
            get { return cap; }
          }
          public override FillMode Mode
            { 
            get { return mode; }
            set {
               mode=value;
               
                // The mode is stored as the enum's integer value.
                target.bmqu.aykj(StringTable.bfya("",59612),new NumberValue((float)((int)mode)));
            }
          }
          public override float Height
            { 
            get { return height; }
            set {
               height=value;
               {
                  // The box is always rebuilt from both fields with origin 0,0, so setting Height
                  // keeps the width already stored.
                  ValueList box;
                  box=new ValueList();
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(width));
                   box.ayjv(new NumberValue(height));
                   target.bmqu.aykj(StringTable.bfya("",63618),box);
               }
            }
          }
          public override float Width
            { 
            get { return width; }
            set {
               width=value;
               {
                  // Same rebuild as Height, so the current height is kept alongside the new width.
                  ValueList box;
                  box=new ValueList();
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(width));
                   box.ayjv(new NumberValue(height));
                   target.bmqu.aykj(StringTable.bfya("",62699),box);
               }
            }
          }
          public override float ScaleX
            { 
            get { return scaleX; }
            set {
               scaleX=value;
               
                target.bmqu.aykj(StringTable.bfya("",60591),new NumberValue(scaleX));
            }
          }
          public override float ScaleY
            { 
            get { return scaleY; }
            set {
               scaleY=value;
               
                target.bmqu.aykj(StringTable.bfya("",58944),new NumberValue(scaleY));
            }
          }
          public override float[] Transform
            { 
            get { return transform; }
            set {
               // Exactly six numbers are required, and any other length throws
               // DashLengthException. A null array throws when Length is read. After the check,
               // the field holds the caller's array itself.
               if(value.Length!=6)
                  throw new DashLengthException();
               transform=value;
               {
                  ValueList matrix;
                  matrix=new ValueList();
                  // All six values go into a fresh list, which replaces the earlier entry.
                  for(int i=0; i < 6; i++)matrix.ayjv(new NumberValue(transform[i]));
                  target.bmqu.aykj(StringTable.bfya("",60289),matrix);
               }
            }
          }
          public ShapeElement(float width,float height)
          {
            // The stream and writer are created first because the BoundsBox and the RenderTarget
            // are both built on them, and both receive the same stream.
            stream=new System.IO.MemoryStream();
            contentWriter=new PdfWriter();
            recording=new BoundsBox(stream,contentWriter,width,height);
            target=new RenderTarget(new EncryptionDictionary(),stream);
            cap=CapStyle.Square;
            mode=FillMode.ConstantSpacing;
            this.height=height;
            this.width=width;
            // Identity matrix in six-element a b c d e f form: 1 0 0 1 0 0.
            transform=new float[6];transform[0]=1f;transform[1]=0f;transform[2]=0f;transform[3]=1f;transform[4]=0f;transform[5]=0f;
            // Scale starts equal to the size. For example, a 200 by 100 element starts with ScaleX
            // 200 and ScaleY 100.
            scaleX=width;
            scaleY=height;
            // The default color is black RGB, so Depth and the color-space name come from
            // RgbPathData until Color is set.
            color=new RgbColor(0,0,0);
            {
               EncryptionDictionary dictionary;
               dictionary=target.bmqu;
               dictionary.aykj(StringTable.bfya("",59830),new NameValue(Name));
               dictionary.aykj(StringTable.bfya("",58696),new NumberValue(1d));
               dictionary.aykj(StringTable.bfya("",60116),new NumberValue((float)((int)cap)));
               dictionary.aykj(StringTable.bfya("",59314),new NumberValue((float)((int)mode)));
               {
                  ValueList box;
                  box=new ValueList();
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(0d));
                   box.ayjv(new NumberValue(this.width));
                   box.ayjv(new NumberValue(this.height));
                   dictionary.aykj(StringTable.bfya("",61802),box);
               }
               dictionary.aykj(StringTable.bfya("",60003),new NumberValue(scaleX));
               dictionary.aykj(StringTable.bfya("",58085),new NumberValue(scaleY));
               dictionary.aykj(StringTable.bfya("",60721),contentWriter.bmdc);
               {
                  ValueList matrix;
                  matrix=new ValueList();
                  for(int i=0; i < 6; i++)matrix.ayjv(new NumberValue(transform[i]));
                  dictionary.aykj(StringTable.bfya("",58861),matrix);
               }
               // Stays empty until a write call registers the target with a PdfWriter.
               patternName="";
            }
          }
          public override object Clone()
          {
            ShapeElement copy;
            // MemberwiseClone copies every field reference, so only color is given its own copy
            // here. The next steps copy resources and recorded bytes.
            copy=this.MemberwiseClone() as ShapeElement;
            {
               ShapeElement clone;
               clone=copy;
               clone.color=color.Clone() as ColorModel;
               {
                  EncryptionDictionary copyResources;
                  copyResources=clone.recording.blqo.bmdc;
                  EncryptionDictionary sourceResources;
                  sourceResources=recording.blqo.bmdc;
                  copyResources.aykl(sourceResources);
               }
               {
                  byte[] data;
                  // The buffer is sized to the full recorded stream. Position is reset to 0 on
                  // both sides so the whole content is read and written from the start.
                  data=new byte[recording.blqp.Length];
                  recording.blqp.Position=0L;
                  recording.blqp.Read(data,0,data.Length);
                  clone.recording.blqp.Position=0L;
                  clone.recording.blqp.Write(data,0,data.Length);
               }
            }
            return copy;
          }
          internal override void WriteFill(System.IO.MemoryStream to,PdfWriter writer)
          {
            // The name returned for the registered target is kept in patternName, so later delta
            // calls can compare patterns.
            patternName=writer.aumz(RecordKind.Pattern,target);
            {
               string colorSpace;
               {
                  ValueList names;
                  names=new ValueList();
                   // The color space is registered as a two-name list: this element's Name, then
                   // the name of the color's geometry.
                   names.ayjv(new NameValue(Name));
                   names.ayjv(new NameValue(color.Geometry.Name));
                  colorSpace=writer.aumz(RecordKind.ColorSpace,names);
               }
               PathOperation operation;
               // The color-space name is written first, then the color components together with
               // the pattern name.
               operation=new BrushNameWriter(colorSpace);
               operation.athr(to);
               operation=new BrushDataWriter(color.GetComponents(),patternName);
               operation.athr(to);
            }
          }
          internal override void WriteStroke(System.IO.MemoryStream to,PdfWriter writer)
          {
            patternName=writer.aumz(RecordKind.Pattern,target);
            {
               string colorSpace;
               {
                  ValueList names;
                  names=new ValueList();
                   names.ayjv(new NameValue(Name));
                   names.ayjv(new NameValue(color.Geometry.Name));
                  colorSpace=writer.aumz(RecordKind.ColorSpace,names);
               }
               PathOperation operation;
               // Same sequence as WriteFill, but with the pen writers in place of the brush
               // writers.
               operation=new PenNameWriter(colorSpace);
               operation.athr(to);
               operation=new PenDataWriter(color.GetComponents(),patternName);
               operation.athr(to);
            }
          }
          internal override bool WriteDelta(PathData with,System.IO.MemoryStream to,PdfWriter writer)
          {
            ShapeElement self;
            self=this;
            {
               string name;
               // This element's own patternName is refreshed first. The comparison below checks it
               // against the name that with stored at its last write.
               name=writer.aumz(RecordKind.Pattern,target);
               self.patternName=name;
               // Any other PathData kind gets a full WriteFill from with, and the method returns
               // true.
               if((with as ShapeElement)!=null)
               {
                  // If the patterns match and the colors also match, nothing is written and false
                  // is returned. If the patterns match but the colors differ, only with's
                  // components and pattern name are written, and true is returned. A different
                  // pattern makes with write its full fill and returns false.
                  if(patternName.Equals((with as ShapeElement).patternName))
                  { 
                     if(color.Equals((with as ShapeElement).color))return false;
                     {
                        PathOperation operation;
                        operation=new BrushDataWriter((with as ShapeElement).color.GetComponents(),(with as ShapeElement).patternName);
                        operation.athr(to);
                     }
                     return true;
                  }
                  with.WriteFill(to,writer);
                  return false;
               }
               with.WriteFill(to,writer);
               return true;
            }
          }
          internal override bool WriteDeltaStroke(PathData with,System.IO.MemoryStream to,PdfWriter writer)
          {
            ShapeElement self;
            self=this;
            {
               string name;
               // Mirrors WriteDelta, using pen operations and WriteStroke in place of brush
               // operations and WriteFill.
               name=writer.aumz(RecordKind.Pattern,target);
               self.patternName=name;
               if((with as ShapeElement)!=null)
               {
                  // The branch outcomes match WriteDelta: no output for the same pattern and
                  // color, only pen data for the same pattern with another color, and a full
                  // WriteStroke otherwise.
                  if(patternName.Equals((with as ShapeElement).patternName))
                  { 
                     if(color.Equals((with as ShapeElement).color))return false;
                     {
                        PathOperation operation;
                        operation=new PenDataWriter((with as ShapeElement).color.GetComponents(),(with as ShapeElement).patternName);
                        operation.athr(to);
                     }
                     return true;
                  }
                  with.WriteStroke(to,writer);
                  return false;
               }
               with.WriteStroke(to,writer);
               return true;
            }
          }
       }
