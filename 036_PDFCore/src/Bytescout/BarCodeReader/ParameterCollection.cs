using System.Collections.Generic;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Named settings of a reader profile, in the order they were added.
    /// </summary>
    internal class ParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    /// <summary>
    /// Arguments of a profile entry (for example the options of a preprocessing filter).
    /// </summary>
    internal class ArgumentList
    {
        public object[] Values { get; private set; }

        public ArgumentList() : this(new object[0]) { }

        public ArgumentList(object[] values)
        {
            Values = values;
        }
    }

    /// <summary>
    /// A single numeric or boolean profile value.
    /// </summary>
    internal struct FlagValue
    {
        public object Value;

        public static explicit operator FlagValue(double value) { return new FlagValue { Value = value }; }

        public static explicit operator FlagValue(bool value) { return new FlagValue { Value = value }; }
    }

    /// <summary>
    /// Profile names of the decoder-specific options.
    /// </summary>
    internal static class FieldsNames
    {
        public const string DataMatrix_MaxHoleSizeInsideLines = "DataMatrix_MaxHoleSizeInsideLines";
        public const string DataMatrix_MaxAllowedHoleBetweenLinesInLPattern = "DataMatrix_MaxAllowedHoleBetweenLinesInLPattern";
        public const string DataMatrix_LPatternDispersion = "DataMatrix_LPatternDispersion";
        public const string DataMatrix_DepthOfAnalysis = "DataMatrix_DepthOfAnalysis";
        public const string Code128_AllowOneSymbolBarcodes = "Code128_AllowOneSymbolBarcodes";
    }
}
