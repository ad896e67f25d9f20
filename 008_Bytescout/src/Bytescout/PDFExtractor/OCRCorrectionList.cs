/*
 * Keeps an ordered list of OCR corrections and exposes it to COM through indexing, counting,
 * enumeration and the Add overloads, while the lookup and insertion members stay internal.
 * Contains, IndexOf and Remove rely on OCRCorrection's value equality, so a different instance
 * with the same four values counts as a match. ExportToProfile writes each correction into a
 * ParameterCollection as its own array entry, in list order.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Bytescout.PDFExtractor
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class OCRCorrectionList : System.Collections.IEnumerable
    {
        private readonly List<OCRCorrection> list = new List<OCRCorrection>();

        public OCRCorrection this[int index]
        {
            get { return list[index]; }
            set { list[index] = value; }
        }

        public int Count { get { return list.Count; } }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((System.Collections.IEnumerable) list).GetEnumerator();
        }

        [ComVisible(false)]
        public IList<OCRCorrection> GetGenericList()
        {
            // GetRange returns a new list, so adding to or removing from the result leaves this
            // list unchanged. The correction objects themselves are shared.
            return list.GetRange(0, Count);
        }

        /// <summary>
        /// This COM-visible overload always uses RegexOptions.Multiline, which is the same default
        /// that ExportToProfile leaves out of the exported values.
        /// </summary>
        public void Add(string searchString, string replacementString, bool isRegex = false)
        {
            list.Add(new OCRCorrection(searchString, replacementString, isRegex, RegexOptions.Multiline));
        }

        [ComVisible(false)]
        public void Add(string searchString, string replacementString, bool isRegex, RegexOptions regexOptions)
        {
            list.Add(new OCRCorrection(searchString, replacementString, isRegex, regexOptions));
        }

        public void Add(OCRCorrection item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        internal bool Contains(OCRCorrection item)
        {
            return list.Contains(item);
        }

        internal void CopyTo(OCRCorrection[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        internal bool Remove(OCRCorrection item)
        {
            return list.Remove(item);
        }

        internal int IndexOf(OCRCorrection item)
        {
            return list.IndexOf(item);
        }

        internal void Insert(int index, OCRCorrection item)
        {
            list.Insert(index, item);
        }

        internal void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        internal void ExportToProfile(ref ParameterCollection profile)
        {
            // One list is reused for every correction. ToArray below copies it, so clearing it on
            // the next pass does not alter arrays already added.
            var values = new List<object>();

            for (int i = 0; i < list.Count; ++i)
            {
                values.Clear();
                values.Add(list[i].SearchString);
                values.Add(list[i].ReplacementString);
                values.Add(list[i].IsRegex);
                // Multiline is treated as the default, so the options are written only when they
                // differ from it. That gives three values per entry instead of four.
                if (list[i].RegexOptions != RegexOptions.Multiline)
                {
                    values.Add(list[i].RegexOptions);
                }

                // The first entry gets no suffix and later ones get their one-based position:
                // indices 1 and 2 give "2" and "3". This keeps the entry keys distinct.
                string alreadyAddedCountSuffix = i > 0 ? (i + 1).ToString() : "";

                profile.Add($"{new string((char[])null)}{alreadyAddedCountSuffix}", new JsonArray(values.ToArray()));
            }
        }
    }
}
