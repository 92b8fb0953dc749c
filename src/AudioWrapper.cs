/*
 * Wraps a Unity AudioSource on a new GameObject, made by a static factory that loads the clip from
 * Resources by name and can parent it to a transform. One-shot wrappers play in Start and then
 * destroy their GameObject once playback ends. Other wrappers are driven by Play, StartSilently
 * and the fade calls, which move the source's volume between zero and the stored volume field.
 */
using UnityEngine;

public class AudioWrapper : MonoBehaviour
{

    public AudioSource audioSource;
    public bool isOneShot;
    /// <summary>
    /// Level that Play sets and FadeIn climbs to; FadeIn stops there rather than overshooting.
    /// </summary>
    public float volume;

    public static AudioWrapper CreateWrapper(string clipName, Vector3 position, bool looping = false, float volume = 1, bool isOneShot = false, Transform toFollow = null)
    {
        GameObject go = new GameObject();
        go.name = clipName;
        
        
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = isOneShot;
        source.loop = looping;
        
        source.clip = (AudioClip)Resources.Load(clipName);

        if (toFollow)
        {
            source.transform.parent = toFollow;
            source.transform.localPosition = Vector3.zero;
        }

        AudioWrapper wrapper = go.AddComponent<AudioWrapper>();
        
        wrapper.isOneShot = isOneShot;
        wrapper.audioSource = source;
        wrapper.volume = volume;

        return wrapper;
    }

    public static AudioWrapper CreateWrapper(string clipName, bool looping = false, float volume = 1, bool playOnCreate = false, Transform transform = null)
    {
        // playOnCreate is passed on as isOneShot, so it also makes the object destroy itself after
        // the clip ends.
        return CreateWrapper(clipName, Vector3.zero, looping, volume, playOnCreate, transform);
    }

    void Start()
    {
        if (isOneShot)
        {
            audioSource.volume = volume;
            audioSource.Play();

            StartCoroutine(OneShotCo());
            
            audioSource.enabled = true;

        }
    }

    public void Play()
    {
        // Restores the stored volume first; a source that is already playing is not restarted, so
        // this can be called every frame.
        audioSource.volume = volume;

        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    public void StartSilently()
    {
        audioSource.volume = 0f;

        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }


    /// <summary>
    /// Only fades the volume to zero; the source keeps playing, so a later Play makes it audible
    /// again from its current position.
    /// </summary>
    public void Stop(float speed = 2f)
    {
        StartCoroutine(FadeOutCo(speed));
    }

    public void FadeIn(float speed = 2f)
    {
        StartCoroutine(FadeInCo(speed));
    }
    
    public void FadeOut(float speed = 2f)
    {
        StartCoroutine(FadeOutCo(speed));
    }

    /// <summary>
    /// Runs on unscaled time, so fades continue while Time.timeScale is zero; at speed 2, a volume
    /// of 1 reaches zero in about half a second.
    /// </summary>
    System.Collections.IEnumerator FadeOutCo(float speed)
    {
        while (audioSource.volume > 0)
        {
            yield return new WaitForEndOfFrame();

            audioSource.volume -= Time.unscaledDeltaTime * speed;
        }

        audioSource.volume = 0;
    }

    System.Collections.IEnumerator FadeInCo(float speed)
    {
        while (audioSource.volume < volume)
        {
            yield return new WaitForEndOfFrame();

            audioSource.volume += Time.unscaledDeltaTime * speed;
        }

        audioSource.volume = volume;
    }

    public System.Collections.IEnumerator OneShotCo()
    {
        while (audioSource.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // Destroys the whole GameObject the factory created, not just this component.
        Destroy(audioSource.gameObject);
    }
}
