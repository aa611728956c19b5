/*
 * Reads the path that DataController.SaveData stores under LastSavePath and only logs it; the path
 * is empty when none was saved.
 */
using RPGTalk.Saves;
using UnityEngine;
using UnityEngine.UI;

public class LoadLastData : MonoBehaviour
{
    public void LoadLastData2()
    {
       string path = PlayerPrefs.GetString("LastSavePath", "");
       Debug.Log("Last Data: " + path);
    }
}
