// Stand-in for MoreMountains.Tools' MMSingleton<T> and the Transform extension MMDestroyAllChildren.
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>Instance is the awake component, else one found in the scene, else a new GameObject with it.</summary>
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                        _instance = new GameObject(typeof(T).Name + "_AutoCreated").AddComponent<T>();
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }

    public static class MMTransformExtensions
    {
        /// <summary>Destroys (at the end of the frame, as Object.Destroy does) every child present now.</summary>
        public static void MMDestroyAllChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.Destroy(transform.GetChild(i).gameObject);
        }
    }
}
