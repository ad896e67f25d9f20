/*
 * Loads named profiles into a list and applies a chosen profile's settings to a target object
 * through reflection. The constructor reads every embedded resource whose name ends in
 * "profiles.json", and LoadFile and LoadText add more; a later profile replaces an earlier one
 * with exactly the same name. Activate or ActivateList then looks a profile up by name and walks
 * each key. Dotted parts are read as nested public properties and a trailing "@" as a method call;
 * otherwise a property is set from its text with the invariant culture. Failures are rethrown as
 * BarcodeProfileException with the cause kept as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using System.Data;
using Bytescout.BarCode;

internal class ProfileLoader : IDisposable
{
    /// <summary>
    /// Profiles are kept in load order; AddProfile keeps names unique under exact comparison by
    /// removing the old entry before appending the new one.
    /// </summary>
    readonly List<ProfileEntry> entries = new List<ProfileEntry>();
    internal IEnumerable<ProfileEntry> Entries { get { return entries; } }

    /// <summary>
    /// The object whose properties and methods the profile keys address; it must be non-null
    /// whenever ApplyEntry runs, which stops being true after Dispose.
    /// </summary>
    private object target;

    /// <summary>
    /// Resources are read in the order GetManifestResourceNames returns them, so among built-in
    /// files a later one wins for a repeated name; any error while reading or adding them becomes
    /// one BarcodeProfileException.
    /// </summary>
    public ProfileLoader(Object target)
    {
        this.target = target;
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceNames = assembly.GetManifestResourceNames();
            for (var index = 0; index < resourceNames.Length; index++)
            {
                var resourceName = resourceNames[index];
                if (!resourceName.EndsWith("profiles.json"))
                    continue;
                var stream = assembly.GetManifestResourceStream(resourceName);
                try
                {
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            ParseProfiles(reader.ReadToEnd());
                        }
                    }
                }
                finally
                {
                    if (stream != null) ((IDisposable)stream).Dispose();
                }
            }
        }
        catch (Exception exception)
        {
            throw new BarcodeProfileException("Cannot read Built-In Profiles", exception);
        }
    }

    /// <summary>
    /// Because the target is cleared, no profile can be applied after this call.
    /// </summary>
    public void Dispose()
    {
        target = null;
        entries.Clear();
    }

    /// <summary>
    /// Entries from the file are added to those already loaded and replace any entry with the same
    /// exact name.
    /// </summary>
    public void LoadFile(string fileName)
    {
        try
        {
            ParseProfiles(File.ReadAllText(fileName));
        }
        catch (Exception exception)
        {
            throw new BarcodeProfileException("Cannot read profiles from a file", exception);
        }
    }

    internal void LoadText(string text)
    {
        try
        {
            ParseProfiles(text);
        }
        catch (Exception exception)
        {
            throw new BarcodeProfileException("Cannot read internal profile", exception);
        }
    }

    /// <summary>
    /// Unlike LoadText, this drops every loaded profile, built-in ones included, before parsing. It
    /// then activates each new entry in list order, so a later entry can overwrite a setting made
    /// by an earlier one.
    /// </summary>
    internal void ReplaceAndActivate(string text)
    {
        try
        {
            entries.Clear();
            ParseProfiles(text);

            foreach (var entry in entries)
                Activate(entry.Name);
        }
        catch (Exception exception)
        {
            throw new BarcodeProfileException("Cannot initialize barcode profiles", exception);
        }
    }

    /// <summary>
    /// If the lookup of "profiles" yields a non-null sequence, each item becomes a profile named by
    /// its Name; otherwise the whole root is read as one profile called "Default".
    /// </summary>
    void ParseProfiles(string text)
    {
        var root = jc.dup(text);
        var profilesToken = root.dut("profiles");
        var profiles = ik.doj(profilesToken);
        if (profiles != null)
        {
            foreach (var profile in profiles)
            {
                AddProfile(ik.doj(profile.lmp.lma), profile.lmp.Name);
            }
        }
        else
        {
            AddProfile(ik.doj(root), "Default");
        }

    }

    /// <summary>
    /// Splits on commas and trims each name, so "A, B" activates "A" and then "B". An empty piece
    /// is dropped, but a blank one such as " " trims to "" and fails as an unknown name unless a
    /// profile is named "".
    /// </summary>
    public void ActivateList(string names)
    {
        var parts = names.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < parts.Length; index++)
        {
            var name = parts[index];
            Activate(name.Trim());
        }
    }

    /// <summary>
    /// Names are matched ignoring case under the invariant culture, and the search stops at the
    /// first hit, so when two profiles differ only in case the one loaded earlier wins. A matched
    /// group entry is only flagged; neither its settings nor the names it includes are applied
    /// here.
    /// </summary>
    internal void Activate(string name)
    {

        foreach (var entry in entries)
        {
            if (string.Compare(name, entry.Name, System.StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                entry.Matched = true;
                if (entry.IsList)
                    return;

                ApplyEntry(entry);
                return;
            }
        }

        // Reached only when no entry matched the name.
        throw new BarcodeProfileException("A built-in profile name does not exist: " + name + ".");
    }

    /// <summary>
    /// Each key is applied independently in stored order; an exception on one key stops the rest
    /// and leaves the earlier keys already applied to the target.
    /// </summary>
    internal void ApplyEntry(ProfileEntry entry)
    {
        foreach (KeyValuePair<string, string> pair in entry.Pairs)
        {
            // An "Extends" key in any letter case is skipped and has no effect here.
            if (string.Compare(pair.Key, "Extends", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                continue;
            }
            // Empty segments are dropped, so "Options..Width" walks the same path as
            // "Options.Width": get Options from the target, then act on Width of that object.
            var parts = pair.Key.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            object current = target; Type currentType = target.GetType();for (int index = 0;
                index < parts.Length;
                index++)
            {
                var part = parts[index];
                if (index < parts.Length - 1)
                {
                    PropertyInfo property = currentType.GetProperty(part, BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                    if (property == null)
                        throw new BarcodeProfileException(string.Format("Cannot find the property \"{0}\" in the type {1}", part, currentType));
                    // The type for the next step comes from the runtime value rather than the
                    // declared property type, so members of a derived type are reachable; a null
                    // intermediate value makes GetType throw, and ApplyEntry does not wrap that
                    // exception.
                    current = property.GetValue(current, null);
                    currentType = current.GetType();
                    continue;
                }

                // A last part ending in "@" names a method. A key such as "Clear@" with an empty
                // value calls a public parameterless Clear in any letter case.
                if (part.EndsWith("@", StringComparison.Ordinal))
                {
                    var methodName = part.Substring(0, part.Length - 1);
                    if (string.IsNullOrEmpty(pair.Value))
                    {
                        var method = currentType.GetMethod(methodName, BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public, null, new Type[0], null);
                        if (method == null)
                            throw new BarcodeProfileException(string.Format("A method \"{0}\" is undefined in the type {1}.", methodName, currentType));
                        try
                        {
                            method.Invoke(current, null);
                            continue;
                        }
                        catch (Exception exception)
                        {
                            throw new BarcodeProfileException("Cannot invoke the method with key " + pair.Key + ".", exception);
                        }
                    }
                    // A JsonReaderException raised while reading the value is wrapped together
                    // with the key; other exceptions from that call pass through unchanged.
                    iw arguments = null;
                    MethodInfo matchedMethod = null;
                    try
                    {
                        arguments = iw.dqd(pair.Value.Trim());
                    }
                    catch (Newtonsoft.Json.JsonReaderException exception)
                    {
                        throw new BarcodeProfileException("Cannot parse JSON value with key " + pair.Key + ".", exception);
                    }

                    // The first public instance method whose name matches ignoring case and whose
                    // parameter count equals the argument count is taken; among overloads with the
                    // same count, the pick follows the order GetMethods returns.
                    foreach (var candidate in currentType.GetMethods(System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                    {
                        if (string.Equals(candidate.Name, methodName, System.StringComparison.InvariantCultureIgnoreCase) && candidate.GetParameters().Length == arguments.Count)
                        {
                            matchedMethod = candidate;
                            break;
                        }
                    }

                    if (matchedMethod == null)
                        throw new BarcodeProfileException(string.Format("Method from profile is undefined in the barcode with key {0} and {1} params", pair.Key, arguments.Count));

                    var parameters = matchedMethod.GetParameters();
                    var values = new object[arguments.Count];
                    // Each argument's string form is converted by its parameter type's
                    // TypeConverter with the invariant culture; for example, strings "3" and
                    // "true" for a method taking int and bool become 3 and true.
                    for (var paramIndex = 0; paramIndex < parameters.Length; paramIndex++)
                    {
                        var parameterConverter = TypeDescriptor.GetConverter(parameters[paramIndex].ParameterType);
                        values[paramIndex] = parameterConverter.ConvertFromInvariantString(ik.doc<string>(arguments[paramIndex]));
                    }

                    try
                    {
                        matchedMethod.Invoke(current, values);
                        continue;
                    }
                    catch (Exception exception)
                    {
                        throw new BarcodeProfileException("Cannot invoke the method with key " + pair.Key + ".", exception);
                    }
                }

                {
                    PropertyInfo targetProperty = currentType.GetProperty(part, BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                    if (targetProperty == null)
                        throw new BarcodeProfileException(string.Format("Cannot find the property \"{0}\" in the type {1}", part, currentType));

                    try
                    {
                        // Array properties are recognised by their direct base type being Array.
                        if (targetProperty.PropertyType.BaseType == typeof(Array))
                        {
                            // The element type name is the array's full name with its brackets
                            // trimmed, so "System.Int32[]" gives "System.Int32". Type.GetType with
                            // such a name searches only the calling assembly and mscorlib, and a
                            // null result makes GetConverter throw, which is wrapped below.
                            var elementType = Type.GetType(targetProperty.PropertyType.FullName.Trim(new char[] { '[', ']' }));
                            TypeConverter converter = TypeDescriptor.GetConverter(elementType);
                            if (!string.IsNullOrEmpty(pair.Value))
                            {
                                // Outer brackets are trimmed and the rest is split on runs of
                                // spaces and commas, so "[1, 2 3]" gives items "1", "2" and "3"
                                // and an int[] of 1, 2, 3. A value of "[]" leaves one empty item,
                                // which the element converter must accept.
                                var items = Regex.Split(pair.Value.Trim().Trim(new char[] { '[', ']' }), "[\\s,]+");
                                Array array = Array.CreateInstance(elementType, items.Length);
                                for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                                {
                                    string item = items[itemIndex];
                                    array.SetValue(converter.ConvertFromInvariantString(item.Trim()), itemIndex);
                                }
                                targetProperty.SetValue(current, array, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // An empty or null value sets the array property to null.
                                targetProperty.SetValue(current, null, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {
                            // Conversion uses the invariant culture, so "1.5" sets a double to 1.5
                            // whatever the current culture is.
                            var value = TypeDescriptor.GetConverter(targetProperty.PropertyType).ConvertFromInvariantString(pair.Value);
                            targetProperty.SetValue(current, value, BindingFlags.FlattenHierarchy, null, null, CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception exception)
                    {
                        throw new BarcodeProfileException("Cannot parse value \"" + pair.Value + "\" with key " + pair.Key + ".", exception);
                    }

                }
            }

        }
    }

    /// <summary>
    /// Builds one entry from the items and stores it at the end of the list, replacing any entry
    /// with exactly the same name.
    /// </summary>
    private void AddProfile(iv<jp> values, string name)
    {
        EntryMatcher matcher = new EntryMatcher();

        ProfileEntry entry = matcher.Entry = new ProfileEntry();
        entry.Name = name;
        foreach (jp value in values)
        {
            var key = value.Name;
            // A "formats" key in any letter case does not become a setting. The string of each of
            // its items goes into the entry's name list, and only a non-empty list turns the entry
            // into a group.
            if (key.ToLower() == "formats")
            {
                foreach (var format in ik.doj(value.lma))
                {
                    matcher.Entry.Items.Add(format.ToString());
                }

                if (matcher.Entry.Items.Count <= 0) continue;
                matcher.Entry.IsList = true;
                continue;
            }

            var token = value.lma;

            // Tokens of type jz are formatted with the invariant culture; any other token uses its
            // plain ToString.
            var text = token is jz ? ((jz)token).ToString(CultureInfo.InvariantCulture) : token.ToString();
            matcher.Entry.Pairs.Add(new KeyValuePair<string, string>(key, text));
        }
        // Name comparison here is exact and case-sensitive, so "QR" and "qr" both stay in the
        // list.
        var existingIndex = entries.FindIndex(matcher.MatchesName);
        if (existingIndex > -1)
        {
            entries.RemoveAt(existingIndex);
        }
        entries.Add(matcher.Entry);
    }

    /// <summary>
    /// Holds the new entry so that its name can be compared inside the FindIndex predicate.
    /// </summary>
    sealed class EntryMatcher
    {
        public ProfileEntry Entry;

        public EntryMatcher()
        {
        }

        internal bool MatchesName(ProfileEntry candidate)
        {
            return candidate.Name == Entry.Name;
        }
    }
}
