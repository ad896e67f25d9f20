/*
 * Loads translation dictionaries written as XML and applies them to Windows Forms controls and
 * string lookups. The constructor registers a default entry with no dictionary, then reads every
 * *.lang.xml file beside the executable through LoadLanguageFromFile, LoadLanguageFromStream and
 * LoadLanguageFromString. That last step stores each parsed document under its own language
 * attribute and adds it to Languages. LocalizeForm and GetString turn "Auto" into a culture-based
 * key, then fetch the document through TryGetDictionary, which tries an embedded resource when the
 * stored document is null.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Collections.Generic;
namespace Bytescout.Watermarking.GUI
{
	public class Localizer
	{
		/// <summary>
		/// Sentinel meaning the language is taken from the current thread's UI culture when it is
		/// used.
		/// </summary>
		public const string AutoLanguage = "Auto";
		/// <summary>
		/// Registered with a null dictionary, so unless a matching embedded resource loads, forms
		/// keep their texts and GetString returns defaultText.
		/// </summary>
		public const string DefaultLanguage = "Default (English)";


		private string currentLanguage;
		public string Language
		{
			get { return currentLanguage; }
			set { SetLanguage(value); }
		}


		/// <summary>
		/// Keyed by the language attribute of each loaded document. Only the default entry is ever
		/// stored as null.
		/// </summary>
		private readonly Dictionary<string, XmlDocument> languageDictionaries;
		public readonly List<Language> Languages;


		public Localizer()
		{

			Languages = new List<Language>();
			Languages.Add(new Language(DefaultLanguage, null, null));

			languageDictionaries = new Dictionary<string, XmlDocument>();
			languageDictionaries.Add(DefaultLanguage, null);

			// Stays "Auto" until the first LocalizeForm call replaces it with the resolved key.
			currentLanguage = AutoLanguage;

            string applicationDirectory = Path.GetDirectoryName(Application.ExecutablePath);
			// A file that cannot be opened shows a message box and is skipped, so the constructor
			// still finishes.
			string[] languageFiles = Directory.GetFiles(applicationDirectory, "*.lang.xml");
			foreach (string languageFile in languageFiles)
				LoadLanguageFromFile(languageFile);
		}


		/// <summary>
		/// Falls back from full culture to neutral culture to the default. For example, "de-AT"
		/// tries "de-AT", then "de", and then returns DefaultLanguage.
		/// </summary>
		private string GetUILanguage()
		{
			string language = Thread.CurrentThread.CurrentUICulture.Name;

			bool hasLanguage = languageDictionaries.ContainsKey(language);
			if (hasLanguage)
				return language;
			else
			{
				if (language.IndexOf('-') != -1)
				{
					language = language.Substring(0, language.IndexOf('-'));
					if (languageDictionaries.ContainsKey(language))
						return language;
				}
				return DefaultLanguage;
			}
		}


		/// <summary>
		/// Returns null for an unknown key, or when the null entry cannot be filled from a
		/// resource.
		/// </summary>
		private XmlDocument TryGetDictionary(string language)
		{
            XmlDocument dictionary = null;
            bool hasLanguage = languageDictionaries.ContainsKey(language);
			if (hasLanguage)
			{
                XmlDocument langDom = languageDictionaries[language];
                dictionary = langDom;
                if (dictionary == null)
                {
                    // The resource is stored under its own language attribute, so the key is read
                    // again. It stays null if the resource is missing or names another language.
                    LoadLanguageFormResource(language);
                    dictionary = languageDictionaries[language];
                }
			}
			return dictionary;
		}


        public void LocalizeForm(Control form)
		{
			string language = currentLanguage;

			// The resolved key is stored so later GetString calls use the same language as the
			// forms.
			if (language == AutoLanguage)
			{
				language = GetUILanguage();
				currentLanguage = language;
			}

			XmlDocument dictionary = TryGetDictionary(language);
			if (dictionary == null)
				return;

            if (dictionary.DocumentElement != null)
                foreach (XmlNode node in dictionary.DocumentElement.ChildNodes)
				{
					if (node.Name == "i18nForm" && node.Attributes["name"] != null)
					{
						// The form node is matched by Name or AccessibleName. The break below
						// means only the first matching node applies.
						if (node.Attributes["name"].Value == form.Name || node.Attributes["name"].Value == form.AccessibleName)
						{
							if (node.Attributes["text"] != null)
								form.Text = node.Attributes["text"].Value;

							foreach (XmlNode childNode in node.ChildNodes)
							{
								// Each child of a form node needs a name attribute, and its inner
								// text is the new caption.
								string name = childNode.Attributes["name"].Value;
								string text = childNode.InnerText;
								if (name != null && text != null)
									LocalizeFormControl(form.Controls, name, text);
							}

							break;
						}
					}
				}
		}

		/// <summary>
		/// Recursive depth-first search. A match inside a child collection returns only from that
		/// level, so same-named controls in other containers can also receive the text.
		/// </summary>
		private static void LocalizeFormControl(Control.ControlCollection controls, string name, string text)
		{
			foreach (Control control in controls)
			{
				if (control.Name == name)
				{
					control.Text = text.Trim();
					return;
				}
				if (control.Controls.Count > 0)
					LocalizeFormControl(control.Controls, name, text);
			}
		}


		public string GetString(string id, string defaultText)
		{
			return GetString(id, currentLanguage, defaultText);
		}
		/// <summary>
		/// "Auto" is resolved on every call here without being stored. A missing dictionary or id
		/// yields defaultText.
		/// </summary>
		public string GetString(string id, string languageId, string defaultText)
		{
			string language = languageId;
			string retVal = defaultText;
			if (language == AutoLanguage)
				language = GetUILanguage();

			XmlDocument dictionary = TryGetDictionary(language);
			if (dictionary == null)
				return retVal;

            if (dictionary.DocumentElement != null)
                foreach (XmlNode node in dictionary.DocumentElement.ChildNodes)
                {
                    if (node.Name == "i18nString" && node.Attributes["id"] != null && node.Attributes["id"].Value == id)
                    {
                        retVal = node.InnerText.Trim();
                        break;
                    }
                }
			return retVal;
		}


		/// <summary>
		/// Null or empty resets to Auto. A name that is not loaded is ignored, so the previous
		/// language stays.
		/// </summary>
		private void SetLanguage(string value)
		{
            if (string.IsNullOrEmpty(value))
            {
                currentLanguage = AutoLanguage;
                return;
            }

			if (value == AutoLanguage || value == DefaultLanguage)
			{
				currentLanguage = value;
				return;
			}

			if (languageDictionaries.ContainsKey(value))
				currentLanguage = value;
		}


		private bool LoadLanguageFormResource(string language)
		{
            // The resource name is built from the key, for example "...Strings.fr.lang.xml" for
            // "fr".
            string resourceName = "Bytescout.Watermarking.GUI.Strings." + language + ".lang.xml";
			Stream languageStream = null;
			try
			{
				languageStream = GetType().Assembly.GetManifestResourceStream(resourceName);
			}
			catch { }
			if (languageStream != null)
				return LoadLanguageFromStream(languageStream);

			else
				return false;
		}

		public bool LoadLanguageFromFile(string languageFile)
		{
			Stream languageStream;
			try
			{
				languageStream = File.Open(languageFile, FileMode.Open, FileAccess.Read);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			return LoadLanguageFromStream(languageStream);
		}

		public bool LoadLanguageFromStream(Stream languageStream)
		{
            if (languageStream != null)
            {
                // Reads the whole stream in a single Read call sized by Length, so the stream must
                // report its length.
                byte[] data = new byte[languageStream.Length];
                languageStream.Read(data, 0, data.Length);

                int src = 0;
                //check BOM for UTF-8:
                if (data.Length >= 3)
                {
                    // Skips a UTF-8 byte order mark so that the decoded string starts with the XML
                    // text itself.
                    if (data[0] == 0xEF &&
                         data[1] == 0xBB &&
                         data[2] == 0xBF)
                    {
                        src = 3;
                    }
                }
                string xmlString = System.Text.Encoding.UTF8.GetString(data, src, data.Length - src);
                return LoadLanguageFromString(xmlString);
            }
            return false;
        }

		public bool LoadLanguageFromString(string xmlString)
		{
			try
			{
				XmlDocument languageDom = new XmlDocument();
				languageDom.LoadXml(xmlString);

				XmlNode dictionary = languageDom.SelectSingleNode("/dictionary");
				if (dictionary == null)
					return false;

				// The root element must be "dictionary" and carry these three attributes.
				string language = dictionary.Attributes["language"].Value;
				string englishName = dictionary.Attributes["englishName"].Value;
				string nativeName = dictionary.Attributes["nativeName"].Value;

				if (string.IsNullOrEmpty(language))
					return false;
				// A later document for the same language replaces the earlier one. The Languages
				// entry keeps the first names it saw.
				languageDictionaries[language] = languageDom;

				bool hasLanguage = false;
				foreach (Language lang in Languages)
					if (lang.id == language)
					{
						hasLanguage = true;
						break;
					}
				if (!hasLanguage)
					Languages.Add(new Language(language, englishName, nativeName));


				return true;
			}
			catch (XmlException ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}
	}

	public class Language
	{
        public string id;
        public string englishName;
        public string nativeName;

        public Language(string id, string englishName, string nativeName)
        {
            this.id = id;
            this.englishName = englishName;
            this.nativeName = nativeName;
        }

		public override string ToString()
		{
            // The default entry has no English name, so it displays its id.
            if (!string.IsNullOrEmpty(englishName))
				return englishName;
			else
				return id;
		}
    }
}
