/*
 * When the player collides with it or enters its trigger, it plays a death sound, freezes time and
 * runs DeathCo. DeathCo stops the player, waits for the camera to fade out and reloads the current
 * scene. GameData gains one death per object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class DeathObject : MonoBehaviour
{
    private bool isDying = false;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Player")
        {
            AudioWrapper.CreateWrapper("music-death", collision.transform.position, false, 0.7f, true, null);

            // Freezing time does not stop the fade, because CameraFade uses unscaled time.
            Time.timeScale = 0f;
            StartCoroutine(DeathCo());
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            AudioWrapper.CreateWrapper("music-death", collision.transform.position, false, 0.7f, true, null);
            Time.timeScale = 0;
            StartCoroutine(DeathCo());
        }
    }

    System.Collections.IEnumerator DeathCo()
    {

        // The flag only limits the death count to one per object; the freeze, fade and reload
        // still run on every hit.
        if (!isDying)
        {
            GameData gameData = FindObjectOfType<GameData>();
            if (gameData)
            {
                gameData.deaths++;
            }
            
            
            
            isDying = true;
        }

        FindObjectOfType<TestMovement>().stopAllMovement = true;
        // Yielding the nested coroutine waits until the overlay is fully black.
        yield return CameraFade.instance.FadeOut();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    
}
