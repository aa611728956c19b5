// Stand-in for Utage's extension methods (namespace UtageExtensions) and its Utage namespace.
using System.Collections.Generic;
using UnityEngine;

namespace Utage { }

namespace UtageExtensions
{
    public static class UtageExtensionMethods
    {
        /// <summary>Destroys the children present now; they are hidden and detached at once, destroyed at frame end.</summary>
        public static void DestroyChildren(this Transform transform)
        {
            var children = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++) children.Add(transform.GetChild(i));
            foreach (var child in children)
            {
                child.gameObject.SetActive(false);
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>Removes the first T on the GameObject, if any; immediate uses DestroyImmediate.</summary>
        public static void RemoveComponent<T>(this GameObject gameObject, bool immediate) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) return;
            if (immediate) Object.DestroyImmediate(component);
            else Object.Destroy(component);
        }
    }
}
