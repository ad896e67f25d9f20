using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing;

/// <summary>
/// Finds the worksheet part through the package relationships and scans its XML. Inside an element
/// whose name is decoded at run time, it visits each row under sheetData and turns that row's child
/// elements into a NamedColorList.
/// </summary>
class ThemeLoader {
    /// <summary>
    /// Set only when the relationship lookup yields a target. Otherwise it stays null.
    /// </summary>
    private ResourceIndex package;
    /// <summary>
    /// ReadColors replaces this list for every row, so only the last row visited supplies the
    /// colors. It stays null when no row is reached.
    /// </summary>
    private NamedColorList settings;
    /// <summary>
    /// Kept as the reported path when the package has no worksheet relationship target.
    /// </summary>
    private string sourcePath = "xl/worksheets/sheet1.xml";
    /// <summary>
    /// Static cache shared by all instances. ResolveColorName builds it the first time it gets a
    /// non-null name.
    /// </summary>
    private static Dictionary<string, int> colorNameGroups;
    /// <summary>
    /// When GetTarget returns null, nothing is read, and both Package and Colors return null.
    /// </summary>
    public ThemeLoader(PackageContext context) {
        string target = context.Properties.GetTarget("http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet");
        if (target != null) {
            package = new ResourceIndex(context, target);
            sourcePath = target;
            Stream stream = context.FindEntryStream(target);
            XmlTextReader reader = new XmlTextReader(stream);
            // With no resolver, the reader does not fetch external resources that the XML refers
            // to.
            reader.XmlResolver = null;
            try {
                while (reader.Read()) {
                    if (reader.IsStartElement()) {
                        // Only elements with this run-time-decoded local name are searched for
                        // sheetData, at any depth below them.
                        if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57571), 60489)) {
                            // The depth is recorded before reading on. The loop stops when the
                            // reader returns to this depth or above, which means it has left the
                            // element.
                            int outerDepth = reader.Depth;
                            while (reader.Read() && reader.Depth > outerDepth) {
                                if (reader.IsStartElement()) {
                                    if (reader.LocalName == "sheetData") {
                                        // An empty sheetData has no children. Looping on it would
                                        // read past its end into sibling content.
                                        if (!reader.IsEmptyElement) {
                                            int depth = reader.Depth;
                                            while (reader.Read() && reader.Depth > depth) {
                                                if (reader.IsStartElement() && reader.LocalName == "row") {
                                                    ReadColors(reader);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } finally {
                reader.Close();
            }
        }
    }
    /// <summary>
    /// Null until at least one row has been parsed.
    /// </summary>
    public NamedColorList Colors {
        get {
            return settings;
        }
    }
    internal ResourceIndex Package {
        get {
            return package;
        }
    }
    public string SourcePath {
        get {
            return sourcePath;
        }
    }
    /// <summary>
    /// Each child element's text becomes the color name. Its tag selects how the color value is
    /// built from its attributes. ReadString consumes the text, so the loop continues after it.
    /// </summary>
    private void ReadColors(XmlReader reader) {
        settings = new NamedColorList();
        if (!reader.IsEmptyElement) {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth) {
                if (reader.IsStartElement()) {
                    switch (reader.LocalName) {
                    case "v":
                        // The meta attribute is passed unchanged to ParseSystemColor.
                        settings.Add(new NamedColor(reader.ReadString(), XlsxStyleConverter.ParseSystemColor(reader.GetAttribute("meta"))));
                        break;
                    case "s":
                        // Same as "v", but meta is read as a hex color.
                        settings.Add(new NamedColor(reader.ReadString(), XlsxStyleConverter.ParseHexColor(reader.GetAttribute("meta"))));
                        break;
                    case "rgb":
                        // int.Parse throws on a missing or non-numeric attribute, and
                        // Color.FromArgb throws for any part outside 0–255. For example, b1="255"
                        // b2="0" b3="0" gives pure red.
                        int red = int.Parse(reader.GetAttribute("b1"));
                        int green = int.Parse(reader.GetAttribute("b2"));
                        int blue = int.Parse(reader.GetAttribute("b3"));
                        settings.Add(new NamedColor(reader.ReadString(), System.Drawing.Color.FromArgb(red, green, blue)));
                        break;
                    case "theme":
                        // The meta value is first grouped and rewritten by ResolveColorName before
                        // parsing.
                        settings.Add(new NamedColor(reader.ReadString(), ResolveColorName(reader.GetAttribute("meta"))));
                        break;
                    case "matrix":
                        // The rows, cols and subtokenflags attributes supply hue, saturation and
                        // lightness. ushort.Parse throws on a missing value or one outside
                        // 0–65535.
                        ushort hue = ushort.Parse(reader.GetAttribute("rows"));
                        ushort saturation = ushort.Parse(reader.GetAttribute("cols"));
                        ushort lightness = ushort.Parse(reader.GetAttribute("subtokenflags"));
                        settings.Add(new NamedColor(reader.ReadString(), XlsxStyleConverter.ColorFromHslIntegers(hue, saturation, lightness)));
                        break;
                    // Unrecognised child elements are skipped, and the list keeps what was added
                    // so far.
                    default:
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Maps each known name to group 0, 1 or 2, which ResolveColorName uses to choose its prefix
    /// and how many leading characters to drop. The capacity of 39 equals the number of entries.
    /// Dictionary.Add throws if a key repeats.
    /// </summary>
    private static Dictionary<string, int> CreateColorNameGroups() {
        Dictionary<string, int> groups = new Dictionary<string, int>(39);
        groups.Add("dk0", 0);
        groups.Add("lt0", 0);
        groups.Add("dk1", 0);
        groups.Add("tx1", 0);
        groups.Add("dk2", 0);
        groups.Add("tx2", 0);
        groups.Add("lt2", 0);
        groups.Add("accent1", 0);
        groups.Add("accent2", 0);
        groups.Add("accent3", 0);
        groups.Add("accent4", 0);
        groups.Add("accent5", 0);
        groups.Add("accent6", 0);
        groups.Add("hlink", 0);
        groups.Add("folHlink", 0);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58308), 63283), 0);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58984), 63105), 0);
        groups.Add("lt1", 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 57399), 59023), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 61589), 60572), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 63702), 58553), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58442), 62696), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58789), 61576), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 61709), 63215), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 61361), 60095), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 61845), 57563), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 60180), 63690), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 59771), 58592), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 60785), 57541), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 62656), 62334), 1);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 60027), 63230), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 63226), 63243), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58019), 61285), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58240), 62218), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 63533), 62042), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 58937), 62905), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 62378), 57493), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 60488), 61619), 2);
        groups.Add(StringDecoder.Decode(XorHelper.XorString("", 60655), 62282), 2);
        return groups;
    }
    /// <summary>
    /// Groups 0 and 1 replace the first two characters with "FF", so "tx1" becomes "FF1". Group 2
    /// replaces the first three characters with a decoded prefix. Null and unknown names go
    /// straight to ParseNamedColor.
    /// </summary>
    private static System.Drawing.Color ResolveColorName(string name) {
        if (name != null) {
            // The table is built lazily, only once a non-null name needs it.
            if (colorNameGroups == null) {
                colorNameGroups = CreateColorNameGroups();
            }
            int group;
            if (colorNameGroups.TryGetValue(name, out group)) {
                switch (group) {
                case 0:
                    StringBuilder dark = new StringBuilder();
                    dark.Append("FF");
                    dark.Append(name.Substring(2));
                    return XlsxStyleConverter.ParseNamedColor(dark.ToString());
                case 1:
                    StringBuilder light = new StringBuilder();
                    light.Append("FF");
                    light.Append(name.Substring(2));
                    return XlsxStyleConverter.ParseNamedColor(light.ToString());
                case 2:
                    StringBuilder medium = new StringBuilder();
                    medium.Append(StringDecoder.Decode(XorHelper.XorString("", 61659), 59281));
                    medium.Append(name.Substring(3));
                    return XlsxStyleConverter.ParseNamedColor(medium.ToString());
                }
            }
        }
        // Reached for null, for names missing from the table, and for any group value without a
        // case.
        return XlsxStyleConverter.ParseNamedColor(name);
    }
}
