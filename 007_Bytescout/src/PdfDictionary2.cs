using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;

    /// <summary>
    /// PdfDictionary2 stands for the dictionary object in PDF standard.
    /// It is a colleciton of key-value pairs with unique string keys.
    /// </summary>
    internal class PdfDictionary2 : IChainNode
    {
		public PdfDictionary2() {}

        /// <summary>
        /// Number of items in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return dictionary.Count;
            }
        }

        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public int Index
        {
            get
            {
                return index2;
            }
            set
            {
                index2 = value;
            }
        }

        /// <summary>
        /// Sets the value for the key, replacing an existing one. Null values are ignored.
        /// </summary>
        public void Set(string key, IChainNode value)
        {
            if (value == null)
                return;
            int count = dictionary.Count;
            for (int i = 0; i < count; i++)
            {
                var kv = dictionary[i];
                if (kv.Key == key)
                {
                    dictionary[i] = new KeyValuePair<string, IChainNode>(kv.Key, value);
                    return;
                }
            }
            dictionary.Add(new KeyValuePair<string, IChainNode>(key, value));
        }

        /// <summary>
        /// Adds the value if the key is not present yet. Null values are ignored.
        /// </summary>
        public void Add(string key, IChainNode value)
        {
            if (value == null)
                return;
            int count = dictionary.Count;
            for (int i = 0; i < count; i++)
            {
                if (dictionary[i].Key == key)
                    return;
            }
            dictionary.Add(new KeyValuePair<string, IChainNode>(key, value));
        }

        /// <summary>
        /// Adds all items of another collection whose keys are not present yet.
        /// </summary>
        public void AddAll(PdfDictionary2 other)
        {
            var items = other.dictionary;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                var kv = items[i];
                Add(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="key">A key to search by.</param>
        public void Remove (string key)
        {
            int count = dictionary.Count;
            for (int i = 0; i < count; i++)
            {
                if (dictionary[i].Key == key)
                {
                    dictionary.RemoveAt(i);
                    return;
                }
            }
        }
	
        /// <summary>
        /// An indexed property provides ability to retrieve an object from collection by key.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("PDFCollectionIndex")]
        public IChainNode this[string key]
        {
            get
            {
                return internalGet(key);
            }
        }

        /// <summary>
        /// Reads key by corresponding value in the collection if there's one.
        /// </summary>
        /// <param name="value">A value to search by.</param>
        /// <param name="key">If found a key will contain corresponding value.</param>
        /// <returns>True if found, otherwise false</returns>
        public bool TryGetKey(IChainNode value, out string key)
        {
            foreach (var i in dictionary)
                if (ReferenceEquals(i.Value, value))
                {
                    key = i.Key;
                    return true;
                }
            key = "";
            return false;
        }

        /// <summary>
        /// Array of all keys in the collection.
        /// </summary>
        public string[] GetKeys()
        {
            var ret = new string[dictionary.Count];

            for (int i = 0; i < ret.Length; i++)
                ret[i] = dictionary[i].Key;

            return ret;
        }

        /// <summary>
        /// Writes the collection in a form of a dictionary to the output stream
        /// </summary>
        /// <param name="writer">Out writer.</param>
        public void Subscribe(WriteContext writer)
        {
            Stream s = writer.output;
            s.WriteByte((byte)'<');
            s.WriteByte((byte)'<');
            for (int count = dictionary.Count, i = 0; i < count; i++)
            {
                var kv = dictionary[i];
                PdfName2.WriteName(s, kv.Key);
                s.WriteByte((byte)' ');
                var o = kv.Value;
                if (o is PdfDictionary2 || o is PdfStream)
                {
                    if (!writer.RawKeys)
                    {
                        TextHelper.WriteDouble(o.Index, s);
                        s.WriteByte((byte)' ');
                        s.WriteByte((byte)'0');
                        s.WriteByte((byte)' ');
                        s.WriteByte((byte)'R');
                    }
                    else o.Subscribe(writer);
                }
                else o.Subscribe(writer);
                if (i != count - 1) s.WriteByte((byte)'\n');
            }
            s.WriteByte((byte)'>');
            s.WriteByte((byte)'>');
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            dictionary.Clear();
        }

        /// <summary>
        /// Clones the collection.
        /// </summary>
        /// <returns>Cloned collection.</returns>
        public IChainNode Clone()
        {
            PdfDictionary2 ret = new PdfDictionary2();
            ret.AddAll(this);
            return ret;
        }

        public override string ToString()
        {
            return "<<...>>";
        }

        /// <summary>
        /// Registers the collection in the cross-reference table and binds its values.
        /// Values that are missing or fail to bind are removed.
        /// </summary>
        public void Bind(CrossRefBuilder builder)
        {
            if (Index != -1)
                return;
            ObjectEntry entry = new ObjectEntry(0, 0);
            entry.Value = this;
            builder.Entries.Add(entry);
            Index = builder.Entries.Count - 1;
            List<int> failed = new List<int>();
            int count = dictionary.Count;
            for (int i = 0; i < count; i++)
            {
                var kv = dictionary[i];
                if (kv.Value is PdfReference)
                {
                    IChainNode resolved = (kv.Value as PdfReference).Resolve();
                    if (resolved != null)
                        dictionary[i] = new KeyValuePair<string, IChainNode>(kv.Key, resolved);
                }
                IChainNode value = dictionary[i].Value;
                if (value != null)
                {
                    try
                    {
                        value.Bind(builder);
                    }
                    catch (PDFException)
                    {
                        failed.Add(i);
                    }
                }
                else failed.Add(i);
            }
            for (int i = failed.Count - 1; i >= 0; i--)
                dictionary.RemoveAt(failed[i]);
        }

        private IChainNode internalGet(string key)
        {
            int count = dictionary.Count;
            for (int i = 0; i < count; i++)
            {
                if (dictionary[i].Key == key)
                {
                    IChainNode value = dictionary[i].Value;
                    if (value is PdfReference)
                        dictionary[i] = new KeyValuePair<string, IChainNode>(key, (value as PdfReference).Resolve());
                    return dictionary[i].Value;
                }
            }
            return null;
        }

        private object tag;
        private readonly List<KeyValuePair<string, IChainNode>> dictionary = new List<KeyValuePair<string, IChainNode>>();
        private int index2 = -1;
    }
