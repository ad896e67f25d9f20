/*
 * Builds a display string for a target. When the target holds a reference that is neither null nor
 * equal to Sentinel, and its type matches one of two known values, the reference is converted, its
 * element type is mapped through FormatTypeName, and a table string is appended. In every other
 * case the target type's own bitc text is returned.
 */
using System;
internal class TypeNameFormatter
{
    static readonly beq Sentinel = bgn.xvz;
    internal static void ValidateValue(adf context, bem value)
    {
        if (value != null) {
            Sentinel.Equals(value);
        }
    }
    internal static string DescribeTarget(bjg target)
    {
        bem reference = target.biur;
        if (reference == null || Sentinel.Equals(reference)) {
            return target.biup.bitc;
        }
        if (target.biup.Equals(bpt.zyq)) {
            bpy element = bpy.aafk(reference);
            return FormatTypeName(element.bjde.biup) + StringTable.bfya("?", 57912);
        }
        if (target.biup.Equals(bje.yem)) {
            bev items = bev.xnv(reference);
            // Only the first entry is read, so the converted collection must hold at least one
            // item.
            return FormatTypeName(items[0]) + StringTable.bfya("?", 60261);
        }
        return target.biup.bitc;
    }
    /// <summary>
    /// The first matching comparison wins, and a type that matches none returns its own bitc text.
    /// </summary>
    private static string FormatTypeName(bgp type)
    {
        if (bpt.zzm.Equals(type)) {
            return StringTable.bfya("?", 60332);
        }
        if (bqd.aahj.Equals(type)) {
            return StringTable.bfya("?", 61295);
        }
        if (bqx.aano.Equals(type)) {
            return StringTable.bfya("?", 61148);
        }
        if (bqx.aanl.Equals(type)) {
            return StringTable.bfya("?", 57789);
        }
        if (bqx.aanm.Equals(type)) {
            return StringTable.bfya("?", 61477);
        }
        if (bqx.aann.Equals(type)) {
            return StringTable.bfya("?", 61276);
        }
        if (bnk.znb.Equals(type)) {
            return StringTable.bfya("?", 57365);
        }
        if (bnk.zna.Equals(type)) {
            return StringTable.bfya("?", 60962);
        }
        if (bnk.znc.Equals(type)) {
            return StringTable.bfya("?", 60117);
        }
        if (btl.abfz.Equals(type)) {
            return StringTable.bfya("?", 60033);
        }
        return type.bitc;
    }
}
