using System.Reflection;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

internal static class ImageResources
{

	public static Dictionary<string, Image> Images { get; private set; }

	static ImageResources()
	{
		Images = new Dictionary<string, Image>();

		// Get the currently executing assembly (we can get a handle
		// to it by using the Assembly.GetExecutingAssembly method).
		Assembly thisExe = Assembly.GetExecutingAssembly();

		// Get a list of the resource names using the 
		// GetManifestResourceNames method.
		string[] names = thisExe.GetManifestResourceNames();

		// Loop through all the resources we found in the file
		for (int i = 0; i < names.Length; i++)
		{
			string nameForMark = names[i];
			var partNeedDrop = "Remnant.PDF.Files.DotNetInteractive.";
			if (!nameForMark.Contains(partNeedDrop))
			{
				continue;
			}



			string extension = (Path.GetExtension(nameForMark) ?? "").ToLower();
			if (extension != ".jpg" && extension != ".jpeg" && extension != ".png")
			{
				continue;
			}



			Stream resourceStream = thisExe.GetManifestResourceStream(nameForMark);
			if (resourceStream == null)
			{
				continue;
			}

			var key = Path.GetFileNameWithoutExtension(nameForMark.Substring(nameForMark.IndexOf(partNeedDrop) + partNeedDrop.Length));
			Images.Add(key, Image.FromStream(resourceStream));
			
		}

	}
}
