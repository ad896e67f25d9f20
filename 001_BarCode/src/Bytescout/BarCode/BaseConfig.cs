/*
 * Keeps settings in the Options dictionary and stores them as strings under a key in
 * HKEY_CURRENT_USER, either the root key or a subkey named by a section. Get returns a cached
 * value, or on first use reads the registry value, converts it with a TypeConverter for T
 * (IntegerArrayConverter for int[]) and caches it. Load fills the cache for stored names that
 * match a public property. Set and the property setters change only the cache, and Save writes
 * every cached entry back.
 */
#region Usings / Using-выражения

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using System.Reflection;
using Bytescout.Watermarking.GUI;

#endregion

namespace Bytescout.BarCode
{
	public abstract class BaseConfig
	{
		#region Constructors / Конструкторы

		const string RegistryKey = @"Software\ExampleSoft\BarCode Generator";

		readonly string _strKey;
		
		protected BaseConfig()
		{
			_strKey = RegistryKey;
		}

		protected BaseConfig(string section)
		{
			this.Subsection = true;
			// A section "QRCode" gives RegistryKey + "\QRCode", so each section keeps its own
			// values.
			_strKey = RegistryKey + @"\" + section;
		}

		#endregion

		#region Public Functions / Общедоступные методы

		public T Get<T>(string optionName, object defaultValue)
		{
			object value;

			if (!Options.TryGetValue(optionName, out value))
			{
				string strValue = (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + _strKey, optionName, null);

				// A missing value returns the default without caching it, so Save writes nothing
				// for it. A value that fails conversion caches the default instead: "abc" for
				// Get<int> caches 0.
				if (strValue == null)
					return (T)defaultValue;

				TypeConverter converter;
				// Custom implementation for IntegerArrayConverter
				if (typeof(T) == typeof(int[]))
					converter = new IntegerArrayConverter();
				else
					converter = TypeDescriptor.GetConverter(typeof(T));

				try
				{
					value = converter.ConvertFromString(strValue);
				}
				catch (Exception)
				{
					value = defaultValue;
				}

				Options.Add(optionName, value);
			}

			return (T)value;
		}

		public void Set(string optionName, object value)
		{
			Options[optionName] = value;
		}

		public void Load()
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(_strKey, false);

			if (regKey == null)
				return;

			try
			{
				foreach (string optionName in regKey.GetValueNames())
				{
					// Only names that match a property of the runtime type are loaded, and each is
					// converted to that property's type. Other names, such as short keys, are left
					// for Get to read on demand, and conversion failures are ignored.
					PropertyInfo propInfo = GetType().GetProperty(optionName);

					if (propInfo != null)
					{
						TypeConverter converter;
						// Custom implementation for IntegerArrayConverter
						if (propInfo.PropertyType == typeof(int[]))
							converter = new IntegerArrayConverter();
						else
							converter = TypeDescriptor.GetConverter(propInfo.PropertyType);
						
						try
						{
							Options[optionName] = converter.ConvertFromString((string)regKey.GetValue(optionName));
						}
						catch (Exception)
						{
						}
					}
				}
			}
			finally
			{
				regKey.Close();
			}
		}

		public void Save()
		{
			RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_strKey);

			if (regKey == null)
				return;

			try
			{
				foreach (KeyValuePair<string, object> kvPair in Options)
				{
					string val = "";

					if (kvPair.Value != null)
					{
						TypeConverter tc = kvPair.Value is int[] ? new IntegerArrayConverter() : TypeDescriptor.GetConverter(kvPair.Value);
						val = tc.ConvertToString(kvPair.Value);
					}
					regKey.SetValue(kvPair.Key, val);
				}
			}
			finally
			{
				regKey.Flush();
				regKey.Close();
			}
		}

		#endregion
		
		#region Properties and Fields / Свойства и поля

		public bool Subsection = false;

		public Dictionary<string, object> Options = new Dictionary<string, object>();
		
		#endregion
	}
}
