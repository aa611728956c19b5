/*
 * Declares a one-second fade duration and an OnButtonClickLoad entry point that returns without
 * doing anything.
 */
using tool;
using UnityEngine;
using UnityEngine.UI;

public class LoadSaveDataCanvas : MonoBehaviour
{
    protected float fadeDuration=1f;



    public void OnButtonClickLoad()
    {
        
    }



    private void DoLoad()
    {
    }

    private async void loadsave()
    {
         
    }
}
