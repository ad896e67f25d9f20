/*
 * Converts between a head term with left and right operands and a grouped form: the
 * field-definition constructor reads the head and then tagged parts, and the override rebuilds
 * that form in the same order.
 */
using Bytescout.PDF;
using System.Collections;
internal class ChoiceNode : Node
{
    Term head;
    Operand left;
    Operand right;
    public ChoiceNode(Term b, Operand i, Operand k)
    {
        head = b;
        left = i;
        right = k;
    }
    public ChoiceNode(FieldDefinition b)
    {
        System.Collections.IEnumerator i = b.GetEnumerator();
        // The first element becomes the head; later ones are read as tagged parts.
        i.MoveNext();
        head = new Term((FieldDefinition)i.Current);
        while (true)
        {
            bool t = i.MoveNext();
            if (!t) break;
            TaggedPart k = (TaggedPart)i.Current;
            // Tag 0 fills left and tag 2 fills right; other tags are skipped.
            if (k.ajgi == 0)
            {
                left = (Operand)k.tyo();
            }
            else if (k.ajgi == 2)
            {
                right = (Operand)k.tyo();
            }
        }
    }
    public Term Head
    {
        get
        {
            return head;
        }
    }
    public Operand Left
    {
        get
        {
            return left;
        }
    }
    public Operand Right
    {
        get
        {
            return right;
        }
    }
    public override NodeBase __n737a9b2ac07b303a3d27365a()
    {
        NodeList util = new NodeList(new Node[] { head });
        bool asn1Binary = left != null;
        if (asn1Binary)
        {
            util.Add(new TaggedPart(0, left));
        }
        // Right is added with tag 2 even when null; only left is optional.
        util.Add(new TaggedPart(2, right));
        return new GroupNode(util);
    }
}
