using System;

namespace PDFCore.Rendering
{
    internal partial class PDFRenderingContext
    {
        /// <summary>
        /// Runs an operator read by PDFContentStreamParser (its text holds the operands and the
        /// operator); with skipVectors the paths it paints are not returned.
        /// </summary>
        public PDFRenderingSnapshot ExecuteCommand(IPDFContentOperator op, bool fontdecode, bool skipVectors)
        {
            PDFRenderingSnapshot snapshot = ExecuteCommand(op.Str, fontdecode);
            if (skipVectors && snapshot != null && snapshot.IsVector)
                return null;
            return snapshot;
        }
    }
}
