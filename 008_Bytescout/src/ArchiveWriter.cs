internal partial class ArchiveWriter : System.IDisposable, IArchiveWriter {
    /// <summary>
    /// Each Send overload keeps the same order: CheckRuntime runs first, then
    /// RuntimeGuard.isLicensed is read, and only when both pass is the text handed to the entry at
    /// index in Group.Entries.
    /// </summary>
    public void Send(string text, int index) {
        CheckRuntime();
        if (!RuntimeGuard.isLicensed) {
            // When the flag is false, a general Exception is thrown here, so nothing is written to
            // any entry.
            throw new System.Exception("static method is available in Professional Edition only.");
        }

        // This method does not check index before using it on Entries.
        Group.Entries[index].Write(text);
    }

    public void Send(string text, int index, string first) {
        CheckRuntime();
        if (!RuntimeGuard.isLicensed) {
            throw new System.Exception("static method is available in Professional Edition only.");
        }

        // The extra string goes unchanged to the matching Write overload.
        Group.Entries[index].Write(text, first);
    }

    public void Send(string text, int index, string first, string second) {
        CheckRuntime();
        if (!RuntimeGuard.isLicensed) {
            throw new System.Exception("static method is available in Professional Edition only.");
        }

        Group.Entries[index].Write(text, first, second);
    }

    public void Send(string text, int index, string first, string second, System.Text.Encoding encoding) {
        CheckRuntime();
        if (!RuntimeGuard.isLicensed) {
            throw new System.Exception("static method is available in Professional Edition only.");
        }

        // The encoding is passed through as given; this method applies no default.
        Group.Entries[index].Write(text, first, second, encoding);
    }

    public void Send(string text, int index, string first, string second, System.Text.Encoding encoding, bool option) {
        CheckRuntime();
        if (!RuntimeGuard.isLicensed) {
            throw new System.Exception("static method is available in Professional Edition only.");
        }

        // option reaches Write as given, and the entry's Write decides its effect.
        Group.Entries[index].Write(text, first, second, encoding, option);
    }
}
