/*
 * Provides a string list view over an ElementList that raises events on edits, and two choice
 * fields whose Type reports ComboBox and ListBox. Both fields keep their state as entries in the
 * aoub dictionary: selection setters write an index list plus the chosen strings, and apbb
 * supplies the option strings that indices are resolved against. After a selection changes,
 * RebuildNodes paints a new Painter of size apcr by apcs and stores its afbh() result back into
 * aoub. CloneInto either rebinds the same instance to a new writer or copies the dictionary into a
 * fresh field.
 */
using System;

/// <summary>
/// Each entry of the wrapped ElementList is read back as a string by the indexer, so the list can
/// hold plain ByteString values or nested lists whose first element is the text.
/// </summary>
internal class ObservableStringList
{
    internal event EventHandlerA ItemAdded;
    internal event CallbackC Changed;
    private readonly ElementList options;
    internal ObservableStringList(ElementList options) { this.options = options; }
    /// <summary>
    /// A null value is stored as an empty string, and ItemAdded receives that substituted value,
    /// not null; ItemAdded fires before Changed.
    /// </summary>
    public void Add(string value) { if (value == null) { value = ""; } options.aizv(new ByteString(value)); if (ItemAdded != null)ItemAdded.Invoke(this, new ItemAddedEventArgs(value)); if (Changed != null)Changed.Invoke(this); }
    /// <summary>
    /// Index may equal Count, which appends; anything outside 0..Count throws before the list is
    /// touched.
    /// </summary>
    public void Insert(int index, string value) { if (index < 0 || index > this.Count) throw new System.IndexOutOfRangeException(); if (value == null) { value = ""; } options.aizx(index, new ByteString(value)); if (ItemAdded != null)ItemAdded.Invoke(this, new ItemAddedEventArgs(value)); if (Changed != null)Changed.Invoke(this); }
    /// <summary>
    /// Only Changed is raised here; there is no removal counterpart to ItemAdded.
    /// </summary>
    public void RemoveAt(int index) { if (index < 0 || index >= this.Count) throw new System.IndexOutOfRangeException(); options.aizw(index); if (Changed != null)Changed.Invoke(this); }
    /// <summary>
    /// Compares through the indexer, so a nested-list entry matches on its first string, and only
    /// the first match is removed.
    /// </summary>
    public void Remove(string value) { for (int i = 0; i < options.aqcx; i++) { if (this[i] == value) { RemoveAt(i); break; } } }
    /// <summary>
    /// Raises Changed even when the list was already empty.
    /// </summary>
    public void Clear() { var removeArray = options; removeArray.aizy(); if (Changed != null)Changed.Invoke(this); }
    /// <summary>
    /// The local array shadows the field name, but this[i] still reads through the field.
    /// </summary>
    public string[] ToArray() { string[] options = new string[Count]; for (int i = 0; i < Count; ++i) options[i] = this[i]; return options; }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public string this[int index]
    {
        get
        {
            // Entries that are neither ByteString nor ElementList read as "", and so does a nested
            // list whose first element is not a ByteString.
            if (index < 0 || index >= Count) throw new System.IndexOutOfRangeException();
            ByteString it = options[index] as ByteString;
            if (it != null) return it.ajce();
            ElementList list = options[index] as ElementList;
            if (list != null)
            {
                ByteString first = list[0] as ByteString;
                string text = first != null ? first.ajce() : null;
                return text ?? "";
            }
            return "";
        }
    }
    public int Count { get { return (options.aqcx); } }
}

internal class SingleChoiceField : ConditionalAnnotation
{
    public override TableKind Type { get { return TableKind.ComboBox; } }
    public bool UseTextValue { get { return apbe; } set { apbe = value; } }
    /// <summary>
    /// The getter reads one key while the setter writes the same string under two keys and also
    /// hands it to apay.aqaa; null is stored as "".
    /// </summary>
    public string TextValue { get { ByteString it = aoub[ResourceKeys.GetString("", 61877)] as ByteString; return it == null ? "" : it.ajce(); } set { if (value == null) { value = ""; } aoub.ajag(ResourceKeys.GetString("", 61002), new ByteString(value)); aoub.ajag(ResourceKeys.GetString("", 63055), new ByteString(value)); base.apay.aqaa.__n1c822149b04ff61358027a61(value); } }
    /// <summary>
    /// Only this public constructor sets apbd; the dictionary-based constructor leaves it to the
    /// base.
    /// </summary>
    public SingleChoiceField(float left, float top, float width, float height, string name) : base(left, top, width, height, name, (IObjectFactory)null) { apbd = true; }
    public SingleChoiceField(System.Drawing.RectangleF pos, string name) : this(pos.Left, pos.Top, pos.Width, pos.Height, name) { }
    internal SingleChoiceField(ElementNode pdfDictionary, IObjectFactory pageWriter) : base(pdfDictionary, pageWriter) { }
    /// <summary>
    /// Returns 0 both when no index list is stored and when it is empty, so a missing selection is
    /// indistinguishable from selecting the first option; the setter replaces the list with a
    /// single-element list holding value.
    /// </summary>
    public int SelectedIndex { get { var array = aoub[ResourceKeys.GetString("", 58363)]; if (array != null && (array is ElementList))//has selected 
   { var SelectedArray = (ElementList)array; if (SelectedArray.aqcx > 0)return (int)(SelectedArray[0] as FlagSet).ajbs(); } return 0; } set { ElementList t = new ElementList(); t.aizv(new FlagSet(value)); aoub.ajag(ResourceKeys.GetString("", 59393), t); } }
    public string SelectedValue
    {
        // Resolves the first stored index through apbb, so the result is an option string, not
        // necessarily the text last stored by the setter.
        get { var array = aoub[ResourceKeys.GetString("", 63242)]; if (array != null && (array is ElementList)) { var SelectedArray = (ElementList)array; if (SelectedArray.aqcx > 0) { int val = (int)(SelectedArray[0] as FlagSet).ajbs(); return apbb[val]; } } return ""; }
        set
        {
            int index = -1;
            // Linear search for the first option equal to value; with duplicate options the
            // earliest one wins.
            for (int i = 0; i < apbb.Count; ++i) { if (apbb[i] == value) { index = i; break; } }
            // A value that is not among the options is ignored silently, leaving the previous
            // selection in place.
            if (!(index > -1)) return;
            ElementList t = new ElementList();
            t.aizv(new FlagSet(index));
            aoub.ajag(ResourceKeys.GetString("", 59795), t);
            aoub.ajag(ResourceKeys.GetString("", 58964), new ByteString(value));
            // When no dictionary is stored under this key the whole appearance is rebuilt;
            // otherwise only an existing TableData entry is edited in place with the new text, and
            // if that entry is absent nothing is redrawn.
            ElementNode apDict = (ElementNode)aoub[ResourceKeys.GetString("", 62720)];
            if (apDict == null) { RebuildNodes(); return; }
            TableData stream = apDict[ResourceKeys.GetString("", 61057)] as TableData;
            if (stream != null) ValueEditor.ajty(stream, value, 0f);
        }
    }
    internal override Annotation CloneInto(IObjectFactory pageWriter, LoadContext addDefaultAP)
    {
        // With no aouc the field is not copied: it is rebound to pageWriter and returned itself.
        if (aouc == null)
        {
            __nbef95475fd2b7d5f3cd7cf68(pageWriter);
            acgg(addDefaultAP, true);
            return this;
        }
        // The copy is built from a duplicated dictionary, then receives aouc and addDefaultAP
        // through acgg and the same apay/apaz pair through aczv, so it does not share the
        // original's dictionary.
        ElementNode dict = ShapeFactory.acgl(aoub);
        NamedAnnotation.adeo(aoub, dict);
        ConditionalAnnotation.aczu(aoub, dict);
        SingleChoiceField copy = new SingleChoiceField(dict, pageWriter);
        copy.acgg(aouc, false);
        copy.acgg(addDefaultAP, true);
        copy.aczv(base.apay, apaz);
        NamedAnnotation.ader(this, copy);
        return copy;
    }
    internal override void __nbef95475fd2b7d5f3cd7cf68(IObjectFactory pageWriter)
    {
        // Stores the writer first, then passes it to each of the fifteen sub-objects that is not
        // null.
        aoud = pageWriter;
        aczv(base.apay, apaz);
        if (apcy != null) apcy.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcz != null) apcz.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apda != null) apda.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdb != null) apdb.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdc != null) apdc.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdd != null) apdd.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apde != null) apde.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdf != null) apdf.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdg != null) apdg.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdh != null) apdh.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcj != null) apcj.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apck != null) apck.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcl != null) apcl.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcm != null) apcm.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcx != null) apcx.__na5f7542ae8d831579ab4d8ea(pageWriter);
    }
    /// <summary>
    /// Builds a fresh dictionary on every call, so any previously stored entry under this key is
    /// replaced by a newly painted one.
    /// </summary>
    internal override void RebuildNodes() { ElementNode apDict = new ElementNode(); Painter graphics = new Painter(apcr, apcs); DrawAppearance(graphics); apDict.ajag(ResourceKeys.GetString("", 57772), graphics.afbh()); aoub.ajag(ResourceKeys.GetString("", 58935), apDict); return; }
    private void DrawAppearance(Painter graphics)
    {
        // An empty TextValue skips drawing even when UseTextValue is false and SelectedValue would
        // have text.
        if (string.IsNullOrEmpty(TextValue)) return;
        graphics.admx();
        graphics.admt(1f, 0f, 0f, 1f, 0f, apcs);
        string text = UseTextValue ? TextValue : SelectedValue;
        DrawText(text, graphics);
        graphics.admy();
    }
    private void DrawText(string text, Painter graphics)
    {
        // Padding is twice aouk, doubled again for Beveled or Inset; aouk 1 gives 2, or 4 for
        // those two kinds.
        float padding = apdi.aouk * 2f;
        if (apdi.aoul == ShapeKind.Beveled || apdi.aoul == ShapeKind.Inset) padding *= 2f;
        // A zero apzz means the size is chosen automatically; the result is written back to
        // apay.apzz, so this runs only once per font.
        if (base.apay.apzz == 0f)
        {
            // Starting at 12 and stepping down by 0.5 while the text is wider than the truncated
            // width, the loop stops at 4.5 at the smallest, since it requires apzz above 4.5
            // before each step.
            int maxWidth = (int)apcr;
            Font2 font = new Font2(base.apay.Name, 12f, base.apay.apzv, base.apay.apzw, base.apay.apzx, base.apay.apzy);
            float step = 0.5f;
            while (font.aihb(text) > maxWidth && font.apzz > 4f + step) font.apzz -= step;
            base.apay.apzz = font.apzz;
            // Once a size has been fixed, the entry under this key is removed if present.
            if (aoub[ResourceKeys.GetString("", 62310)] != null) aoub.ajaj(ResourceKeys.GetString("", 62310));
        }
        CellStyle style = new CellStyle();
        style.VerticalAlignment = BitKind.Center;
        // Places the text's vertical start so a line of height aiha() is centred in the field;
        // height 20 with aiha 10 gives 5.
        float top = apcs / 2f - base.apay.aiha() / 2f;
        if (apba == TargetKind.Left)
        {
            style.Alignment = EncodingKind.Near;
            graphics.adkn(text, base.apay, new Paint((Paint2)apaz), padding, top, style);
            return;
        }
        if (apba == TargetKind.Center)
        {
            // Centering is used only if the text fits within apcr minus four paddings plus one;
            // apcr 100 with padding 2 allows 93, and wider text falls back to left alignment at
            // the padding.
            if (base.apay.aihb(text) <= apcr - 4f * padding + 1f)
            {
                style.Alignment = EncodingKind.Center;
                graphics.adkq(text, base.apay, new Paint((Paint2)apaz), new System.Drawing.RectangleF(0f, 0f, apcr, apcs), style);
            }
            else
            {
                style.Alignment = EncodingKind.Near;
                graphics.adkn(text, base.apay, new Paint((Paint2)apaz), padding, top, style);
            }
            return;
        }
        // Alignments other than Left, Center and Right draw nothing.
        if (apba != TargetKind.Right) return;
        // Right alignment uses the same fit test as centering, but its rectangle is inset by
        // padding on both sides.
        if (base.apay.aihb(text) <= apcr - 4f * padding + 1f)
        {
            style.Alignment = EncodingKind.Far;
            graphics.adkq(text, base.apay, new Paint((Paint2)apaz), new System.Drawing.RectangleF(padding, 0f, apcr - 2f * padding, apcs), style);
            return;
        }
        style.Alignment = EncodingKind.Near;
        graphics.adkn(text, base.apay, new Paint((Paint2)apaz), padding, top, style);
    }
}

internal class MultiChoiceField : ConditionalAnnotation
{
    public override TableKind Type { get { return TableKind.ListBox; } }
    public bool ShowAsList { get { return apbc; } set { apbc = value; } }
    public MultiChoiceField(float left, float top, float width, float height, string name) : base(left, top, width, height, name, (IObjectFactory)null) { }
    public MultiChoiceField(System.Drawing.RectangleF pos, string name) : this(pos.Left, pos.Top, pos.Width, pos.Height, name) { }
    internal MultiChoiceField(ElementNode pdfDictionary, IObjectFactory pageWriter) : base(pdfDictionary, pageWriter) { }
    /// <summary>
    /// The getter returns null when no list is stored, and non-FlagSet entries leave 0 in their
    /// slot; the setter writes both the index list and the matching strings, then repaints. Each
    /// index must be valid for apbb.
    /// </summary>
    public int[] SelectedIndices { get { var array = aoub[ResourceKeys.GetString("", 60955)]; if (array != null && (array is ElementList)) { var values = (ElementList)array; int[] valueIndecies = new int[values.aqcx]; for (int i = 0; i < values.aqcx; i++)if ((values[i]) is FlagSet)valueIndecies[i] = (int)(values[i] as FlagSet).ajbs(); return valueIndecies; } return null; } set { ElementList s = new ElementList(); ElementList l = new ElementList(); for (int i = 0; i < value.Length; i++) { s.aizv(new FlagSet(value[i])); l.aizv(new ByteString(apbb[value[i]])); } aoub.ajag(ResourceKeys.GetString("", 59648), s); aoub.ajag(ResourceKeys.GetString("", 58779), l); RebuildNodes(); } }
    /// <summary>
    /// The getter leaves null in slots whose entry is not a FlagSet; the setter maps each string to
    /// its first matching option and drops strings with no match, so {"b","x"} against options
    /// a,b,c stores only index 1 and "b". Duplicate inputs are kept.
    /// </summary>
    public string[] SelectedValues { get { var array = aoub[ResourceKeys.GetString("", 57544)]; if (array != null && (array is ElementList)) { var values = (ElementList)array; string[] valueStrings = new string[values.aqcx]; for (int i = 0; i < values.aqcx; i++) { if ((values[i]) is FlagSet) { int val = (int)(values[i] as FlagSet).ajbs(); valueStrings[i] = apbb[val]; } } return valueStrings; } return null; } set { int[] valueIndecies = new int[value.Length]; for (int i = 0; i < value.Length; i++) { valueIndecies[i] = -1; for (int j = 0; j < apbb.Count; ++j) { if (apbb[j] == value[i]) { valueIndecies[i] = j; break; } } } ElementList s = new ElementList(); ElementList l = new ElementList(); for (int i = 0; i < valueIndecies.Length; i++) { if (valueIndecies[i] > -1) { s.aizv(new FlagSet(valueIndecies[i])); l.aizv(new ByteString(apbb[valueIndecies[i]])); } } aoub.ajag(ResourceKeys.GetString("", 59918), s); aoub.ajag(ResourceKeys.GetString("", 58886), l); RebuildNodes(); } }
    internal override void RebuildNodes() {
        // Unlike the combo box, the Painter gets an explicit six-value matrix, and adep and adeq
        // run before the items are drawn.
        ElementNode apDict = new ElementNode(); Painter graphics = new Painter(apcr, apcs, new float[] { 1f, 0f, 0f, 1f, 0f, 0f }); adep(graphics); adeq(graphics); DrawItems(graphics); apDict.ajag(ResourceKeys.GetString("", 57861), graphics.afbh()); aoub.ajag(ResourceKeys.GetString("", 59697), apDict); return;
    }
    internal override Annotation CloneInto(IObjectFactory pageWriter, LoadContext addDefaultAP)
    {
        // This class calls acgg before rebinding to pageWriter, while the combo box rebinds first.
        if (aouc == null)
        {
            acgg(addDefaultAP, true);
            __nbef95475fd2b7d5f3cd7cf68(pageWriter);
            return this;
        }
        ElementNode dict = ShapeFactory.acgl(aoub);
        NamedAnnotation.adeo(aoub, dict);
        ConditionalAnnotation.aczu(aoub, dict);
        MultiChoiceField copy = new MultiChoiceField(dict, pageWriter);
        copy.acgg(aouc, false);
        copy.acgg(addDefaultAP, true);
        copy.aczv(apay, apaz);
        NamedAnnotation.ader(this, copy);
        return copy;
    }
    internal override void __nbef95475fd2b7d5f3cd7cf68(IObjectFactory pageWriter)
    {
        // Same rebinding sequence as the combo box: store the writer, call aczv, then pass it to
        // each non-null sub-object.
        aoud = pageWriter;
        aczv(apay, apaz);
        if (apcy != null) apcy.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcz != null) apcz.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apda != null) apda.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdb != null) apdb.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdc != null) apdc.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdd != null) apdd.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apde != null) apde.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdf != null) apdf.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdg != null) apdg.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apdh != null) apdh.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcj != null) apcj.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apck != null) apck.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcl != null) apcl.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcm != null) apcm.__na5f7542ae8d831579ab4d8ea(pageWriter);
        if (apcx != null) apcx.__na5f7542ae8d831579ab4d8ea(pageWriter);
    }
    /// <summary>
    /// All options are drawn as one newline-joined block; highlights are drawn first, one per
    /// stored FlagSet index, each row being aiha()+2.4 tall. With aiha 10 and baseOffs 2, index 2
    /// is highlighted at 4.5 + 12.4×2 = 29.3. Alignments other than Left, Center and Right keep the
    /// CellStyle default.
    /// </summary>
    private void DrawItems(Painter graphics) { float baseOffs = apdi.aouk * 2f; System.Text.StringBuilder textBuilder = new System.Text.StringBuilder(); for (int i = 0; i < apbb.Count; i++) { textBuilder.Append(apbb[i]); if (i != apbb.Count - 1) textBuilder.Append('\n'); } CellStyle lf = new CellStyle(); lf.VerticalAlignment = BitKind.Left; if (apba == TargetKind.Right) lf.Alignment = EncodingKind.Far; else if (apba == TargetKind.Left) lf.Alignment = EncodingKind.Near; else if (apba == TargetKind.Center) lf.Alignment = EncodingKind.Center; graphics.admx(); graphics.admt(1f, 0f, 0f, 1f, 0f, apcs); var valueArr = aoub[ResourceKeys.GetString("", 58483)]; if (valueArr != null && valueArr is ElementList)
   { var values = (ElementList)valueArr; float textHeight = apay.aiha() + 1.2f; float selOffs = baseOffs + 2.5f; var selColor = new Paint((Paint2)new RgbColor(153, 193, 218)); for (int i = 0; i < values.aqcx; i++)if ((values[i]) is FlagSet)//add selection
       { int optValue = (int)(values[i] as FlagSet).ajbs(); graphics.adla(selColor, apdi.aouk, selOffs + ((textHeight + 1.2f) * optValue), apcr - baseOffs, textHeight); } } graphics.adkq(textBuilder.ToString(), apay, new Paint((Paint2)apaz), new System.Drawing.RectangleF(baseOffs, baseOffs + 2.5f, apcr - (2f * baseOffs), apcs - (2f * baseOffs)), lf); graphics.admy(); return; }
}
