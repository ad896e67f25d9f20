/*
 * Evaluates a parsed expression as a function that maps a vector of numbers to a vector of
 * numbers, with a (min, max) range for each component on both sides. Callers set the input ranges
 * with SetDomains, the output ranges with SetRanges and the code with SetExpression. Evaluate then
 * clamps the inputs, pushes them on an ItemStack, runs the parsed block through
 * ExpressionFlattener and clamps the numbers left on the stack. Reset clears all three so the
 * model can be loaded again.
 */
using System.Collections.Generic;
using System;
using System.Globalization;

internal class CurveModel
{
    private GroupToken block = null;
    /// <summary>
    /// Input ranges as (min, max) pairs, one per input component; their count fixes how many values
    /// Evaluate accepts.
    /// </summary>
    private List<KeyValuePair<double, double>> inRange = new List<KeyValuePair<double, double>>();
    /// <summary>
    /// Output ranges, one pair per value the expression must leave on the stack.
    /// </summary>
    private List<KeyValuePair<double, double>> outRange = new List<KeyValuePair<double, double>>();

    public void SetRanges(string str)
    {
        // A parse failure of any exception type is rethrown as ExpressionException, and outRange
        // keeps its previous value because the assignment never runs.
        try
        {
            outRange = ParseRange(str);
        }
        catch (Exception e)
        {
            throw new ExpressionException("Failed to parse t1.block.");
        }
    }

    public void SetRanges(double[] rng)
    {
        try
        {
            outRange = PrepareRange(rng);
        }
        catch (Exception e)
        {
            throw new ExpressionException("Failed to parse t1.inRange.");
        }
    }

    public void SetDomains(string str)
    {
        try
        {
            inRange = ParseRange(str);
        }
        catch (Exception e)
        {
            throw new ExpressionException("Failed to parse t1.outRange.");
        }
    }

    public void SetDomains(double[] rng)
    {
        try
        {
            inRange = PrepareRange(rng);
        }
        catch (Exception e)
        {
            throw new ExpressionException("Failed to parse t0.outRange.");
        }
    }

    public void SetExpression(string code)
    {
        List<string> tokens = ExpressionParser.Tokenize(code);
        // Parse removes items from the token list it is given. An empty code string yields an
        // empty block, so Evaluate returns the clamped inputs as outputs when the domain and range
        // counts match.
        block = ExpressionParser.Parse(tokens);
    }
    public void Reset()
    {
        block = null;
        outRange = new List<KeyValuePair<double, double>>();
        inRange = new List<KeyValuePair<double, double>>();
    }

    public double[] Evaluate(double[] input)
    {
        // A null input counts as zero components, so it is accepted only when no domains are set.
        int length = input == null ? 0 : input.Length;

        if (length != inRange.Count) throw new ExpressionException("Wrong inRange count.");

        double[] clipped = Clip(input, inRange);

        ItemStack executionContext = new ItemStack();
        foreach (var item in clipped)
            executionContext.Push(new NumberLiteral(item, false));

        if (block != null)
            ExpressionFlattener.FlattenInto(executionContext, block);

        // The block must leave exactly one value per output range on the stack.
        if (executionContext.Count != outRange.Count) throw new ExpressionException("Wrong outRange count.");

        double[] result2 = new double[outRange.Count];
        // The top of the stack is the last output, so popping from the last index down keeps the
        // values in push order.
        for (int i = outRange.Count - 1; i >= 0; i--)
        {
            Token token = executionContext.Pop();
            // A boolean or block left on the stack fails here.
            if (token.Type != Direction2.Number) throw new ExpressionException("Invalid evaluation result.");
            result2[i] = ((NumberLiteral)token).Number;
        }

        double[] result = Clip(result2, outRange);
        return result;
    }

    private List<KeyValuePair<double, double>> ParseRange(string val)
    {
        // Only brackets at the ends are removed. The rest is split on whitespace and read in
        // pairs, so "[0 1 -1 1]" gives (0,1) and (-1,1). An odd count, a value that does not parse
        // as a number, or min > max throws.
        val = val.Trim(new char[] { '[', ']' });

        List<KeyValuePair<double, double>> res = new List<KeyValuePair<double, double>>();
        List<string> tokens = ExpressionParser.Tokenize(val);
        if (tokens.Count % 2 != 0)
        {
            throw new Exception();
        }
        for (int i = 0; i < tokens.Count; i += 2)
        {
            if (!double.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var min))
                throw new Exception();
            if (!double.TryParse(tokens[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var max))
                throw new Exception();
            if (min > max)
                throw new Exception();
            res.Add(new KeyValuePair<double, double>(min, max));
        }
        return res;
    }

    private List<KeyValuePair<double, double>> PrepareRange(double[] rng)
    {
        List<KeyValuePair<double, double>> res = new List<KeyValuePair<double, double>>();
        if (rng.Length % 2 != 0)
        {
            throw new ExpressionException("Odd number of range values.");
        }
        // Consecutive values form (min, max) pairs; for example {0, 1, -1, 1} gives (0,1) and
        // (-1,1). No order check is made within a pair.
        for (int i = 0; i < rng.Length / 2; i++)
        {
            res.Add(new KeyValuePair<double, double>(rng[i * 2], rng[i * 2 + 1]));
        }
        return res;
    }

    /// <summary>
    /// Clamps each value to its own pair: with (0,1), 1.5 becomes 1 and -2 becomes 0. NaN fails
    /// both comparisons and passes through unchanged. A null array yields an empty one, and rng
    /// needs at least as many pairs as inp has values.
    /// </summary>
    private double[] Clip(double[] inp, List<KeyValuePair<double, double>> rng)
    {
        double[] res = new double[0];
        if (inp != null)
        {
            res = new double[inp.Length];
        }

        if (inp != null)
        {
            for (int i = 0; i < res.Length; i++)
            {
                if (inp[i] < rng[i].Key)
                    res[i] = rng[i].Key;
                else if (inp[i] > rng[i].Value)
                    res[i] = rng[i].Value;
                else
                    res[i] = inp[i];
            }
        }

        return res;
    }
}
