// The library's JSON names are those of Newtonsoft.Json under other names.
global using JsonObject = Newtonsoft.Json.Linq.JObject;
global using JsonArray = Newtonsoft.Json.Linq.JArray;
global using JsonValue = Newtonsoft.Json.Linq.JValue;
global using JsonProperty = Newtonsoft.Json.Linq.JProperty;
global using JsonTextWriter = Newtonsoft.Json.JsonTextWriter;
global using JsonSerializer = Newtonsoft.Json.JsonSerializer;
global using JsonFormatting = Newtonsoft.Json.Formatting;
