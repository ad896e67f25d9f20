using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Bytescout.SwfToVideoScout;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The program keeps its state in the static AppHost and saves its settings in the user's
/// registry, so its tests run one at a time; afterwards the saved settings are put back and the
/// tests' temporary folders removed.
/// </summary>
[CollectionDefinition("AppHost")]
public class AppHostCollection : ICollectionFixture<SavedSettingsFixture>
{
}

public class SavedSettingsFixture : IDisposable
{
	private const string KeyPath = "Software\\SWF To Video Scout";
	private readonly Hashtable _saved = new Hashtable();
	private readonly bool _existed;

	public SavedSettingsFixture()
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
		{
			_existed = key != null;
			if (key != null)
				foreach (string name in key.GetValueNames())
					_saved[name] = key.GetValue(name);
		}
	}

	public void Dispose()
	{
		if (Directory.Exists(TestHelpers.Root))
			Directory.Delete(TestHelpers.Root, true);
		Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
		if (!_existed)
			return;
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
			foreach (DictionaryEntry value in _saved)
				key.SetValue((string) value.Key, value.Value);
	}
}

static class TestHelpers
{
	/// <summary>
	/// A fresh temporary folder for one test.
	/// </summary>
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "swftovideo-tests");

	public static string NewFolder()
	{
		string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string MakeFile(string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, new byte[] { 0x46, 0x57, 0x53, 9 });
		return path;
	}

	/// <summary>
	/// Empties the shared run state and drops handlers left by wizard pages of earlier tests,
	/// whose dialogs would otherwise block.
	/// </summary>
	public static void ResetAppHost()
	{
		AppHost.InputFiles.Clear();
		AppHost.FinishImmediatly = false;
		foreach (string name in new[] { "Progress", "UserActionRequired", "FileExists" })
			typeof (AppHost).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}
}
