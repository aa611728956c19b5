/*
 * Loads scenes from UI events: the scene named in the SceneName field, or a reload of the active
 * scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class SceneLoader: MonoBehaviour
{
    public string SceneName;
    public void OnClick()
    {
         
        SceneManager.LoadScene(SceneName);
    }

    public void RestartThisScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
