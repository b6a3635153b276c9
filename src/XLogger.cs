using UnityEngine;

public static class XLogger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Marks a state that should not happen; the editor would pause here.
    /// </summary>
    public static void Break()
    {
        Debug.LogError("XLogger.Break");
    }
}
