/*
 * Loads the Unity scene named by the argument, replacing the open scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneButton : MonoBehaviour
{
    public void LoadScene(string s)
    {
        SceneManager.LoadScene(s);
    }
}
