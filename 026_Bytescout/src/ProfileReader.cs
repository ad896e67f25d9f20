/*
 * Reads named barcode profiles into a list of ProfileEntry objects and applies an entry's settings
 * to a target object through reflection. Text comes from matching embedded resources at
 * construction, or later from a file or a string, and Parse turns it into one entry per profile.
 * AddEntry replaces an existing entry of the same name, so later loads override earlier ones.
 * EnableEntry marks an entry and, unless it is a group, hands it to ApplyProperties, which follows
 * dotted keys to set properties or call methods using values converted from invariant strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Bytescout.BarCode;

internal class ProfileReader:IDisposable
{
	/// <summary>
	/// Every manifest resource whose name ends with a set suffix is parsed in the order returned.
	/// Any failure, including one in parsing, is rethrown wrapped in BarcodeProfileException.
	/// </summary>
	public ProfileReader(object target)
	{
		this.target = target;
		try
		{
			var assembly = Assembly.GetExecutingAssembly();
			foreach(var resourceName in assembly.GetManifestResourceNames())
			{
				if(!resourceName.EndsWith(ResourceStrings.GetString("", 58315)))
				{
					continue;
				}
				using(var stream = assembly.GetManifestResourceStream(resourceName))
				{
					if(stream!=null)
					{
						using(var reader = new StreamReader(stream))
						{
							Parse(reader.ReadToEnd());
						}
					}
				}
			}
		}
		catch(Exception ex)
		{
			throw new BarcodeProfileException(ResourceStrings.GetString("", 58159), ex);
		}
	}
	/// <summary>
	/// After this the reader has no target and no entries, so no profile can be applied with it.
	/// </summary>
	public void Dispose()
	{
		target = null;
		entries.Clear();
	}
	object target;
	internal IEnumerable<ProfileEntry> Entries
	{
		get
		{
			return entries;
		}
	}
	readonly List<ProfileEntry> entries = new List<ProfileEntry>();
	/// <summary>
	/// Entries from the file are added to those already loaded, and an entry of the same name
	/// replaces the existing one.
	/// </summary>
	public void LoadFromFile(string fileName)
	{
		{
			try
			{
				Parse(File.ReadAllText(fileName));
			}
			catch(Exception ex)
			{
				throw new BarcodeProfileException("Unable to load barcode profile", ex);
			}
		}
	}
	internal void LoadFromText(string text)
	{
		try
		{
			Parse(text);
		}
		catch(Exception ex)
		{
			throw new BarcodeProfileException("Something wrong with barcode default profile. Seems like library was build without default profile", ex);
		}
	}
	/// <summary>
	/// Unlike the other loaders, this clears the list first and then enables every parsed entry in
	/// order. Where two entries set the same property, the later one's value is the one left on the
	/// target.
	/// </summary>
	internal void ReloadFromText(string text)
	{
		try
		{
			entries.Clear();
			Parse(text);
			foreach(ProfileEntry entry in entries)
			{
				EnableEntry(entry.Name);
			}
		}
		catch(Exception ex)
		{
			throw new BarcodeProfileException("Unable to apply profile", ex);
		}
	}
	/// <summary>
	/// If the document has a node for a list of profiles, each item's first value node gives the
	/// profile name and its settings. Otherwise the whole document becomes a single entry under a
	/// fixed name.
	/// </summary>
	void Parse(string text)
	{
		var document = ProfileDocument.Parse(text);
		{
			var profiles = NodeHelper.ToNodeList(document.GetNode(ResourceStrings.GetString("", 60099)));
			if(profiles!=null)
			{
				foreach(var profile in profiles)
				{
					AddEntry(NodeHelper.ToNodeList(((ValueNode) profile.First).Value), ((ValueNode) profile.First).Name);
				}
			}
			else
			{
				AddEntry(NodeHelper.ToNodeList(document), ResourceStrings.GetString("", 58816));
			}
		}
	}
	/// <summary>
	/// "A, B" enables A and then B, so settings in B overwrite the same settings from A.
	/// </summary>
	public void ApplyNameList(string names)
	{
		foreach(var name in names.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries))
		{
			EnableEntry(name.Trim());
		}
	}
	/// <summary>
	/// Names match case-insensitively and only the first match is used. A group is only marked
	/// enabled: neither its own properties nor its included names are applied here. A name with no
	/// match throws.
	/// </summary>
	internal void EnableEntry(string name)
	{
		foreach(var entry in entries)
		{
			if(0 != string.Compare(name, entry.Name, StringComparison.InvariantCultureIgnoreCase))
			{
				continue;
			}
			entry.IsEnabled = true;
			if(!entry.IsGroup)
			{
				ApplyProperties(entry);
			}
			return;
		}
		throw new BarcodeProfileException("Profile "+name+" not found");
	}
	/// <summary>
	/// Keys matching one reserved name, compared case-insensitively, are skipped. Every other key
	/// is a dotted path walked from the target: for "A.B.C", property A is read from the target, B
	/// is read from that result, and C is set on B's value.
	/// </summary>
	internal void ApplyProperties(ProfileEntry entry)
	{
		foreach(var setting in entry.Properties)
		{
			if(0 != string.Compare(setting.Key, ResourceStrings.GetString("", 59516), StringComparison.InvariantCultureIgnoreCase))
			{
				var pathParts = setting.Key.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
				{
					var current = target;
					var currentType = target.GetType();
					for(var partIndex = 0; partIndex<pathParts.Length; partIndex++)
					{
						var part = pathParts[partIndex];
						if(partIndex<pathParts.Length-1)
						{
							var pathProperty = currentType.GetProperty(part, BindingFlags.Public|BindingFlags.Instance|BindingFlags.IgnoreCase|BindingFlags.FlattenHierarchy);
							if(pathProperty==null)
							{
								throw new BarcodeProfileException(string.Format(ResourceStrings.GetString("", 60765), part, currentType));
							}
							current = pathProperty.GetValue(current, null);
							currentType = current.GetType();
							continue;
						}
						// A final segment ending in this suffix names a method, and the method
						// name is the segment with the suffix cut off.
						if(part.EndsWith(ResourceStrings.GetString("", 61079), StringComparison.Ordinal))
						{
							var methodName=part.Substring(0, part.Length-ResourceStrings.GetString("", 61079).Length);
							// With an empty value, only a public method with no parameters is
							// looked up and called.
							if(string.IsNullOrEmpty(setting.Value))
							{
								var parameterlessMethod=currentType.GetMethod(methodName, BindingFlags.Public|BindingFlags.Instance|BindingFlags.IgnoreCase|BindingFlags.FlattenHierarchy, null, new Type[0], null);
								if(parameterlessMethod==null)
								{
									throw new BarcodeProfileException(string.Format(ResourceStrings.GetString("", 61396), methodName, currentType));
								}
								try
								{
									parameterlessMethod.Invoke(current, null);
									continue;
								}
								catch(Exception ex)
								{
									throw new BarcodeProfileException("Unable to invoke method "+setting.Key+ResourceStrings.GetString("", 63263), ex);
								}
							}
							JsonArray arguments=null;
							System.Reflection.MethodInfo method=null;
							try
							{
								// Otherwise the value must be a JSON array, where each element is
								// one argument.
								arguments = JsonArray.Parse(setting.Value.Trim());
							}
							catch(Newtonsoft.Json.JsonReaderException ex)
							{
								throw new BarcodeProfileException("Unable to invoke method "+setting.Key+ResourceStrings.GetString("", 63263), ex);
							}
							// Only the name (ignoring case) and the number of parameters are
							// compared, so among overloads with the same count, the first one
							// returned is used.
							foreach(var candidate in currentType.GetMethods(BindingFlags.Public|BindingFlags.Instance|BindingFlags.FlattenHierarchy))
							{
								if(string.Equals(candidate.Name, methodName, StringComparison.InvariantCultureIgnoreCase) && candidate.GetParameters().Length==arguments.Count)
								{
									method=candidate;
									break;
								}
							}
							if(method==null)
							{
								throw new BarcodeProfileException(string.Format(ResourceStrings.GetString("", 62452), setting.Key, arguments.Count));
							}
							var parameters = method.GetParameters();
							var values = new object[arguments.Count];
							for(var parameterIndex=0; parameterIndex<parameters.Length; parameterIndex++)
							{
								// Each argument is taken as a string and converted to its
								// parameter's type with the type's converter in the invariant
								// culture.
								var parameterConverter = TypeDescriptor.GetConverter(parameters[parameterIndex].ParameterType);
								values[parameterIndex]=parameterConverter.ConvertFromInvariantString(NodeHelper.ValueOf<string>(arguments[parameterIndex]));
							}
							try
							{
								method.Invoke(current, values);
								continue;
							}
							catch(Exception ex)
							{
								throw new BarcodeProfileException("Unable to invoke method "+setting.Key+ResourceStrings.GetString("", 63263), ex);
							}
						}
						var property=currentType.GetProperty(part, BindingFlags.Public|BindingFlags.Instance|BindingFlags.IgnoreCase|BindingFlags.FlattenHierarchy);
						if(property==null)
						{
							throw new BarcodeProfileException(string.Format(ResourceStrings.GetString("", 60765), part, currentType));
						}
						try
						{
							// For an array property, the value has its brackets trimmed, is split
							// by a regular expression, and each item is converted to the element
							// type. An empty value sets the property to null.
							if(property.PropertyType.BaseType == typeof(Array))
							{
								var elementType=Type.GetType(property.PropertyType.FullName.Trim(new char[]{'[', ']'}));
								var elementConverter=TypeDescriptor.GetConverter(elementType);
								if(!string.IsNullOrEmpty(setting.Value))
								{
									var items=System.Text.RegularExpressions.Regex.Split(setting.Value.Trim().Trim(new char[]{'[', ']'}), ResourceStrings.GetString("", 60384));
									var array = Array.CreateInstance(elementType, items.Length);
									for(var itemIndex = 0; itemIndex<items.Length; itemIndex++)
									{
										var item = items[itemIndex];
										array.SetValue(elementConverter.ConvertFromInvariantString(item.Trim()), itemIndex);
									}
									property.SetValue(current, array, BindingFlags.FlattenHierarchy, null, null, System.Globalization.CultureInfo.InvariantCulture);
								}
								else
								{
									property.SetValue(current, null, BindingFlags.FlattenHierarchy, null, null, System.Globalization.CultureInfo.InvariantCulture);
								}
							}
							else
							{
								// Any other property gets its value from the property type's
								// converter in the invariant culture, so the same text is read the
								// same way whatever the machine's culture is.
								var converter=TypeDescriptor.GetConverter(property.PropertyType);
								var value=converter.ConvertFromInvariantString(setting.Value);
								property.SetValue(current, value, BindingFlags.FlattenHierarchy, null, null, System.Globalization.CultureInfo.InvariantCulture);
							}
						}
						catch(Exception ex)
						{
							throw new BarcodeProfileException("Unable to set property "+setting.Value+" for "+setting.Key+ResourceStrings.GetString("", 63263), ex);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// A key matching one reserved name lists included profile names, and the entry counts as a
	/// group only if that list is not empty. Numbers are formatted in the invariant culture, so 0.5
	/// is stored as "0.5" on every machine.
	/// </summary>
	void AddEntry(NodeList<Node> nodes, string name)
	{
		var entry = new ProfileEntry();
		entry.Name=name;
		foreach(var node in nodes)
		{
			var valueNode = (ValueNode) node;
			var key = valueNode.Name;
			if(key.ToLower()==ResourceStrings.GetString("", 62244))
			{
				foreach(var included in NodeHelper.ToNodeList(valueNode.Value))
				{
					entry.IncludedNames.Add(included.ToString());
				}
				if(entry.IncludedNames.Count>0)
				{
					entry.IsGroup=true;
				}
				continue;
			}
			var value=valueNode.Value;
			string text;
			if(value is NumericNode)
			{
				var number = (NumericNode) value;
				text=number.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				text=value.ToString();
			}
			entry.Properties.Add(new KeyValuePair<string, string>(key, text));
		}
		// This name comparison is case-sensitive, while EnableEntry ignores case. The replacement
		// is appended at the end of the list, not put back in the old entry's place.
		var index = entries.FindIndex((ProfileEntry existing)=>
		existing.Name == entry.Name);
		if(index>-1)
		{
			entries.RemoveAt(index);
		}
		entries.Add(entry);
	}
}
