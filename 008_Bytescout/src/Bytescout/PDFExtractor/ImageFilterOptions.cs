using System.Collections.Generic;

/// <summary>
/// Options of a preprocessing filter (030's parameter classes implement it; their
/// filter entry is 030's FilterEntry.cs): <see cref="GetParameters"/> lists them for a profile.
/// </summary>
internal interface FilterOptions
{
    object[] GetParameters();

    FilterOptions Clone();
}

namespace Bytescout.PDFExtractor
{
    internal class DeskewOptions : FilterOptions
    {
        internal DeskewOptions() : this(0.5) { }
        internal DeskewOptions(double minAngle) { MinAngle = minAngle; }
        internal double MinAngle { get; set; }
        public object[] GetParameters() { return new object[] { MinAngle }; }
        public FilterOptions Clone() { return new DeskewOptions(MinAngle); }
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
