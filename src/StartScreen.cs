/*
 * Loads the first level of the level chain when Submit is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScreen : MonoBehaviour
{
    void Update()
    {
        if (Input.GetButtonDown("Submit"))
        {
            SceneManager.LoadScene("Level Really 1");
        }
    }
}
