/// <summary>
/// Holds a single boolean flag, true by default, which the shown constructors never read from or
/// write to the container bytes.
/// </summary>
internal class ShowFlagRecord : RecordBase {
    private bool g_sizeable = true;

    internal ShowFlagRecord() {
    }

    internal ShowFlagRecord(byte[] container)
            : this(container, 0) {
    }

    internal ShowFlagRecord(byte[] container, uint start)
            : base(container, start) {
    }

    public bool IsEnabled {
        get {
            return this.g_sizeable;
        }

        set {
            this.g_sizeable = value;
        }
    }
}
