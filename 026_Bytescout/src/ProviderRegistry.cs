/// <summary>
/// Hands out shared character-table instances through named static properties, all typed as
/// CharTableBase. Ten tables are built once by static field initializers and never replaced. Each
/// getter returns one of them, so several properties can alias the same object, and any state held
/// inside a table is seen by every caller.
/// </summary>
internal static class ProviderRegistry {
    /// <summary>
    /// TextPrimary, TextSecondary, TextFallback and TextBackup all return the same CharacterTable
    /// instance, so switching between them changes nothing.
    /// </summary>
    internal static CharTableBase TextPrimary {
        get {
            return characterTable;
        }
    }
    internal static CharTableBase TextSecondary {
        get {
            return characterTable;
        }
    }
    internal static CharTableBase TextFallback {
        get {
            return characterTable;
        }
    }
    internal static CharTableBase TextBackup {
        get {
            return characterTable;
        }
    }
    internal static CharTableBase Flag {
        get {
            return charCodeMap;
        }
    }
    internal static CharTableBase List {
        get {
            return charTypeTable;
        }
    }
    /// <summary>
    /// Number returns the flag lookup, and Date returns the code table.
    /// </summary>
    internal static CharTableBase Number {
        get {
            return charFlagLookup;
        }
    }
    internal static CharTableBase Date {
        get {
            return charCodeTable;
        }
    }
    internal static CharTableBase Byte {
        get {
            return charWidthTable;
        }
    }
    internal static CharTableBase Path {
        get {
            return charCodeMap2;
        }
    }
    internal static CharTableBase Stream {
        get {
            return charValueTable;
        }
    }
    internal static CharTableBase Map {
        get {
            return charValueTable2;
        }
    }
    internal static CharTableBase Toggle {
        get {
            return charCodeMap3;
        }
    }
    /// <summary>
    /// The readonly references are assigned once, so each property always yields the same instance.
    /// </summary>
    private static readonly CharTableBase characterTable = new CharacterTable();
    private static readonly CharTableBase charCodeMap = new CharCodeMap();
    private static readonly CharTableBase charTypeTable = new CharTypeTable();
    private static readonly CharTableBase charCodeTable = new CharCodeTable();
    private static readonly CharTableBase charFlagLookup = new CharFlagLookup();
    private static readonly CharTableBase charCodeMap2 = new CharCodeMap2();
    private static readonly CharTableBase charValueTable = new CharValueTable();
    private static readonly CharTableBase charCodeMap3 = new CharCodeMap3();
    private static readonly CharTableBase charValueTable2 = new CharValueTable2();
    private static readonly CharTableBase charWidthTable = new CharWidthTable();
}
