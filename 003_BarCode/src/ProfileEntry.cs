/*
 * Holds one named profile: its key and value settings, a flag for whether it has been enabled,
 * and, when it is a group, the list of names it includes.
 */
using System.Collections.Generic;

internal class ProfileEntry
{
    string name;
    internal string Name { get { return name; } set { name = value; } }
    List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
    internal List<KeyValuePair<string, string>> Properties { get { return pairs; } set { pairs = value; } }

    bool matched = false;
    internal bool IsEnabled { get { return matched; } set { matched = value; } }
    bool isList = false;
    internal bool IsGroup { get { return isList; } set { isList = value; } }
    List<string> items = new List<string>();
    internal List<string> IncludedNames { get { return items; } set { items = value; } }
}
