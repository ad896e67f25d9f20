/*
 * Loads named profiles of settings from JSON and applies them to an object through reflection.
 * ProfileLoader reads every embedded .json resource when it is built, and can add more from files
 * or strings; each ProfileEntry2 holds key/value strings plus names of other profiles to apply
 * first. ApplyEntry or ApplyNames finds an entry by name, ignoring case, and ApplyToTarget walks
 * each dotted key to set a property or call a method on the target. All entries live in one shared
 * list, and loading a profile with an existing exact name replaces the old one. Failures surface
 * as PDFRendererProfileException wrapping the cause.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Bytescout.PDFRenderer;
using Newtonsoft.Json.Linq;

namespace Bytescout.PDFRenderer
{
	#region ComponentProfileException

	/// <summary>
	/// Raised for profile loading and applying failures; the two-argument form keeps the underlying
	/// parse, IO or reflection error as InnerException.
	/// </summary>
	public class PDFRendererProfileException : PDFRendererException
	{
		public PDFRendererProfileException( string message ) : base( message ) { }
		public PDFRendererProfileException( string message, Exception innerException ) : base( message, innerException ) { }
	}

	#endregion ComponentProfileException
}

/// <summary>
/// One named profile: Settings keeps keys and values in JSON order, and Items holds names of other
/// profiles applied before those settings.
/// </summary>
internal class ProfileEntry2
{
	string m_name = null;
	List<KeyValuePair<string, string>> m_settings = new List<KeyValuePair<string, string>>( );
	/// <summary>
	/// Set to true by ApplyEntry when this entry is matched and applied.
	/// </summary>
	bool m_applied = false;
	/// <summary>
	/// Set only when a "nested" key yielded at least one name.
	/// </summary>
	bool m_hasItems = false;
	List<string> m_items = new List<string>( );

	internal string Name { get { return m_name; } set { m_name = value; } }

	internal List<KeyValuePair<string, string>> Settings { get { return m_settings; } set { m_settings = value; } }

	internal bool IsApplied { get { return m_applied; } set { m_applied = value; } }

	internal bool HasItems { get { return m_hasItems; } set { m_hasItems = value; } }

	internal List<string> Items { get { return m_items; } set { m_items = value; } }
}

internal class ProfileLoader : IDisposable
{
	/// <summary>
	/// List order matters: ReloadAndApply applies entries in this order, and ApplyEntry takes the
	/// first case-insensitive name match.
	/// </summary>
	private readonly List<ProfileEntry2> m_setups = new List<ProfileEntry2>( );

	internal IEnumerable<ProfileEntry2> Entries { get { return m_setups; } }

	internal ProfileLoader( )
	{
		// Load from embedded resources
		try
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly( );

			var names = executingAssembly.GetManifestResourceNames( );
			foreach ( var name in names )
			{
				// The suffix test is case-sensitive, so a resource ending in ".JSON" is skipped.
				if ( name.EndsWith( ".json" ) )
				{
					using ( Stream stream = executingAssembly.GetManifestResourceStream( name ) )
					{
						if ( stream != null )
						{
							using ( StreamReader reader = new StreamReader( stream ) )
							{
								string json = reader.ReadToEnd( );
								AddSettings( json );
							}
						}
					}
				}
			}
		}
		catch ( Exception e )
		{
			// Any unreadable or malformed resource aborts construction of the loader.
			throw new PDFRendererProfileException( "Failed to load an embedded profile.", e );
		}
	}

	public void Dispose( )
	{
		m_setups.Clear( );
	}

	/// <summary>
	/// Adds to the current entries without clearing them; same-named entries are replaced.
	/// </summary>
	internal void LoadFile( string profileJsonFile )
	{
		try
		{
			string json_string = File.ReadAllText( profileJsonFile );
			AddSettings( json_string );
		}
		catch ( Exception e )
		{
			throw new PDFRendererProfileException( "Profile JSON file is invalid.", e );
		}
	}

	internal void LoadText( string json_string )
	{
		try
		{
			string setup_json = json_string;
			AddSettings( setup_json );
		}
		catch ( Exception e )
		{
			throw new PDFRendererProfileException( "Profile JSON string is invalid.", e );
		}
	}

	/// <summary>
	/// Clears every entry, embedded ones included, before loading, so only profiles from setup_json
	/// remain; nested names are applied again each time another entry lists them.
	/// </summary>
	internal void ReloadAndApply( string setup_json, object source_object )
	{
		try
		{
			m_setups.Clear( );

			string setup_json_a = setup_json;
			AddSettings( setup_json_a );

			// run settings
			foreach ( ProfileEntry2 setting in m_setups )
				ApplyEntry( setting.Name, source_object );
		}
		catch ( Exception e )
		{
			throw new PDFRendererProfileException( "Failed to add profile settings.", e );
		}
	}

	/// <summary>
	/// With a "Profiles" root, each child's first property gives the entry name and body, e.g.
	/// {"Profiles":[{"fast":{"A.B":"1"}}]} yields entry "fast" with key "A.B" and value "1". Each
	/// child must start with a property or the cast throws.
	/// </summary>
	private void AddSettings( string json )
	{
		JObject o = JObject.Parse( json );

		var setups = ProfileExtensions.Children( o.GetValue( "Profiles" ) );
		if ( setups != null )
		{
			foreach ( JToken jsetup in setups )
				AddEntry( ProfileExtensions.Children( ( (JProperty) jsetup.First ).Value ), ( (JProperty) jsetup.First ).Name );
		}
		else
			AddEntry( ProfileExtensions.Children( o ), StringDecryptor.DecryptString( "", 63029 ) );
	}

	/// <summary>
	/// Splits on '|', drops empty pieces and trims each, so "a | b||c" applies "a", "b" and "c" in
	/// that order.
	/// </summary>
	internal void ApplyNames( string setupNames, object hostObject )
	{
		string[] names = setupNames.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
		foreach ( string name in names )
			ApplyEntry( name.Trim( ), hostObject );
	}

	internal void ApplyEntry( string setupName, object hostObject )
	{
		foreach ( ProfileEntry2 setup in m_setups )
		{
			// Comparison ignores case here, while AddEntry deduplicates by exact case, so the
			// earlier of "Fast" and "fast" wins.
			if ( string.Compare( setupName, setup.Name, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				setup.IsApplied = true;

				// Nested profiles are applied depth-first, before this entry's own settings, so
				// its settings can override theirs.
				if ( setup.HasItems )
					foreach ( string item in setup.Items )
						ApplyEntry( item, hostObject );
				ApplyToTarget( setup, hostObject );

				return;
			}
		}

		// Reached only when no entry matched; the message includes setupName.
		throw new PDFRendererProfileException( StringDecryptor.DecryptString( "", 60458 ) + setupName + StringDecryptor.DecryptString( "", 60050 ) );
	}

	internal void ApplyToTarget( ProfileEntry2 setup, object hostObject )
	{
		foreach ( KeyValuePair<string, string> toggle in setup.Settings )
		{
			// Keys named "nested" in any case are never treated as property paths.
			if ( string.Compare( toggle.Key, "nested", StringComparison.OrdinalIgnoreCase ) == 0 )
				continue;

			// A key such as "Render.Quality" reads Render from the host and then sets Quality on
			// the object it returns.
			string[] prop_path = toggle.Key.Split( new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries );
			object current_obj = hostObject;
			Type current_type = hostObject.GetType( ); // first type

			// loop property path
			for ( int i = 0; i < prop_path.Length; i++ )
			{
				string prop = prop_path[ i ];
				if ( i < prop_path.Length - 1 )
				{
					// read intermediate properties to get object
					PropertyInfo property = current_type.GetProperty( prop,
							BindingFlags.IgnoreCase | BindingFlags.Instance |
							BindingFlags.Public | BindingFlags.FlattenHierarchy
						);
					if ( property == null )
						throw new PDFRendererProfileException( string.Format( "Properties '{0}' (path in object type '{1}') not found.", prop, current_type ) );

					// set current object and type
					current_obj = property.GetValue( current_obj, null );
					// The type is taken from the runtime value rather than the declared property
					// type, so members of a derived type are reachable; a null value makes GetType
					// throw here.
					current_type = current_obj.GetType( );
				}
				else
				// target property of value or method to run
				{
					int k;
					// A "()" in the last segment marks a method call; "Reset()" calls Reset.
					k = prop.IndexOf( "()", StringComparison.Ordinal );
					if ( k != -1 )
					{
						// remove parenthesis
						string name = prop.Substring( 0, k );

						// An empty value selects the public overload that takes no parameters.
						if ( string.IsNullOrEmpty( toggle.Value ) )
						{
							MethodInfo method = current_type.GetMethod( name,
									BindingFlags.IgnoreCase | BindingFlags.Instance |
									BindingFlags.Public | BindingFlags.FlattenHierarchy,
									null, new Type[ 0 ], null
								);
							if ( method == null )
								throw new PDFRendererProfileException( string.Format( "Method '{0}' not found in type '{1}'.", name, current_type ) );

							try
							{
								// invoke method
								method.Invoke( current_obj, null );
							}
							catch ( Exception e )
							{
								throw new PDFRendererProfileException( "Method '" + toggle.Key + "' can't be invoked.", e );
							}
						}
						else
						{
							JArray json = null;
							MethodInfo method = null;
							ParameterInfo[] methodParams;
							object[] parameters;

							// analyze param list
							try
							{
								// A non-empty value must parse as a JSON array of arguments, e.g.
								// "[10, \"x\"]".
								json = JArray.Parse( toggle.Value.Trim( ) );
							}
							catch ( Newtonsoft.Json.JsonReaderException e )
							{
								throw new PDFRendererProfileException( "Method parameter list for '" + toggle.Key + "' can't be parsed.", e );
							}

							// find method
							foreach ( MethodInfo info in current_type.GetMethods( BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance ) )
							{
								// Takes the first public method whose name matches ignoring case
								// and whose parameter count equals the array length; overloads
								// with the same count are not told apart by parameter type.
								if ( string.Equals( info.Name, name, StringComparison.OrdinalIgnoreCase )
									&& info.GetParameters( ).Length == json.Count
								)
								{
									method = info;
									break;
								}
							}

							if ( method == null )
								throw new PDFRendererProfileException( string.Format( "Method '{0}' with {1} parameter(s) not found.", toggle.Key, json.Count ) );

							// need type converter to get method params
							methodParams = method.GetParameters( );

							// convert params to method param types
							parameters = new object[ json.Count ];
							for ( int j = 0; j < methodParams.Length; j++ )
							{
								TypeConverter converter = TypeDescriptor.GetConverter( methodParams[ j ].ParameterType );
								// Each argument's string form is converted with the invariant
								// culture, so "2.5" for a double parameter becomes 2.5 regardless
								// of locale.
								parameters[ j ] = converter.ConvertFromInvariantString( ProfileExtensions.Value<string>( json[ j ] ) );
							}

							try
							{
								// invoke method
								method.Invoke( current_obj, parameters );
							}
							catch ( Exception e )
							{
								throw new PDFRendererProfileException( "Method '" + toggle.Key + "' can't be invoked.", e );
							}
						} // else => with params
					}
					else
					{
						// set value
						PropertyInfo property = current_type.GetProperty( prop,
								BindingFlags.IgnoreCase | BindingFlags.Instance |
								BindingFlags.Public | BindingFlags.FlattenHierarchy
							);
						if ( property == null )
							throw new PDFRendererProfileException( string.Format( "Properties '{0}' (path in object type '{1}') not found.", prop, current_type ) );

						try
						{
							// True for single-dimension arrays such as int[], whose base type is
							// Array.
							if ( property.PropertyType.BaseType == typeof( Array ) )
							{
								// found array property
								string type_full_name = property.PropertyType.FullName.Trim( '[', ']' );

								Type type = Type.GetType( type_full_name );
								TypeConverter converter = TypeDescriptor.GetConverter( type );

								if ( !string.IsNullOrEmpty( toggle.Value ) )
								{
									string json_value = toggle.Value.Trim( );
									json_value = json_value.Trim( '[', ']' );

									// Splits on comma or '#': "[1, 2#3]" gives "1", " 2" and "3",
									// each trimmed and converted, making {1, 2, 3}.
									string[] json_items = Regex.Split( json_value, ",|#" );
									Array array = Array.CreateInstance( type, json_items.Length );
									for ( int j = 0; j < json_items.Length; j++ )
									{
										string JSON_value = json_items[ j ];
										array.SetValue( converter.ConvertFromInvariantString( JSON_value.Trim( ) ), j );
									}
									// An empty value falls to the branch below and sets the array
									// property to null.
									property.SetValue( current_obj, array, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture );
								}
								else
									property.SetValue( current_obj, null, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture );
							}
							else
							{
								TypeConverter converter = TypeDescriptor.GetConverter( property.PropertyType );
								// Scalars go through the property type's converter, so "true"
								// becomes a bool and "Red" an enum member.
								object value = converter.ConvertFromInvariantString( toggle.Value );
								property.SetValue( current_obj, value, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture );
							}
						}
						catch ( Exception e )
						{
							// Conversion and setter failures are both wrapped, naming the value
							// and the key.
							throw new PDFRendererProfileException( "Cannot convert '" + System.Convert.ToString( toggle.Value ) + "' into '" + toggle.Key + "'.", e );
						}
					} // else => set value
				}
			}
		} // foreach value
	}

	/// <summary>
	/// Builds one entry from a JSON object's properties and adds it to m_setups.
	/// </summary>
	private void AddEntry( IEnumerable<JToken> items, string name )
	{
		ProfileEntry2 setting = new ProfileEntry2( );
		setting.Name = name;
		foreach ( JToken sobj in items )
		{
			string key = ( (JProperty) sobj ).Name;
			if ( key.ToLower( ) == "nested" )
			{
				// Each nested element's text becomes a profile name; JValue strings give their raw
				// text without quotes.
				foreach ( JToken item in ProfileExtensions.Children( ( (JProperty) sobj ).Value ) )
					setting.Items.Add( item.ToString( ) );
				if ( setting.Items.Count > 0 )
					setting.HasItems = true;
			}
			else
			{
				JToken value_obj = ( (JProperty) sobj ).Value;
				string value;
				// Plain values use the invariant culture so 1.5 stays "1.5"; arrays and objects
				// keep their JSON text, which is how array values reach ApplyToTarget.
				if ( value_obj is JValue )
					value = ( (JValue) value_obj ).ToString( CultureInfo.InvariantCulture );
				else
					value = value_obj.ToString( );

				setting.Settings.Add( new KeyValuePair<string, string>( key, value ) );
			}
		}

		// Replacement matches the exact, case-sensitive name, and the new entry goes to the end of
		// the list.
		int idx = m_setups.FindIndex( x => x.Name == setting.Name );
		if ( idx > -1 )
		{
			m_setups.RemoveAt( idx );
		}

		m_setups.Add( setting );
	}
}
