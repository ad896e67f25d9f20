/*
 * Defines color values for three channel layouts, ARGB, gray and RGB, each stored as bytes. Each
 * color builds its own PathData geometry in its constructor and exposes it through Geometry. Clone
 * copies both the bytes and a fresh clone of that geometry. GetComponents turns the bytes into
 * floats from 0 to 1 in channel order, and ToString formats those same scaled values through
 * DateFormat.azga. ColorModel is the shared base through which all three colors are stored and
 * used.
 */
using System;

     /// <summary>
     /// Contract shared by all colors: a geometry object, a clone, and the channel values as
     /// floats.
     /// </summary>
     internal abstract class ColorSource : System.ICloneable 
       {
          public abstract PathData Geometry
            { get; }
          public abstract object Clone();
          /// <summary>
          /// Returns one float per channel, each a byte divided by 255, so the array length gives
          /// the channel count: 4, 1 or 3 in the classes below.
          /// </summary>
          internal abstract float[] GetComponents();
       }
     internal class ArgbColor : ColorModel 
       {
          private readonly byte alpha;
          private readonly byte red;
          private readonly byte green;
          private readonly byte blue;
          /// <summary>
          /// Not readonly because Clone assigns a cloned instance to this field on the copy.
          /// </summary>
          private PathData geometry;
          public byte Alpha
            { 
            get { return alpha; }
          }
          public byte Red
            { 
            get { return red; }
          }
          public byte Green
            { 
            get { return green; }
          }
          public byte Blue
            { 
            get { return blue; }
          }
          public override PathData Geometry
            { 
            get { return geometry; }
          }
          public ArgbColor(byte alpha,byte red,byte green,byte blue)
          {
            this.alpha=alpha;
            this.red=red;
            this.green=green;
            this.blue=blue;
            geometry=new EmptyPathData();
          }
          public override object Clone()
          {
            ArgbColor copy;
            // MemberwiseClone copies the four channel bytes, and the geometry reference is then
            // replaced so the copy and the original never share one PathData.
            copy=this.MemberwiseClone() as ArgbColor;
            {
               ArgbColor clone;
               clone=copy;
               clone.geometry=geometry.Clone() as PathData;
            }
            return copy;
          }
          public override string ToString()
          {
            // Each channel is scaled to the range 0 to 1 before formatting, so red 255 gives 1 and
            // red 0 gives 0. The separator between the four values comes from StringTable.bfya.
            return DateFormat.azga(alpha*1f/255f)+StringTable.bfya("",59473)+DateFormat.azga(red*1f/255f)+StringTable.bfya("",59473)+DateFormat.azga(green*1f/255f)+StringTable.bfya("",59473)+DateFormat.azga(blue*1f/255f);
          }
          public override bool Equals(object obj)
          {
            ArgbColor other;
            other=obj as ArgbColor;
            // A null argument or any other type is not equal, including a GrayColor or RgbColor
            // with the same channels.
            if(other==null)return false;
            {
               ArgbColor color;
               color=obj as ArgbColor;
               // All four bytes must match, and geometry is not compared.
               if((color.alpha==alpha&&color.red==red)&&color.green==green)
               {
                  return color.blue==blue;
               }
               return false;
            }
          }
          public override int GetHashCode()
          {
            return base.GetHashCode();
          }
          internal override float[] GetComponents()
          {
            float[] components;
            {
               // The order is alpha, red, green, blue. For example, alpha 255 and red 128 give 1.0
               // and about 0.502.
               components=new float[4];
               float[] values;
               values=components;
               values[0]=alpha/255f;
               values[1]=red/255f;
               values[2]=green/255f;
            }
            components[3]=blue/255f;
            return components;
          }
       }
     internal class GrayColor : ColorModel 
       {
          private readonly byte gray;
          private PathData geometry;
          public GrayColor(byte gray)
          {
            this.gray=gray;
            // Gray colors get a GrayPathData, which Geometry later returns to callers such as
            // ShapeElement.
            geometry=new GrayPathData();
          }
          public byte Gray
            { 
            get { return gray; }
          }
          public override PathData Geometry
            { 
            get { return geometry; }
          }
          public override object Clone()
          {
            GrayColor copy;
            copy=this.MemberwiseClone() as GrayColor;
            {
               GrayColor clone;
               clone=copy;
               // The copy gets its own geometry clone, so changes to one color's geometry do not
               // reach the other.
               clone.geometry=(geometry.Clone() as PathData);
            }
            return copy;
          }
          public override string ToString()
          {
            // There is a single value. For example, gray 51 gives 0.2 before formatting.
            return DateFormat.azga(gray*1f/255f);
          }
          public override bool Equals(object obj)
          {
            GrayColor other;
            other=obj as GrayColor;
            if(other==null)return false;
            {
               GrayColor color;
               color=obj as GrayColor;
               // Only the gray byte is compared.
               return color.gray==gray;
            }
          }
          public override int GetHashCode()
          {
            return base.GetHashCode();
          }
          internal override float[] GetComponents()
          {
            float[] components;
            // There is one component: gray 255 gives 1.0 and gray 0 gives 0.0.
            components=new float[1];
            float[] values;
            values=components;
            values[0]=gray/255f;
            return components;
          }
       }
     internal class RgbColor : ColorModel 
       {
          private readonly byte red;
          private readonly byte green;
          private readonly byte blue;
          private PathData geometry;
          public byte Red
            { 
            get { return red; }
          }
          public byte Green
            { 
            get { return green; }
          }
          public byte Blue
            { 
            get { return blue; }
          }
          public override PathData Geometry
            { 
            get { return geometry; }
          }
          public RgbColor(byte red,byte green,byte blue)
          {
            this.red=red;
            this.green=green;
            this.blue=blue;
            // RGB colors carry an RgbPathData. ShapeElement starts with RgbColor(0,0,0), so this
            // is the geometry it begins with.
            geometry=new RgbPathData();
          }
          public override object Clone()
          {
            RgbColor copy;
            copy=this.MemberwiseClone() as RgbColor;
            {
               RgbColor clone;
               clone=copy;
               // As in ArgbColor, the copy receives its own geometry clone.
               clone.geometry=geometry.Clone() as PathData;
            }
            return copy;
          }
          public override string ToString()
          {
            // Three scaled values in red, green, blue order, joined by a separator string from
            // StringTable.bfya.
            return DateFormat.azga(red*1f/255f)+StringTable.bfya("",57357)+DateFormat.azga(green*1f/255f)+StringTable.bfya("",57357)+DateFormat.azga(blue*1f/255f);
          }
          public override bool Equals(object obj)
          {
            RgbColor other;
            other=obj as RgbColor;
            if(other==null)return false;
            {
               RgbColor color;
               color=obj as RgbColor;
               // Red, green and blue must all match. An ArgbColor with the same channels is a
               // different type and fails the as-cast above.
               if(color.red==red&&color.green==green)
                  return color.blue==blue;
               return false;
            }
          }
          public override int GetHashCode()
          {
            return base.GetHashCode();
          }
          internal override float[] GetComponents()
          {
            float[] components;
            {
               // The order is red, green, blue, each byte divided by 255.
               components=new float[3];
               float[] values;
               values=components;
               values[0]=red/255f;
               values[1]=green/255f;
            }
            components[2]=blue/255f;
            return components;
          }
       }
     /// <summary>
     /// Empty layer between ColorSource and the concrete colors. ShapeElement stores and clones its
     /// color as this type.
     /// </summary>
     internal abstract class ColorModel : ColorSource 
       {
       }
