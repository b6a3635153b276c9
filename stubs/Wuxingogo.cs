// Stand-in for the wuxingogo helper library: XMonoBehaviour, XScriptableObject, the XAttribute
// inspector marker, the Transform helpers and AsynchronousFunc (delayed calls on the simulated clock).
using System;
using UnityEngine;

namespace wuxingogo.Runtime
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class XAttribute : Attribute { }

    public class XMonoBehaviour : MonoBehaviour { }

    public class XScriptableObject : ScriptableObject
    {
        public static T Create<T>() where T : ScriptableObject { return CreateInstance<T>(); }
    }
}

namespace wuxingogo.tools
{
    public static class TransformExtensions
    {
        /// <summary>Depth-first search below t; a missing name is a blank child, as Find gives.</summary>
        public static Transform FindByName(this Transform t, string name)
        {
            return Search(t, name) ?? t.Find(name);
        }

        static Transform Search(Transform t, string name)
        {
            foreach (Transform child in t)
            {
                if (child.name == name) return child;
                Transform found = Search(child, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A sibling of t by name (a child of t's parent).</summary>
        public static Transform FindSibling(this Transform t, string name) { return t.parent.Find(name); }

        public static void DestoryAllChildren(this Transform t)
        {
            foreach (Transform child in t) UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static class AsynchronousFunc
    {
        static readonly object owner = new object();
        public static void Delaytime(float seconds, Action action) { Engine.AddTimer(owner, null, seconds, -1, action); }
        public static void StopAllCoroutine() { Engine.timers.RemoveAll(t => t.owner == owner); }
    }
}
