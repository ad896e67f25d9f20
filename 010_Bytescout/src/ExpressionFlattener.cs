/// <summary>
/// Runs a parsed block against a shared stack. Numbers, booleans and nested blocks are pushed
/// unchanged, operator names go to OperatorTable.Execute on that same stack, and any other token
/// type is skipped.
/// </summary>
internal static class ExpressionFlattener
{
    public static void FlattenInto(ItemStack context, GroupToken code)
    {
        foreach (Token element in code.Items)
        {
            switch (element.Type)
            {
                case Direction2.Number:
                case Direction2.Boolean:
                case Direction2.Block:
                    context.Push(element);
                    break;
                case Direction2.Operator:
                    OperatorTable.Execute(context, ((NameToken)element).Name);
                    break;
            }
        }
    }
}
