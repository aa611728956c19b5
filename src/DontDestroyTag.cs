/*
 * Keeps its GameObject alive across scene loads from Awake on. Unlike InstanceTag, it does not
 * remove duplicates.
 */
using UnityEngine;

public class DontDestroyTag : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
}
