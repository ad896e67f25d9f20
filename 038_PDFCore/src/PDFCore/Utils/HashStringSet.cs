/*
 * Stores distinct strings as the keys of a dictionary whose values are all null.
 */
using System;
using System.Collections.Generic;

namespace PDFCore.Utils
{
    class HashStringSet
    {
        private Dictionary<string, object> m_dictionary = new Dictionary<string, object>();

        public HashStringSet()
        {
            // This replaces the dictionary the field initializer already created.
            m_dictionary = new Dictionary<string, object>();
        }

        public void Clear() { m_dictionary.Clear();}
        /// <summary>
        /// Returns false for a duplicate. A null item throws, because Dictionary keys cannot be
        /// null.
        /// </summary>
        public bool Add(string item)
        {
            if (this.m_dictionary.ContainsKey(item))
                return false;
            m_dictionary.Add(item, null);
            return true;
        }
        public int Count { get { return this.m_dictionary.Count; } }
        public string[] ToArray()
        {
            string[] ret = new string[m_dictionary.Keys.Count];
            m_dictionary.Keys.CopyTo(ret, 0);
            return ret;
        }
    }
}
