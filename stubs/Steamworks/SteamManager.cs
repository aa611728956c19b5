// Stand-in for the Steamworks.NET sample's global SteamManager component (no Steam client: initializes as soon as it wakes).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    /// <summary>True once a SteamManager has woken, until it is destroyed.</summary>
    public static bool Initialized => instance != null;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
