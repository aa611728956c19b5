/*
 * Loads the scene named GameScene2 when SaveBlackBoard2 is called.
 */
using UnityEngine;
using NodeCanvas;
using UnityEngine.SceneManagement;

public class SaveBlackBoard : MonoBehaviour
{
    public void SaveBlackBoard2()
    {
        SceneManager.LoadScene("GameScene2");
    }
}
