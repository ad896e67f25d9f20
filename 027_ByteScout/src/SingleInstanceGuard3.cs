using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Threading;


// ReSharper disable InconsistentNaming
internal static class SingleInstanceGuard3
// ReSharper restore InconsistentNaming
{
	#region Private

	private static Semaphore semaphore;

	private static readonly Object SyncLock = new Object();

	#endregion // Private



	/// <summary>
	/// Returns true when a semaphore with the derived name already exists, even if it can't be
	/// opened for lack of rights. Returns false after creating it, and keeps that handle in
	/// semaphore until Release. The assembly must carry a GuidAttribute, or the [0] index throws
	/// before the lock.
	/// </summary>
	public static Boolean TryAcquire(String name)
	{
		var guid = ((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value.ToUpper();
		var semaphoreName = String.Concat(EmbeddedStringDecoder.DecodeString("", 60026), guid, EmbeddedStringDecoder.DecodeString("", 57509), name.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 59356)).ToUpper());

		lock (SyncLock)
			try
			{
				semaphore = Semaphore.OpenExisting(semaphoreName, SemaphoreRights.Synchronize);

				// Only the existence check matters, so the opened handle is closed at once.
				Release();

				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return true;
			}
			catch (Exception)
			{
				// Any other failure, such as the name not existing yet, creates the semaphore with
				// count 0 and maximum 1.
				semaphore = new Semaphore(0, 1, semaphoreName);

				return false;
			}
	}



	public static void Release()
	{
		semaphore?.Close();

		semaphore = null;
	}

}
