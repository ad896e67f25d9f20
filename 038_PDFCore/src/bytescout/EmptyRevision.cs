/*
 * Revision with no data of its own, returned by ChangeRecord.ResolveRevision for choice tags other
 * than 0 and 1.
 */
using System.Numerics;
using bytescout;
using bytescout.pdfexplorer;
using bytescout.pdfrenderer;
using System.IO.Compression;
using bytescout.pdfexplorer.xref;
using bytescout.cryptography;

namespace bytescout
{
    internal class EmptyRevision: RevisionBase
    {
        public EmptyRevision(): base(){
        }
    }
}
