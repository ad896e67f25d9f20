/// <summary>
/// Wraps a screen annotation's PDF dictionary and exposes nine appearance forms. Each form is
/// cached in a field and built from the dictionary the first time its getter finds that field null.
/// NormalAppearance reads and writes its own top-level entry. The other eight go through
/// LoadAppearance and StoreAppearance, which look up or edit a named sub-dictionary and then route
/// the resulting node into the matching field through AssignAppearance. Setters store a copy made
/// for the current Owner, and Clone and SetPage keep the cached nodes tied to the document the
/// annotation belongs to.
/// </summary>
internal class ScreenAnnotation : Annotation {
    /// <summary>
    /// Cache for NormalAppearance; null means either not read yet or absent from the dictionary, so
    /// a missing entry is looked up again on every get.
    /// </summary>
    private FormNode normalAppearance;
    /// <summary>
    /// The remaining eight caches are filled only by AssignAppearance, whether the value comes from
    /// a lazy load or from a setter.
    /// </summary>
    private FormNode rolloverAppearance;
    private FormNode downAppearance;
    private FormNode actionAppearance;
    private FormNode borderAppearance;
    private FormNode captionAppearance;
    private FormNode iconAppearance;
    private FormNode pageAppearance;
    private FormNode parentAppearance;
    /// <inheritdoc />
    public override Bytescout.PDF.AnnotationType Type {
        get {
            return Bytescout.PDF.AnnotationType.Screen;
        }
    }
    internal FormNode NormalAppearance {
        get {
            if (normalAppearance == null) {
                // The node is created with the current Owner, so a later SetPage must re-own it if
                // the annotation moves.
                PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 60704)] as PdfDictionary;
                if (dictionary != null) {
                    normalAppearance = FormNode.Create(dictionary, Owner);
                }
            }
            return normalAppearance;
        }
        set {
            // Assigning null clears both the cache and the dictionary entry, so the next get reads
            // the dictionary again and finds nothing.
            if (value == null) {
                normalAppearance = null;
                Dictionary.Remove(StringDecryptor.DecryptString("", 60721));
                return;
            }
            // The copy, not the caller's node, is cached, and its dictionary is what gets written,
            // so the field and the entry describe the same object.
            normalAppearance = value.CopyFor(Owner);
            Dictionary.Set(StringDecryptor.DecryptString("", 60721), normalAppearance.GetDictionary());
        }
    }
    internal FormNode RolloverAppearance {
        get {
            if (rolloverAppearance == null) {
                // LoadAppearance fills the field as a side effect; if the sub-dictionary or key is
                // missing, the field stays null and null is returned.
                LoadAppearance(StringDecryptor.DecryptString("", 60514));
            }
            return rolloverAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 63471));
        }
    }
    internal FormNode DownAppearance {
        get {
            if (downAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 62566));
            }
            return downAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 62023));
        }
    }
    internal FormNode ActionAppearance {
        get {
            if (actionAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 61001));
            }
            return actionAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 62600));
        }
    }
    internal FormNode BorderAppearance {
        get {
            if (borderAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 60480));
            }
            return borderAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 63329));
        }
    }
    internal FormNode CaptionAppearance {
        get {
            if (captionAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 62229));
            }
            return captionAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 58597));
        }
    }
    internal FormNode IconAppearance {
        get {
            if (iconAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 61741));
            }
            return iconAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 61343));
        }
    }
    internal FormNode PageAppearance {
        get {
            if (pageAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 58567));
            }
            return pageAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 63672));
        }
    }
    internal FormNode ParentAppearance {
        get {
            if (parentAppearance == null) {
                LoadAppearance(StringDecryptor.DecryptString("", 61256));
            }
            return parentAppearance;
        }
        set {
            StoreAppearance(value, StringDecryptor.DecryptString("", 58641));
        }
    }
    /// <inheritdoc />
    internal ScreenAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
    }
    /// <inheritdoc />
    internal override Annotation Clone(PdfDocument2 document, PdfPage page) {
        // Only an annotation with no page is copied. One that is already placed is re-owned and
        // moved instead, and the same instance is returned.
        if (Page == null) {
            PdfDictionary dictionary = DictionaryCloner.Clone(Dictionary);
            // This entry is written again with its own Clone on top of the cloned dictionary, so
            // the copy does not share that object with the source.
            PdfObject value = Dictionary[StringDecryptor.DecryptString("", 58928)];
            if (value != null) dictionary.Set(StringDecryptor.DecryptString("", 58928), value.Clone());
            PdfDictionary state = Dictionary[StringDecryptor.DecryptString("", 60562)] as PdfDictionary;
            // The state sub-dictionary is replaced by the properties AnnotationState extracts from
            // it, rather than by the plain cloned copy.
            if (state != null) dictionary.Set(StringDecryptor.DecryptString("", 60562), AnnotationState.ExtractProperties(state));
            ScreenAnnotation annotation = new ScreenAnnotation(dictionary, document);
            // The source page (null here) is assigned first with false, then the target page with
            // true; the meaning of the flag lives in AssignPage.
            annotation.AssignPage(Page, false);
            annotation.AssignPage(page, true);
            // Each setter copies the source node for the clone's Owner, and a null source removes
            // that entry from the clone's dictionary.
            annotation.NormalAppearance = NormalAppearance;
            annotation.ActionAppearance = ActionAppearance;
            annotation.RolloverAppearance = RolloverAppearance;
            annotation.DownAppearance = DownAppearance;
            annotation.BorderAppearance = BorderAppearance;
            annotation.IconAppearance = IconAppearance;
            annotation.ParentAppearance = ParentAppearance;
            annotation.CaptionAppearance = CaptionAppearance;
            annotation.PageAppearance = PageAppearance;
            return annotation;
        }
        else {
            // Re-owning before AssignPage means the cached appearance nodes already point at the
            // target document when the page is attached.
            SetPage(document);
            AssignPage(page, true);
            return this;
        }
    }
    /// <inheritdoc />
    internal override void SetPage(PdfDocument2 document) {
        // Only appearances already cached are re-owned; ones not yet loaded are created later from
        // the dictionary with the new Owner anyway.
        Owner = document;
        if (normalAppearance != null) normalAppearance.SetOwner(document);
        if (rolloverAppearance != null) rolloverAppearance.SetOwner(document);
        if (downAppearance != null) downAppearance.SetOwner(document);
        if (actionAppearance != null) actionAppearance.SetOwner(document);
        if (borderAppearance != null) borderAppearance.SetOwner(document);
        if (captionAppearance != null) captionAppearance.SetOwner(document);
        if (iconAppearance != null) iconAppearance.SetOwner(document);
        if (pageAppearance != null) pageAppearance.SetOwner(document);
        if (parentAppearance != null) parentAppearance.SetOwner(document);
    }
    /// <inheritdoc />
    internal override void Initialize() {
    }
    /// <summary>
    /// Reads the appearance container, takes the sub-dictionary under key, wraps it in a FormNode
    /// and hands it to AssignAppearance; a missing container or key changes nothing.
    /// </summary>
    private void LoadAppearance(string key) {
        PdfDictionary appearances = Dictionary[StringDecryptor.DecryptString("", 60477)] as PdfDictionary;
        if (appearances != null) {
            PdfDictionary appearance = appearances[key] as PdfDictionary;
            if (appearance != null) {
                AssignAppearance(FormNode.Create(appearance, Owner), key);
            }
        }
    }
    /// <summary>
    /// Null removes the key and drops the container once it is empty. Otherwise a copy for Owner is
    /// cached and written under key, and the container is created first if absent.
    /// </summary>
    private void StoreAppearance(FormNode value, string key) {
        if (value == null) {
            AssignAppearance(null, key);
            PdfDictionary appearances = Dictionary[StringDecryptor.DecryptString("", 58234)] as PdfDictionary;
            if (appearances != null) {
                appearances.Remove(key);
                // Removing the empty container avoids leaving an empty dictionary entry behind
                // after the last appearance is cleared.
                if (appearances.Count == 0) Dictionary.Remove(StringDecryptor.DecryptString("", 58234));
            }
        }
        else {
            FormNode copy = value.CopyFor(Owner);
            AssignAppearance(copy, key);
            // An entry that exists but is not a dictionary is also replaced by a fresh, empty one
            // here.
            if (Dictionary[StringDecryptor.DecryptString("", 58234)] as PdfDictionary == null) {
                Dictionary.Set(StringDecryptor.DecryptString("", 58234), new PdfDictionary());
            }
            (Dictionary[StringDecryptor.DecryptString("", 58234)] as PdfDictionary).Set(key, copy.GetDictionary());
        }
    }
    /// <summary>
    /// Maps an appearance key to its cache field. A key matching none of the eight names is
    /// ignored, so a caller's load or store then leaves every field unchanged.
    /// </summary>
    private void AssignAppearance(FormNode value, string key) {
        // The FNV-1a hash only narrows the candidates; the string comparison in each case confirms
        // the key, so a hash collision falls through to break without assigning.
        switch (Fnv1aHasher.ComputeFnv1aHash(key)) {
            case 570421568U: {
                if (key == StringDecryptor.DecryptString("", 59404)) {
                    captionAppearance = value;
                    return;
                }
                break;
            }
            case 671087282U: {
                if (key == StringDecryptor.DecryptString("", 62025)) {
                    parentAppearance = value;
                    return;
                }
                break;
            }
            case 771752996U: {
                if (key == StringDecryptor.DecryptString("", 61195)) {
                    iconAppearance = value;
                    return;
                }
                break;
            }
            case 989862043U: {
                if (key == StringDecryptor.DecryptString("", 60807)) {
                    pageAppearance = value;
                    return;
                }
                break;
            }
            case 3222007936U: {
                if (key == StringDecryptor.DecryptString("", 62743)) {
                    rolloverAppearance = value;
                    return;
                }
                break;
            }
            case 3238785555U: {
                if (key == StringDecryptor.DecryptString("", 62515)) {
                    actionAppearance = value;
                    return;
                }
                break;
            }
            case 3490449840U: {
                if (key == StringDecryptor.DecryptString("", 63331)) {
                    borderAppearance = value;
                    return;
                }
                break;
            }
            case 3708558887U: {
                if (key == StringDecryptor.DecryptString("", 57858)) {
                    downAppearance = value;
                    return;
                }
                break;
            }
        }
    }
}
/// <summary>
/// Adds four annotation flags, each stored as one bit of Flags, with bits numbered from 1.
/// </summary>
internal abstract class FlaggedAnnotation : ConnectorShape {
    /// <summary>
    /// Bit 15 is mask 1 &lt;&lt; 14, that is 16384.
    /// </summary>
    internal bool HiddenFlag {
        get {
            return GetFlag(15);
        }
        set {
            SetFlag(15, value);
        }
    }
    internal bool PrintFlag {
        get {
            return GetFlag(16);
        }
        set {
            SetFlag(16, value);
        }
    }
    internal bool NoZoomFlag {
        get {
            return GetFlag(17);
        }
        set {
            SetFlag(17, value);
        }
    }
    internal bool ReadOnlyFlag {
        get {
            return GetFlag(26);
        }
        set {
            SetFlag(26, value);
        }
    }
    /// <inheritdoc />
    internal FlaggedAnnotation(float left, float top, float width, float height, string name, PdfDocument2 document) : base(left, top, width, height, name, document) {
        // A newly built annotation gets this name entry in its dictionary; the dictionary-based
        // constructor leaves a loaded dictionary as it is.
        Dictionary.Set(StringDecryptor.DecryptString("", 61592), new PdfName(StringDecryptor.DecryptString("", 62323)));
    }
    /// <inheritdoc />
    internal FlaggedAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
    }
    /// <summary>
    /// Shifts bit - 1 places and tests the low bit; for bit 17, Flags 65536 shifts by 16 to 1, so
    /// the flag reads true.
    /// </summary>
    private bool GetFlag(byte bit) {
        return (Flags >> bit - 1) % 2u != 0u;
    }
    private void SetFlag(byte bit, bool value) {
        if (value) {
            Flags |= 1u << bit - 1;
        }
        else {
            // The XOR with uint.MaxValue inverts the mask, so for bit 26 every bit except 1 << 25
            // (33554432) is kept.
            Flags &= uint.MaxValue ^ 1u << bit - 1;
        }
    }
}
/// <summary>
/// Represents a check box field.
/// </summary>
internal class CheckBoxAnnotation : FlaggedAnnotation {
    /// <inheritdoc />
    public override Bytescout.PDF.AnnotationType Type {
        get {
            return Bytescout.PDF.AnnotationType.CheckBox;
        }
    }
    /// <summary>
    /// Gets or sets if check box is checked or unchecked.
    /// </summary>
    public bool Checked {
        get {
            // An explicit state name decides directly: either of two off names means unchecked,
            // and any other name means checked.
            var state = Dictionary[StringDecryptor.DecryptString("", 63214)] as PdfName;
            if (state != null) {
                if (state.GetValue() == StringDecryptor.DecryptString("", 63421) || state.GetValue() == StringDecryptor.DecryptString("", 61166)) return false;
                else return true;
            }
            else {
                // Without a state name, the value is read here and, when absent, inherited from
                // the nearest ancestor in the parent chain that has it.
                PdfName value = Dictionary[StringDecryptor.DecryptString("", 61273)] as PdfName;
                if (value == null && Dictionary[StringDecryptor.DecryptString("", 62765)] != null) {
                    PdfDictionary parent = Dictionary[StringDecryptor.DecryptString("", 62765)] as PdfDictionary;
                    // The walk stops at the first ancestor holding the value or at the top of the
                    // chain, whichever comes first.
                    while (parent[StringDecryptor.DecryptString("", 61273)] == null && parent[StringDecryptor.DecryptString("", 62765)] != null) {
                        parent = parent[StringDecryptor.DecryptString("", 62765)] as PdfDictionary;
                    }
                    value = parent[StringDecryptor.DecryptString("", 61273)] as PdfName;
                }
                if (value != null) {
                    // An inherited value equal to either off name is unchecked before any
                    // appearance lookup is done.
                    if (value.GetValue() == StringDecryptor.DecryptString("", 63421) || value.GetValue() == StringDecryptor.DecryptString("", 61166)) return false;
                    PdfName onState = new PdfName(StringDecryptor.DecryptString("", 63421));
                    // With no appearance dictionary, onState keeps a name the value has just been
                    // shown to differ from, so the getter returns false.
                    PdfDictionary appearances = Dictionary[StringDecryptor.DecryptString("", 61888)] as PdfDictionary;
                    if (appearances != null) {
                        PdfDictionary normal = appearances[StringDecryptor.DecryptString("", 57843)] as PdfDictionary;
                        PdfDictionary down = appearances[StringDecryptor.DecryptString("", 61690)] as PdfDictionary;
                        string[] names = null;
                        if (normal != null && normal.Count > 0) {
                            names = normal.GetKeys();
                        }
                        else if (down != null && down.Count > 0) {
                            names = down.GetKeys();
                        }
                        // The on state is the first key of the normal appearances, or of the down
                        // ones when normal is empty, that is not the excluded name. With keys A
                        // then B, A wins unless A is the excluded name, in which case B is used; a
                        // fallback name is used when neither qualifies.
                        if (names != null && names.Length != 0 && names[0] != StringDecryptor.DecryptString("", 63421)) onState = new PdfName(names[0]);
                        else if (names != null && names.Length > 1 && names[1] != StringDecryptor.DecryptString("", 63421)) onState = new PdfName(names[1]);
                        else onState = new PdfName(StringDecryptor.DecryptString("", 59579));
                    }
                    // Only a value equal to the derived on state counts as checked; any other name
                    // falls through to false.
                    var isOn = value.GetValue() == onState.GetValue();
                    if (isOn) return true;
                }
            }
            return false;
        }
        set {
            UpdateState(value);
        }
    }
    /// <summary>
    /// Writes the new state into three entries of this widget. It then makes every other check box
    /// with the same QualifiedName agree with it, across all pages of a DocumentContext owner.
    /// </summary>
    private void UpdateState(bool value) {
        // An empty name marks that no on state was found in the appearance keys.
        PdfName onState = new PdfName("");
        var appearances = Dictionary[StringDecryptor.DecryptString("", 57983)] as PdfDictionary;
        if (appearances != null) {
            PdfDictionary normal = appearances[StringDecryptor.DecryptString("", 58054)] as PdfDictionary;
            PdfDictionary down = appearances[StringDecryptor.DecryptString("", 60386)] as PdfDictionary;
            string[] names = null;
            if (normal != null && normal.Count > 0) {
                names = normal.GetKeys();
            }
            else if (down != null && down.Count > 0) {
                names = down.GetKeys();
            }
            // Uses the same first-or-second key rule as the Checked getter, but with its own keys;
            // the result stays empty when nothing qualifies.
            if (names != null && names.Length != 0 && names[0] != StringDecryptor.DecryptString("", 58194)) {
                onState = new PdfName(names[0]);
            }
            else if (names != null && names.Length > 1 && names[1] != StringDecryptor.DecryptString("", 58194)) {
                onState = new PdfName(names[1]);
            }
        }
        if (value) {
            // When no on state was found, a fixed default name is written to all three entries
            // instead.
            if (onState.GetValue() == "") {
                PdfName defaultState = new PdfName(StringDecryptor.DecryptString("", 61092));
                Dictionary.Set(StringDecryptor.DecryptString("", 58945), defaultState);
                Dictionary.Set(StringDecryptor.DecryptString("", 59866), defaultState);
                Dictionary.Set(StringDecryptor.DecryptString("", 61979), defaultState);
            }
            else {
                Dictionary.Set(StringDecryptor.DecryptString("", 58945), onState);
                Dictionary.Set(StringDecryptor.DecryptString("", 59866), onState);
                Dictionary.Set(StringDecryptor.DecryptString("", 61979), onState);
            }
        }
        else {
            // Unchecking always writes the off name to all three entries, whatever appearances
            // exist.
            PdfName offState = new PdfName(StringDecryptor.DecryptString("", 58194));
            Dictionary.Set(StringDecryptor.DecryptString("", 58945), offState);
            Dictionary.Set(StringDecryptor.DecryptString("", 59866), offState);
            Dictionary.Set(StringDecryptor.DecryptString("", 61979), offState);
        }
        // The sibling pass runs only for a DocumentContext owner, so an annotation with any other
        // owner, or none, updates itself alone.
        if (Owner is DocumentContext) {
            DocumentContext context = (DocumentContext)Owner;
            for (int pageIndex = 0; pageIndex < context.PageCount; pageIndex++) {
                PdfPage page = context.GetPage(pageIndex);
                for (int index = 0; index < page.Annotations.Count; index++) {
                    if (page.Annotations[index] is CheckBoxAnnotation) {
                        CheckBoxAnnotation other = (CheckBoxAnnotation)page.Annotations[index];
                        // Siblings are matched by QualifiedName; the instance itself is skipped
                        // because it was already updated above.
                        if (other != this && other.QualifiedName == QualifiedName) {
                            PdfName otherOnState = new PdfName("");
                            appearances = other.Dictionary[StringDecryptor.DecryptString("", 57983)] as PdfDictionary;
                            if (appearances != null) {
                                PdfDictionary otherNormal = appearances[StringDecryptor.DecryptString("", 58054)] as PdfDictionary;
                                PdfDictionary otherDown = appearances[StringDecryptor.DecryptString("", 60386)] as PdfDictionary;
                                string[] otherNames = null;
                                if (otherNormal != null && otherNormal.Count > 0) {
                                    otherNames = otherNormal.GetKeys();
                                }
                                else if (otherDown != null && otherDown.Count > 0) {
                                    otherNames = otherDown.GetKeys();
                                }
                                if (otherNames != null && otherNames.Length != 0 && otherNames[0] != StringDecryptor.DecryptString("", 58194)) otherOnState = new PdfName(otherNames[0]);
                                else if (otherNames != null && otherNames.Length > 1 && otherNames[1] != StringDecryptor.DecryptString("", 58194)) otherOnState = new PdfName(otherNames[1]);
                            }
                            // A sibling whose on state equals this one mirrors the change in both
                            // directions. For example, two widgets both with on state A both turn
                            // on or both turn off.
                            if (otherOnState.GetValue() != "" && otherOnState.GetValue() == onState.GetValue()) {
                                if (value) {
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 58945), onState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 59866), onState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 61979), onState);
                                }
                                else {
                                    PdfName offState = new PdfName(StringDecryptor.DecryptString("", 58194));
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 58945), offState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 59866), offState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 61979), offState);
                                }
                            }
                            else {
                                // A sibling with a different or empty on state is switched off
                                // when this one is checked and left alone when it is unchecked.
                                // This gives same-named widgets with distinct on states radio-like
                                // behavior.
                                if (value) {
                                    PdfName offState = new PdfName(StringDecryptor.DecryptString("", 58194));
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 58945), offState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 59866), offState);
                                    other.Dictionary.Set(StringDecryptor.DecryptString("", 61979), offState);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <inheritdoc />
    public CheckBoxAnnotation(float left, float top, float width, float height, string name) : base(left, top, width, height, name, null) {
        // Sets the destination color to black before the appearances are drawn.
        ColorSettings.Destination = new RgbColor(0, 0, 0);
        // Runs UpdateState with false, which writes the off name to the three state entries before
        // Initialize builds the appearance streams.
        Checked = false;
        Initialize();
    }
    /// <inheritdoc />
    public CheckBoxAnnotation(System.Drawing.RectangleF bounds, string name) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name) {
    }
    /// <inheritdoc />
    internal CheckBoxAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
    }
    /// <inheritdoc />
    internal override Annotation Clone(PdfDocument2 document, PdfPage page) {
        // As with the screen annotation, only an unplaced annotation is copied; a placed one is
        // re-owned and moved, and the same instance is returned.
        if (Page == null) {
            PdfDictionary dictionary = DictionaryCloner.Clone(Dictionary);
            // Properties are copied at the dictionary level before the new instance exists;
            // CopyFrom then copies object-level state after the pages are assigned.
            ConnectorShape.CopyPropertiesTo(Dictionary, dictionary);
            CheckBoxAnnotation annotation = new CheckBoxAnnotation(dictionary, document);
            annotation.AssignPage(Page, false);
            annotation.AssignPage(page, true);
            ConnectorShape.CopyFrom(this, annotation);
            return annotation;
        }
        else {
            // Re-owning happens before the page is attached, so every cached appearance and anchor
            // belongs to the target document first.
            SetPage(document);
            AssignPage(page, true);
            return this;
        }
    }
    /// <inheritdoc />
    internal override void SetPage(PdfDocument2 document) {
        // Each non-null appearance, anchor and the appearance stream is moved to the new owner;
        // null members are skipped.
        Owner = document;
        if (NormalAppearance != null) NormalAppearance.SetOwner(document);
        if (HoverAppearance != null) HoverAppearance.SetOwner(document);
        if (PressedAppearance != null) PressedAppearance.SetOwner(document);
        if (DisabledAppearance != null) DisabledAppearance.SetOwner(document);
        if (ActiveAppearance != null) ActiveAppearance.SetOwner(document);
        if (FocusAppearance != null) FocusAppearance.SetOwner(document);
        if (CheckedAppearance != null) CheckedAppearance.SetOwner(document);
        if (UncheckedAppearance != null) UncheckedAppearance.SetOwner(document);
        if (IndeterminateAppearance != null) IndeterminateAppearance.SetOwner(document);
        if (PressedCheckAppearance != null) PressedCheckAppearance.SetOwner(document);
        if (LeftAnchor != null) LeftAnchor.SetOwner(document);
        if (TopAnchor != null) TopAnchor.SetOwner(document);
        if (RightAnchor != null) RightAnchor.SetOwner(document);
        if (BottomAnchor != null) BottomAnchor.SetOwner(document);
        if (AppearanceStream != null) AppearanceStream.SetOwner(document);
    }
    /// <inheritdoc />
    internal override void Initialize() {
        // Builds two appearance streams of Width by Height with the identity matrix [1 0 0 1 0 0].
        // They are stored under two state names inside one sub-dictionary, which replaces the
        // whole appearance entry.
        PdfDictionary appearances = new PdfDictionary();
        PdfDictionary states = new PdfDictionary();
        AppearanceBuilder offBuilder = new AppearanceBuilder(Width, Height, new float[]{1f, 0f, 0f, 1f, 0f, 0f});
        AppearanceBuilder onBuilder = new AppearanceBuilder(Width, Height, new float[]{1f, 0f, 0f, 1f, 0f, 0f});
        // Both states get the same fill and outline, so the only visible difference between them
        // is the check mark.
        DrawFill(offBuilder);
        DrawOutline(offBuilder);
        DrawFill(onBuilder);
        DrawOutline(onBuilder);
        // The check mark is drawn last so it lies on top of the fill and outline.
        DrawCheckMark(onBuilder);
        states.Set(StringDecryptor.DecryptString("", 58567), offBuilder.Build());
        states.Set(StringDecryptor.DecryptString("", 59564), onBuilder.Build());
        appearances.Set(StringDecryptor.DecryptString("", 63042), states);
        Dictionary.Set(StringDecryptor.DecryptString("", 61900), appearances);
    }
    private void DrawCheckMark(AppearanceBuilder builder) {
        // Centers the glyph both horizontally and vertically within the full annotation rectangle.
        Settings settings = new Settings();
        settings.Direction = HorizontalAlignment.Center;
        settings.Fill = VerticalAlignment.Center;
        PaintBase paint;
        // The mark uses the border color when one is set and falls back to black otherwise.
        if (BorderColor == null) paint = new TintedColor(new RgbColor(0, 0, 0));
        else paint = new TintedColor((ColorSpace)BorderColor);
        // The font size is the shorter side minus 2; a 20 by 14 box gives 12, and a side of 2 or
        // less gives a size of zero or below.
        float size = System.Math.Min(Width, Height) - 2f;
        Font2 font = new Font2(Bytescout.PDF.StandardFonts.ZapfDingbats, size);
        // The glyph is drawn with the ZapfDingbats standard font across the rectangle from the
        // origin to Width by Height.
        builder.DrawString(StringDecryptor.DecryptString("", 58545), font, paint, new System.Drawing.RectangleF(0f, 0f, Width, Height), settings);
    }
}
