/// <summary>
/// Holds an error code with its format arguments and turns the code into a message: GetMessage asks
/// GetErrorText for the code's template and formats it with FormatArgs under the current culture.
/// WriteError prints that message to the console, ThrowError prints it and then throws it as
/// System.Exception, and Check decides from the attempt and hit counters whether to print it.
/// Callers set the attempt count, only Check advances the hit count within this class, and Reset
/// clears the hits and the code. Every member except the constructor is virtual, so a subclass can
/// supply other texts or another output.
/// </summary>
internal class ErrorMessage
{
    /// <summary>
    /// Selects the template in GetErrorText; each value from 0 to 97 has its own case, and Reset
    /// sets it back to 0.
    /// </summary>
    internal int ErrorCode;
    /// <summary>
    /// Arguments for string.Format. They must be non-null when a template is found, since
    /// string.Format throws ArgumentNullException on a null array, and they must cover the highest
    /// placeholder the template uses. GetMessage overwrites them when the code has no text.
    /// </summary>
    internal object[] FormatArgs;
    /// <summary>
    /// Backing value of Attempts; Check compares it with the limit or with 3, and Reset leaves it
    /// unchanged.
    /// </summary>
    internal int Attempts2;
    /// <summary>
    /// Backing value of Hits; in this class it rises only in the negative-limit branch of Check and
    /// returns to 0 in Reset.
    /// </summary>
    internal int Hits2;
    public ErrorMessage()
    {
    }
    /// <summary>
    /// Settable by callers; Check reads this count but never changes it.
    /// </summary>
    public int Attempts
    {
        get
        {
            return this.Attempts2;
        }
        set
        {
            this.Attempts2 = value;
        }
    }
    /// <summary>
    /// Read-only from outside; the count changes only through Check, Reset or the internal field.
    /// </summary>
    public int Hits
    {
        get
        {
            return this.Hits2;
        }
    }
    public virtual void ThrowError()
    {
        // The message is built twice, once for the console and once for the exception; with
        // unchanged fields and culture both calls give the same text.
        this.WriteError();
        throw new System.Exception(this.GetMessage());
    }
    /// <summary>
    /// Never throws; it only decides whether to print the message. A limit of zero or more prints
    /// once attempts reach it, so a limit of 0 always prints and a limit of 5 prints when Attempts
    /// is 5 or more. A negative limit instead prints on the first call after Reset or whenever
    /// attempts are 3 or more, and counts the call in Hits.
    /// </summary>
    public virtual void Check(int limit)
    {
        if (limit >= 0)
        {
            if (this.Attempts2 >= limit)
            {
                this.WriteError();
            }
        }
        else
        {
            // Example: with attempts at 1, the first call sees Hits 0 and prints, Hits becomes 1,
            // and later calls stay silent until attempts reach 3 or Reset runs.
            if (this.Hits2 == 0 || this.Attempts2 >= 3)
            {
                this.WriteError();
            }
            // Incremented after the test, so the call that printed on Hits 0 is already counted.
            this.Hits2++;
        }
    }
    public virtual void WriteError()
    {
        System.Console.WriteLine(this.GetMessage());
    }
    public virtual string GetMessage()
    {
        // Looks up the template for the current code, which a subclass may override.
        string text = this.GetErrorText(this.ErrorCode);
        // When the lookup yields null, the message falls back to the code-0 template with the
        // numeric code as its only argument; for example, if code 120 yields null, that template
        // is formatted with the single argument 120.
        if (text == null)
        {
            // The replacement is stored in the field, so the caller's original arguments are gone
            // for every later call.
            this.FormatArgs = new object[]
			{
				this.ErrorCode
			};
            text = this.GetErrorText(0);
        }
        // Formatting follows the current culture, so numbers and dates among the arguments appear
        // in that culture's style.
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, text, this.FormatArgs);
    }
    public virtual void Reset()
    {
        // Clearing hits makes the next negative-limit Check print again; Attempts2 and FormatArgs
        // keep their values.
        this.Hits2 = 0;
        this.ErrorCode = 0;
    }
    /// <summary>
    /// Maps each code from 0 to 97 to its own DecryptString call, every one with an empty first
    /// argument and a per-code number that is passed as it stands. Codes 25 and 83 pass the same
    /// number and so resolve alike.
    /// </summary>
    protected virtual string GetErrorText(int code)
    {
        switch (code)
        {
            case 0:
                return StringDecryptor.DecryptString("", 62961);
            case 1:
                return StringDecryptor.DecryptString("", 61315);
            case 2:
                return StringDecryptor.DecryptString("", 58099);
            case 3:
                return StringDecryptor.DecryptString("", 59179);
            case 4:
                return StringDecryptor.DecryptString("", 62297);
            case 5:
                return StringDecryptor.DecryptString("", 59928);
            case 6:
                return StringDecryptor.DecryptString("", 61654);
            case 7:
                return StringDecryptor.DecryptString("", 59203);
            case 8:
                return StringDecryptor.DecryptString("", 61665);
            case 9:
                return StringDecryptor.DecryptString("", 63662);
            case 10:
                return StringDecryptor.DecryptString("", 58539);
            case 11:
                return StringDecryptor.DecryptString("", 61546);
            case 12:
                return StringDecryptor.DecryptString("", 61101);
            case 13:
                return StringDecryptor.DecryptString("", 63352);
            case 14:
                return StringDecryptor.DecryptString("", 57894);
            case 15:
                return StringDecryptor.DecryptString("", 58029);
            case 16:
                return StringDecryptor.DecryptString("", 58514);
            case 17:
                return StringDecryptor.DecryptString("", 61624);
            case 18:
                return StringDecryptor.DecryptString("", 62120);
            case 19:
                return StringDecryptor.DecryptString("", 58469);
            case 20:
                return StringDecryptor.DecryptString("", 57853);
            case 21:
                return StringDecryptor.DecryptString("", 59068);
            case 22:
                return StringDecryptor.DecryptString("", 59705);
            case 23:
                return StringDecryptor.DecryptString("", 62877);
            case 24:
                return StringDecryptor.DecryptString("", 58240);
            case 25:
                return StringDecryptor.DecryptString("", 62869);
            case 26:
                return StringDecryptor.DecryptString("", 57633);
            case 27:
                return StringDecryptor.DecryptString("", 61962);
            case 28:
                return StringDecryptor.DecryptString("", 59243);
            case 29:
                return StringDecryptor.DecryptString("", 61376);
            case 30:
                return StringDecryptor.DecryptString("", 63623);
            case 31:
                return StringDecryptor.DecryptString("", 57562);
            case 32:
                return StringDecryptor.DecryptString("", 62043);
            case 33:
                return StringDecryptor.DecryptString("", 58234);
            case 34:
                return StringDecryptor.DecryptString("", 60297);
            case 35:
                return StringDecryptor.DecryptString("", 59402);
            case 36:
                return StringDecryptor.DecryptString("", 57376);
            case 37:
                return StringDecryptor.DecryptString("", 58747);
            case 38:
                return StringDecryptor.DecryptString("", 58503);
            case 39:
                return StringDecryptor.DecryptString("", 62421);
            case 40:
                return StringDecryptor.DecryptString("", 60788);
            case 41:
                return StringDecryptor.DecryptString("", 61746);
            case 42:
                return StringDecryptor.DecryptString("", 63333);
            case 43:
                return StringDecryptor.DecryptString("", 62207);
            case 44:
                return StringDecryptor.DecryptString("", 60942);
            case 45:
                return StringDecryptor.DecryptString("", 63092);
            case 46:
                return StringDecryptor.DecryptString("", 57898);
            case 47:
                return StringDecryptor.DecryptString("", 57440);
            case 48:
                return StringDecryptor.DecryptString("", 62139);
            case 49:
                return StringDecryptor.DecryptString("", 61485);
            case 50:
                return StringDecryptor.DecryptString("", 61333);
            case 51:
                return StringDecryptor.DecryptString("", 61604);
            case 52:
                return StringDecryptor.DecryptString("", 61938);
            case 53:
                return StringDecryptor.DecryptString("", 59830);
            case 54:
                return StringDecryptor.DecryptString("", 63028);
            case 55:
                return StringDecryptor.DecryptString("", 60640);
            case 56:
                return StringDecryptor.DecryptString("", 62047);
            case 57:
                return StringDecryptor.DecryptString("", 63050);
            case 58:
                return StringDecryptor.DecryptString("", 61762);
            case 59:
                return StringDecryptor.DecryptString("", 61400);
            case 60:
                return StringDecryptor.DecryptString("", 59700);
            case 61:
                return StringDecryptor.DecryptString("", 62378);
            case 62:
                return StringDecryptor.DecryptString("", 59801);
            case 63:
                return StringDecryptor.DecryptString("", 58821);
            case 64:
                return StringDecryptor.DecryptString("", 58837);
            case 65:
                return StringDecryptor.DecryptString("", 57491);
            case 66:
                return StringDecryptor.DecryptString("", 62411);
            case 67:
                return StringDecryptor.DecryptString("", 59481);
            case 68:
                return StringDecryptor.DecryptString("", 61614);
            case 69:
                return StringDecryptor.DecryptString("", 60837);
            case 70:
                return StringDecryptor.DecryptString("", 60578);
            case 71:
                return StringDecryptor.DecryptString("", 57712);
            case 72:
                return StringDecryptor.DecryptString("", 57641);
            case 73:
                return StringDecryptor.DecryptString("", 61704);
            case 74:
                return StringDecryptor.DecryptString("", 63718);
            case 75:
                return StringDecryptor.DecryptString("", 63186);
            case 76:
                return StringDecryptor.DecryptString("", 60793);
            case 77:
                return StringDecryptor.DecryptString("", 62912);
            case 78:
                return StringDecryptor.DecryptString("", 57718);
            case 79:
                return StringDecryptor.DecryptString("", 58146);
            case 80:
                return StringDecryptor.DecryptString("", 58036);
            case 81:
                return StringDecryptor.DecryptString("", 63553);
            case 82:
                return StringDecryptor.DecryptString("", 62088);
            case 83:
                return StringDecryptor.DecryptString("", 62869);
            case 84:
                return StringDecryptor.DecryptString("", 61265);
            case 85:
                return StringDecryptor.DecryptString("", 58253);
            case 86:
                return StringDecryptor.DecryptString("", 58560);
            case 87:
                return StringDecryptor.DecryptString("", 62839);
            case 88:
                return StringDecryptor.DecryptString("", 57913);
            case 89:
                return StringDecryptor.DecryptString("", 61561);
            case 90:
                return StringDecryptor.DecryptString("", 62184);
            case 91:
                return StringDecryptor.DecryptString("", 63617);
            case 92:
                return StringDecryptor.DecryptString("", 63722);
            case 93:
                return StringDecryptor.DecryptString("", 58468);
            case 94:
                return StringDecryptor.DecryptString("", 59194);
            case 95:
                return StringDecryptor.DecryptString("", 62070);
            case 96:
                return StringDecryptor.DecryptString("", 57771);
            case 97:
                return StringDecryptor.DecryptString("", 58232);
            // Codes outside 0 to 97, negatives included, use the same arguments as case 0, so they
            // get the code-0 text with the caller's FormatArgs rather than GetMessage's
            // substitution, unless the lookup returns null.
            default:
                return StringDecryptor.DecryptString("", 62961);
        }
    }
}
