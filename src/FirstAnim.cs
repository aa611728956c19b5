/*
 * Each OnTrigger call flips whether the assigned girl object is active.
 */
using UnityEngine;

public class FirstAnim : MonoBehaviour
{
    public GameObject girl;
    public void OnTrigger()
    {
        girl.gameObject.SetActive(!girl.gameObject.activeSelf);
    }
}
