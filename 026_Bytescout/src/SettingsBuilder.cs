/*
 * Turns a Result, a RecordDescriptor or a SourceRecord into the Value that ResultBuilder's base
 * constructor takes; descriptor and record paths wrap any failure in their own exception.
 */
using System;
using System.Windows.Forms;
internal class SettingsBuilder : ResultBuilder
{
    public SettingsBuilder(Result result)
		: base((Value)blo.thr(result))
    {
    }

    public SettingsBuilder(RecordDescriptor descriptor)
		: base(BuildValue(descriptor))
    {
    }
    public SettingsBuilder(SourceRecord record) : base(BuildValue(record))
    {
    }
    private static Value BuildValue(RecordDescriptor descriptor)
    {
        Value result = default(Value);
        try
        {
            Reader encodeHints = new Reader(blr.thy(descriptor));
            // The result for anf.ocx is used only when zkt is 3 and that result is not null; every
            // other case falls through to a handle opened on the descriptor's own record.
            if (descriptor.zkt == 3)
            {
                Result passthroughEncoding = descriptor.__nd3bff2f46df9d97c71c9e1e2(anf.ocx);
                if (passthroughEncoding != null)
                {
                    Result converted = (Result) blo.thr(passthroughEncoding);
                    result = new ResultBuilder(converted.lim(),
                        new Sink(encodeHints), descriptor.zku).lhz();
                    return result;
                }
            }
            Handle handle = bmc.tjp(descriptor.__n8422fac9aaf38f0d72410eea());
            result = new ResultBuilder(handle,
                new Sink(encodeHints), descriptor.zku).lhz();
        }
        catch (Exception ex)
        {
            // Keeps the caught exception as the inner exception.
            throw new ProcessingException(bqo.vug(174421), ex);
        }
        return result;
    }
    private static Value BuildValue(SourceRecord record)
    {
        Value result = default(Value);
        try
        {
            Handle reader = bmc.tjp(record);
            result = new ResultBuilder(reader).lhz();
        }
        catch (Exception ex)
        {
            // The caught exception is only appended to the message text, not kept as the inner
            // exception.
            throw new LoadException(bqo.vug(174462) + ex);
        }
        return result;
    }
}
