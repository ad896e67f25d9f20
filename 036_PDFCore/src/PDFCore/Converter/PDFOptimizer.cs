/*
 * Finds image objects that no page draws and rewrites the document without them. Optimize calls
 * Reset to size arrUsedImages to match doc.PDFImageObjects index for index, then runs
 * CheckPageForUsedImages on every page; flags only ever change from false to true, so marks build
 * up across pages. RemoveUnusedImageObjectsFromDocument passes the image list and flags to
 * PDFObjectWriter.ReplaceImages, which writes into a new memory stream, and doc is then reloaded
 * from that stream. SaveOptimizedDocumentToStream copies the document stream out, and
 * CheckCancellation, when set, is called during the scan and forwarded to the writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PDFCore;
using PDFCore.Rendering;
using PDFCore.Imaging;
using PDFCore.Utils;
using System.Drawing.Drawing2D;
using PDFCore.Converter;

namespace PDFCore.Converter
{
    // PDF optimizer
    //
    // This class detects unused PDFObjects (images) and removes
    // them. The algorithm uses PDFContentStreamParser class to find
    // all images not used in the pages.
    //
    internal class PDFOptimizer : IDisposable
    {
        #region Private fields

        private PDFDocument doc = null;
        /// <summary>
        /// One flag per entry of doc.PDFImageObjects at the same index; null until Reset runs, so
        /// CheckPageForUsedImages needs Optimize (or Reset) to have run first.
        /// </summary>
        private bool[] arrUsedImages = null;

        #endregion
        
        #region Public members

        public delegate void CancellationCheckingCallback();
        public CancellationCheckingCallback CheckCancellation = null;

        #region Constructors

        public PDFOptimizer(PDFDocument doc)
        {
            this.doc = doc;
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            this.CheckCancellation = null;
        }

        #endregion

        #region Public methods

        // Clear all data
        protected void Reset()
        {
            this.arrUsedImages = null;
            // Reallocating on every call drops marks from an earlier run and tracks the current
            // image count.
            this.arrUsedImages = new bool[doc.PDFImageObjects.Count];

            for (int k = 0; k < this.arrUsedImages.Length; k++)
                this.arrUsedImages[k] = false; // Used images
        }

        // Check a page for any used images
        public void CheckPageForUsedImages(PDFPage page)
        {
            // Parser with fixed start values and unit coordinate scale; only the image snapshots
            // it returns are used below.
            PDFContentStreamParser pser = new PDFContentStreamParser(
              "optPDF", // Unknown source
              false, // Is inline
              0,
              0, 0, 0, 0, 0, 0, 1.0, 1.0, 0, 0);
            pser.rasterizeforms = true;
            pser.coordinatescalex = 1;
            pser.coordinatescaley = 1;

            PDFDictionary pageDict = page.Dictionary;
            // Each snapshot describes one drawn item on the page; images are matched to them by
            // object id.
            List<PDFRenderingSnapshot> snapshots = pser.Parse(ref pageDict, ref doc, false, false, null);

            List<int> softmasks = new List<int>();

            // Identify all contences streams of the page
            // (with the indexes of image objects used in Do operations)
            for (int k = 0; k < this.doc.PDFImageObjects.Count; k++) {

                // Polls for cancellation at k = 0, 10, 20 and so on, so a long image list can be
                // stopped midway.
                if (k % 10 == 0 && this.CheckCancellation != null) this.CheckCancellation();

                bool flag = false;
                PDFObject imageobj = this.doc.PDFImageObjects[k];

                int tstid = 0;
                // Ids referenced through /Mask, /ImageMask and /SMask are gathered for every
                // image, whether or not that image is drawn on this page.
                if (imageobj.Dictionary["/Mask"] != null && PDFUtils.isPDFObject(imageobj.Dictionary["/Mask"], out tstid))
                    softmasks.Add(tstid);
                if (imageobj.Dictionary["/ImageMask"] != null && PDFUtils.isPDFObject(imageobj.Dictionary["/ImageMask"], out tstid))
                    softmasks.Add(tstid);
                if (imageobj.Dictionary["/SMask"] != null && PDFUtils.isPDFObject(imageobj.Dictionary["/SMask"], out tstid))
                    softmasks.Add(tstid);

                foreach (PDFRenderingSnapshot s in snapshots) {
                    // A raster snapshot with ImageID -1 matches every k, so one such snapshot
                    // marks all images as used.
                    if (s.IsImage && s.IsVector == false && (s.ImageID == -1 || s.ImageID == imageobj.Id)) {
                        flag = true;
                        break;
                    }
                }

                // Only sets true, never clears, so an image marked on an earlier page stays
                // marked.
                if (flag == true)
                    this.arrUsedImages[k] = flag;
            }

            // Second pass marks each image whose id was collected as a mask, so masks are kept
            // alongside the images that reference them.
            for (int i = 0; i < this.doc.PDFImageObjects.Count; i++) {
                PDFObject image = this.doc.PDFImageObjects[i];
                if (softmasks.IndexOf(image.Id) > -1) {
                    this.arrUsedImages[i] = true;
                }
            }
        }
        
        // Optimize a document
        public void Optimize()
        {
            Reset();

            // Pages are scanned in order, each adding its marks to the shared arrUsedImages.
            for (int i = 0; i < doc.Pages.Count; i++) {

                PDFPage page = doc.Pages[i];
                
                // check for specific images
                this.CheckPageForUsedImages(page);
            }

            // Runs once after all pages so that only images unused on every page are dropped.
            this.RemoveUnusedImageObjectsFromDocument();
        }

        // Save document to stream
        public void SaveOptimizedDocumentToStream(Stream OutputStream)
        {
            // Rewinds so the copy always starts at the first byte, regardless of earlier reads.
            doc.docstream.Seek(0, SeekOrigin.Begin);
            PDFUtils.CopyStream(doc.docstream, OutputStream);
        }

        #endregion

        #region Private methods

        // Remove unused images from a document
        public void RemoveUnusedImageObjectsFromDocument()
        {
            try
            {
                MemoryStream adjustedStream = new MemoryStream();
                
                using (PDFObjectWriter w = new PDFObjectWriter(doc, adjustedStream))
                {
                    // Forwards the writer's cancellation checks to whatever callback is currently
                    // set on the optimizer.
                    w.CheckCancellation = delegate
                    {
                        if (this.CheckCancellation != null) this.CheckCancellation();
                    };

                    w.ReplaceImages(doc.PDFImageObjects, arrUsedImages);
                }

                doc.docstream = null; doc = null;
                // From here doc refers to the rewritten document, so later saves write the
                // optimized bytes.
                doc = new PDFDocument(adjustedStream);
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #endregion
    }
}
