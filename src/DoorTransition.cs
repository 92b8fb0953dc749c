/*
 * When the player enters the trigger, it stops the player, plays a door sound, slides the door
 * open and fades the camera. The fade and the slide run at the same time. After the fade, it loads
 * the scene that the static map lists after the current scene's name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class DoorTransition : MonoBehaviour
{

    [SerializeField] private Transform door;
    /// <summary>
    /// Set on first entry so that later trigger events cannot start a second transition.
    /// </summary>
    private bool _changingLevel;
    /// <summary>
    /// Maps each scene name to the next one; a scene missing from this map throws on lookup in
    /// FadeAndLoad.
    /// </summary>
    static Dictionary<string, string> getNextLevel = new Dictionary<string, string>
    {
        {"Level Really 1","Level 1" },
        {"Level 1","Level 6" },
        {"Level 6","LevelSwitchingTesting" },
        {"LevelSwitchingTesting","Level 2" },
        {"Level 2","Level 5" },
        {"Level 5","Level 3" },
        {"Level 3","Level 4" },
        {"Level 4","endScreen" }
    };

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && !_changingLevel)
        {
            _changingLevel = true;
            FindObjectOfType<TestMovement>().stopAllMovement = true;

            AudioWrapper.CreateWrapper("door-open", transform.position, false, 1f, true);

            StartCoroutine(OpenDoorCo());
            StartCoroutine(FadeAndLoad());
        }
    }

    System.Collections.IEnumerator FadeAndLoad()
    {
        yield return CameraFade.instance.FadeOut();
        SceneManager.LoadScene(getNextLevel[SceneManager.GetActiveScene().name]);
    }

    System.Collections.IEnumerator OpenDoorCo()
    {
        // The door moves left one unit per second of scaled time until local x reaches -1.4; from
        // 0 this takes about 1.4 seconds, within the three-second fade.
        while (door.localPosition.x > -1.4)
        {
            yield return new WaitForEndOfFrame();
            door.localPosition -= Vector3.right * Time.deltaTime;
        }
    }
}
