using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

    /// <summary>
    /// Array object of the PDF Specification.
    /// </summary>
    internal class PdfArray : IChainNode
    {
        /// <summary>
        /// PdfArray is a sequential container for objects. For example, a PdfArray can hold combination of numbers and strings.
        /// </summary>
        public PdfArray()
        {
			objects = new List<IChainNode>();
        }

        /// <summary>
        /// An indexed property that provides access to the array's contents. Cannot add item to this object.
        /// To add item to an arrary use PdfArray.Add method.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("PDFArrayIndex")]
        public IChainNode this[int index] 
        {
            get
            {
                return getObj(index);
            }
        }

        /// <summary>
        /// Add an item to the array.
        /// </summary>
        /// <param name="obj">Object to add</param>
        public void Add(IChainNode obj)
        {
            if (obj == null)
                return;
            objects.Add(obj);
        }
        /// <summary>
        /// Remove an item from the PDF array.
        /// </summary>
        /// <param name="index">Index of an item to remove</param>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= objects.Count)
                return;
           objects.RemoveAt(index);
        }
        /// <summary>
        /// Insert an object to the array.
        /// </summary>
        /// <param name="index">Insert before this location</param>
        /// <param name="obj">Object to insert</param>
        public void Insert(int index, IChainNode obj)
        {
            if (obj == null)
                return;
            objects.Insert(index, obj);
        }
		/// <summary>
		/// Returns the number of elements in the PDF array.
		/// </summary>
		public int Count
		{
			get
			{
				return objects.Count;
			}
		}
        /// <summary>
        /// Unused.
        /// </summary>
		public int Index
		{
			get
			{
				return -1;
			}
			set
			{}
		}
        public void Subscribe(WriteContext writer)
        {
            Stream s = writer.output;
            s.WriteByte((byte)'[');
            for (int i = 0; i < objects.Count; i++)
            {
                if (i != 0) s.WriteByte((byte)' ');
                IChainNode o = objects[i];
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
                    continue;
                }
                o.Subscribe(writer);
            }
            s.WriteByte((byte)']');
        }
        public IChainNode Clone()
        {
            PdfArray ret = new PdfArray();
            ret.objects.AddRange(objects);
			return ret;
        }
        public override string ToString()
        {
            string ret = "";
            ret += "[";
            for (int i = 0; i < objects.Count; i++)
            {
                if (i != 0) ret += ' ';
                ret += objects[i].ToString();
            }
            ret += "]";
            return ret;
        }

        public void Bind(CrossRefBuilder builder)
        {
            for (int index = 0; index < Count; index++)
            {
                IChainNode obj = getObj(index);
                if (obj != null)
                    obj.Bind(builder);
                else
                    throw new Bytescout.PDF.PDFException("Array element could not be resolved.");
            }
        }

        public void Clear()
        {
            objects.Clear();
        }

        internal int IndexOf(IChainNode obj)
        {
            return objects.IndexOf(obj);
        }

        private IChainNode getObj (int index)
        {
            if (index < 0 || index >= objects.Count)
                return null;
            IChainNode obj = objects[index];
			if (obj is PdfReference) objects[index] = ((obj as PdfReference).Resolve());
            return objects[index];
        }

        private readonly List<IChainNode> objects;
    }
    internal class PdfBoolean : IChainNode
    {
        public PdfBoolean(bool val)
        {
            this.val = val;
        }
        public bool GetValue()
        {
            return val;
        }
        public int Index
        {
            get
            {
                return -1;
            }
            set
            {}
        }
        public void Subscribe(WriteContext writer)
        {
            Stream s = writer.output;
            if (val)
            {
                s.WriteByte((byte)'t');
                s.WriteByte((byte)'r');
                s.WriteByte((byte)'u');
                s.WriteByte((byte)'e');
            }
            else
            {
                s.WriteByte((byte)'f');
                s.WriteByte((byte)'a');
                s.WriteByte((byte)'l');
                s.WriteByte((byte)'s');
                s.WriteByte((byte)'e');
            }
        }

        public IChainNode Clone()
        {
            return new PdfBoolean(val);
        }
        public override string ToString()
        {
            return val ? PDFConst.true8 : PDFConst.false8;
        }

        public void Bind(CrossRefBuilder builder)
        {
        }

        private readonly bool val;
    }
