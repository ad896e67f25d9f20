/*
 * Parses profile text into named ProfileItem sections and applies them by reflection to a target
 * object. The constructor reads the embedded resources whose names end with a given suffix, and
 * LoadFromFile and LoadFromString add further sections, each replacing any section with exactly
 * the same name. ApplyNames, ApplyItem and LoadAndApply look sections up by name, ignoring case,
 * and pass non-list sections to ApplySettings. ApplySettings walks dotted keys through public
 * properties, then either calls a method or converts and sets a property. Failures are rethrown as
 * BarcodeReaderProfileException with the cause attached.
 */
using Bytescout.BarCodeReader;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

internal class ProfileLoader : IDisposable
{
	/// <summary>
	/// Sections in insertion order; a section that replaces an older one of the same name moves to
	/// the end.
	/// </summary>
	private readonly List<ProfileItem> items = new List<ProfileItem>();
	/// <summary>
	/// Object that the settings are written to; Dispose sets it to null, so apply sections only
	/// before disposing.
	/// </summary>
	private object target;
	internal IEnumerable<ProfileItem> Items
	{
		get
		{
			return this.items;
		}
	}
	public ProfileLoader(object plainInstance)
	{
		this.target = plainInstance;
		try
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			string[] manifestResourceNames = executingAssembly.GetManifestResourceNames();
			string[] array = manifestResourceNames;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				// Only matching resources are parsed; a later resource replaces an earlier section
				// with the same name.
				if (text.EndsWith(StringTable.Get("", 61779)))
				{
					using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(text))
					{
						if (manifestResourceStream != null)
						{
							using (StreamReader streamReader = new StreamReader(manifestResourceStream))
							{
								this.ParseProfile(streamReader.ReadToEnd());
							}
						}
					}
				}
			}
		}
		catch (Exception innerException)
		{
			// A failure in any resource aborts construction, so a half-loaded loader is never
			// returned.
			throw new BarcodeReaderProfileException(StringTable.Get("", 58796), innerException);
		}
	}
	public void Dispose()
	{
		this.target = null;
		this.items.Clear();
	}
	public void LoadFromFile(string path)
	{
		try
		{
			// Adds to the existing sections without clearing them, so file sections override
			// same-named embedded ones.
			this.ParseProfile(File.ReadAllText(path));
		}
		catch (Exception innerException)
		{
			throw new BarcodeReaderProfileException(StringTable.Get("", 59124), innerException);
		}
	}
	internal void LoadFromString(string json)
	{
		try
		{
			this.ParseProfile(json);
		}
		catch (Exception innerException)
		{
			throw new BarcodeReaderProfileException(StringTable.Get("", 62663), innerException);
		}
	}
	internal void LoadAndApply(string json)
	{
		try
		{
			// Clearing first means that only the sections in this JSON are applied, each in parse
			// order.
			this.items.Clear();
			this.ParseProfile(json);
			foreach (ProfileItem current in this.items)
			{
				this.ApplyItem(current.Name);
			}
		}
		catch (Exception innerException)
		{
			throw new BarcodeReaderProfileException(StringTable.Get("", 62061), innerException);
		}
	}
	private void ParseProfile(string json)
	{
		ParameterCollection parameters = ParameterCollection.Parse(json);
		// If the document has a top-level list of named elements, each element becomes its own
		// section.
		NodeList<FlagValue> list = NodeHelper.ToList(parameters.GetValue(StringTable.Get("", 58425)));
		if (list != null)
		{
			foreach (FlagValue current in list)
			{
				this.AddItem(NodeHelper.ToList(((ProfileElement)current.Content).Value), ((ProfileElement)current.Content).Name);
			}
			return;
		}
		// Without that list, the whole document becomes one section under a fixed name.
		this.AddItem(NodeHelper.ToList(parameters), StringTable.Get("", 60053));
	}
	public void ApplyNames(string activatedTypes)
	{
		// Entries are split on commas, with empty entries dropped and the rest trimmed, e.g.
		// "A,,B" applies "A" and then "B"; an unknown name throws after earlier names were already
		// applied.
		string[] array = activatedTypes.Split(new char[]
		{
			','
		}, StringSplitOptions.RemoveEmptyEntries);
		string[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			string text = array2[i];
			this.ApplyItem(text.Trim());
		}
	}
	internal void ApplyItem(string proName)
	{
		foreach (ProfileItem current in this.items)
		{
			// The first case-insensitive match wins; list sections are marked applied but change
			// nothing on the target.
			if (string.Compare(proName, current.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				current.IsApplied = true;
				if (current.IsList)
				{
					return;
				}
				this.ApplySettings(current);
				return;
			}
		}
		throw new BarcodeReaderProfileException("The profile modificator " + proName + " could not been found in the list of registered modificators.");
	}
	internal void ApplySettings(ProfileItem pm)
	{
		foreach (KeyValuePair<string, string> current in pm.Settings)
		{
			// One reserved key is skipped and never applied to the target.
			if (string.Compare(current.Key, StringTable.Get("", 61128), StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				// For a key such as "A.B.C", the segments A and B are read as properties to reach
				// an object, and C is set or called on it.
				string[] array = current.Key.Split(new char[]
				{
					'.'
				}, StringSplitOptions.RemoveEmptyEntries);
				string[] array2 = array;
				object obj = this.target;
				Type type = this.target.GetType();
				for (int i = 0; i < array2.Length; i++)
				{
					string text = array2[i];
					if (i < array2.Length - 1)
					{
						PropertyInfo property = type.GetProperty(text, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
						if (property == null)
						{
							throw new BarcodeReaderProfileException(string.Format(StringTable.Get("", 61472), text, type));
						}
						// Later segments are resolved against the runtime type of the value just
						// read.
						obj = property.GetValue(obj, null);
						type = obj.GetType();
					}
					else
					{
						if (text.EndsWith(StringTable.Get("", 62404), StringComparison.Ordinal))
						{
							// Dropping the last two characters gives the method name.
							string text2 = text.Substring(0, text.Length - 2);
							// An empty value calls the parameterless overload.
							if (string.IsNullOrEmpty(current.Value))
							{
								MethodInfo method = type.GetMethod(text2, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);
								if (method == null)
								{
									throw new BarcodeReaderProfileException(string.Format(StringTable.Get("", 61002), text2, type));
								}
								try
								{
									method.Invoke(obj, null);
									continue;
								}
								catch (Exception innerException)
								{
									throw new BarcodeReaderProfileException(StringTable.Get("", 61915) + current.Key + StringTable.Get("", 62641), innerException);
								}
							}
							MethodInfo methodInfo = null;
							ArgumentList arguments;
							try
							{
								// Otherwise the value is parsed as an argument list, and JSON
								// syntax errors are wrapped with the key.
								arguments = ArgumentList.Parse(current.Value.Trim());
							}
							catch (JsonReaderException e)
							{
								throw new BarcodeReaderProfileException(StringTable.Get("", 62929) + current.Key + StringTable.Get("", 62641), e);
							}
							MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
							MethodInfo[] array3 = methods;
							for (int j = 0; j < array3.Length; j++)
							{
								MethodInfo methodInfo2 = array3[j];
								// The first public instance method with that name, ignoring case,
								// and the same number of parameters is chosen; other overloads
								// with that count are never tried.
								if (string.Equals(methodInfo2.Name, text2, StringComparison.InvariantCultureIgnoreCase) && methodInfo2.GetParameters().Length == arguments.Count)
								{
									methodInfo = methodInfo2;
									break;
								}
							}
							if (methodInfo == null)
							{
								throw new BarcodeReaderProfileException(string.Format(StringTable.Get("", 58355), current.Key, arguments.Count));
							}
							ParameterInfo[] parameters = methodInfo.GetParameters();
							object[] array4 = new object[arguments.Count];
							for (int k = 0; k < parameters.Length; k++)
							{
								// Each argument is converted from its string form with the
								// parameter type's converter under the invariant culture, e.g.
								// "2.5" becomes 2.5 for a double.
								TypeConverter converter = TypeDescriptor.GetConverter(parameters[k].ParameterType);
								array4[k] = converter.ConvertFromInvariantString(NodeHelper.ToValue<string>(arguments[k]));
							}
							try
							{
								methodInfo.Invoke(obj, array4);
							}
							catch (Exception innerException2)
							{
								throw new BarcodeReaderProfileException(StringTable.Get("", 61915) + current.Key + StringTable.Get("", 62641), innerException2);
							}
						}
						else
						{
							PropertyInfo property2 = type.GetProperty(text, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
							if (property2 == null)
							{
								throw new BarcodeReaderProfileException(string.Format(StringTable.Get("", 61472), text, type));
							}
							try
							{
								if (property2.PropertyType.BaseType == typeof(Array))
								{
									// Trimming the brackets from the full name gives the element
									// type, e.g. "System.Int32[]" becomes "System.Int32".
									string name = property2.PropertyType.FullName.Trim(new char[]
									{
										'[',
										']'
									});
									Type type2 = Type.GetType(name);
									TypeConverter converter2 = TypeDescriptor.GetConverter(type2);
									if (!string.IsNullOrEmpty(current.Value))
									{
										// The outer brackets are stripped from the value, then
										// each piece produced by the split pattern is trimmed and
										// converted to one element.
										string text3 = current.Value.Trim();
										text3 = text3.Trim(new char[]
										{
											'[',
											']'
										});
										string[] array5 = Regex.Split(text3, StringTable.Get("", 59071));
										Array array6 = Array.CreateInstance(type2, array5.Length);
										for (int l = 0; l < array5.Length; l++)
										{
											string text4 = array5[l];
											array6.SetValue(converter2.ConvertFromInvariantString(text4.Trim()), l);
										}
										property2.SetValue(obj, array6, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
									}
									else
									{
										// An empty value sets the array property to null.
										property2.SetValue(obj, null, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
									}
								}
								else
								{
									TypeConverter converter3 = TypeDescriptor.GetConverter(property2.PropertyType);
									// Scalar values are converted with the property type's
									// converter under the invariant culture.
									object value = converter3.ConvertFromInvariantString(current.Value);
									property2.SetValue(obj, value, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
								}
							}
							catch (Exception innerException3)
							{
								// The error message names both the value and the key that failed.
								throw new BarcodeReaderProfileException(StringTable.Get("", 57432) + current.Value + StringTable.Get("", 60752) + current.Key + StringTable.Get("", 62641), innerException3);
							}
						}
					}
				}
			}
		}
	}
	private void AddItem(NodeList<FlagValue> profileModificators, string modifier)
	{
		// Builds a new section from one element list; the matcher carries it into the name
		// predicate.
		ProfileLoader.ItemNameMatcher matcher = new ProfileLoader.ItemNameMatcher();
		ProfileItem item = new ProfileItem();
		item.Name = modifier;
		matcher.Item = item;
		foreach (FlagValue current in profileModificators)
		{
			string settingName = ((ProfileElement)current).Name;
			// The setting with this reserved name holds a list; its entries are kept as strings,
			// and a non-empty list makes the section a list section, which ApplyItem never passes
			// to ApplySettings.
			if (settingName.ToLower() == StringTable.Get("", 60337))
			{
				NodeList<FlagValue> list = NodeHelper.ToList(((ProfileElement)current).Value);
				foreach (FlagValue current2 in list)
				{
					matcher.Item.Values.Add(current2.ToString());
				}
				if (matcher.Item.Values.Count > 0)
				{
					matcher.Item.IsList = true;
				}
			}
			else
			{
				FlagValue node = ((ProfileElement)current).Value;
				string value;
				if (node is ProfileNumber)
				{
					// Numbers are formatted with the invariant culture so the converters can read
					// them back whatever the current culture.
					value = ((ProfileNumber)node).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					value = node.ToString();
				}
				matcher.Item.Settings.Add(new KeyValuePair<string, string>(settingName, value));
			}
		}
		// An existing section with the same name, compared case-sensitively, is removed so that
		// only one copy remains.
		int num = this.items.FindIndex(new Predicate<ProfileItem>(matcher.MatchesName));
		if (num > -1)
		{
			this.items.RemoveAt(num);
		}
		this.items.Add(matcher.Item);
	}
	/// <summary>
	/// Holds the new section so the FindIndex predicate can compare names exactly, with ordinal
	/// case.
	/// </summary>
	private sealed class ItemNameMatcher
	{
		public ProfileItem Item;
		public ItemNameMatcher()
		{
		}
		internal bool MatchesName(ProfileItem e)
		{
			return e.Name == this.Item.Name;
		}
	}
}
