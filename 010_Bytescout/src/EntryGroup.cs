/*
 * Wraps the list of form-field summaries that DocumentSummary.FieldsInfo serializes as one nested
 * object.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Bytescout.PDF
{
public class FieldsSummary
{
    /// <summary>
    /// Starts with an empty list, so Fields is non-null until a caller assigns null.
    /// </summary>
    public FieldsSummary()
    {
        this.Fields = new List<FormFieldSummary>();
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<FormFieldSummary> items;

    public List<FormFieldSummary> Fields
    {
        get
        {
            return this.items;
        }
        set
        {
            this.items = value;
        }
    }
}
}
