using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// JSON node of a profile document (over Newtonsoft.Json tokens).
/// </summary>
internal class Node
{
	protected readonly JToken Token;

	protected Node(JToken token)
	{
		Token = token;
	}

	internal JToken JsonToken
	{
		get { return Token; }
	}

	public Node First
	{
		get
		{
			JContainer container = Token as JContainer;
			return container == null ? null : Wrap(container.First);
		}
	}

	internal static Node Wrap(JToken token)
	{
		if (token == null)
			return null;
		if (token is JProperty)
			return new ValueNode((JProperty)token);
		if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
			return new NumericNode(token);
		return new Node(token);
	}

	public override string ToString()
	{
		if (Token.Type == JTokenType.String)
			return (string)Token;
		return Token.ToString(Newtonsoft.Json.Formatting.None);
	}
}

/// <summary>
/// A "name": value pair.
/// </summary>
internal class ValueNode : Node
{
	public ValueNode(JProperty property) : base(property)
	{
	}

	public string Name
	{
		get { return ((JProperty)Token).Name; }
	}

	public Node Value
	{
		get { return Wrap(((JProperty)Token).Value); }
	}
}

/// <summary>
/// A number.
/// </summary>
internal class NumericNode : Node
{
	public NumericNode(JToken token) : base(token)
	{
	}

	public string ToString(System.IFormatProvider provider)
	{
		return ((JValue)Token).ToString(provider);
	}
}

/// <summary>
/// The whole profile document (a JSON object).
/// </summary>
internal class ProfileDocument : Node
{
	private ProfileDocument(JObject document) : base(document)
	{
	}

	public static ProfileDocument Parse(string text)
	{
		return new ProfileDocument(JObject.Parse(text));
	}

	public Node GetNode(string name)
	{
		return Wrap(((JObject)Token)[name]);
	}
}

internal class NodeList<T> : List<T> where T : Node
{
}

/// <summary>
/// A JSON array (method arguments in a profile).
/// </summary>
internal class JsonArray : NodeList<Node>
{
	public static JsonArray Parse(string text)
	{
		JsonArray result = new JsonArray();
		foreach (JToken item in JArray.Parse(text))
			result.Add(Node.Wrap(item));
		return result;
	}
}

internal static class NodeHelper
{
	/// <summary>
	/// The members of an object (as name/value nodes) or the items of an array; null for other nodes.
	/// </summary>
	public static NodeList<Node> ToNodeList(Node node)
	{
		if (node == null)
			return null;

		JContainer container = node.JsonToken as JContainer;
		if (container == null || node.JsonToken is JProperty)
			return null;

		NodeList<Node> result = new NodeList<Node>();
		foreach (JToken child in container.Children())
			result.Add(Node.Wrap(child));
		return result;
	}

	public static T ValueOf<T>(Node node)
	{
		if (typeof(T) == typeof(string))
			return (T)(object)node.ToString();
		return node.JsonToken.ToObject<T>();
	}
}
