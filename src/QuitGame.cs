/*
 * Exposes Application.Quit as an instance method that a UI event can call.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour
{
    public void QuitGame2()
    {
        Application.Quit();  
    }
}
