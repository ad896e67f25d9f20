/*
 * Gets the Result for ResultWriter's base constructor either by passing a given Result through
 * blo.thr or by opening a handle on a SourceRecord and letting a ResultWriter produce it.
 */
using System;
using System.Windows.Forms;
internal class SettingsWriter : ResultWriter
{
    public SettingsWriter(Result result)
		: base((Result)blo.thr(result))
    {
    }

    public SettingsWriter(SourceRecord record) : base(BuildResult(record))
    {
    }
    private static Result BuildResult(SourceRecord record)
    {
        Result result = default(Result);
        try
        {
            Handle reader = bmc.tjp(record);
            result = new ResultWriter(reader).lhz();
        }
        catch (Exception ex)
        {
            throw new ProcessingException(bqo.vug(174482) + ex.ToString());
        }
        return result;
    }
}
