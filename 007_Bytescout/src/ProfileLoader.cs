using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Bytescout.PDF;

internal class ProfileLoader : IDisposable
{
#region Public Properties

	/// <summary>
	/// List of profile command structures
	/// </summary>
	internal IEnumerable<ProfileEntry> Entries
	{
		get { return m_lstCommands; }
	}

	#endregion

	#region Constructors

	/// <summary>
	/// Construct class, and read the command list
	/// from the embedded profile resources
	/// </summary>
	/// <exception cref="ProfileException"></exception>
	internal ProfileLoader(object obj)
	{
		this._object = obj;

		try
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			var resources = executingAssembly.GetManifestResourceNames();
			foreach (string resource in resources)
			{
				if (resource.EndsWith(@"." + @"pdfjs"))
				{
					using (Stream stream = executingAssembly.GetManifestResourceStream(resource))
					{
						if (stream != null)
						{
							using (StreamReader reader = new StreamReader(stream))
							{
								initFromCommandString(reader.ReadToEnd());
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't read +ProfileExecuter configuration from Bytescout.PDF dll", ex);
		}

	}

	/// <summary>
	/// Clears objects if we have any
	/// </summary>
	public void Dispose()
	{
		this._object = null;
		this.m_lstCommands.Clear();
	}
	#endregion

	#region Methods
	/// <summary>
	/// Read profile options from the given file
	/// </summary>
	/// <param name="path">Path to the profile file</param>
	/// <exception cref="ProfileException"></exception>
	internal void LoadFile(string path)
	{
		try
		{
			string s = File.ReadAllText(path);
			initFromCommandString(s);
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't read ProfileExecuter configuration from profile.cbds", ex);
		}
	}

	/// <summary>
	/// Read profile options from the given command string
	/// </summary>
	/// <param name="text">Profile command text</param>
	/// <exception cref="ProfileException"></exception>
	internal void LoadText(string text)
	{
		try
		{
			var s = text;
			initFromCommandString(s);
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't read ProfileExecuter configuration from the provided profile text", ex);
		}
	}

	/// <summary>
	/// Clear the commands, read the given profile text and activate all its commands
	/// </summary>
	/// <param name="pr">Profile command text</param>
	/// <exception cref="ProfileException"></exception>
	internal void ReloadAndActivate(string pr)
	{
		try
		{
			m_lstCommands.Clear();

			var s = pr;

			initFromCommandString(s);

			foreach (var cmd in m_lstCommands)
			{
				Activate(cmd.Name);
			}
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't read ProfileExecuter configuration from the provided profile", ex);
		}
	}

	/// <summary>
	/// Activate each command of a comma separated list of names
	/// </summary>
	/// <param name="names">Comma separated names of the commands</param>
	/// <exception cref="ProfileException"></exception>
	internal void ActivateNames(string names)
	{
		foreach (string name in names.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries))
		{
			Activate(name.Trim());
		}
	}

	/// <summary>
	/// Executor set command for execution
	/// </summary>
	/// <param name="name">Name of the command</param>
	/// <exception cref="ProfileException"></exception>
	internal void Activate(string name)
	{
		foreach (var cmd in m_lstCommands)
		{
			if (string.Compare(name, cmd.Name, StringComparison.OrdinalIgnoreCase) == 0)
			{
				cmd.IsActivated = true;
				if (!cmd.IsCollection)
					ApplyValues(cmd);
				return;
			}
		}
		throw new ProfileException(@"Error: trying to set unknown Option: " + name + "!");
	}

	/// <summary>
	/// Execute given command from the command structure
	/// </summary>
	/// <param name="cmd">Structure with ProfileExecuter parameters</param>
	internal void ApplyValues(ProfileEntry cmd)
	{
		foreach (var param in cmd.Values)
		{
			if (string.Compare(param.Key, @"this", StringComparison.OrdinalIgnoreCase) == 0) continue;

			executeRecursively(param.Key.ToString(), _object, param.Value);
		}
	}

	private void executeRecursively(string key, object target, string value)
	{
		Type type = target.GetType();
		int position = key.IndexOf(@".", StringComparison.Ordinal);
		bool recursive = ((position != -1));

		string lastElement = ((recursive) ? key.Substring(0, position) : key);
		string nextElement = ((recursive) ? key.Substring(position + 1) : @"");

		var methodMatch = Regex.Match(lastElement, @"^\s*(?<Property>[a-zA-Z]+)\s*((?<Method>\(\s*\))|\(\s*(?<Subscript>\d+)\s*\))?\s*$");
		if (!methodMatch.Success) throw new ProfileException(@"Unexpected .(nextElement) expression, it would get ambiguous.");

		var bIsMethod = methodMatch.Groups[@"Method"].Success;
		var bSubscriptSyntax = methodMatch.Groups[@"Subscript"].Success;
		var bSubscriptHasNumber = bSubscriptSyntax && methodMatch.Groups[@"Subscript"].Value.Length > 0;

		lastElement = methodMatch.Groups[@"Property"].Value;
		if (bIsMethod)
		{
			if (recursive) throw new ProfileException(@"Unexpected .(nextElement) expression, it would get ambiguous.");

			executeCommandParam(target, lastElement, value);
			return;
		}

		PropertyInfo pi;
		//Array indices can be specified, as in: PageProperties(0).PageWidth = 620 
		if (bSubscriptSyntax)
		{
			if (!recursive) throw new ProfileException(@"Unexpected .(nextElement) expression, it would get ambiguous.");

			pi = type.GetProperty(lastElement, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
			if (pi == null) throw new ProfileException(@"Error: can't find property " + lastElement + " in class " + type.Name + "!");

			target = pi.GetValue(target, null);
			type = target.GetType();

			//When the subscript syntax has a number, as in Page(0), then 
			//select the array element. Else we apply all the array elements.
			if (bSubscriptHasNumber)
			{
				int intSubscriptIndex;
				if (!int.TryParse(methodMatch.Groups[@"Subscript"].Value, out intSubscriptIndex)) throw new ProfileException(@"Unexpected .(nextElement) expression, it would get ambiguous.");

				//Call get_Item(subscriptindex) and apply the command to the resulting object.
				MethodInfo getIndexMethod = type.GetMethod(@"get_Item", new Type[]{typeof(int)});
				if (getIndexMethod != null)
				{
					target = getIndexMethod.Invoke(target, new object[]{intSubscriptIndex});

					executeRecursively(nextElement, target, value);
				}
				else throw new ProfileException(StringLookup.agku("", 61339) + type.Name + @" does not implement get_Item(int).");
			}
			else
			{
				//No subscript number was given, as in Page(),
				//so we apply this to all objects, which needs a type
				//that implements IEnumerable.
				if (type.GetInterface(@"IEnumerable") == null) throw new ProfileException(StringLookup.agku("", 61339) + type.Name + @" does not implement IEnumerable.");

				foreach (var item in (IEnumerable)(target))
				{
					executeRecursively(nextElement, item, value);
				}
			}
			return;
		}

		pi = type.GetProperty(lastElement, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
		if (pi == null) throw new ProfileException(@"Error: can't find property " + lastElement + " in class " + type.Name + "!");

		if (recursive)
		{
			target = pi.GetValue(target, null);
			executeRecursively(nextElement, target, value);
		}
		else
		{
			executeCommandProperty(target, pi, value);
		}
	}

	private void executeCommandParam(object obj, string method, string paramArray)
	{
		var thisMethodName = method;
		var objType = obj.GetType();

		if (string.IsNullOrEmpty(paramArray))
		{
			//Was a simple method call like Close() with no parameters.
			//so find that method, without searching for the target method's parameters.
			var targetMethodInfo = objType.GetMethod(thisMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase, null, new Type[] {}, null);

			if (targetMethodInfo == null)
				throw new ProfileException(string.Format(@"Method {0} is not a member of Type {1}", thisMethodName, objType));

			//Ok, call the method without parameters.
			try
			{
				targetMethodInfo.Invoke(obj, null);
			}
			catch (Exception ex)
			{
				throw new ProfileException(@"Error: can't execute " + thisMethodName + StringLookup.agku("", 58578), ex);
			}
			return;
		}

		//Parse the paramArray like [0.5] as an array, so we can 
		//analyze its elements.
		JArray paramJsonArray = null;

		try
		{
			paramJsonArray = JArray.Parse(paramArray.Trim());
		}
		catch (Newtonsoft.Json.JsonReaderException jse)
		{
			throw new ProfileException(@"Error: can't parse params for method " + thisMethodName + StringLookup.agku("", 58578), jse);
		}

		//Now find the target method. 
		MethodInfo targetMethod = null;

		foreach (MethodInfo methodinfo in objType.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
		{
			if (string.Equals(methodinfo.Name, thisMethodName, StringComparison.OrdinalIgnoreCase) &&
			    methodinfo.GetParameters().Length == paramJsonArray.Count)
			{
				//Only search for a method with this name and 
				//number of parameters.
				targetMethod = methodinfo;
				break;
			}
		}

		if (targetMethod == null)
			throw new ProfileException(string.Format(@"Can't find method with name {0} and {1} parameters.", thisMethodName, paramJsonArray.Count));

		//Find the target arguments by obtaining ParameterInfo[]. 
		var targetArgumentInfos = targetMethod.GetParameters();

		object[] arrArgumentValues = new object[paramJsonArray.Count];

		for (int i = 0; i < targetArgumentInfos.Length; i++)
		{
			var argtypeconv = TypeDescriptor.GetConverter(targetArgumentInfos[i].ParameterType);
			arrArgumentValues[i] = argtypeconv.ConvertFromInvariantString(Extensions.Value<string>(paramJsonArray[i]));
		}

		//Ok, now we can call the function

		try
		{
			targetMethod.Invoke(obj, arrArgumentValues);
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't execute " + thisMethodName + StringLookup.agku("", 58578), ex);
		}
	}


	private void executeCommandProperty(object obj, PropertyInfo pi, string param)
	{
		try
		{
			bool isArray = (typeof(System.Array) == pi.PropertyType.BaseType);

			if (isArray)
			{
				//Assume that the element type is in the property type name, so something a String[]
				var propertyElementTypeName = pi.PropertyType.FullName.Trim(new char[]{'[',']'});

				//Find the element type by text name in this way:
				var propertyElementType = Type.GetType(propertyElementTypeName);

				//Use the TypeConverter for this element type. It knows the best what to do.
				var elementConverter = TypeDescriptor.GetConverter(propertyElementType);

				if (!String.IsNullOrEmpty(param))
				{
					var commaDelimitedParams = param.Trim();

					//Remove leading [ and end trailing ]
					commaDelimitedParams = commaDelimitedParams.Trim(new char[]{'[',']'});

					//Now split with comma seprated items
					string[] listItems = System.Text.RegularExpressions.Regex.Split(commaDelimitedParams, @"\s*,\s*");

					Array lstnew = Array.CreateInstance(propertyElementType, listItems.Length);
					for (int i = 0; i < listItems.Length; i++)
					{
						string listItem = listItems[i];

						//Let the type converter parse the string.
						var typObjFromItem = elementConverter.ConvertFromInvariantString(listItem.Trim());

						lstnew.SetValue(typObjFromItem, i);
					}

					pi.SetValue(obj, lstnew, BindingFlags.Static, null, null, CultureInfo.InvariantCulture);
				}
				else
				{
					pi.SetValue(obj, null, BindingFlags.Static, null, null, CultureInfo.InvariantCulture);
				}

			}
			else if (pi.PropertyType == typeof(System.Drawing.Rectangle))
			{
				//We have parameters IntRectangle = [0,0,100,100]
				var commaDelimitedParams = param.Trim();

				//Remove leading [ and end trailing ]
				commaDelimitedParams = commaDelimitedParams.Trim(new char[]{'[',']'});

				//Now split with comma seprated items
				string[] listItems = System.Text.RegularExpressions.Regex.Split(commaDelimitedParams, @"\s*,\s*");

				if (listItems.Length == 4)
				{
					var valObj = new System.Drawing.Rectangle(
						int.Parse(listItems[0], CultureInfo.InvariantCulture),
						int.Parse(listItems[1], CultureInfo.InvariantCulture),
						int.Parse(listItems[2], CultureInfo.InvariantCulture),
						int.Parse(listItems[3], CultureInfo.InvariantCulture)
						);

					pi.SetValue(obj, valObj, BindingFlags.Static, null, null, CultureInfo.InvariantCulture);
				}
			}

			else if (pi.PropertyType == typeof(System.Drawing.RectangleF))
			{
				//We have parameters RectF = [0,0,100,100]
				var commaDelimitedParams = param.Trim();

				//Remove leading [ and end trailing ]
				commaDelimitedParams = commaDelimitedParams.Trim(new char[]{'[',']'});

				//Now split with comma seprated items
				string[] listItems = System.Text.RegularExpressions.Regex.Split(commaDelimitedParams, @"\s*,\s*");

				if (listItems.Length == 4)
				{
					var valObj = new System.Drawing.RectangleF(
						float.Parse(listItems[0], CultureInfo.InvariantCulture),
						float.Parse(listItems[1], CultureInfo.InvariantCulture),
						float.Parse(listItems[2], CultureInfo.InvariantCulture),
						float.Parse(listItems[3], CultureInfo.InvariantCulture)
						);

					pi.SetValue(obj, valObj, BindingFlags.Static, null, null, CultureInfo.InvariantCulture);
				}
			}

			else
			{
				var conv = TypeDescriptor.GetConverter(pi.PropertyType);

				var convObj = conv.ConvertFromInvariantString(param);
				pi.SetValue(obj, convObj, BindingFlags.Static, null, null, CultureInfo.InvariantCulture);
			}
		}
		catch (Exception ex)
		{
			throw new ProfileException(@"Error: can't set value " + param + @" to the property " + pi.Name + StringLookup.agku("", 61583), ex);
		}
	}

	/// <summary>
    /// Initialize main class with command string
    /// </summary>
    /// <param name="data"></param>
    /// <exception cref="ProfileException"></exception>
	private void initFromCommandString(string data)
	{
		var root = JObject.Parse(data);
		Newtonsoft.Json.Linq.IJEnumerable<JToken> commands = root.GetValue(@"commands")?.Children();
		if (commands == null)
		{
			initCommands(root.Children(), StringLookup.agku("", 57892));
		}
		else
		{
			foreach (JToken t in commands)
			{
				var command = (JProperty)t.First;
				initCommands(command.Value.Children(), command.Name);
			}
		}
	}

	private void initCommands(Newtonsoft.Json.Linq.IJEnumerable<JToken> arr, string name)
	{
		var cmd = new ProfileEntry();
		cmd.Name = name;

		foreach (JToken e in arr)
		{
			var prop = (JProperty)e;
			string key = prop.Name;
			if (key.ToLower() == StringLookup.agku("", 57489))
			{
				Newtonsoft.Json.Linq.IJEnumerable<JToken> items = prop.Value.Children();
				foreach (JToken item in items)
				{
					cmd.Items.Add(item.ToString());
				}
				if (cmd.Items.Count > 0)
					cmd.IsCollection = true;
			}
			else
			{
				JToken node = prop.Value;
				string text;
				if (node is JValue)
					text = ((JValue)node).ToString(CultureInfo.InvariantCulture);
				else
					text = node.ToString();
				cmd.Values.Add(new KeyValuePair<string, string>(key, text));
			}
		}

		int index = m_lstCommands.FindIndex(c => c.Name == cmd.Name);
		if (index > -1)
			m_lstCommands.RemoveAt(index);
		m_lstCommands.Add(cmd);
	}

		readonly List<ProfileEntry> m_lstCommands = new List<ProfileEntry>();
	/// <summary>
	/// Store current object for which profile is executed
	/// </summary>
	private object _object;

	#endregion
}
