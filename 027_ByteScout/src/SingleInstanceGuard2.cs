/*
 * Detects another holder of the same key through a named system semaphore whose name combines the
 * assembly's GUID attribute with a hash of the key. The first caller creates the semaphore and
 * keeps it until Release closes it.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.Security.AccessControl;

internal static class EnvironmentGuard
{
    private static readonly object
        syncRoot = new object();

    private static Semaphore semaphore;

    public static bool IsAlreadyRunning(string key)
    {
        // Element 0 is read directly, so an assembly without a GuidAttribute throws here.
        GuidAttribute guid = (GuidAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (GuidAttribute), true)[0];
        string name = EmbeddedStringDecoder.DecodeString("", 62829) + guid.Value.ToUpper() + EmbeddedStringDecoder.DecodeString("", 59985) + key.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 59607)).ToUpper();

        lock (syncRoot)
        {
            try
            {
                // Opening succeeds only if the name exists; access denial also counts as existing.
                Semaphore.OpenExisting(name, SemaphoreRights.Synchronize).Close();
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (Exception)
            {
                // Any other failure creates the semaphore (initial 0, maximum 1) and keeps it in
                // the static field.
                semaphore = new Semaphore(0, 1, name);
                return false;
            }
        }
    }

    public static void Release()
    {
        if (semaphore != null)
        {
            semaphore.Close();
            semaphore = null;
        }
    }
}
