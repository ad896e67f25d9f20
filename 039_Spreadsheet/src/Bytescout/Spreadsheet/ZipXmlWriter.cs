/*
 * Writes XML and raw bytes into the entries of an in-memory ZipFile, then saves the archive to a
 * file path or a caller's stream when Close runs. A caller starts each entry with StartEntry or
 * StartUncompressedEntry. Starting an entry closes the XML writer of the previous one, and XML
 * calls go through TextWriter, which creates a UTF-8 XmlTextWriter over the current entry's stream
 * on first use. Nothing reaches the path or stream until Close, and after Close the archive is
 * gone.
 */
using System;
using System.IO;
using System.Xml;
using Bytescout.Zip;
using Encoding = System.Text.Encoding;

namespace Bytescout.Spreadsheet {
    class ZipXmlWriter : XmlWriter {

        /// <summary>
        /// This is created lazily for each entry and reset to null whenever an entry ends or the
        /// writer closes.
        /// </summary>
        private XmlWriter innerWriter;

        private ZipFile zipFile;
        private Stream entryStream;
        /// <summary>
        /// When this is set, Close saves here. Otherwise it saves to fileName.
        /// </summary>
        private Stream outputStream = null;
        private string fileName = null;

        /// <summary>
        /// Both fields are still null in a constructor, so the Close call here does not run.
        /// </summary>
        public ZipXmlWriter(string path) {
            if (zipFile != null || innerWriter != null) Close();

            // An existing file at the path is deleted at once, before any entry is written.
            if (File.Exists(path)) File.Delete(path);

            fileName = path;
            zipFile = new ZipFile();
            entryStream = null;
        }

        public ZipXmlWriter(Stream stream) {
            if (zipFile != null || innerWriter != null) Close();

            outputStream = stream;

            zipFile = new ZipFile();
            entryStream = null;
        }

        /// <summary>
        /// The inner writer is closed before the archive is saved so that its pending XML reaches
        /// the entry. Reversing this order could save an incomplete entry. A second call only
        /// clears entryStream.
        /// </summary>
        public override void Close() {
            if (innerWriter != null) {
                innerWriter.Close();
                innerWriter = null;
            }

            if (zipFile != null) {
                if (outputStream != null)
                    zipFile.Save(outputStream);
                else
                    zipFile.Save(fileName);

                zipFile.Dispose();
                zipFile = null;
            }

            entryStream = null;
        }

        /// <summary>
        /// Closing the previous inner writer ends that entry's XML. The next XML call then creates
        /// a fresh writer over the new cpa-wrapped entry stream.
        /// </summary>
        public void StartEntry(string entryName) {
            if (innerWriter != null) {
                innerWriter.Close();
                innerWriter = null;
            }

            entryStream = new cpa(zipFile.AddItem(null, entryName).Stream);
        }

        public void StartUncompressedEntry(string entryName) {
            if (innerWriter != null) {
                innerWriter.Close();
                innerWriter = null;
            }

            ZipEntry ze = zipFile.AddItem(null, entryName);
            // This marks the entry to be stored without compression when the archive is saved.
            ze.SaveUncompressed = true;

            entryStream = new cpa(ze.Stream);
        }


        /// <summary>
        /// This does a linear search for an exact FileName match, rewinds the stream to the start
        /// before returning it, and returns null when no entry matches.
        /// </summary>
        internal Stream GetEntryStream(string entryName) {
            for (int i = 0; i < zipFile.EntryCount; i++)
                if (zipFile[i].FileName == entryName) {
                    zipFile[i].Stream.Seek(0, SeekOrigin.Begin);
                    return zipFile[i].Stream;
                }

            return null;
        }


        public System.Xml.XmlWriter TextWriter {
            get {
                // The writer is bound to whichever entry stream is current when first requested,
                // so StartEntry must come before any XML call.
                if (innerWriter == null) innerWriter = new XmlTextWriter(entryStream, Encoding.UTF8);
                return innerWriter;
            }
        }

        /// <summary>
        /// This copies the source in 4096-byte chunks until Read returns 0. It writes to the entry
        /// stream directly, not through the XML writer.
        /// </summary>
        public void CopyToEntry(Stream source) {
            byte[] buffer = new byte[4096];
            int i;

            while ((i = source.Read(buffer, 0, 4096)) > 0) entryStream.Write(buffer, 0, i);
        }

        /// <summary>
        /// Like CopyToEntry, this goes straight to the entry stream, bypassing any XML writer for
        /// the entry.
        /// </summary>
        public void WriteRawBytes(byte[] data) {
            entryStream.Write(data, 0, data.Length);
        }


        /// <summary>
        /// Each XML override forwards to TextWriter, so the first one after an entry starts creates
        /// that entry's writer.
        /// </summary>
        public override void WriteStartElement(string prefix, string localName, string ns) {
            TextWriter.WriteStartElement(prefix, localName, ns);
        }


        public override void WriteEndElement() {
            TextWriter.WriteEndElement();
        }


        public override void WriteStartAttribute(string prefix, string localName, string ns) {
            TextWriter.WriteStartAttribute(prefix, localName, ns);
        }

        public void WriteAttribute(string prefix, string localName, string ns, string value) {
            TextWriter.WriteAttributeString(prefix, localName, ns, value);
        }

        public override void WriteEndAttribute() {
            TextWriter.WriteEndAttribute();
        }


        public override void WriteString(string text) {
            TextWriter.WriteString(text);
        }


        public override void WriteFullEndElement() {
            TextWriter.WriteFullEndElement();
        }


        public override void WriteCData(string s) {
            TextWriter.WriteCData(s);
        }


        public override void WriteComment(string s) {
            TextWriter.WriteComment(s);
        }


        public override void WriteProcessingInstruction(string name, string text) {
            TextWriter.WriteProcessingInstruction(name, text);
        }


        public override void WriteEntityRef(string name) {
            TextWriter.WriteEntityRef(name);
        }


        public override void WriteCharEntity(char c) {
            TextWriter.WriteCharEntity(c);
        }


        public override void WriteWhitespace(string s) {
            TextWriter.WriteWhitespace(s);
        }


        public override void WriteSurrogateCharEntity(char lowChar, char highChar) {
            TextWriter.WriteSurrogateCharEntity(lowChar, highChar);
        }


        public override void WriteChars(char[] buffer, int index, int count) {
            TextWriter.WriteChars(buffer, index, count);
        }


        public override void WriteRaw(char[] buffer, int index, int count) {
            TextWriter.WriteRaw(buffer, index, count);
        }


        public override void WriteRaw(string data) {
            TextWriter.WriteRaw(data);
        }


        public override void WriteBase64(byte[] buffer, int index, int count) {
            TextWriter.WriteBase64(buffer, index, count);
        }


        /// <summary>
        /// Reading this property creates the inner writer if none exists yet.
        /// </summary>
        public override WriteState WriteState {
            get { return TextWriter.WriteState; }
        }


        public override void Flush() {
            TextWriter.Flush();
        }


        public override string LookupPrefix(string ns) {
            return TextWriter.LookupPrefix(ns);
        }


        public override void WriteDocType(string name, string pubid, string sysid, string subset) {
            // DOCTYPE declarations are rejected for every entry.
            throw new NotSupportedException();
        }


        public override void WriteEndDocument() {
            TextWriter.WriteEndDocument();
        }

        public override void WriteStartDocument(bool standalone) {
            TextWriter.WriteStartDocument(standalone);
        }

        public override void WriteStartDocument() {
            TextWriter.WriteStartDocument();
        }


        /// <summary>
        /// This is null after Close.
        /// </summary>
        internal ZipFile ZipArchive {
            get { return zipFile; }
        }
    }
}
