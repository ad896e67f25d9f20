using System.Runtime.CompilerServices;

// The WPF control (005) uses the library's alignment routine.
[assembly: InternalsVisibleTo("Bytescout.BarCode.WPF")]
