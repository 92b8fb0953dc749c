/*
 * Drives a black overlay through its material alpha. On start it restores normal time, records
 * itself as the shared instance and fades in. DeathObject and DoorTransition wait on FadeOut
 * before loading a scene.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    
    public static CameraFade instance;

    void Start()
    {
        // DeathObject sets the time scale to zero before reloading, so it has to be reset here.
        Time.timeScale = 1;
        
        instance = this;
        StartCoroutine(FadeIn());
    }

    public System.Collections.IEnumerator FadeIn()
    {
        // After a 0.2 second real-time hold, alpha drops by unscaled delta each frame, clearing
        // the overlay in about one second.
        yield return new WaitForSecondsRealtime(0.2f);
        
        GetComponent<MeshRenderer>().material.color = new Color(0,0,0,1);

        while (GetComponent<MeshRenderer>().material.color.a > 0)
        {
            yield return new WaitForEndOfFrame();

            Color c = GetComponent<MeshRenderer>().material.color;
            c.a -= Time.unscaledDeltaTime;
            GetComponent<MeshRenderer>().material.color = c;
        }

        GetComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 0);
    }

    public System.Collections.IEnumerator FadeOut()
    {
        
        GetComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 0);

        while (GetComponent<MeshRenderer>().material.color.a < 1)
        {
            yield return new WaitForEndOfFrame();

            Color c = GetComponent<MeshRenderer>().material.color;
            // Dividing by 3 makes the fade to black take about three seconds of real time.
            c.a += Time.unscaledDeltaTime / 3;
            GetComponent<MeshRenderer>().material.color = c;
        }
        
        GetComponent<MeshRenderer>().material.color = new Color(0,0,0,1);
    }
}
