/*
 * Typed collection wrappers for the program's model objects, plus one routine that writes a small
 * nested XML element group. Most of the classes keep a private ArrayList and expose casting
 * indexers, Count, Add and sometimes Clear or ToArray. NaturalSortedMap and IntKeyedTable keep
 * entries ordered by key in a SortedList, and LookupTable uses a Hashtable. StringMap and
 * UniqueItemList pair a Hashtable with an ArrayList so that a key lookup and an insertion-order
 * position are both available. No class here has static fields, so instances share no state and
 * need no particular call order.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Holds a single static writer method and has no fields.
/// </summary>
internal class XmlFragmentWriter
{
    /// <summary>
    /// Writes nothing unless the source's blsc text is non-empty; the output goes to the caller's
    /// open writer, which must be positioned where an element may start.
    /// </summary>
    public static void WriteFragment(XmlWriter writer, FragmentSource source)
    {
        string value = source.blsc;
        // A null or empty blsc ends the call before any element is opened, so the writer is left
        // exactly as it was.
        if (value == null || source.blsc == "")
        {
            return;
        }
        // Opens the outer element; every element opened from here is closed before the method
        // returns, so the writer's nesting stays balanced.
        writer.WriteStartElement(Messages.beri("", 62440));
        // The content written by cxg.apjk lands inside the outer element because it runs after the
        // start tag and before any end tag.
        cxg.apjk(writer, source);
        // WriteElementString writes a complete element with empty text, so it needs no matching
        // end call.
        writer.WriteElementString(Messages.beri("", 58579), "");
        writer.WriteStartElement(Messages.beri("", 60856));
        // The attribute must be written while this child is still the open element, before
        // WriteEndElement below.
        writer.WriteAttributeString(Messages.beri("", 58555), Messages.beri("", 62858));
        // The first end call closes the attribute-carrying child and the second closes the outer
        // element; swapping them with the start calls would nest the XML differently.
        writer.WriteEndElement();
        writer.WriteEndElement();
    }
}


/// <summary>
/// Indexable, enumerable list of Item objects stored in an untyped ArrayList.
/// </summary>
internal class ItemList2 : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    /// <summary>
    /// The getter uses as, so a slot holding null comes back as null, while an index outside 0 to
    /// Count-1 throws ArgumentOutOfRangeException.
    /// </summary>
    public Item this[int index]
    {
        get
        {
            return items[index] as Item;
        }
        set
        {
            items[index] = value;
        }
    }
    
    private ArrayList items;
    
    public ItemList2()
    {
        items = new ArrayList();
    }
    
    /// <summary>
    /// The capacity only presizes the ArrayList; Count still starts at zero.
    /// </summary>
    public ItemList2(int capacity)
    {
        items = new ArrayList(capacity);
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(Item item)
    {
        items.Add(item);
    }
    
    /// <summary>
    /// Returns a new Item array in list order, so changing the array does not change the list.
    /// </summary>
    public virtual Item[] ToArray()
    {
        return items.ToArray(typeof(Item)) as Item[];
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// A named alias of List&lt;Action2&gt; that adds no members and inherits every List&lt;T&gt;
/// operation.
/// </summary>
internal class ActionList : List<Action2>
{
}


/// <summary>
/// Enumerable list of Handler objects with index-based reads but no setter or removal.
/// </summary>
internal class HandlerList : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public Handler this[int index]
    {
        get
        {
            // A direct cast, so a stored object of another type would throw InvalidCastException
            // rather than return null.
            return (Handler)items[index];
        }
    }
    
    private ArrayList items = new ArrayList();
    
    public virtual int IndexOf(Handler handler)
    {
        return items.IndexOf(handler);
    }
    
    /// <summary>
    /// Returns the zero-based position the handler was stored at, which equals Count before the
    /// call.
    /// </summary>
    public virtual int Add(Handler value)
    {
        return items.Add(value);
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Ordered list of Quadrant objects; Add places no limit on how many are stored.
/// </summary>
internal class QuadrantList
{
    public Quadrant this[int index]
    {
        get
        {
            
            // Indices 0 to 3 and any other index all read quadrants[index], so the result is the
            // same for each path and an index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            switch(index)
            {
            case 0:
                return (Quadrant)quadrants[0];
            case 1:
                return (Quadrant)quadrants[1];
            case 2:
                return (Quadrant)quadrants[2];
            case 3:
                return (Quadrant)quadrants[3];
            default:
                return (Quadrant)quadrants[index];
            }
        }
    }
    
    /// <summary>
    /// Protected, so derived classes can read or fill the same store the indexer and Count use.
    /// </summary>
    protected ArrayList quadrants = new ArrayList();
    
    public int Count
    {
        get
        {
            return quadrants.Count;
        }
    }
    
    public void Add(Quadrant item)
    {
        quadrants.Add(item);
    }
    
    public void Clear()
    {
        quadrants.Clear();
    }
}


/// <summary>
/// Enumerable, indexable list of Segment objects with presizing, array copy and Clear.
/// </summary>
internal class SegmentList : IEnumerable
{
    private ArrayList items;
    
    public SegmentList()
    {
        items = new ArrayList();
    }
    
    public SegmentList(int capacity)
    {
        items = new ArrayList(capacity);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public Segment this[int index]
    {
        get
        {
            // A null slot reads back as null; the setter replaces an existing slot and cannot grow
            // the list.
            return items[index] as Segment;
        }
        set
        {
            items[index] = value;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(Segment item)
    {
        items.Add(item);
    }
    
    public virtual Segment[] ToArray()
    {
        // Copies the segments into a new typed array in stored order.
        return items.ToArray(typeof(Segment)) as Segment[];
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// Map from string key to NamedValue, ordered by NaturalComparer rather than by plain string order.
/// </summary>
internal class NaturalSortedMap
{
    public NamedValue this[string key]
    {
        get
        {
            // The SortedList looks keys up through NaturalComparer, so a key the comparer rates
            // equal to a stored key finds that entry; a key with no match yields null.
            return (NamedValue)entries[key];
        }
    }
    
    private SortedList entries = new SortedList(new NaturalSortedMap.NaturalComparer());
    
    public void Add(NamedValue value)
    {
        // The key is the value's bkum text; adding a key the comparer rates equal to an existing
        // one throws ArgumentException.
        entries.Add(value.bkum, value);
    }
    
    public int Count
    {
        get
        {
            return entries.Count;
        }
    }
    
    public bool ContainsKey(string key)
    {
        return entries.ContainsKey(key);
    }
    
    /// <summary>
    /// Index is a position in sorted key order, from 0 to Count-1, matching KeyAt for the same
    /// index.
    /// </summary>
    public NamedValue ValueAt(int index)
    {
        return (NamedValue)entries.GetByIndex(index);
    }
    
    public string KeyAt(int index)
    {
        return (string)entries.GetKey(index);
    }
    
    public virtual ICollection Keys
    {
        get
        {
            return entries.Keys;
        }
    }
    
    /// <summary>
    /// Orders keys by their numeric tail first and their non-digit prefix second.
    /// </summary>
    internal class NaturalComparer : IComparer
    {
        int System.Collections.IComparer.Compare(object xx, object yy)
        {
            // Each key is cast to string, so a key of another type throws InvalidCastException.
            string left = (string)xx;
            string right = (string)yy;
            int leftIndex = 0;
            // Both scans stop at the first digit, so each index ends up as the length of the
            // leading non-digit prefix.
            while (leftIndex < left.Length && !char.IsDigit(left[leftIndex])) {
                leftIndex++;
            }
            int rightIndex = 0;
            for (; rightIndex < right.Length && !char.IsDigit(right[rightIndex]); rightIndex++) {
            }
            // A key with no digit counts as number 0; the text from the first digit to the end
            // must parse as an int, so a key such as a1b throws FormatException and too many
            // digits throw OverflowException.
            int leftNumber = leftIndex < left.Length ? int.Parse(left.Substring(leftIndex)) : 0;
            int rightNumber = rightIndex < right.Length ? int.Parse(right.Substring(rightIndex)) : 0;
            // Numbers decide first: for p2 and p10 the tails give 2 and 10, so p2 sorts first, and
            // b1 sorts before a2 because 1 is less than 2 whatever the prefixes.
            if (leftNumber < rightNumber) {
                return -1;
            }
            if (leftNumber > rightNumber) {
                return 1;
            }
            // Only when the numbers tie are the prefixes compared, through the ushort each one
            // maps to under dkb.atbu.
            ushort leftPrefix = dkb.atbu(left.Substring(0, leftIndex));
            ushort rightPrefix = dkb.atbu(right.Substring(0, rightIndex));
            if (leftPrefix < rightPrefix) {
                return -1;
            }
            if (leftPrefix > rightPrefix) {
                return 1;
            }
            // Zero makes the SortedList treat the keys as the same; a01 and a1 both parse to 1
            // with the same prefix, so they collide.
            return 0;
        }
    }
}


/// <summary>
/// List of Record2 objects; its enumerator comes from Enumerate rather than GetEnumerator, so
/// foreach cannot take the list directly.
/// </summary>
internal class RecordList
{
    private ArrayList items;
    
    public RecordList()
    {
        items = new ArrayList();
    }
    
    public RecordList(int capacity)
    {
        items = new ArrayList(capacity);
    }
    
    public IEnumerator Enumerate()
    {
        return items.GetEnumerator();
    }
    
    public Record2 this[int index]
    {
        get
        {
            return items[index] as Record2;
        }
        set
        {
            items[index] = value;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(Record2 item)
    {
        items.Add(item);
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// Map from int key to IndexedValue, kept in ascending key order by the SortedList default
/// comparer.
/// </summary>
internal class IntKeyedTable
{
    public IndexedValue this[int key]
    {
        get
        {
            // A key not in the table yields null instead of throwing.
            return (IndexedValue)entries[key];
        }
    }
    
    private SortedList entries = new SortedList();
    
    public void Add(IndexedValue value)
    {
        // The key is the value's bkun; a repeated key throws ArgumentException and leaves the
        // table unchanged.
        entries.Add(value.bkun, value);
    }
    
    public int Count
    {
        get
        {
            return entries.Count;
        }
    }
    
    public bool ContainsKey(int key)
    {
        return entries.ContainsKey(key);
    }
    
    /// <summary>
    /// Index is a position in ascending key order: after adding keys 7, 2 and 5, ValueAt(0) holds
    /// key 2 and ValueAt(2) holds key 7.
    /// </summary>
    public IndexedValue ValueAt(int index)
    {
        return (IndexedValue)entries.GetByIndex(index);
    }
    
    public int KeyAt(int index)
    {
        return (int)entries.GetKey(index);
    }
    
    public virtual ICollection Keys
    {
        get
        {
            return entries.Keys;
        }
    }
}


/// <summary>
/// Enumerable list of View objects that can be seeded from an existing collection.
/// </summary>
internal class ViewList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public ViewList()
    {
        items = new ArrayList();
    }
    
    /// <summary>
    /// Starts the list with a copy of the collection's elements in its enumeration order, replacing
    /// the list made by the field initializer.
    /// </summary>
    public ViewList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(View item)
    {
        items.Add(item);
    }
    
    public View this[int index]
    {
        get
        {
            return items[index] as View;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable, indexable list of Marker objects with presizing, array copy and Clear.
/// </summary>
internal class MarkerList : IEnumerable
{
    private ArrayList items;
    
    public MarkerList()
    {
        items = new ArrayList();
    }
    
    public MarkerList(int capacity)
    {
        items = new ArrayList(capacity);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public Marker this[int index]
    {
        get
        {
            return items[index] as Marker;
        }
        set
        {
            items[index] = value;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(Marker item)
    {
        items.Add(item);
    }
    
    public virtual Marker[] ToArray()
    {
        return items.ToArray(typeof(Marker)) as Marker[];
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// Enumerable list of Context objects with read-only indexing, optionally seeded from a collection.
/// </summary>
internal class ContextList : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    private ArrayList items = new ArrayList();
    
    public ContextList()
    {
        items = new ArrayList();
    }
    
    public ContextList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public void Add(Context item)
    {
        items.Add(item);
    }
    
    public Context this[int index]
    {
        get
        {
            return items[index] as Context;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list of Variant objects with position lookup and no setter.
/// </summary>
internal class VariantList : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public Variant this[int index]
    {
        get
        {
            return (Variant)items[index];
        }
    }
    
    private ArrayList items = new ArrayList();
    
    /// <summary>
    /// Searches with Equals from the front and returns the first match's position, or -1 when there
    /// is none.
    /// </summary>
    public virtual int IndexOf(Variant variant)
    {
        return items.IndexOf(variant);
    }
    
    public virtual int Add(Variant value)
    {
        return items.Add(value);
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list searched by the bkrp key of its NamedItem elements.
/// </summary>
internal class NamedItemList : IEnumerable
{
    public NamedItemList()
    {
    }
    
    private ArrayList items = new ArrayList();
    
    public void Add(NamedItem item)
    {
        // Stores the object that aoqx returns rather than the passed item itself.
        items.Add(item.aoqx());
    }
    
    /// <summary>
    /// Seeds the list with the collection's elements; the key indexer casts each element to
    /// NamedItem, so an element of another type throws InvalidCastException during a search.
    /// </summary>
    public NamedItemList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    /// <summary>
    /// Linear search returning the first item whose bkrp equals the key by string value, or null
    /// when none matches.
    /// </summary>
    public NamedItem this[string key]
    {
        get
        {
            foreach (NamedItem item in items) {
                if (item.bkrp == key) {
                    return item;
                }
            }
            return null;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list of Entity objects whose hash code is built from its elements.
/// </summary>
internal class EntityList : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    private ArrayList items = new ArrayList();
    
    public Entity this[int index]
    {
        get
        {
            return items[index] as Entity;
        }
    }
    
    public virtual int IndexOf(Entity entity)
    {
        return items.IndexOf(entity);
    }
    
    public virtual int Add(Entity value)
    {
        return items.Add(value);
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    /// <summary>
    /// XORs the element hashes, so order does not matter: hashes 5 and 3 give 6 in either order,
    /// and an element added twice cancels itself out.
    /// </summary>
    public override int GetHashCode()
    {
        if (items.Count == 0) {
            // An empty list falls back to the object's own base hash.
            return base.GetHashCode();
        }
        int hash = items[0].GetHashCode();
        for (int i = 1; i < items.Count; i++) {
            hash ^= items[i].GetHashCode();
        }
        return hash;
    }
}


/// <summary>
/// Hashtable map from int key to Lookup with no ordering of its keys.
/// </summary>
internal class LookupTable
{
    public Lookup this[int key]
    {
        get
        {
            // A key that was never added yields null.
            return (Lookup)entries[key];
        }
    }
    
    private Hashtable entries = new Hashtable();
    
    public void Add(int key, Lookup value)
    {
        // A key already present throws ArgumentException.
        entries.Add(key, value);
    }
    
    public bool ContainsKey(int key)
    {
        return entries.ContainsKey(key);
    }
    
    public virtual ICollection Keys
    {
        get
        {
            return entries.Keys;
        }
    }
}


/// <summary>
/// Enumerable list of Change objects, optionally seeded from a collection, with Clear.
/// </summary>
internal class ChangeList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public ChangeList()
    {
        items = new ArrayList();
    }
    
    public ChangeList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(Change item)
    {
        items.Add(item);
    }
    
    public Change this[int index]
    {
        get
        {
            return items[index] as Change;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// Enumerable list of Tag objects, optionally seeded from a collection.
/// </summary>
internal class TagList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public TagList()
    {
        items = new ArrayList();
    }
    
    public TagList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(Tag item)
    {
        items.Add(item);
    }
    
    public Tag this[int index]
    {
        get
        {
            return items[index] as Tag;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list of Result objects, optionally seeded from a collection.
/// </summary>
internal class ResultList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public ResultList()
    {
        items = new ArrayList();
    }
    
    public ResultList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(Result item)
    {
        items.Add(item);
    }
    
    public Result this[int index]
    {
        get
        {
            return items[index] as Result;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list of Option objects, optionally seeded from a collection.
/// </summary>
internal class OptionList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public OptionList()
    {
        items = new ArrayList();
    }
    
    public OptionList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(Option item)
    {
        items.Add(item);
    }
    
    public Option this[int index]
    {
        get
        {
            return items[index] as Option;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// Enumerable list of Part objects, optionally seeded from a collection.
/// </summary>
internal class PartList : IEnumerable
{
    private ArrayList items = new ArrayList();
    
    public PartList()
    {
        items = new ArrayList();
    }
    
    public PartList(ICollection collection)
    {
        items = new ArrayList(collection);
    }
    
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public void Add(Part item)
    {
        items.Add(item);
    }
    
    public Part this[int index]
    {
        get
        {
            return items[index] as Part;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}


/// <summary>
/// String-to-string map that also remembers the order keys were added.
/// </summary>
internal class StringMap
{
    public string this[string key]
    {
        get
        {
            return values[key] as string;
        }
    }
    
    /// <summary>
    /// Index is an insertion position and returns the key, not the value: after Add("x","1") and
    /// Add("y","2"), this[1] is y.
    /// </summary>
    public string this[int index]
    {
        get
        {
            return keys[index] as string;
        }
    }
    
    private Hashtable values = new Hashtable();
    
    /// <summary>
    /// Holds keys in insertion order, parallel to the Hashtable, and supplies Count.
    /// </summary>
    private ArrayList keys = new ArrayList();
    
    public int Count
    {
        get
        {
            return keys.Count;
        }
    }
    
    public void Add(string key, string value)
    {
        // The Hashtable is updated first, so a duplicate key throws before the order list changes
        // and the two stores stay in step.
        values.Add(key, value);
        keys.Add(key);
    }
    
    public bool ContainsKey(string key)
    {
        return values.ContainsKey(key);
    }
    
    public bool ContainsValue(string value)
    {
        return values.ContainsValue(value);
    }
    
    /// <summary>
    /// Returns the first key found holding the value in Hashtable enumeration order, which need not
    /// be insertion order, or null when no key holds it.
    /// </summary>
    public string KeyOf(string value)
    {
        string result = null;
        foreach (string key in values.Keys) {
            if (values[key] as string == value) {
                result = key;
                break;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Returns null rather than an empty list when no key holds the value.
    /// </summary>
    public List<string> KeysOf(string value)
    {
        List<string> result = new List<string>();
        foreach (string key in values.Keys) {
            if (values[key] as string == value) {
                result.Add(key);
            }
        }
        if (result.Count > 0) {
            return result;
        }
        return null;
    }
    
    public virtual ICollection Keys
    {
        get
        {
            // Enumerates in Hashtable order; use the int indexer for insertion order.
            return values.Keys;
        }
    }
}


/// <summary>
/// List of UniqueItem objects that records where each distinct item first appears, using Hashtable
/// equality.
/// </summary>
internal class UniqueItemList
{
    private ArrayList items = new ArrayList();
    
    /// <summary>
    /// Maps each distinct item to the list position of its first occurrence.
    /// </summary>
    private Hashtable indices = new Hashtable();
    
    public UniqueItem this[int index]
    {
        get
        {
            return items[index] as UniqueItem;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(UniqueItem item)
    {
        // A repeated item is still appended, but its recorded position stays at the first
        // occurrence.
        if (IndexOf(item) == -1) {
            indices.Add(item, items.Count);
        }
        items.Add(item);
    }
    
    public UniqueItemList()
    {
    }
    
    protected int IndexOf(UniqueItem item)
    {
        if (indices.ContainsKey(item)) {
            return (int)indices[item];
        }
        return -1;
    }
    
    /// <summary>
    /// Appends only new items and returns the item's position: adding A then B returns 0 and 1, and
    /// adding A again returns 0 without growing the list.
    /// </summary>
    public int AddUnique(UniqueItem item)
    {
        int index = IndexOf(item);
        if (index != -1) {
            return index;
        }
        indices.Add(item, items.Count);
        items.Add(item);
        return items.Count - 1;
    }
}


/// <summary>
/// List of Component objects with lookup by position or by name.
/// </summary>
internal class ComponentList
{
    private ArrayList items;
    
    public ComponentList()
    {
        items = new ArrayList();
    }
    
    public ComponentList(int capacity)
    {
        items = new ArrayList(capacity);
    }
    
    public IEnumerator Enumerate()
    {
        return items.GetEnumerator();
    }
    
    public Component this[int index]
    {
        get
        {
            return items[index] as Component;
        }
        set
        {
            items[index] = value;
        }
    }
    
    /// <summary>
    /// Linear, case-insensitive search through culture-sensitive ToUpper that returns the first
    /// matching component or null; a null name throws NullReferenceException.
    /// </summary>
    public Component this[string Name]
    {
        get
        {
            for (int i = 0; i < items.Count; i++) {
                if (this[i].Name.ToUpper() == Name.ToUpper()) {
                    return this[i];
                }
            }
            return null;
        }
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
    
    public void Add(Component item)
    {
        items.Add(item);
    }
    
    public virtual Component[] ToArray()
    {
        return items.ToArray(typeof(Component)) as Component[];
    }
    
    public void Clear()
    {
        items.Clear();
    }
}


/// <summary>
/// Enumerable list of Binding objects with position lookup and no setter.
/// </summary>
internal class BindingList : IEnumerable
{
    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    
    public Binding this[int index]
    {
        get
        {
            return (Binding)items[index];
        }
    }
    
    private ArrayList items = new ArrayList();
    
    public virtual int IndexOf(Binding binding)
    {
        return items.IndexOf(binding);
    }
    
    public virtual int Add(Binding value)
    {
        return items.Add(value);
    }
    
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}
