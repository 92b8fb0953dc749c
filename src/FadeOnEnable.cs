using UnityEngine;

public class FadeOnEnable : MonoBehaviour
{
    /// <summary>
    /// Final alpha the fade stops at.
    /// </summary>
    [SerializeField] private float _fadeAmount;
    
    private void OnEnable()
    {
        StartCoroutine(FadeCo());
    }

    /// <summary>
    /// Each time the object is enabled, it resets to transparent white and raises alpha by 3 per
    /// second. With 0.6 this takes about 0.2 seconds, and the value then settles on exactly
    /// _fadeAmount. The fade uses scaled time, so it stalls while time is frozen.
    /// </summary>
    System.Collections.IEnumerator FadeCo()
    {
        GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);

        while (GetComponent<MeshRenderer>().material.color.a < _fadeAmount)
        {

            yield return new WaitForEndOfFrame();

            Color c = GetComponent<MeshRenderer>().material.color;

            c.a += Time.deltaTime * 3;

            GetComponent<MeshRenderer>().material.color = c;

        }

        Color r = GetComponent<MeshRenderer>().material.color;

        r.a = _fadeAmount;

        GetComponent<MeshRenderer>().material.color = r;

    }
}
