/*
 * Each frame it checks whether the emitter collider touches any layer other than Player. When it
 * is clear, the future sand is shown and the past particles and sound run. When it is blocked, the
 * future sand is hidden and the particles and sound stop.
 */
using UnityEngine;

public class CrossTimeSand : MonoBehaviour
{
    [SerializeField] private GameObject _futureSand;
    [SerializeField] private Collider2D _sandEmitter;
    [SerializeField] private ParticleSystem _pastSand;
    
    void Update()
    {
        bool isEmitterClear = !_sandEmitter.IsTouchingLayers(~LayerMask.GetMask("Player"));

        _futureSand.SetActive(isEmitterClear);

        // Forces the global listener volume back to full on every frame.
        AudioListener.volume = 1;

        if (!isEmitterClear)
        {
            _pastSand.Stop();
            GetComponent<AudioSource>().enabled = false;

            
        }
        else
        {
            // Play is only called when the particles are not already running, so the effect is not
            // restarted every frame.
            if (!_pastSand.isPlaying)
            {
                GetComponent<AudioSource>().enabled = true;
                _pastSand.Play();
            }
        }
    }
}
