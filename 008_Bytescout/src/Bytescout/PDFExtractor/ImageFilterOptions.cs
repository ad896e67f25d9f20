using System.Collections.Generic;
using PDFCore.Converter;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// One image preprocessing filter of an OCR filter chain and its options (null when it has none).
    /// </summary>
    internal class FilterEntry
    {
        internal FilterEntry(ImageProcessingFilterType type, FilterOptions parameters)
        {
            Type = type;
            Params = parameters;
        }

        internal ImageProcessingFilterType Type { get; private set; }
        internal FilterOptions Params { get; private set; }
    }

    /// <summary>
    /// Options of a preprocessing filter; <see cref="GetParameters"/> lists them for a profile.
    /// </summary>
    internal abstract class FilterOptions
    {
        internal abstract object[] GetParameters();

        internal FilterOptions Clone()
        {
            return (FilterOptions)MemberwiseClone();
        }
    }

    internal class DeskewOptions : FilterOptions
    {
        internal DeskewOptions() : this(0.5) { }
        internal DeskewOptions(double minAngle) { MinAngle = minAngle; }
        internal double MinAngle { get; set; }
        internal override object[] GetParameters() { return new object[] { MinAngle }; }
    }

    internal class MedianOptions : FilterOptions
    {
        internal MedianOptions() : this(3) { }
        internal MedianOptions(int blockSize) { BlockSize = blockSize; }
        internal int BlockSize { get; set; }
        internal override object[] GetParameters() { return new object[] { BlockSize }; }
    }

    internal class GammaOptions : FilterOptions
    {
        internal GammaOptions(double gamma) { Gamma = gamma; }
        internal double Gamma { get; set; }
        internal override object[] GetParameters() { return new object[] { Gamma }; }
    }

    internal class ContrastOptions : FilterOptions
    {
        internal ContrastOptions(int contrast) { Contrast = contrast; }
        internal int Contrast { get; set; }
        internal override object[] GetParameters() { return new object[] { Contrast }; }
    }

    internal class ScaleOptions : FilterOptions
    {
        internal ScaleOptions(double scaleFactor) { ScaleFactor = scaleFactor; }
        internal double ScaleFactor { get; set; }
        internal override object[] GetParameters() { return new object[] { ScaleFactor }; }
    }

    internal class FitOptions : FilterOptions
    {
        internal FitOptions(int maxSize) { MaxSize = maxSize; }
        internal int MaxSize { get; set; }
        internal override object[] GetParameters() { return new object[] { MaxSize }; }
    }

    /// <summary>
    /// Named option values of a profile.
    /// </summary>
    internal class ParameterCollection : List<KeyValuePair<string, object>>
    {
        internal void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }

        internal void Add(JsonEntry entry)
        {
            Add(entry.Name, entry.Value);
        }

        internal Newtonsoft.Json.Linq.JObject ToJson()
        {
            var result = new Newtonsoft.Json.Linq.JObject();
            foreach (KeyValuePair<string, object> pair in this)
            {
                var nested = pair.Value as ParameterCollection;
                result.Add(pair.Key, nested != null ? nested.ToJson() : pair.Value == null ? Newtonsoft.Json.Linq.JValue.CreateNull() : Newtonsoft.Json.Linq.JToken.FromObject(pair.Value));
            }
            return result;
        }

        /// <summary>
        /// The tokens the JSONPath expression selects.
        /// </summary>
        internal object JsonSelect(string path)
        {
            return new Newtonsoft.Json.Linq.JArray(ToJson().SelectTokens(path));
        }
    }

    /// <summary>
    /// A JSON array of profile values.
    /// </summary>
    internal class JsonArray : Newtonsoft.Json.Linq.JArray
    {
        internal JsonArray() { }
        internal JsonArray(params object[] content) : base(content) { }
        internal JsonArray(IEnumerable<ParameterCollection> items)
        {
            foreach (ParameterCollection item in items)
                Add(item.ToJson());
        }
    }
}
