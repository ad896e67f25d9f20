/*
 * Builds wrapped symbol objects either from parsed values or from settings objects. Settings are
 * converted to image settings before building, and any failure is rethrown as a library exception
 * whose message is looked up in StringTable. Two source classes each produce an object, one from a
 * name paired with a source and one from a stored integer index.
 */
#pragma warning disable 0628, 0114, 0108
using System;

internal class ExceptionTypes {
    private class CodedException : aae {
        /// <summary>
        /// Both base constructor arguments are derived from the same code, so a single integer
        /// determines the exception's content.
        /// </summary>
        internal CodedException(int code) : base(aae.zrz(code), aae.lmd(code)) {
        }
    }
}

internal class WrappedHandle : akn {
    public WrappedHandle(ValueParser value) : base((ys)(object)blo.tht(value)) {
    }
    public WrappedHandle(bmf settings) : base(BuildSymbol(settings)) {
    }
    public WrappedHandle(atx settings) : base(BuildSymbol(settings)) {
    }
    static ys BuildSymbol(bmf settings) {
        ys result = default(ys);
        try {
            alb builder = new alb(blr.tia(settings));
            ValueParser preset = null;
            // A preset is fetched only when zmb equals 3. Otherwise preset stays null, and the
            // image-settings branch below runs instead.
            if (settings.zmb == 3) {
                preset = settings.__nd3bff2f46df9d97c71c9e1e2(anf.ocz);
            }
            if (preset != null) {
                ValueParser parsed = (ValueParser)(object)blo.tht(preset);
                result = (ys)(object)new akn(parsed.lio(), new alc(builder), settings.zmc).lib();
            } else {
                ami imageSettings = bmc.tjr(settings.__n8422fac9aaf38f0d72410eea());
                result = (ys)(object)new akn(imageSettings, new alc(builder), settings.zmc).lib();
            }
        } catch (System.Exception ex) {
            // Any failure while building is turned into bih, and the caught exception is passed
            // along as a second argument.
            throw new bih(StringTable.vvo(174421), ex);
        }
        return result;
    }

    static ys BuildSymbol(atx settings) {
        ys result = default(ys);
        try {
            ami imageSettings = bmc.tjr(settings);
            result = (ys)(object)new akn(imageSettings).lib();
        } catch (System.Exception ex) {
            // Unlike the bmf overload, this one appends the caught exception to the message text
            // rather than passing it as a separate argument.
            throw new bio(StringTable.vvo(174462) + ex);
        }
        return result;
    }
}

internal class HandleAdapter : amh {
    public HandleAdapter(ValueParser value) : base((ValueParser)(object)blo.tht(value)) {
    }
    public HandleAdapter(atx settings) : base(BuildSymbol(settings)) {
    }
    static ValueParser BuildSymbol(atx settings) {
        ValueParser result = default(ValueParser);
        try {
            ami imageSettings = bmc.tjr(settings);
            result = (ValueParser)(object)new amh(imageSettings).lib();
        } catch (System.Exception ex) {
            throw new bih(StringTable.vvo(174482) + ex.ToString());
        }
        return result;
    }
}

internal partial class NamedSource : yg {
    internal NamedSource(yg source) {
        tjy = ajd.nix(source);
    }
    public NamedSource(string name, yg source) {
        // The name is stored inside an ItemRef, and SourceName reads it back through tjy.ygh.xyt.
        tjy = new ajd(new ItemRef(name), (yv)new zv(source));
    }
    public NamedSource(string name, yh source) {
        tjy = new ajd(new ItemRef(name), (yv)new zv(source));
    }
    public string SourceName {
        get {
            return tjy.ygh.xyt;
        }
    }
    public override yl __n5af0acca57065538ce20fc86() {
        return tjy.lib();
    }
}

internal partial class IndexedSource : yg {
    public IndexedSource(int index) {
        tlv = index;
    }
    /// <summary>
    /// Each call creates a new alj from the stored index instead of reusing an earlier one.
    /// </summary>
    public override yl __n5af0acca57065538ce20fc86() {
        return new alj(tlv);
    }
}
