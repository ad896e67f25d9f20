/*
 * Wraps a canvas as a PDF Form XObject. init builds a PdfStream around the canvas ContentStream
 * and sets Type, Subtype, a BBox from the size and the canvas Resources dictionary, plus Matrix
 * when one is given; each constructor calls it, so dict exists before SaveToStream or GetContent
 * is used. SaveToStream registers that stream in another resource set and writes an operator that
 * draws it by the returned name. CloneForExport makes a standalone copy of a form stream, with its
 * own byte buffer and copies of selected dictionary entries.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents Form-XObject that can be used in a PDF document and contains a sequence of graphics objects.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class GraphicsTemplate : Canvas
    {
        /// <summary>
        /// Creates the graphics template.
        /// </summary>
        /// <param name="width">Template width.</param>
        /// <param name="height">Template height.</param>
        public GraphicsTemplate(float width, float height)
            : base(width, height)
        {
            init();
        }

        internal GraphicsTemplate(float x, float y, float[] matrix)
            : base(x, y)
        {
            init(matrix);
        }

        internal GraphicsTemplate(MemoryStream contentStream, AcroFormState resource, float width, float height) : base(contentStream, resource, width, height)
        {
            init();
        }

        internal void SaveToStream(MemoryStream output, AcroFormState output_resources)
        {
            // AddResource returns the name under which dict is filed as an XObject in
            // output_resources. The operator written to output refers to it by that name.
            string name = output_resources.AddResource(ScaleLevel.XObject, dict);
            IStreamedObject op = new XObjectOperator(name);
            op.Deserialize(output);
        }

        internal static PdfStream CloneForExport(PdfStream canvas_dict)
        {
            // The source stream is read from position 0 for its full length and its Position is
            // left at the end. The copy goes into a new MemoryStream, so changes to the clone's
            // contents do not touch the source.
            MemoryStream stream = canvas_dict.GetStream();
            //copying contents
            var buf = new byte[stream.Length];
            Stream s = stream;
            long p = 0;
            s.Position = p;

            s.Read(buf, 0, buf.Length);
            stream = new MemoryStream();
            stream.Write(buf, 0, buf.Length);

            //copying the listed entries
            var resources_dict = canvas_dict.Dictionary;
            var new_resources = new PdfDictionary2();

            // Only these keys are carried over, each through Clone; keys missing from the source
            // are skipped rather than set to null.
            string[] used_resources = { 
                                        "Font",
                                        "ExtGState",
                                        "ColorSpace",
                                        "Pattern",
                                        "Shading",
                                        "XObject" ,
                                        "Decode",
                                        "D",
                                        "BBox"
                                      };
            
            foreach (string key in used_resources)
            {
                var resoucre_value = resources_dict[key];
                if (resoucre_value != null)
                    new_resources.Set(key, resoucre_value.Clone());                    
            }
            // Matrix is copied only when it is an array and Resources only when it is a
            // dictionary; Resources goes through MapCloner.CloneSelected instead of a plain Clone.
            var d  = resources_dict["Matrix"] as PdfArray;
            if (d != null)
            {
                new_resources.Set("Matrix", d.Clone());
            }

            var r = resources_dict["Resources"] as PdfDictionary2;
            if (r != null)
            {
                new_resources.Set("Resources", MapCloner.CloneSelected(r));
            }

            var j = resources_dict["Filter"];
            if (j != null)
            {
                new_resources.Set("Filter", j.Clone());
            }

            var q = resources_dict["DecodeParms"];
            if (q!= null)
            {
                new_resources.Set("DecodeParms", q.Clone());
            }

            return new PdfStream(new_resources, stream);
        }

        internal PdfStream GetContent()
        {
            return dict;
        }


        void init(float[] matrix = null)
        {
            // The form stream wraps the canvas ContentStream, so content drawn on the canvas
            // becomes the XObject's content.
            dict = new PdfStream(new PdfDictionary2(), ContentStream);

            dict.Dictionary.Set("Type", new PdfName2("XObject"));
            dict.Dictionary.Set("Subtype", new PdfName2("Form"));

            {
                var bbox = new PdfArray();
                bbox.Add(new PdfNumber(0));
                bbox.Add(new PdfNumber(0));
                bbox.Add(new PdfNumber(Width));
                bbox.Add(new PdfNumber(Height));
                dict.Dictionary.Set("BBox", bbox);
                // The entry holds the canvas's own resource dictionary, so resources the canvas
                // adds later are visible through the form.
                dict.Dictionary.Set("Resources", Resources.Dictionary);
                var mType = new PdfArray();
                // Without a matrix the method stops here and no Matrix key is set; with one, its
                // first six values are written in order.
                if (matrix == null)
                    return;
                mType.Add(new PdfNumber(matrix[0]));
                mType.Add(new PdfNumber(matrix[1]));
                mType.Add(new PdfNumber(matrix[2]));
                mType.Add(new PdfNumber(matrix[3]));
                mType.Add(new PdfNumber(matrix[4]));
                mType.Add(new PdfNumber(matrix[5]));
                dict.Dictionary.Set("Matrix", mType);
            }
        }

        PdfStream dict;
    }
}
