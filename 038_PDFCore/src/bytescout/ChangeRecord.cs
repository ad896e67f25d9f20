/*
 * Wraps a ChangeSet and reads its fields on demand: a view from its view data, a revision from a
 * tagged choice node, its time, an optional expiry and its payload, which also answers the base
 * class's payload request.
 */
using System;
using System.Numerics;
using bytescout;
using bytescout.pdfexplorer;
using bytescout.pdfrenderer;
using System.IO.Compression;
using bytescout.pdfexplorer.xref;
using bytescout.cryptography;

namespace bytescout
{
    internal class ChangeRecord: ChangeBase
    {
        internal readonly ChangeSet Record;
        public ChangeRecord(ChangeSet changeSet): base(){
            this.Record = changeSet;
        }
        public ChangeView CreateView(){                
            return new ChangeView(this.Record.ViewData);
        }
        /// <summary>
        /// Tag 0 gives null, tag 1 gives a RevisionTimestamp built from the node value, and every
        /// other tag gives an EmptyRevision.
        /// </summary>
        public object ResolveRevision() {
            ChangeNode node = this.Record.RevisionChoice;
            if (node.Tag == 0) {                
                return null;
            }
            if (node.Tag == 1) {                
                return new RevisionTimestamp(RevisionRecord.Create(node.Value));
            }
            return new EmptyRevision();
        }
        public DateTime Time {
            get { 
                return this.Record.Time.ToDateTime();
        }}
        public TimeValue Expiry {
            get { 
                // Returns null when the change set has no expiry.
                if(this.Record.Expiry != null) {
                    return new TimeValue(this.Record.Expiry.ToDateTime());
                }
                return null;
        }}
        public Payload Payload {
            get { 
                return this.Record.Payload;
        }}
        protected override Payload GetPayload() {
            return Payload;
        }
    }
}
