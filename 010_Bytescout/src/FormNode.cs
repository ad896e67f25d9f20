/*
 * Provides the base for nodes that each wrap one PDF dictionary, and a factory that picks the node
 * class from the dictionary's Type name. Subclasses supply the dictionary and a CopyFor that
 * rebuilds the node for another document. The base holds the owning document and a lazily created
 * child collection keyed on the Type entry. SetOwner pushes a new owner down through that
 * collection.
 */
using System;

abstract class FormNode
{
    private PdfDocument2 owner;
    private ItemCollection children;

    public abstract FieldType Type { get; }

    internal abstract FormNode CopyFor(PdfDocument2 a);
    internal abstract PdfDictionary GetDictionary();

    public ItemCollection Children
    {
        // The collection is created on first access with whatever owner is current at that moment.
        get { return children == null ? children = new ItemCollection(GetDictionary()["Type"], owner, GetDictionary(), "Type") : children; }
    }

    internal PdfDocument2 Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    internal FormNode(PdfDocument2 a)
    {
        this.owner = a;
    }

    internal virtual void SetOwner(PdfDocument2 a)
    {
        // The owner is assigned before Children is read, so a collection first created here
        // receives the new document.
        this.owner = a;

        if (GetDictionary()["Type"] != null)
        {
            ItemCollection items = Children;
            for (int i = 0; i < items.Count; i++)
                items[i].SetOwner(a);
        }
    }

    internal static FormNode Create(PdfDictionary dict, PdfDocument2 owner)
    {
        // A null dictionary, or a Type that is not a name, yields null rather than throwing.
        if (dict == null)
            return null;

        PdfName type = dict["Type"] as PdfName;
        if (type == null)
            return null;

        // The value of amve() is matched with a leading slash. For example, a Type giving "/Annot"
        // yields an AppearanceNode, while an unlisted name falls to default and yields null.
        switch (type.amve())
        {
            case "/Action":
                return new DictionaryNode(dict, owner);
            case "/Annot":
                return new AppearanceNode(dict, owner);
            case "/Border":
                return new SimpleNode(dict, owner);
            case "/DFilter":
                return new TextNode(dict, owner);
            case "/DPart":
                return new ImageNode(dict, owner);
            case "/EmbeddedFile":
                return new ReferenceNode(dict, owner);
            case "/Encrypt":
                return new FormField(dict, owner);
            case "/ExData":
                return new ShapeNode(dict, owner);
            case "/ExtGState":
                return new ColorNode(dict, owner);
            case "/F":
                return new WidgetNode(dict, owner);
            case "/Filespec":
                return new StringNode(dict, owner);
            case "/FontDescriptor":
                return new GroupNode(dict, owner);
            case "/FunctionType":
                return new SignatureField(dict, owner);
            case "/Metadata":
                return new TextField(dict, owner);
            case "/Mask":
                return new ChoiceField(dict, owner);
            case "/MCR":
                return new EmptyNode(dict, owner);
            case "/Named":
                return new PathNode(dict, owner);
            case "/OCMD":
                return new TextNode2(dict, owner);
            default:
                return null;
        }
    }

}
