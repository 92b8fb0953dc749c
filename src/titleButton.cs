/*
 * Loads the "StartScreen" scene whenever its public LoadScene method is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class titleButton : MonoBehaviour
{
    public void LoadScene()
    {
        SceneManager.LoadScene("StartScreen");
    }

}
