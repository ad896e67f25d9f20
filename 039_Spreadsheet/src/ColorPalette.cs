/*
 * Maps colors to palette slots: the constructor indexes each color by its hash code, and IndexOf
 * looks that code up, returning -1 when it is absent.
 */
using System.Collections;
using System.Drawing;



class ColorPalette
{

public ColorPalette(Color[] paletteColors) {
      colors = paletteColors;
      colorcache = new Hashtable(paletteColors.Length);

      // When two entries share a hash code, the first index is kept, so IndexOf returns the
      // earliest slot.
      for (int i=0; i < colors.Length; i++) {
         if (!colorcache.ContainsKey(
            colors[i].GetHashCode()))
            colorcache.Add(
            colors[i].GetHashCode(), i);
      }
   }

   public  Color this[int i] {
      get {
         return colors[i];
      }
   }

   public int IndexOf(Color color) {
      int key=color.GetHashCode();
      if (colorcache.ContainsKey(key)) {
       return (int)colorcache[key];
      }
      else
         return -1;
   }

   Color[] colors;
   Hashtable colorcache;

   public int
   Count
   {
   get
   {
   return colors.Length;
   }}

   /// <summary>
   /// Returns the constructor's own array, so edits through it change this[i] but not the hash
   /// lookup.
   /// </summary>
   public Color[]
   Colors
   {
   get
   {
   return colors;
   }}
}
