using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The settings for the thread actions
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ThreadActionSettings
	{
		/// <summary>
		/// Destination thread search type
		/// </summary>
		public ThreadActionType DestThreadType;
		/// <summary>
		/// This field has no documentation. ThreadIndex and ThreadTitle are each used only with the
		/// matching DestThreadType, so this field presumably goes with ThreadClass, though nothing
		/// shown confirms it.
		/// </summary>
		public Thread thread;
		/// <summary>
		/// Thread index (if DestThreadType = ThreadActionType.ThreadIndex)
		/// </summary>
		public int ThreadIndex;
		/// <summary>
		/// Thread title (if DestThreadType = ThreadActionType.ThreadTitle)
		/// </summary>
		public string ThreadTitle;
		/// <summary>
		/// Bead search type
		/// </summary>
		public BeadActionType DestBeadType;
		/// <summary>
		/// Bead
		/// </summary>
		public Bead Bead;
		/// <summary>
		/// Bead index (if DestBeadType = BeadActionType.BeadIndex)
		/// </summary>
		public int BeadIndex;
	}
}
