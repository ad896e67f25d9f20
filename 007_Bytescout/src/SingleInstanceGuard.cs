/*
 * Uses a named system-wide semaphore to tell whether another process has already claimed a given
 * name. The semaphore name joins the assembly's GUID attribute with a stable hash of the name.
 * When no semaphore exists yet, this process creates one and keeps the handle in a static field
 * until ReleaseInstance closes it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

static class SingleInstanceGuard
{
    private static readonly object instanceLock = new object();
    private static Semaphore instanceSemaphore;

    public static bool IsAlreadyRunning(string name)
    {
        // The executing assembly must carry a GuidAttribute; without it, indexing the empty array
        // throws.
        GuidAttribute guidAttribute = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
        var semaphoreName = "Global\\" + guidAttribute.Value.ToUpper() + "_" + GetStableHash(name).ToString("X").ToUpper();

        // The lock keeps concurrent callers in one process from racing on the shared static field.
        lock(instanceLock)
        { 
            try
            {
                instanceSemaphore = Semaphore.OpenExisting(semaphoreName);
                // An existing semaphore belongs to another holder, so the handle opened here is
                // closed at once.
                ReleaseInstance();
                return true;
            }
            catch(UnauthorizedAccessException)
            {
                return true;
            }
            catch (Exception)
            {
                // The handle is kept open, and the named object stays alive as long as this
                // process holds it.
                instanceSemaphore = new Semaphore(0, 1, semaphoreName);
                return false;
            }
        }
    }

    public static void ReleaseInstance()
    {
        instanceSemaphore?.Close();
        instanceSemaphore = null;
    }

    private static int GetStableHash(string text)
    {
        unchecked
        {
            // FNV-1a over UTF-16 code units gives the same value in every process, unlike
            // string.GetHashCode.
            int hash = (int)2166136261;
            foreach (char c in text)
                hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}
