using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Bytescout.PDF2HTML
{
    /// <summary>
    /// One profile: a named set of extractor options, and the conditions under which it applies to a document.
    /// </summary>
    internal class ProfileRule
    {
        public string Name;
        public JObject Settings = new JObject();
        public bool ApplyToAllPages;
        public bool ApplyIfTrueConditionExists;
        public List<string> ApplyIfTrueConditions = new List<string>();
    }

    /// <summary>
    /// Loads profiles (the JSON that CreateProfile writes: a list of { name: { option: value } }, or the options alone)
    /// and applies them to the extractor's public properties.
    /// </summary>
    internal class ProfileManager : IDisposable
    {
        internal readonly List<ProfileRule> profiles = new List<ProfileRule>();
        private BaseExtractor extractor;

        public ProfileManager(BaseExtractor extractor)
        {
            this.extractor = extractor;
        }

        public void LoadFile(string fileName)
        {
            LoadString(File.ReadAllText(fileName));
        }

        public void LoadString(string json)
        {
            JObject root = JObject.Parse(json);
            foreach (JProperty list in root.Properties())
                if (list.Value is JArray)
                {
                    foreach (JObject item in list.Value)
                        foreach (JProperty profile in item.Properties())
                            AddProfile(profile.Name, (JObject)profile.Value);
                    return;
                }
            AddProfile(string.Empty, root);
        }

        public void LoadAndApplyString(string json)
        {
            profiles.Clear();
            LoadString(json);
            foreach (ProfileRule profile in profiles)
                ApplyProfile(profile);
        }

        public void ApplyProfile(ProfileRule profile)
        {
            foreach (JProperty option in profile.Settings.Properties())
            {
                PropertyInfo property = extractor.GetType().GetProperty(option.Name,
                    BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (property == null || !property.CanWrite)
                    throw new PDF2HTMLException("Unknown profile option '" + option.Name + "' in profile '" + profile.Name + "'");
                property.SetValue(extractor, option.Value.ToObject(property.PropertyType), null);
            }
        }

        private void AddProfile(string name, JObject settings)
        {
            profiles.RemoveAll(p => p.Name == name);
            profiles.Add(new ProfileRule { Name = name, Settings = settings });
        }

        public void Dispose()
        {
            profiles.Clear();
            extractor = null;
        }
    }
}
