/*
 * Wraps a list of element nodes and keeps a parallel list of typed annotation wrappers built from
 * it, so that adds and removals through the collection update both lists together. On load, each
 * node is sorted into a concrete annotation class by a subtype name, and for one subtype also by a
 * kind name and flag bits. Named annotations are grouped by partial name and then given normalized
 * full names, which are stored in FieldsByName. Add clones an annotation into this collection's
 * factory and context and registers it, and removal unregisters it and drops nodes chained to it.
 * The static merge routines combine the named annotations of two groups: same-named pairs are
 * joined under a shared parent, or the incoming one is renamed with a numeric suffix so keys stay
 * unique.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

class AnnotationCollection : IEnumerable<Annotation>, IEnumerable
{
    /// <summary>
    /// The underlying node list. Add and RemoveAnnotationAt edit it alongside annotations, the
    /// loading constructor reads it, and GetElements hands out this same instance.
    /// </summary>
    private readonly ElementList elements;
    /// <summary>
    /// Wrappers in load or add order. The indices stored in indicesByName are positions in this
    /// list as LoadAnnotations built it.
    /// </summary>
    private readonly List<Annotation> annotations = new List<Annotation>();
    /// <summary>
    /// Not readonly because CloneFor assigns it on the new copy in an object initializer, after the
    /// constructor has run.
    /// </summary>
    private LoadContext context;
    /// <summary>
    /// May be null, so Add and RemoveAnnotationAt check it before registering or unregistering.
    /// </summary>
    private readonly IObjectFactory factory;
    /// <summary>
    /// Maps a partial name to the positions in annotations of every named annotation loaded with
    /// that name. MergeAnnotations treats an empty map as a sign that the collection still needs
    /// loading.
    /// </summary>
    private Dictionary<string, List<int>> indicesByName = new Dictionary<string, List<int>>();
    /// <summary>
    /// Maps a normalized full name to an annotation, filled by BuildFieldNames. When several
    /// annotations share a full name, the first one added is kept.
    /// </summary>
    public Dictionary<string, Annotation> FieldsByName = new Dictionary<string, Annotation>();

    public Annotation this[int index]
    {
        get
        {
            // An index outside the list throws from List<T>, not from this class.
            return annotations[index];
        }
    }

    public Annotation this[string name]
    {
        get
        {
            // This is a linear scan in list order. For each annotation the full name is tested
            // before the partial name. An earlier annotation whose partial name matches therefore
            // wins over a later one whose full name matches. Annotations that are not
            // NamedAnnotation are never matched, and the getter returns null when nothing matches.
            foreach (Annotation annotation in annotations)
            {
                NamedAnnotation field = annotation as NamedAnnotation;
                if (field != null)
                {
                    if (field.FullName == name)
                        return field;
                    if (field.PartialName == name)
                        return field;
                }
            }
            return null;
        }
    }

    public int Count
    {
        get
        {
            return annotations.Count;
        }
    }

    internal AnnotationCollection(IObjectFactory pdfForm, LoadContext loadContext)
    {
        // No load happens here, so indicesByName and FieldsByName stay empty until something calls
        // LoadAnnotations.
        elements = new ElementList();
        factory = pdfForm;
        context = loadContext;
    }

    internal AnnotationCollection(ElementList anot, IObjectFactory pdfForm, LoadContext loadContext)
    {
        // The given list is kept as is and becomes the backing list, then wrappers are built from
        // it at once.
        elements = anot;
        factory = pdfForm;
        context = loadContext;
        LoadAnnotations();
    }

    /// <summary>
    /// The passed annotation is not inserted itself. A clone bound to this collection's factory and
    /// context goes into both lists, so the caller's object stays separate from this collection.
    /// </summary>
    public void Add(Annotation annotation)
    {
        // The exception is thrown without a parameter name.
        if (annotation == null)
            throw new ArgumentNullException();
        Annotation clone = annotation.CloneInto(factory, context);
        annotations.Add(clone);
        elements.Add(clone.Node);
        // The type test uses the original annotation, not the clone. The registration branch is an
        // else-if, so an annotation that is a ReferenceAnnotation only takes the container branch.
        if (annotation is ReferenceAnnotation)
        {
            ContainerAnnotation container = (annotation as ReferenceAnnotation).Container;
            if (container != null)
            {
                // The container is cloned too and parented to the new clone. Its node is stored
                // under a key on the clone's node and appended after the clone's node, so it sits
                // next to its owner in the element list.
                Annotation containerClone = container.CloneInto(factory, context);
                (containerClone as ContainerAnnotation).SetParent(clone);
                clone.Node.Set(ResourceKeys.GetString("", 61939), containerClone.Node);
                elements.Add(containerClone.Node);
            }
        }
        else if (annotation is NamedAnnotation)
        {
            if (factory != null)
            {
                factory.Register(clone as NamedAnnotation);
            }
        }
    }

    public void RemoveAnnotationAt(int index)
    {
        // An out-of-range index throws IndexOutOfRangeException, which differs from the
        // ArgumentOutOfRangeException the indexer gets from List<T>.
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();
        Annotation annotation = annotations[index];
        annotations.RemoveAt(index);
        RemoveElement(annotation.Node);
        if (annotation is ReferenceAnnotation)
        {
            ContainerAnnotation container = (annotation as ReferenceAnnotation).Container;
            if (container != null)
                RemoveElement(container.Node);
            // Removes a chain of dependent nodes. It finds a node whose entry under one key is the
            // current node, removes that node and the node it links under a second key, then makes
            // it current. For example, with elements [B, C] where B points to the removed A and C
            // points to B, both B and C are removed.
            ElementNode current = annotation.Node;
            for (int i = 0; i < elements.Count;)
            {
                ElementNode node = elements[i] as ElementNode;
                ElementNode parent = node[ResourceKeys.GetString("", 62820)] as ElementNode;
                if (parent != null && parent == current)
                {
                    RemoveElement(node);
                    ElementNode linked = node[ResourceKeys.GetString("", 61155)] as ElementNode;
                    if (linked != null)
                        RemoveElement(linked);
                    current = node;
                    // The scan restarts at 0 after each removal, because removing shifts later
                    // indices and the next link in the chain may sit anywhere. A chain of k links
                    // therefore costs about k full scans.
                    i = 0;
                }
                else i++;
            }
        }
        // Named annotations are unregistered only when a factory is present, which mirrors the
        // registration in Add.
        if (annotation is NamedAnnotation && factory != null)
            factory.Unregister(annotation as NamedAnnotation);
    }

    public void RemoveAll()
    {
        // The count is captured once and index 0 is removed each time. Each removal shifts the
        // rest down, so after count passes the collection is empty. Removing at a rising index
        // instead would skip every other item.
        for (int count = Count, i = 0; i < count; ++i)
            RemoveAnnotationAt(0);
    }

    internal ElementList GetElements()
    {
        // Returns the live list. Edits made through it change the nodes without updating
        // annotations.
        return elements;
    }

    internal AnnotationCollection CloneFor(IObjectFactory targetFactory, LoadContext targetContext)
    {
        // The constructor gets the source context, but the initializer replaces it with
        // targetContext before any Add runs. So every clone is made with targetFactory and
        // targetContext, and each named one is registered with targetFactory.
        AnnotationCollection copy = new AnnotationCollection(targetFactory, context) { context = targetContext };
        // Copies go through Add, which clones each annotation again. The copy is built by adding,
        // not loading, so its indicesByName stays empty.
        for (int i = 0; i < annotations.Count; i++)
            copy.Add(annotations[i]);
        return copy;
    }

    private void RemoveElement(ElementNode element)
    {
        // Removes only the first entry equal to the given node and does nothing when none matches.
        for (int index = 0; index < elements.Count; ++index)
        {
            if (elements[index] == element)
            {
                elements.RemoveAt(index);
                break;
            }
        }
    }

    private void LoadAnnotations()
    {
        // Builds one wrapper per recognized node, in list order. Nodes that are not ElementNode,
        // and nodes with an unrecognized subtype name, produce no wrapper.
        annotations.Clear();
        for (int i = 0; i < elements.Count; i++)
        {
            ElementNode node = elements[i] as ElementNode;
            if (node == null)
                continue;
            // The loop always ends at the break below, so it acts as a single check: a node is
            // processed only when its entry under this key is absent.
            while (node[ResourceKeys.GetString("", 61871)] == null)
            {
                FontNameRecord subtype = node[ResourceKeys.GetString("", 59044)] as FontNameRecord;
                if (subtype != null)
                {
                    Annotation dm = null;
                    string type = subtype.GetName();
                    // Each known subtype name maps to exactly one wrapper class. Only the special
                    // subtype tested last goes through the kind and flag checks that follow.
                    if (type == ResourceKeys.GetString("", 59362))
                        dm = new ClassAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 62353))
                        dm = new InterfaceAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61723))
                        dm = new EnumAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 62314))
                        dm = new StructAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 58976))
                        dm = new AttributeAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61773))
                        dm = new NamespaceAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 58439))
                        dm = new ModuleAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 57786))
                        dm = new AssemblyAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 60381))
                        dm = new TypeParamAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 58823))
                        dm = new ArrayAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61277))
                        dm = new PointerAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61410))
                        dm = new RefAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61303))
                        dm = new NullableAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 58087))
                        dm = new GenericAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 63091))
                        dm = new ByRefAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 60263))
                        dm = new DynamicAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 57910))
                        dm = new TupleAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 63471))
                        dm = new IndexAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 61586))
                        dm = new DelegateAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 59254))
                        dm = new ExtensionAnnotation(node, factory);
                    else if (type == ResourceKeys.GetString("", 63302))
                    {
                        // The kind name is read from the node first. If the node lacks it, the
                        // entry on the node referenced under another key is used instead, so a
                        // node can inherit its kind.
                        FontNameRecord fieldType = node[ResourceKeys.GetString("", 59289)] as FontNameRecord;
                        if (fieldType == null)
                        {
                            ElementNode parentNode = node[ResourceKeys.GetString("", 57548)] as ElementNode;
                            if (parentNode != null)
                                fieldType = parentNode[ResourceKeys.GetString("", 59289)] as FontNameRecord;
                        }
                        if (fieldType != null)
                        {
                            string kind = fieldType.GetName();
                            if (kind == ResourceKeys.GetString("", 59263))
                            {
                                dm = new SimpleAnnotation(node, factory);
                            }
                            else if (kind == ResourceKeys.GetString("", 57792))
                            {
                                // Bit 17 (value 131072) picks the single-choice class. For
                                // example, flags 0x20000 gives (0x20000 >> 17) % 2 = 1, so a
                                // SingleChoiceField is created. Flags 0 gives a MultiChoiceField.
                                uint flags = GetFlags(node);
                                if ((flags >> 17) % 2 != 0)
                                    dm = new SingleChoiceField(node, factory);
                                else dm = new MultiChoiceField(node, factory);
                            }
                            else if (kind == ResourceKeys.GetString("", 59861))
                            {
                                uint flags = GetFlags(node);
                                // Bit 16 is tested before bit 15. Flags 0x18000 has both bits set
                                // and yields a FieldAnnotation, 0x8000 yields a
                                // PropertyAnnotation, and 0 yields a MethodAnnotation.
                                if ((flags >> 16) % 2 != 0)
                                    dm = new FieldAnnotation(node, factory);
                                else if ((flags >> 15) % 2 != 0)
                                    dm = new PropertyAnnotation(node, factory);
                                else dm = new MethodAnnotation(node, factory);
                            }
                            // Only wrappers made for the special subtype are indexed by name.
                            // Other subtypes never enter indicesByName or FieldsByName.
                            if (dm != null)
                            {
                                NamedAnnotation field = dm as NamedAnnotation;
                                string name = field.PartialName;
                                // The position is annotations.Count taken before the Add below, so
                                // it equals the index the wrapper will occupy.
                                int index = annotations.Count;
                                if (indicesByName.ContainsKey(name))
                                {
                                    indicesByName[name].Add(index);
                                }
                                else indicesByName.Add(name, new List<int>() { index });
                            }
                        }
                    }
                    if (dm != null)
                    {
                        // Each wrapper is initialized with the collection's context before it is
                        // added, so it is ready when it becomes visible through the indexers.
                        dm.Initialize(context, false);
                        annotations.Add(dm);
                    }
                }
                break;
            }
        }
        // Runs once after all nodes are read, because every position of every shared name must
        // already be known.
        BuildFieldNames();
    }

    private void BuildFieldNames()
    {
        foreach (var entry in indicesByName)
        {
            string key = entry.Key.TrimEnd('.');
            StringBuilder sb = new StringBuilder(key.Length);
            for (int i = 0; i < key.Length; i++)
            {
                char ch = key[i];
                if (char.IsWhiteSpace(ch))
                    sb.Append(' ');
                else if (ch == '\u2212' || (char.IsPunctuation(ch) && char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.DashPunctuation))
                    sb.Append('-');
                else sb.Append(ch);
            }
            key = sb.ToString();
            // Both branches give every annotation sharing the partial name the same full name.
            // Only the first one of them is entered into FieldsByName.
            if (entry.Value.Count > 1)
            {
                for (int j = 0; j < entry.Value.Count; j++)
                {
                    NamedAnnotation field = annotations[entry.Value[j]] as NamedAnnotation;
                    field.FullName = key;
                    if (!FieldsByName.ContainsKey(field.FullName))
                        FieldsByName.Add(field.FullName, field);
                }
            }
            else
            {
                NamedAnnotation field = annotations[entry.Value[0]] as NamedAnnotation;
                field.FullName = key;
                if (!FieldsByName.ContainsKey(field.FullName))
                    FieldsByName.Add(field.FullName, field);
            }
        }
    }
    /// <summary>
    /// Merges the named annotations of set into those of row. It returns without effect when either
    /// group is null or set is empty. Keys from set that do not collide with row are left
    /// untouched. For a colliding key, each side is classed by whether it lacks a value entry and
    /// has a parent. The pair is then joined under a parent or renamed.
    /// </summary>
    internal static void MergeAnnotations(AnnotationGroup row, AnnotationGroup set, MergeTarget pageField, bool mergingRowField)
    {
        if (row == null)
        {
            return;
        }
        if (set == null)
        {
            return;
        }
        if (set.Count == 0)
        {
            return;
        }

        Dictionary<string, Annotation> firstfields;
        if (row.Count > 0)
        {
            // Loads a member lazily when its name index is empty, so FieldsByName is filled before
            // it is read.
            if (row[0].Annotations.indicesByName.Count == 0)
                row[0].Annotations.LoadAnnotations();
            // Copies the map so that the names added while renaming do not change
            // row[0].FieldsByName. Later row members contribute only keys not already present.
            firstfields = new Dictionary<string, Annotation>(row[0].Annotations.FieldsByName);
        }
        else firstfields = new Dictionary<string, Annotation>();
        for (int i = 1; i < row.Count; i++)
        {
            if (row[i].Annotations.indicesByName.Count == 0)
                row[i].Annotations.LoadAnnotations();
            foreach (KeyValuePair<string, Annotation> pair in row[i].Annotations.FieldsByName)
            {
                if (!firstfields.ContainsKey(pair.Key))
                    firstfields.Add(pair.Key, pair.Value);
            }
        }

        // A list rather than a dictionary, so the same key coming from several set members is
        // processed once per occurrence.
        List<KeyValuePair<string, Annotation>> secondfields = new List<KeyValuePair<string, Annotation>>(set[0].Annotations.FieldsByName);
        for (int i = 1; i < set.Count; i++)
        {
            if (set[i].Annotations.indicesByName.Count == 0)
                set[i].Annotations.LoadAnnotations();
            foreach (KeyValuePair<string, Annotation> pair in set[i].Annotations.FieldsByName)
            {
                secondfields.Add(pair);
            }
        }

        foreach (KeyValuePair<string, Annotation> pair in secondfields)
        {
            if (firstfields.ContainsKey(pair.Key))
            {
                NamedAnnotation firstField = firstfields[pair.Key] as NamedAnnotation;
                ByteString firstValue = firstField.Node[ResourceKeys.GetString("", 60656)] as ByteString;
                string firstFieldName = firstField.Node[ResourceKeys.GetString("", 57812)] != null ? firstField.Node[ResourceKeys.GetString("", 57812)].ToString() : "";
                ElementNode firstFieldParent = firstField.Node[ResourceKeys.GetString("", 62293)] as ElementNode;
                // When the node has no name entry of its own, this walks up the parent chain until
                // an ancestor has one. The name stays empty when no ancestor has one.
                while (firstFieldName == "" && firstFieldParent != null)
                {
                    if (firstFieldParent[ResourceKeys.GetString("", 57812)] != null)
                        firstFieldName = firstFieldParent[ResourceKeys.GetString("", 57812)].ToString();
                    firstFieldParent = firstFieldParent[ResourceKeys.GetString("", 62293)] as ElementNode;
                }
                // The climb above used up the parent variable, so it is reset to the immediate
                // parent for the tests below.
                firstFieldParent = firstField.Node[ResourceKeys.GetString("", 62293)] as ElementNode;
                NamedAnnotation secondField = pair.Value as NamedAnnotation;
                ByteString secondValue = secondField.Node[ResourceKeys.GetString("", 60656)] as ByteString;
                string secondFieldName = secondField.Node[ResourceKeys.GetString("", 57812)] != null ? secondField.Node[ResourceKeys.GetString("", 57812)].ToString() : "";
                ElementNode secondFieldParent = secondField.Node[ResourceKeys.GetString("", 62293)] as ElementNode;
                while (secondFieldName == "" && secondFieldParent != null)
                {
                    if (secondFieldParent[ResourceKeys.GetString("", 57812)] != null)
                        secondFieldName = secondFieldParent[ResourceKeys.GetString("", 57812)].ToString();
                    secondFieldParent = secondFieldParent[ResourceKeys.GetString("", 62293)] as ElementNode;
                }
                secondFieldParent = secondField.Node[ResourceKeys.GetString("", 62293)] as ElementNode;
                // Both sides have a parent and no value. In a row merge with equal names they are
                // joined; otherwise the incoming field is renamed.
                if (firstValue == null && firstFieldParent != null && secondValue == null && secondFieldParent != null)
                {
                    if (mergingRowField && firstFieldName == secondFieldName)
                    {
                        MergeAnnotationPair(firstField, secondField, firstFieldParent, secondFieldParent);
                    }
                    else
                    {
                        // Renames only when the key is the field's partial name, with or without
                        // trailing dots. It tries the key plus counter 0, 1, … followed by the
                        // suffix string until the result is free in firstfields.
                        if (pair.Key == secondField.PartialName || pair.Key == secondField.PartialName.TrimEnd('.'))
                        {
                            string newName = pair.Key;
                            int counter = 0;
                            while (firstfields.ContainsKey(newName))
                            {
                                if (pair.Key.EndsWith(ResourceKeys.GetString("", 59288)))
                                {
                                    newName = pair.Key.TrimEnd('.') + counter.ToString() + ResourceKeys.GetString("", 59288);
                                }
                                else newName = pair.Key + counter.ToString() + ResourceKeys.GetString("", 59288);
                                counter++;
                            }
                            secondField.PartialName = newName;
                            if (secondField is PropertyAnnotation && (secondField as PropertyAnnotation).NameSuffix != "")
                                secondField.FullName = newName + (firstField as PropertyAnnotation).NameSuffix;
                            else secondField.FullName = newName.TrimEnd('.');
                            // Recording the new full name makes later colliding pairs treat it as
                            // taken.
                            firstfields.Add(secondField.FullName, pair.Value);
                        }
                    }
                }
                else if (firstValue == null && firstFieldParent != null)
                {
                    if (mergingRowField && firstFieldName == secondFieldName)
                    {
                        MergeAnnotationPair(firstField, secondField, firstFieldParent, null);
                    }
                    else
                    {
                        ResolveNameCollision(pair, firstField, secondField, firstfields);
                    }
                }
                else if (secondValue == null && secondFieldParent != null)
                {
                    if (mergingRowField && firstFieldName == secondFieldName)
                    {
                        // The arguments are swapped so that the field owning the parent comes
                        // first, as MergeAnnotationPair expects.
                        MergeAnnotationPair(secondField, firstField, secondFieldParent, null);
                    }
                    else
                    {
                        ResolveNameCollision(pair, firstField, secondField, firstfields);
                    }
                }
                else
                {
                    // Neither side qualified above. For a row merge with equal names, a new parent
                    // node is built. Up to four shared entries move from the first field to the
                    // parent and are removed from both fields, and both nodes become its kids.
                    if (mergingRowField && firstFieldName == secondFieldName)
                    {
                        ElementNode parentNode = new ElementNode();
                        if (firstField.Node[ResourceKeys.GetString("", 63705)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 63705), firstField.Node[ResourceKeys.GetString("", 63705)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 63705));
                            secondField.Node.Remove(ResourceKeys.GetString("", 63705));
                        }
                        if (firstField.Node[ResourceKeys.GetString("", 60656)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 60656), firstField.Node[ResourceKeys.GetString("", 60656)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 60656));
                            secondField.Node.Remove(ResourceKeys.GetString("", 60656));
                        }
                        if (firstField.Node[ResourceKeys.GetString("", 59507)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 59507), firstField.Node[ResourceKeys.GetString("", 59507)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 59507));
                            secondField.Node.Remove(ResourceKeys.GetString("", 59507));
                        }
                        if (firstField.Node[ResourceKeys.GetString("", 57451)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 57451), firstField.Node[ResourceKeys.GetString("", 57451)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 57451));
                            secondField.Node.Remove(ResourceKeys.GetString("", 57451));
                        }
                        ElementList kids = new ElementList();
                        kids.Add(firstField.Node);
                        kids.Add(secondField.Node);
                        parentNode.Set(ResourceKeys.GetString("", 63067), kids);
                        NamedAnnotation parentField = null;
                        // The field type is read before its entry moves to the parent further
                        // down. Reading it after the move would find nothing on the child.
                        string fieldType = firstField.Node[ResourceKeys.GetString("", 57812)].ToString();
                        if (fieldType == ResourceKeys.GetString("", 63691))
                        {
                            FlaggedAnnotation flagged = firstField as FlaggedAnnotation;
                            // The field flag takes precedence over the property flag, matching the
                            // bit order used when loading. When the type matches none of the four
                            // names, parentField stays null and is still passed to AddField.
                            if (flagged.HasFieldFlag)
                                parentField = new FieldAnnotation(parentNode, row.Factory);
                            else if (flagged.HasPropertyFlag)
                                parentField = new PropertyAnnotation(parentNode, row.Factory);
                            else parentField = new MethodAnnotation(parentNode, row.Factory);
                        }
                        else if (fieldType == ResourceKeys.GetString("", 61818))
                        {
                            parentField = new SimpleAnnotation(parentNode, row.Factory);
                        }
                        else if (fieldType == ResourceKeys.GetString("", 60616))
                        {
                            ConditionalAnnotation choice = firstField as ConditionalAnnotation;
                            if (choice.IsSingleChoice)
                                parentField = new SingleChoiceField(parentNode, row.Factory);
                            else parentField = new MultiChoiceField(parentNode, row.Factory);
                        }
                        else if (fieldType == ResourceKeys.GetString("", 61593))
                        {
                            parentField = new EventAnnotation(parentNode, row.Factory);
                        }
                        if (firstField.Node[ResourceKeys.GetString("", 57812)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 57812), firstField.Node[ResourceKeys.GetString("", 57812)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 57812));
                            secondField.Node.Remove(ResourceKeys.GetString("", 57812));
                        }
                        if (firstField.Node[ResourceKeys.GetString("", 59519)] != null)
                        {
                            parentNode.Set(ResourceKeys.GetString("", 59519), firstField.Node[ResourceKeys.GetString("", 59519)]);
                            firstField.Node.Remove(ResourceKeys.GetString("", 59519));
                            secondField.Node.Remove(ResourceKeys.GetString("", 59519));
                        }
                        pageField.AddField(parentField);
                        // Both children are pointed at the new parent under the parent key, which
                        // completes the link in both directions.
                        firstField.Node.Set(ResourceKeys.GetString("", 62293), parentNode);
                        secondField.Node.Set(ResourceKeys.GetString("", 62293), parentNode);
                    }
                    else
                    {
                        ResolveNameCollision(pair, firstField, secondField, firstfields);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attaches the second field to the first field's parent. It copies one entry from the first
    /// node onto the second. Then it appends either all of the second parent's kids or the second
    /// node itself to the first parent's kids list. When that list is absent, nothing is appended.
    /// </summary>
    internal static void MergeAnnotationPair(NamedAnnotation pFirstField, NamedAnnotation pSecondField, ElementNode firstFieldParent, ElementNode secondFieldParent)
    {
        ElementNode dict = pSecondField.Node;
        dict.Set(ResourceKeys.GetString("", 57414), pFirstField.Node[ResourceKeys.GetString("", 57414)]);
        ElementList kids = firstFieldParent[ResourceKeys.GetString("", 60798)] as ElementList;
        if (kids != null)
        {
            if (secondFieldParent != null && secondFieldParent[ResourceKeys.GetString("", 60798)] != null)
            {
                ElementList secondKids = secondFieldParent[ResourceKeys.GetString("", 60798)] as ElementList;
                for (int i = 0; i < secondKids.Count; i++)
                    kids.Add(secondKids[i]);
            }
            else kids.Add(pSecondField.Node);
        }
        // When the first field's Name is empty and the second's is not, two entries are dropped
        // from the second node.
        if (pFirstField.Name == "" && pSecondField.Name != "")
        {
            pSecondField.Node.Remove(ResourceKeys.GetString("", 62846));
            pSecondField.Node.Remove(ResourceKeys.GetString("", 61044));
        }
        // For two SimpleAnnotations whose first parent has this entry, the second field's Text is
        // taken from it. The Text is "" when the entry is not a ByteString.
        if ((pFirstField is SimpleAnnotation && pSecondField is SimpleAnnotation) && firstFieldParent[ResourceKeys.GetString("", 62545)] != null)
        {
            SimpleAnnotation text = pSecondField as SimpleAnnotation;
            ByteString value = firstFieldParent[ResourceKeys.GetString("", 62545)] as ByteString;
            text.Text = value == null ? "" : value.GetText();
        }
    }
    /// <summary>
    /// Finds a free key by appending 0, 1, 2, … to the original key, never to the previous try.
    /// With "Qty" and "Qty0" taken, the result is "Qty1". It then updates the second field's names
    /// and records the full name.
    /// </summary>
    internal static void ResolveNameCollision(KeyValuePair<string, Annotation> newFieldPair, NamedAnnotation pFirstField, NamedAnnotation pSecondField, Dictionary<string, Annotation> firstfields)
    {
        string key = newFieldPair.Key;
        for (int suffix = 0; firstfields.ContainsKey(key); suffix++)
        {
            key = newFieldPair.Key + suffix.ToString();
        }
        pSecondField.PartialName = key;
        if (pSecondField is PropertyAnnotation && (pSecondField as PropertyAnnotation).NameSuffix != "")
        {
            // A property field with a non-empty suffix gets the first field's suffix appended to
            // its full name, while its partial name keeps the bare key.
            pSecondField.FullName = key + (pFirstField as PropertyAnnotation).NameSuffix;
        }
        else
        {
            pSecondField.FullName = key;
        }

        firstfields.Add(pSecondField.FullName, newFieldPair.Value);
    }


    private uint GetFlags(ElementNode aAnnotQ)
    {
        // Reads the flag set from the node, or else from the node referenced under another key.
        // The loop ends at the break, so only one parent level is tried.
        FlagSet flagSet = aAnnotQ[ResourceKeys.GetString("", 63362)] as FlagSet;
        while (flagSet == null)
        {
            ElementNode parentNode = aAnnotQ[ResourceKeys.GetString("", 61872)] as ElementNode;
            if (parentNode != null)
                flagSet = parentNode[ResourceKeys.GetString("", 63362)] as FlagSet;
            break;
        }
        // Returns 0 when neither node has a flag set. In LoadAnnotations that sends the node to
        // the last branch of each bit test.
        uint num = 0;
        if (flagSet != null)
            num = (uint)flagSet.GetValue();
        return num;
    }

    [ComVisible(false)]
    public IEnumerator<Annotation> GetEnumerator()
    {
        // Enumerates the backing list directly, so adding or removing during a foreach throws from
        // List<T>.
        return annotations.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic interface forwards to the generic enumerator above.
        return GetEnumerator();
    }
}
