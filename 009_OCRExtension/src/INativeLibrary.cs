using System;

internal interface INativeLibrary
{
	//Loads a library
	//@returns the handle to the loaded library
	IntPtr LoadLibrary(string fileName);

	//Releases a library
	//@param[in] libraryHandle The handle to the loaded library
	bool FreeLibrary(IntPtr libraryHandle);

	//Gets the address to an exported library function
	//@param[in] libraryHandle The handle to the loaded library that contains the function
	//@param[in] functionName The name of the exported functions
	IntPtr GetProcAddress(IntPtr libraryHandle, string functionName);

	string ResolveLibraryPath(string fileName);
}
