/// <summary>
/// Evaluates PDF function dictionaries (sampled type 0, exponential type 2, stitching type 3 and
/// PostScript type 4) and turns their results into three 0–255 colour channel values. A constructor
/// calls Initialize, which loads the dictionary either by object id or from inline text. It reads
/// the common Domain and Range entries, then the entries for the function type. Those entries fill
/// the private fields that every later call reads. Evaluate and EvaluateVector return raw output
/// values clipped to Range. The two ToRgb overloads run the same type dispatch, then scale the
/// outputs to bytes and convert one, three or four components (gray, RGB or CMYK) to the three
/// returned channels. Stitching functions hold child PdfFunction instances and hand each input to
/// one of them.
/// </summary>
internal class PdfFunction {
    /// <summary>
    /// Input bounds stored as min,max pairs, one pair per input, so Length / 2 is the input count;
    /// every evaluation path clamps inputs into these pairs first.
    /// </summary>
    private double[] domain;
    /// <summary>
    /// Output bounds as min,max pairs; when present it sets outputCount, and ClipToRange and the
    /// sample decoders clamp results into it.
    /// </summary>
    private double[] range;
    /// <summary>
    /// Sample grid dimensions for type 0, one entry per input; positions are clamped to 0..size-1.
    /// </summary>
    private int[] size;
    /// <summary>
    /// Type 0: maps each input's domain onto sample grid coordinates. Type 3: one pair per
    /// sub-function, mapping that sub-interval onto the child's input.
    /// </summary>
    private double[] encode;
    /// <summary>
    /// Type 0 min,max pairs that map raw sample integers onto output values; defaults to the range
    /// array when the dictionary has none.
    /// </summary>
    private double[] decode;
    /// <summary>
    /// Type 2 exponent N applied to the clamped input.
    /// </summary>
    private double exponent;
    /// <summary>
    /// Type 3 children, ordered so that index i serves the i-th interval cut by bounds.
    /// </summary>
    private PdfFunction[] subFunctions;
    /// <summary>
    /// Type 3 interior cut points between domain[0] and domain[1]; k bounds give k + 1 intervals.
    /// </summary>
    private double[] bounds;
    /// <summary>
    /// Built once by ReadPostScriptEntries and used by EvaluatePostScript; it stays null when the
    /// function has no stream.
    /// </summary>
    private CurveModel postScriptEngine;
    public PdfDictionary2 FunctionDictionary {
        get {
            return definition.Dictionary;
        }
    }
    /// <summary>
    /// Read from /FunctionType; selects the branch in every evaluation switch, and unknown values
    /// fall through to default results.
    /// </summary>
    public int FunctionType {
        get {
            return functionType;
        }
    }
    public double[] Domain {
        get {
            return domain;
        }
    }
    /// <summary>
    /// Type 2 C0 values; these are the outputs at t = 0.
    /// </summary>
    protected double[] StartValues {
        get {
            return c0;
        }
    }
    /// <summary>
    /// Type 2 C1 values; these are the outputs at t = 1 when the function is evaluated as C0 + t^N
    /// (C1 - C0).
    /// </summary>
    protected double[] EndValues {
        get {
            return c1;
        }
    }
    public int BitsPerSample {
        get {
            return bitsPerSample;
        }
    }
    /// <summary>
    /// Holds Range.Length / 2 after parsing, or 1 without Range. Only the ToRgb overloads read it,
    /// to pick the gray, RGB or CMYK conversion, so setting it changes that choice but not the
    /// evaluated values.
    /// </summary>
    public int OutputCount {
        get {
            return outputCount;
        }
        set {
            outputCount = value;
        }
    }
    /// <summary>
    /// Object holding the parsed dictionary and its stream bytes; set once in Initialize.
    /// </summary>
    protected PdfDictionary3 definition = null;
    /// <summary>
    /// Owning document used to resolve entries and child functions; child functions share the same
    /// instance.
    /// </summary>
    protected PdfDocument3 resolver = null;
    /// <summary>
    /// Decoded type 0 sample stream, read as a packed big-endian bit sequence.
    /// </summary>
    private byte[] sampleData = null;
    protected int outputCount = 1;
    private int functionType = 0;
    protected int bitsPerSample = 0;
    private int order = 1;
    /// <summary>
    /// Defaults C0 = [0] and C1 = [1] make a type 2 function without those entries return the
    /// single value t^N.
    /// </summary>
    private double[] c0 = new double[1];
    private double[] c1 = new double[]{1d};
    /// <summary>
    /// Leaves every field at its default and loads nothing; a derived class must call Initialize
    /// before any evaluation.
    /// </summary>
    protected PdfFunction(PdfDocument3 pdfobj_owner) {
    }
    /// <summary>
    /// Loads the function stored as the document object with the given id.
    /// </summary>
    public PdfFunction(int index, PdfDocument3 src) => Initialize(index, null, src);
    /// <summary>
    /// Builds the function from inline dictionary text, as used for dictionaries written directly
    /// inside a stitching Functions array.
    /// </summary>
    public PdfFunction(string funcString, PdfDocument3 owner) => Initialize(-1, funcString, owner);
    /// <summary>
    /// Order matters: the dictionary is loaded first, then the common entries set functionType, and
    /// only then are the type-specific entries read. An exception from any step leaves the instance
    /// partly filled.
    /// </summary>
    protected void Initialize(int index, string funcString, PdfDocument3 owner) {
        resolver = owner;
        if (funcString == null) {
            // Some objects come back with an empty dictionary; the document's dictionary lookup
            // for the same id is used instead and stored back on the object.
            definition = owner.getObjectFromID(index);
            if ((object)definition.Dictionary == null || definition.Dictionary.Count == 0) {
                PdfDictionary2 dictionary = owner.getDictionaryFromID(index);
                definition.Dictionary = dictionary;
            }
            // The stream is decoded only when the object has no bytes cached yet; the type readers
            // then test aoyy for presence.
            if (definition.aoyy == null) definition.aoyy = StreamFilters.DecodeStream(definition, owner);
        } else {
            // Inline text becomes an object with id -1 and no stream bytes, so it suits types 2
            // and 3, which need no stream.
            definition = new PdfDictionary3(-1L, -1, new PdfDictionary2(funcString), (byte[])null);
        }
        if ((object)definition.Dictionary == null) throw new ContentParseException("PDFFunction, " + index.ToString() + " failed");
        ReadCommonEntries();
        // Types other than 0, 2, 3 and 4 read nothing more; Evaluate then returns [0] and ToRgb
        // returns black.
        switch (functionType) {
        case 0:
            ReadSampledEntries();
            break;
        case 2:
            ReadExponentialEntries();
            break;
        case 3:
            ReadStitchingEntries();
            break;
        case 4:
            ReadPostScriptEntries();
            break;
        }
    }
    /// <summary>
    /// Every failure is rethrown as ContentParseException with the dictionary text appended.
    /// FunctionType and Domain are required, and Range is required for types 0 and 4.
    /// </summary>
    private void ReadCommonEntries() {
        try {
            functionType = PdfValueParser.IntParseFast(definition.Dictionary["/FunctionType"]);
        } catch (System.Exception e) {
            throw new ContentParseException("PDFFunction: read FunctionType failed, " + e.Message + ", Dictionary: " + definition.Dictionary.ToString());
        }
        try {
            string s = definition.Dictionary["/Domain"];
            // The entry text is passed through resolver.gdh before the numbers are parsed, so the
            // array may be written directly or obtained through the document.
            s = resolver.gdh(s);
            domain = PdfValueParser.gob(s);
        } catch (System.Exception e) {
            throw new ContentParseException("PDFFunction: read Domain failed, " + e.Message + ", Dictionary: " + definition.Dictionary.ToString());
        }
        try {
            if ((object)definition.Dictionary["/Range"] != null) {
                string s = definition.Dictionary["/Range"];
                s = resolver.gdh(s);
                range = PdfValueParser.gob(s);
                // For example, Range [0 1 0 1 0 1] gives three outputs.
                outputCount = range.Length / 2;
            }
        } catch (System.Exception e) {
            throw new ContentParseException("PDFFunction: read Range failed, " + e.Message + ", Dictionary: " + definition.Dictionary.ToString());
        }
        if ((functionType == 0 || functionType == 4) && range == null) throw new ContentParseException("PDFFunction: required Range array in Dictionary: " + definition.Dictionary.ToString());
    }
    /// <summary>
    /// Needs Size and BitsPerSample and a non-empty stream. Encode defaults to [0, size-1] for each
    /// input, so Size [256] gives Encode [0 255]. Decode defaults to the range array itself.
    /// </summary>
    private void ReadSampledEntries() {
        string source = definition.Dictionary["/Size"];
        source = resolver.gdh(source);
        size = PdfValueParser.goc(source);
        bitsPerSample = PdfValueParser.IntParseFast(definition.Dictionary["/BitsPerSample"]);
        if ((object)definition.Dictionary["/Order"] != null) order = PdfValueParser.IntParseFast(definition.Dictionary["/Order"]);
        if ((object)definition.Dictionary["/Encode"] != null) {
            source = definition.Dictionary["/Encode"];
            source = resolver.gdh(source);
            encode = PdfValueParser.gob(source);
        } else {
            encode = new double[size.Length * 2];
            for (int i = 0; i < size.Length; i++) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        if ((object)definition.Dictionary["/Decode"] != null) {
            source = definition.Dictionary["/Decode"];
            source = resolver.gdh(source);
            decode = PdfValueParser.gob(source);
        } else {
            decode = range;
        }
        // aoyy is only checked for content here; sampleData is filled by a fresh DecodeStream
        // call.
        if (definition.aoyy != null && definition.aoyy.Length != 0) {
            sampleData = StreamFilters.DecodeStream(definition, resolver);
            return;
        }
        throw new ContentParseException("PDFFunction: required stream in: " + definition.Dictionary.ToString());
    }
    private void ReadExponentialEntries() {
        // N is required; C0 and C1 keep their defaults when absent.
        exponent = PdfValueParser.FloatParse(definition.Dictionary["/N"]);
        if ((object)definition.Dictionary["/C0"] != null) {
            string source = definition.Dictionary["/C0"];
            source = resolver.gdh(source);
            c0 = PdfValueParser.gob(source);
        }
        if ((object)definition.Dictionary["/C1"] == null) {
            return;
        }
        string endSource = definition.Dictionary["/C1"];
        endSource = resolver.gdh(endSource);
        c1 = PdfValueParser.gob(endSource);
    }
    /// <summary>
    /// The Functions array may mix inline dictionaries and references. Leading
    /// "&lt;&lt;...&gt;&gt;" entries are parsed first, then the remaining references are resolved,
    /// and this order fixes each child's interval index. Bounds and Encode stay null when absent.
    /// </summary>
    private void ReadStitchingEntries() {
        string source = definition.Dictionary["/Functions"];
        source = resolver.gdh(source);
        source = PdfValueParser.gny(source);
        source = PdfValueParser.gnx(source);
        System.Collections.Generic.List<PdfFunction> functions = new System.Collections.Generic.List<PdfFunction>();
        // Each pass cuts the text at the first ">>", builds a child from the inner text, and
        // continues with what follows.
        while (PdfValueParser.StartsWith(source, "<<")) {
            int end = source.IndexOf(">>");
            string inner = source.Substring(2, end - 2).Trim();
            PdfFunction function = new PdfFunction(inner, resolver);
            functions.Add(function);
            source = source.Substring(end + 2).Trim();
        }
        object[] references = PdfValueParser.grx(source);
        // A single reference may point to an object holding the real list under /ObjectAsArray;
        // that list then replaces the single reference.
        if (references.Length == 1) {
            PdfDictionary3 referenced = resolver.getObjectFromID((int)references[0]);
            if (referenced.Dictionary.Contains((object)"/ObjectAsArray")) references = PdfValueParser.grx(referenced.Dictionary["/ObjectAsArray"]);
        }
        for (int n = 0; n < references.Length; n++) {
            PdfFunction function = new PdfFunction((int)references[n], resolver);
            functions.Add(function);
        }
        subFunctions = functions.ToArray();
        if ((object)definition.Dictionary["/Bounds"] != null) {
            string boundsSource = definition.Dictionary["/Bounds"];
            boundsSource = resolver.gdh(boundsSource);
            bounds = PdfValueParser.gob(boundsSource);
        }
        if ((object)definition.Dictionary["/Encode"] == null) {
            return;
        }
        string encodeSource = definition.Dictionary["/Encode"];
        encodeSource = resolver.gdh(encodeSource);
        encode = PdfValueParser.gob(encodeSource);
    }
    /// <summary>
    /// Without stream bytes the engine stays null, and EvaluatePostScript later throws.
    /// </summary>
    private void ReadPostScriptEntries() {
        byte[] stream = definition.aoyy;
        if (stream == null || definition.aoyy.Length == 0) {
            return;
        }
        // The engine receives this function's own domain and range together with the decoded
        // program text.
        string program = PdfValueParser.gox(StreamFilters.DecodeStream(definition, resolver));
        postScriptEngine = new CurveModel();
        postScriptEngine.SetDomains(domain);
        postScriptEngine.SetRanges(range);
        postScriptEngine.SetExpression(program);
    }
    /// <summary>
    /// Clamps t into domain[0]..domain[1], evaluates according to the function type, and returns
    /// three channel values. Output counts other than 1, 3 or 4 leave all three channels at 0.
    /// </summary>
    public virtual int[] ToRgb(double t) {
        int b = 0;
        int c = 0;
        int e = 0;
        if (t < domain[0]) t = domain[0];
        if (t > domain[1]) t = domain[1];
        switch (functionType) {
        case 0: {
            double[] values = DecodeSamples(t);
            uint[] levels = new uint[outputCount];
            for (int i = 0; i < outputCount; i++) {
                // Each output is divided by its decode maximum and scaled to 0..255; with Decode
                // [0 1], a value of 0.5 gives Round(127.5) = 128.
                levels[i] = (uint)System.Math.Round(values[i] / decode[i * 2 + 1] * 255d);
            }
            switch (outputCount) {
            case 1:
                b = (int)levels[0];
                c = (int)levels[0];
                e = (int)levels[0];
                break;
            case 3:
                b = (int)levels[0];
                c = (int)levels[1];
                e = (int)levels[2];
                break;
            case 4:
                // Converts CMYK to the three channels by multiplying the inverted black by each
                // inverted colour, divided by 255; levels [0 0 0 128] give v = 127 and 127 for
                // each channel.
                int v = 255 - (int)levels[3];
                b = v * (int)(255u - levels[0]) / 255;
                c = v * (int)(255u - levels[1]) / 255;
                e = v * (int)(255u - levels[2]) / 255;
                break;
            }
            break;
        }
        case 2: {
            double[] j = EvaluateExponential(t);
            // Each row holds an offset and a multiplier, 0 and 255 by default. A Range entry
            // changes the multiplier only when its max is not 1; Range [0 2] gives 255 / 2 =
            // 127.5, so an output of 2 maps to 255.
            float[,] scale = new float[j.Length, 2];
            int ib = 0;
            while (ib < j.Length) {
                scale[ib, 0] = 0f;
                scale[ib, 1] = 255f;
                ib++;
            }
            if (range != null) {
                for (int a = 0; a < range.Length / 2; a++) {
                    // A nonzero minimum becomes a negated offset that is added before the product,
                    // not subtracted from the value.
                    if (!(range[a * 2] == 0d)) {
                        scale[a, 0] = -(float)range[a * 2];
                    }
                    if (!(range[a * 2 + 1] == 1d)) {
                        scale[a, 1] = (float)(255d / (range[a * 2 + 1] - range[a * 2]));
                    }
                }
            }
            // Two components fill the first two channels and set the third to 0. Only the
            // three-component case clamps to 0..255; more than four components throws.
            switch (j.Length) {
            case 1:
                int gray = (int)System.Math.Round(scale[0, 0] + j[0] * scale[0, 1], 0);
                e = gray;
                c = gray;
                b = gray;
                break;
            case 2:
                b = (int)System.Math.Round(scale[0, 0] + j[0] * scale[0, 1], 0);
                c = (int)System.Math.Round(scale[1, 0] + j[1] * scale[1, 1], 0);
                e = 0;
                break;
            case 3:
                b = (int)System.Math.Round(scale[0, 0] + j[0] * scale[0, 1], 0);
                c = (int)System.Math.Round(scale[1, 0] + j[1] * scale[1, 1], 0);
                e = (int)System.Math.Round(scale[2, 0] + j[2] * scale[2, 1], 0);
                b = System.Math.Min(System.Math.Max(b, 0), 255);
                c = System.Math.Min(System.Math.Max(c, 0), 255);
                e = System.Math.Min(System.Math.Max(e, 0), 255);
                break;
            case 4:
                int cyan = (int)System.Math.Round(scale[0, 0] + j[0] * scale[0, 1], 0);
                int magenta = (int)System.Math.Round(scale[1, 0] + j[1] * scale[1, 1], 0);
                int yellow = (int)System.Math.Round(scale[2, 0] + j[2] * scale[2, 1], 0);
                int black = (int)System.Math.Round(scale[3, 0] + j[3] * scale[3, 1], 0);
                int v = 255 - black;
                b = v * (255 - cyan) / 255;
                c = v * (255 - magenta) / 255;
                e = v * (255 - yellow) / 255;
                break;
            default:
                throw new System.Exception("more parameters in function type 2");
            }
            break;
        }
        // Finds the sub-function whose interval holds t. A value equal to a bound goes to the
        // upper interval. For example, with domain [0 1], bounds [0.3 0.6] and t = 0.45, i = 0
        // matches, giving index 1 and sub-domain [0.3, 0.6].
        case 3: {
            int setpixel = 0;
            double[] cat = new double[]{
                domain[0],
                bounds.Length != 0 ? bounds[0] : domain[1]
            };
            for (int i = 0; i < bounds.Length; i++) {
                if (t >= bounds[i]) {
                    // The bound matches when t is below the next bound or this is the last bound.
                    // If no bound matches, index 0 keeps the sub-domain [domain[0], first bound].
                    if (!(i + 1 >= bounds.Length || !(t < bounds[i + 1])) || i == bounds.Length - 1) {
                        setpixel = i + 1;
                        cat[0] = bounds[i];
                        cat[1] = ((setpixel < bounds.Length) ? bounds[setpixel] : domain[1]);
                        break;
                    }
                }
            }
            double[] ci = new double[]{
                encode[2 * setpixel],
                encode[2 * setpixel + 1]
            };
            // t is mapped through the child's Encode pair; with encode [1 0] the example above
            // gives (0.45 - 0.3) * (0 - 1) / 0.3 + 1 = 0.5, which the child then converts.
            t = Interpolate(t, cat[0], cat[1], ci[0], ci[1]);
            return subFunctions[setpixel].ToRgb(t);
        }
        // Requires Domain and Range entries and stream bytes, otherwise the result stays black. A
        // new engine is built from the raw dictionary strings on each call, so postScriptEngine is
        // not used here.
        case 4: {
            if (!(definition.Dictionary.Contains((object)"/Domain") && definition.Dictionary.Contains((object)"/Range")) || definition.aoyy == null) {
                break;
            }
            string domainSource = definition.Dictionary["/Domain"];
            string rangeSource = definition.Dictionary["/Range"];
            string w = PdfValueParser.gox(StreamFilters.DecodeStream(definition, resolver));
            CurveModel pSEngine = new CurveModel();
            pSEngine.SetDomains(domainSource);
            pSEngine.SetRanges(rangeSource);
            pSEngine.SetExpression(w);
            double[] end = pSEngine.Evaluate(new double[]{
                t
            });
            int[] pointerarray = new int[end.Length];
            for (int ib = 0; ib < end.Length; ib++) {
                // Outputs are scaled by 255 and truncated toward zero, not rounded.
                pointerarray[ib] = (int)(end[ib] * 255d);
            }
            switch (outputCount) {
            case 1:
                b = pointerarray[0];
                c = pointerarray[0];
                e = pointerarray[0];
                break;
            case 3:
                b = pointerarray[0];
                c = pointerarray[1];
                e = pointerarray[2];
                break;
            case 4:
                int cc = 255 - pointerarray[3];
                b = cc * (255 - pointerarray[0]) / 255;
                c = cc * (255 - pointerarray[1]) / 255;
                e = cc * (255 - pointerarray[2]) / 255;
                break;
            }
            break;
        }
        }
        // The same three-element array is returned for every path except stitching, which returns
        // the child's array.
        return new int[]{
            b,
            c,
            e
        };
    }
    /// <summary>
    /// Multi-input form of ToRgb. It clamps the caller's array in place and throws when the
    /// argument count differs from the number of domain pairs. Types 2 and 3 accept only one
    /// argument.
    /// </summary>
    public virtual int[] ToRgb(double[] t) {
        int r = 0;
        int g = 0;
        int b = 0;
        int numberOfArgs = domain.Length / 2;
        if (!(numberOfArgs == t.Length)) throw new ContentParseException("PDFFunction: incorrect number of arguments");
        for (int j = 0; j < numberOfArgs; j++) {
            if (t[j] < domain[j * 2]) t[j] = domain[j * 2];
            if (t[j] > domain[j * 2 + 1]) t[j] = domain[j * 2 + 1];
        }
        switch (functionType) {
        case 0: {
            double[] values = DecodeSamplesMulti(t);
            uint[] levels = new uint[outputCount];
            for (int h = 0; h < outputCount; h++) {
                // Outputs are multiplied by 255 directly, without dividing by the decode maximum
                // as the single-input overload does.
                levels[h] = (uint)System.Math.Round(values[h] * 255d);
            }
            switch (outputCount) {
            case 1:
                r = (int)levels[0];
                g = (int)levels[0];
                b = (int)levels[0];
                break;
            case 3:
                r = (int)levels[0];
                g = (int)levels[1];
                b = (int)levels[2];
                break;
            case 4:
                int inverseBlack = 255 - (int)levels[3];
                r = inverseBlack * (int)(255u - levels[0]) / 255;
                g = inverseBlack * (int)(255u - levels[1]) / 255;
                b = inverseBlack * (int)(255u - levels[2]) / 255;
                break;
            }
            break;
        }
        case 2: {
            if (t.Length > 1) throw new System.Exception("PDFFunction: for function type 2 must have one input value");
            double[] k = EvaluateExponential(t[0]);
            float[,] right = new float[k.Length, 2];
            int i = 0;
            while (i < k.Length) {
                right[i, 0] = 0f;
                right[i, 1] = 255f;
                i++;
            }
            if (range != null) {
                for (int x = 0; x < range.Length / 2; x++) {
                    if (!(range[x * 2] == 0d)) {
                        right[x, 0] = -(float)range[x * 2];
                    }
                    if (!(range[x * 2 + 1] == 1d)) {
                        right[x, 1] = (float)(255d / (range[x * 2 + 1] - range[x * 2]));
                    }
                }
            }
            switch (k.Length) {
            case 1:
                int gray = (int)System.Math.Round(right[0, 0] + k[0] * right[0, 1], 0);
                b = gray;
                g = gray;
                r = gray;
                break;
            case 2:
                r = (int)System.Math.Round(right[0, 0] + k[0] * right[0, 1], 0);
                g = (int)System.Math.Round(right[1, 0] + k[1] * right[1, 1], 0);
                b = 0;
                break;
            case 3:
                r = (int)System.Math.Round(right[0, 0] + k[0] * right[0, 1], 0);
                g = (int)System.Math.Round(right[1, 0] + k[1] * right[1, 1], 0);
                b = (int)System.Math.Round(right[2, 0] + k[2] * right[2, 1], 0);
                break;
            case 4:
                int cyan = (int)System.Math.Round(right[0, 0] + k[0] * right[0, 1], 0);
                int magenta = (int)System.Math.Round(right[1, 0] + k[1] * right[1, 1], 0);
                int yellow = (int)System.Math.Round(right[2, 0] + k[2] * right[2, 1], 0);
                int index = (int)System.Math.Round(right[3, 0] + k[3] * right[3, 1], 0);
                int inverseBlack = 255 - index;
                r = inverseBlack * (255 - cyan) / 255;
                g = inverseBlack * (255 - magenta) / 255;
                b = inverseBlack * (255 - yellow) / 255;
                break;
            default:
                throw new System.Exception("more parameters in function type 2");
            }
            break;
        }
        case 3: {
            if (t.Length > 1) throw new System.Exception("PDFFunction: for function type 3 must have one input value");
            int first = 0;
            double[] did = new double[]{
                domain[0],
                bounds.Length != 0 ? bounds[0] : domain[1]
            };
            for (int h = 0; h < bounds.Length; h++) {
                if (t[0] >= bounds[h]) {
                    if (!(h + 1 >= bounds.Length || !(t[0] < bounds[h + 1])) || h == bounds.Length - 1) {
                        first = h + 1;
                        did[0] = bounds[h];
                        did[1] = ((first < bounds.Length) ? bounds[first] : domain[1]);
                        break;
                    }
                }
            }
            double[] dad = new double[]{
                encode[2 * first],
                encode[2 * first + 1]
            };
            // The mapped value overwrites t[0], and the same array is passed on, so the child
            // clamps it to its own domain.
            t[0] = Interpolate(t[0], did[0], did[1], dad[0], dad[1]);
            return subFunctions[first].ToRgb(t);
        }
        case 4: {
            // Uses the engine built at load time; outputs are clipped to Range, then scaled by 255
            // and truncated by the int casts.
            double[] ev = EvaluatePostScript(t);
            for (int idx = 0; idx < ev.Length; idx++) ev[idx] *= 255d;
            switch (outputCount) {
            case 1:
                r = (int)ev[0];
                g = (int)ev[0];
                b = (int)ev[0];
                break;
            case 3:
                r = (int)ev[0];
                g = (int)ev[1];
                b = (int)ev[2];
                break;
            case 4:
                int inverseBlack = 255 - (int)ev[3];
                r = inverseBlack * (255 - (int)ev[0]) / 255;
                g = inverseBlack * (255 - (int)ev[1]) / 255;
                b = inverseBlack * (255 - (int)ev[2]) / 255;
                break;
            }
            break;
        }
        }
        return new int[]{
            r,
            g,
            b
        };
    }
    /// <summary>
    /// Returns raw output values, not colours, for functions with one input; more than one domain
    /// pair throws. Unknown types return [0].
    /// </summary>
    public double[] Evaluate(double t) {
        if (domain.Length > 2) throw new System.Exception("Need more input parameters");
        if (t < domain[0]) t = domain[0];
        if (t > domain[1]) t = domain[1];
        switch (functionType) {
        case 0:
            return DecodeSamples(t);
        case 2:
            return EvaluateExponential(t);
        case 3:
            return EvaluateStitching(t);
        case 4:
            return EvaluatePostScript(new double[]{
                t
            });
        default:
            return new double[1];
        }
    }
    /// <summary>
    /// Clamps the caller's array in place, then dispatches by type. Stitching children are
    /// evaluated through this method.
    /// </summary>
    public double[] EvaluateVector(double[] a) {
        int count = domain.Length / 2;
        if (count != a.Length) throw new ContentParseException("PDFFunction: incorrect number of arguments");
        for (int i = 0; i < count; i++) {
            if (a[i] < domain[i * 2]) a[i] = domain[i * 2];
            if (a[i] > domain[i * 2 + 1]) a[i] = domain[i * 2 + 1];
        }
        switch (functionType) {
        case 0:
            return DecodeSamplesMulti(a);
        case 2:
            if (a.Length > 1) throw new System.Exception("PDFFunction: for function type 2 must have one input value");
            return EvaluateExponential(a[0]);
        case 3:
            if (a.Length > 1) throw new System.Exception("PDFFunction: for function type 3 must have one input value");
            return EvaluateStitching(a[0]);
        case 4:
            return EvaluatePostScript(a);
        default:
            return new double[1];
        }
    }
    /// <summary>
    /// Linear interpolation for one-input sampled functions. t maps through Encode to a grid
    /// position p, and the samples at floor(p) and floor(p) + 1 are read and blended. For example,
    /// with Size [256], 8 bits, 3 outputs and t = 0.5: p = 127.5, the low offset is 127 * 24 = 3048
    /// bits (byte 381), and the high offset is 3072 bits (byte 384).
    /// </summary>
    internal double[] DecodeSamples(double t) {
        int inputCount = domain.Length / 2;
        int outputs = range.Length / 2;
        if (inputCount != 1) throw new ContentParseException("PDFFunction: incorrect number of arguments");
        if (size == null || size.Length < inputCount) throw new ContentParseException("PDFFunction: incorrect Size array");
        if (t < domain[0]) t = domain[0];
        if (t > domain[1]) t = domain[1];
        // A missing or wrongly sized Encode is rebuilt as [0, size-1] and kept in the field for
        // later calls.
        if (encode == null || !(encode.Length == 2 * inputCount)) {
            encode = new double[2 * inputCount];
            for (int i = 0; i < inputCount; i++) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        double position = Interpolate(t, domain[0], domain[1], encode[0], encode[1]);
        if (position < 0d) position = 0d;
        if (position > size[0] - 1) position = size[0] - 1;
        long lowOffset;
        long highOffset;
        try {
            // The offset arithmetic is checked, so a huge position or bit depth raises
            // ContentParseException instead of wrapping.
            checked {
                long sampleBits = (long)bitsPerSample * outputs;
                lowOffset = (int)position * sampleBits;
                highOffset = lowOffset + sampleBits;
            }
        } catch (System.OverflowException) {
            throw new ContentParseException("PDFFunction: sample offset out of range");
        }
        // Byte indices are capped at the data length, so a position past the end reaches the
        // fallback branches or RequireSampleBytes instead of an index exception.
        int lowByte = (int)System.Math.Min(lowOffset / 8, sampleData.Length);
        int lowBit = (int)(lowOffset % 8);
        int highByte = (int)System.Math.Min(highOffset / 8, sampleData.Length);
        int highBit = (int)(highOffset % 8);
        uint[] low = new uint[outputs];
        uint[] high = new uint[outputs];
        byte f;
        for (int pos = 0; pos < outputs; pos++) {
            switch (bitsPerSample) {
            // One-bit samples are read from the most significant bit first, and the cursor moves
            // to the next byte after bit 7.
            case 1:
                RequireSampleBytes(lowByte, 1);
                f = sampleData[lowByte];
                f >>= 7 - lowBit;
                lowBit++;
                if (lowBit == 8) {
                    lowByte++;
                    lowBit = 0;
                }
                low[pos] = f & 1u;
                if (!(highByte < sampleData.Length)) high[pos] = 2u * low[pos]; else {
                    f = sampleData[highByte];
                    f >>= 7 - highBit;
                    highBit++;
                    if (highBit == 8) {
                        highByte++;
                        highBit = 0;
                    }
                    high[pos] = f & 1u;
                }
                break;
            case 2:
            case 4:
                break;
            case 8:
                // If the low index lies past the data, the last stored sample for this output is
                // used; a missing high sample repeats the low one.
                if (!(lowByte < sampleData.Length)) {
                    RequireSampleBytes(sampleData.Length - outputs + pos, 1);
                    low[pos] = sampleData[sampleData.Length - outputs + pos];
                } else {
                    RequireSampleBytes(lowByte, 1);
                    low[pos] = sampleData[lowByte];
                }
                lowByte++;
                if (!(highByte < sampleData.Length)) high[pos] = low[pos]; else high[pos] = sampleData[highByte];
                highByte++;
                break;
            // Multi-byte samples are assembled big-endian, so bytes 0x01 0x02 give 258.
            case 16:
                RequireSampleBytes(lowByte, 2);
                low[pos] = (uint)(sampleData[lowByte] << 8 | sampleData[lowByte + 1]);
                lowByte += 2;
                if (!(highByte + 1 < sampleData.Length)) high[pos] = 2u * low[pos]; else high[pos] = (uint)(sampleData[highByte] << 8 | sampleData[highByte + 1]);
                highByte += 2;
                break;
            case 24:
                RequireSampleBytes(lowByte, 3);
                low[pos] = (uint)(sampleData[lowByte] << 8 | sampleData[lowByte + 1]);
                low[pos] <<= 8;
                lowByte += 2;
                low[pos] |= sampleData[lowByte];
                lowByte++;
                if (!(highByte + 2 < sampleData.Length)) high[pos] = 2u * low[pos]; else {
                    high[pos] = (uint)(sampleData[highByte] << 8 | sampleData[highByte + 1]);
                    high[pos] <<= 8;
                    highByte += 2;
                    high[pos] |= sampleData[highByte];
                    highByte++;
                }
                break;
            case 32:
                RequireSampleBytes(lowByte, 4);
                low[pos] = (uint)(sampleData[lowByte] << 24 | sampleData[lowByte + 1] << 16 | sampleData[lowByte + 2] << 8 | sampleData[lowByte + 3]);
                lowByte += 4;
                if (!(highByte + 3 < sampleData.Length)) high[pos] = 2u * low[pos]; else high[pos] = (uint)(sampleData[highByte] << 24 | sampleData[highByte + 1] << 16 | sampleData[highByte + 2] << 8 | sampleData[highByte + 3]);
                highByte += 4;
                break;
            }
        }
        // A Decode of the wrong length is rebuilt from Range and stored in the field.
        if (decode == null || !(decode.Length == 2 * outputs)) {
            decode = new double[2 * outputs];
            for (int i = 0; i < outputs; i++) {
                decode[i * 2] = range[i * 2];
                decode[i * 2 + 1] = range[i * 2 + 1];
            }
        }
        double[] result = new double[outputs];
        // With a step of 1, lowerPosition is the integer part of the position, so the blend weight
        // is its fractional part (0.5 in the example above).
        double step = 1d;
        double lowerPosition = (int)(position / step) * step;
        // Largest raw sample value: 2^8 - 1 = 255 for 8 bits. It maps onto the decode pair, after
        // which the result is clamped to Range.
        double maxValue = System.Math.Pow(2d, bitsPerSample) - 1;
        for (int h = 0; h < outputs; h++) {
            result[h] = Interpolate(position, lowerPosition, lowerPosition + step, low[h], high[h]);
            result[h] = Interpolate(result[h], 0d, maxValue, decode[h * 2], decode[h * 2 + 1]);
            if (result[h] < range[h * 2]) result[h] = range[h * 2];
            if (result[h] > range[h * 2 + 1]) result[h] = range[h * 2 + 1];
        }
        return result;
    }
    /// <summary>
    /// Multi-input sampled lookup. Each position is truncated to the lower grid point, and no
    /// interpolation is done. The first input varies fastest in the data. The caller's array is
    /// clamped in place.
    /// </summary>
    internal double[] DecodeSamplesMulti(double[] t) {
        int inputCount = domain.Length / 2;
        int outputs = range.Length / 2;
        if (inputCount != t.Length) throw new ContentParseException("PDFFunction: incorrect number of arguments");
        if (size == null || size.Length < inputCount) throw new ContentParseException("PDFFunction: incorrect Size array");
        for (int idx = 0; idx < inputCount; idx++) {
            if (t[idx] < domain[idx * 2]) t[idx] = domain[idx * 2];
            if (t[idx] > domain[idx * 2 + 1]) t[idx] = domain[idx * 2 + 1];
        }
        if (encode == null || !(encode.Length == 2 * inputCount)) {
            encode = new double[2 * inputCount];
            for (int i = 0; i < inputCount; i++) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        double[] positions = new double[inputCount];
        for (int input = 0; input < inputCount; input++) {
            positions[input] = Interpolate(t[input], domain[input * 2], domain[input * 2 + 1], encode[input * 2], encode[input * 2 + 1]);
            if (positions[input] < 0d) positions[input] = 0d;
            if (positions[input] > size[input] - 1) positions[input] = size[input] - 1;
        }
        long bitOffset;
        try {
            checked {
                long sampleBits = (long)bitsPerSample * outputs;
                bitOffset = (int)positions[0] * sampleBits;
                // Each later dimension adds its index times the product of the earlier sizes times
                // the bits per sample. For Size [4 3], 8 bits, one output and positions [2 1]: 2 *
                // 8 + 32 * 1 = 48 bits, which is byte 6.
                for (int dimension = inputCount - 1; dimension > 0; dimension--) {
                    long stride = size[0] * sampleBits;
                    for (int lower = 1; lower < dimension; lower++) {
                        stride *= size[lower];
                    }
                    bitOffset += stride * (int)positions[dimension];
                }
            }
        } catch (System.OverflowException) {
            throw new ContentParseException("PDFFunction: sample offset out of range");
        }
        int byteIndex = (int)System.Math.Min(bitOffset / 8, sampleData.Length);
        int bitIndex = (int)(bitOffset % 8);
        uint[] samples = new uint[outputs];
        byte bur;
        for (int bor = 0; bor < outputs; bor++) {
            switch (bitsPerSample) {
            case 1:
                RequireSampleBytes(byteIndex, 1);
                bur = sampleData[byteIndex];
                bur >>= 7 - bitIndex;
                bitIndex++;
                if (bitIndex == 8) {
                    byteIndex++;
                    bitIndex = 0;
                }
                samples[bor] = bur & 1u;
                break;
            case 2:
            case 4:
                break;
            case 16:
                RequireSampleBytes(byteIndex, 2);
                samples[bor] = (uint)(sampleData[byteIndex] << 8 | sampleData[byteIndex + 1]);
                byteIndex += 2;
                break;
            case 24:
                RequireSampleBytes(byteIndex, 3);
                samples[bor] = (uint)(sampleData[byteIndex] << 8 | sampleData[byteIndex + 1]);
                samples[bor] <<= 8;
                byteIndex += 2;
                samples[bor] |= sampleData[byteIndex];
                byteIndex++;
                break;
            case 32:
                RequireSampleBytes(byteIndex, 4);
                samples[bor] = (uint)(sampleData[byteIndex] << 24 | sampleData[byteIndex + 1] << 16 | sampleData[byteIndex + 2] << 8 | sampleData[byteIndex + 3]);
                byteIndex += 4;
                break;
            case 8:
                RequireSampleBytes(byteIndex, 1);
                samples[bor] = sampleData[byteIndex];
                byteIndex++;
                break;
            }
        }
        if (decode == null || !(decode.Length == 2 * outputs)) {
            decode = new double[2 * outputs];
            for (int i = 0; i < outputs; i++) {
                decode[i * 2] = range[i * 2];
                decode[i * 2 + 1] = range[i * 2 + 1];
            }
        }
        double[] result = new double[outputs];
        double maxValue = System.Math.Pow(2d, bitsPerSample) - 1;
        for (int gip = 0; gip < outputs; gip++) {
            // Each raw sample maps from 0..2^bits-1 onto its decode pair and is then clamped to
            // Range.
            result[gip] = Interpolate(samples[gip], 0d, maxValue, decode[gip * 2], decode[gip * 2 + 1]);
            if (result[gip] < range[gip * 2]) result[gip] = range[gip * 2];
            if (result[gip] > range[gip * 2 + 1]) result[gip] = range[gip * 2 + 1];
        }
        return result;
    }
    /// <summary>
    /// Computes C0 + t^N (C1 - C0) for each component; C0 [0], C1 [1], N 2 and t 0.5 give 0.25. C0
    /// and C1 of different lengths throw, and the result is clipped to Range.
    /// </summary>
    internal double[] EvaluateExponential(double t) {
        double factor = System.Math.Pow(t, exponent);
        double[] a;
        if (StartValues == null) {
            a = new double[]{
                factor
            };
        } else {
            if (!(StartValues.Length == EndValues.Length)) throw new System.Exception("Function type 2: parameters C0 and C1 have different length");
            a = new double[StartValues.Length];
            for (int i = 0; i < StartValues.Length; i++) {
                a[i] = StartValues[i] + factor * (EndValues[i] - StartValues[i]);
            }
        }
        return ClipToRange(a);
    }
    /// <summary>
    /// Uses the same interval search as the stitching branch of ToRgb, but returns the child's
    /// values from EvaluateVector, clipped to this function's Range.
    /// </summary>
    internal double[] EvaluateStitching(double t) {
        int index = 0;
        double[] subDomain = new double[]{
            domain[0],
            bounds.Length != 0 ? bounds[0] : domain[1]
        };
        for (int i = 0; i < bounds.Length; i++) {
            if (t >= bounds[i]) {
                if (!(i + 1 >= bounds.Length || !(t < bounds[i + 1])) || i == bounds.Length - 1) {
                    index = i + 1;
                    subDomain[0] = bounds[i];
                    subDomain[1] = ((index < bounds.Length) ? bounds[index] : domain[1]);
                    break;
                }
            }
        }
        double[] subEncode = new double[]{
            encode[2 * index],
            encode[2 * index + 1]
        };
        t = Interpolate(t, subDomain[0], subDomain[1], subEncode[0], subEncode[1]);
        double[] arr = subFunctions[index].EvaluateVector(new double[]{
            t
        });
        return ClipToRange(arr);
    }
    /// <summary>
    /// Throws when no program was loaded, or when the program returns a different number of values
    /// than Range has pairs.
    /// </summary>
    internal double[] EvaluatePostScript(double[] t) {
        if (postScriptEngine == null) throw new ContentParseException("PDFFunction: Postscript Interpretator == null");
        double[] values = postScriptEngine.Evaluate(t);
        int outputs = range.Length / 2;
        if (outputs != values.Length) throw new ContentParseException("PDFFunction: incorrect number of output values");
        return ClipToRange(values);
    }
    /// <summary>
    /// Clamps in place and returns the same array. With no Range, or fewer than two entries, the
    /// values pass through unchanged; a count mismatch throws.
    /// </summary>
    private double[] ClipToRange(double[] a) {
        if (range != null && range.Length > 1) {
            int count = range.Length / 2;
            if (!(count == a.Length)) throw new ContentParseException("PDFFunction: incorrect number of output values");
            for (int j = 0; j < count; j++) {
                if (a[j] < range[j * 2]) a[j] = range[j * 2];
                if (a[j] > range[j * 2 + 1]) a[j] = range[j * 2 + 1];
            }
        }
        return a;
    }
    /// <summary>
    /// Throws unless the bytes byteIndex through byteIndex + count - 1 all lie inside sampleData.
    /// </summary>
    private void RequireSampleBytes(long byteIndex, int count) {
        if (byteIndex < 0 || byteIndex + count > sampleData.Length) throw new ContentParseException("PDFFunction: sample data out of range");
    }
    /// <summary>
    /// Maps x linearly from [xMin, xMax] onto [yMin, yMax] without clamping; x = 0.25 from [0, 1]
    /// onto [0, 255] gives 63.75.
    /// </summary>
    private double Interpolate(double x, double xMin, double xMax, double yMin, double yMax) {
        return (x - xMin) * (yMax - yMin) / (xMax - xMin) + yMin;
    }
}
