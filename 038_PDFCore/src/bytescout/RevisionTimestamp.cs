/*
 * Wraps a RevisionRecord that holds a time and an optional revision counter, built either from a
 * decoded record or from a time and a number; the number can be read only when the counter is
 * present.
 */
using System;
using System.Text;
using System.Numerics;
using bytescout;
using bytescout.pdfexplorer;
using bytescout.pdfrenderer;
using System.IO.Compression;
using bytescout.pdfexplorer.xref;
using bytescout.cryptography;

namespace bytescout
{
    internal class RevisionTimestamp: RevisionBase
    {
        internal readonly RevisionRecord Record;
        public RevisionTimestamp(RevisionRecord record): base(){
            this.Record = record;
        }
        /// <summary>
        /// This constructor always sets a counter, so HasRevision is true for objects made here.
        /// </summary>
        public RevisionTimestamp(DateTime time,int revision): base(){
            this.Record = new RevisionRecord(new DateTimeValue(time),new RevisionCounter(revision));
        }
        public DateTime Timestamp {
            get{
                return this.Record.Time.ToDateTime();
        }}
        public bool HasRevision {
            get{
                return this.Record.Counter != null;
        }}
        /// <summary>
        /// Check HasRevision first, because a missing counter throws InvalidOperationException.
        /// </summary>
        public int RevisionNumber {
            get{
                if(this.Record.Counter == null) {
                    throw new InvalidOperationException(Messages.GetString("",58689));
                }
                return this.Record.Counter.Value.IntValue;
        }}
    }
}
