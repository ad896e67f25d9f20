using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
//
//
// Returns true if there're other instances of assembly or main module running. 
//
internal static class SingleInstance
{
    static Semaphore _semaphore = null;
    // Creates named semaphore (allows only 1 use of assembly for a program).
    public static bool IsAlreadyRunning(string optUuidSalt)
    {
        var guidAttribute = (GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0];
        string semaphoreName = @"Local\" + guidAttribute.Value.ToUpper() + @"=" + GetStableHashCode(optUuidSalt).ToString(@"X").ToUpper();
        var lockAcquired = false;
        try
        {
            System.Threading.Monitor.Enter(_globalLock, ref lockAcquired);
            try
            {
                // attempt to open named semaphore by it's name, it will
                // only succeed if a semaphore with this name is already created 
                // by another instance of a program, otherwise (semaphore doesn't exist) 
                // exception is thrown
                // we successfully opened the semaphore, that means 
                // that there is another instance of a program running
                System.Threading.Semaphore.OpenExisting(semaphoreName).Close();
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // there is another instance running
                return true;
            }
            catch (Exception)
            {
                // this exception gets thrown when Semaphore with specified name wasn't found,
                // therefore we're creating it with limit count set to 1, which is max cuncurrent count
                _semaphore = new Semaphore(0, 1, semaphoreName);
                // no other instances running, semaphore just created, retuning false
                return false;
            }
        }
        finally
        {
            if (lockAcquired)
                Monitor.Exit(_globalLock);
        }
    }

    public static void ReleaseInstanceLock()
    {
        _semaphore?.Close();
        _semaphore = null;
    }

    // Hash that stays the same in every process, so all instances build the same semaphore name.
    static int GetStableHashCode(string value)
    {
        unchecked
        {
            int hash = 17;
            foreach (char ch in value)
                hash = hash * 31 + ch;
            return hash;
        }
    }

    static readonly object _globalLock = new object();
}
