/*
 * Creates one shared instance the first time Instance is read. CrashLog writes the message, stack
 * trace and extra text as one error-level log entry, separated by newlines.
 */
using UnityEngine;

/// <summary>
/// Reports caught exceptions as errors in the log.
/// </summary>
public class NorvitiaExceptionHandler
{
    private static NorvitiaExceptionHandler s_Instance = null;

    public static NorvitiaExceptionHandler Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NorvitiaExceptionHandler();
            }
            return s_Instance;
        }
    }

    public void CrashLog(string message, string stackTrace, string extra)
    {
        Debug.LogError("CrashLog: " + message + "\n" + stackTrace + "\n" + extra);
    }
}
