/*
 * Parses a DeviceN color space array into colorant names, an alternate-space description and an
 * optional tint transform, then converts component values to three RGB bytes. The constructor
 * tokenizes the array and resolves indirect references through the PdfDocument3. ToRgb runs the
 * tint transform and picks a conversion from the alternate-space text, or uses fixed formulas for
 * CMYK or a single Black colorant. ToRgb may overwrite the stored alternate-space text with
 * resolved ICC text, so later calls see the resolved form.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class ColorSpaceConverter
{
    string[] colorants;
    string attributes;
    protected PdfFunction TintTransform;
    PdfDocument3 document;

    public ColorSpaceConverter(string arr, PdfDocument3 f)
    {
        TintTransform = null;
        document = f;
        string parsed = PdfValueParser.ParseObject(arr);
        string[] tokens = PdfValueParser.Tokenize(parsed);
        if (tokens[0] != "/DeviceN" && tokens[1] != "[")
            throw (new ContentParseException("Cannot create DeviceN Colorspace, Invalid String: " + arr));
        List<string> tmpColorants = new List<string>();
        int n = 2;
        StringBuilder sb = new StringBuilder();

        // Each token starting with '/' begins a new colorant, and any other tokens are appended to
        // the current one. For example, "/Cyan /Magenta ]" yields ["/Cyan", "/Magenta"].
        while (n < tokens.Length && tokens[n] != "]")
        {
            if (tokens[n][0] == '/' && sb.Length > 0)
            {
                tmpColorants.Add(sb.ToString().Trim());
                sb = new StringBuilder();
            }
            sb.Append(tokens[n] + " ");
            n++;
        }
        if (sb.Length > 0) tmpColorants.Add(sb.ToString().Trim());

        colorants = tmpColorants.ToArray();
        // After the loop, n sits on "]". Three following tokens such as "12 0 R" form an indirect
        // reference to the alternate space, with the object number taken from tokens[n + 1].
        if (n + 3 < tokens.Length)
        {
            int objnum = 0;
            if (tokens[n + 3] == "R" && PdfValueParser.IsInt(tokens[n + 2]) && PdfValueParser.ToInt(tokens[n + 1], ref objnum))
            {
                PdfDictionary3 xo = f.GetIndirect(objnum);
                // An object with no dictionary but a non-empty stream supplies its stream text,
                // with comments removed, as the alternate space.
                if (xo.Dict == null && xo.bStream != null && xo.bStream.Length != 0)
                {
                    attributes = PdfValueParser.RemoveStreamComments(xo.bStream).Trim();
                }
                else if (xo.Dict != null)
                {
                    if (xo.Dict.ContainsKey("/ObjectAsArray"))
                    {
                        string[] func_array = xo.Dict["/ObjectAsArray"].Split();
                        // For an ICCBased array whose fourth token starts with 'R', the second
                        // token is the object number. The alternate space becomes that object's
                        // dictionary entry.
                        if (func_array[0] == "[/ICCBased" && func_array.Length >= 4 && func_array[3][0] == 'R')
                        {
                            int fn = PdfValueParser.ParseInt(func_array[1]);
                            PdfDictionary3 func = f.GetIndirect(fn);
                            attributes = PdfValueParser.GetDictEntry(func.Dict);
                        }
                        else
                            attributes = xo.Dict["/ObjectAsArray"];
                    }
                }

                // Moves n onto the last reference token, so the tint transform is looked for after
                // it, just as a direct name advances n by one.
                n += 3;
            }
            else
            {
                attributes = tokens[n + 1];
                n++;
            }
        }
        // The tint transform is recognized only as an indirect reference. Otherwise it stays null,
        // and ToRgb falls back to matching colorant names.
        if (n + 3 < tokens.Length)
        {
            int objnum = 0;
            if (tokens[n + 3] == "R" && PdfValueParser.IsInt(tokens[n + 2]) && PdfValueParser.ToInt(tokens[n + 1], ref objnum))
            {
                TintTransform = new PdfFunction(objnum, f);
            }
        }
    }

    public byte[] ToRgb(double[] colors)
    {
        // Domain holds one min/max pair per input, so a Domain of 8 values accepts 4 colors.
        if (TintTransform != null && colors.Length == TintTransform.Domain.Length / 2)
        {
            double[] col = TintTransform.EvaluateVector(colors);
            if (attributes.IndexOf("/ICCBased") > -1)
            {
                if (PdfValueParser.HasComments(attributes))
                    attributes = PdfValueParser.RemoveComments(attributes);
                // A reference such as "/ICCBased 7 0 R" splits into 4 tokens, with the object
                // number in the second.
                string[] toks2 = attributes.Split(' ');
                if (toks2.Length == 4 && toks2[3] == "R")
                {
                    int lab = PdfValueParser.ParseInt(toks2[1]);
                    attributes = document.GetICC(lab);
                }
            }
            else if (attributes.IndexOf("/Lab") > -1)
            {
                if (PdfValueParser.HasComments(attributes))
                    attributes = PdfValueParser.RemoveComments(attributes);
                // Substring(4) drops the leading "/Lab" and parses the rest as a dictionary.
                PdfDictionary2 ambb = new PdfDictionary2(attributes.Trim().Substring(4));
                if (ambb["/Range"] != null)
                {
                    string end = ambb["/Range"];
                    end = document.ResolveRef(end);
                    double[] rang = PdfValueParser.ParseArray(end);
                    // Clamps a* to Range[0..1] and b* to Range[2..3], while L* is left as is. With
                    // Range [-100 100 -100 100], an a* of 120 becomes 100.
                    if (col[1] < rang[0])
                        col[1] = rang[0];
                    else if (col[1] > rang[1])
                        col[1] = rang[1];
                    if (col[2] < rang[2])
                        col[2] = rang[2];
                    else if (col[2] > rang[3])
                        col[2] = rang[3];
                }
                string ref_wp = ambb["/WhitePoint"];
                ref_wp = document.ResolveRef(ref_wp);
                double[] wt = PdfValueParser.ParseArray(ref_wp);
                double[] nxyz = SeparationColorSpace.Lab2XYZ(col, wt);
                int[] rgb = SeparationColorSpace.XYZ2RGB(nxyz);
                byte[] rslt = new byte[3];
                rslt[0] = (byte)rgb[0];
                rslt[1] = (byte)rgb[1];
                rslt[2] = (byte)rgb[2];
                return rslt;
            }
            if (attributes == "/DeviceCMYK" && col.Length == 4)
                return document.icc_cmyk.transform((byte)(col[0] * 255), (byte)(col[1] * 255), (byte)(col[2] * 255), (byte)(col[3] * 255));
            if (attributes == "/DeviceRGB" && col.Length == 3)
            {
                byte[] rslt = new byte[3];
                rslt[0] = (byte)(col[0] * 255);
                rslt[1] = (byte)(col[1] * 255);
                rslt[2] = (byte)(col[2] * 255);
                return rslt;
            }
            // Reached when the alternate space matches no branch or the output count does not fit
            // it.
            return null;
        }
        // The name fallback requires one value per colorant. Other colorant sets return
        // zero-filled black.
        if (colors.Length == colorants.Length)
        {
            byte[] rslt = new byte[3];
            if (colorants.Length == 4)
            {
                if (colorants[0] == "/Cyan" && colorants[1] == "/Magenta" && colorants[2] == "/Yellow" && colorants[3] == "/Black")
                {
                    // Each channel is 255·(1−ink)·(1−K). For C=0.5 and K=0.2, red is 255·0.5·0.8 =
                    // 102.
                    double kk = (1.0 - colors[3]);
                    rslt[0] = (byte)(255 * (1.0 - colors[0]) * kk);
                    rslt[1] = (byte)(255 * (1.0 - colors[1]) * kk);
                    rslt[2] = (byte)(255 * (1.0 - colors[2]) * kk);
                }
            }
            else if (colorants.Length == 1)
            {
                if (colorants[0] == "/Black")
                {
                    // A single Black value v gives the gray level 255·(1−v) in all three channels.
                    rslt[0] = (byte)(255 * (1.0 - colors[0]));
                    rslt[1] = rslt[0];
                    rslt[2] = rslt[0];
                }
            }
            return rslt;
        }
        return null;
    }
}
