using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// SingleInstance names its per-process lock after this assembly's Guid.
[assembly: Guid("5e4b7c1a-3d2f-4a8e-9b6c-0f1e2d3c4b5a")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("PDF2HTML.Tests")]
