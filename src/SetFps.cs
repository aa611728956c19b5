/*
 * Sets the application's target frame rate to 60 when the object starts.
 */
using UnityEngine;

public class SetFps : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
    }
}
