using UnityEngine;

/// <summary>
/// A scene object that the scripts reach through Singleton&lt;T&gt;.self; set when it wakes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T self;

    protected virtual void Awake()
    {
        self = (T)this;
    }
}
