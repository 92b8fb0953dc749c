/*
 * Lets the player switch between two stacked worlds and peek at the other one. The future world
 * sits 200 units below the past world, and each switch moves the character 200 units. A kinematic
 * trigger circle follows the character's matching spot in the other world. If it overlaps
 * anything, the switch is refused. That circle also carries the camera of the inactive world,
 * which renders into a texture shown on an overlay quad that fades in while peeking. The two world
 * songs crossfade on each switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeSwitchBehavior : MonoBehaviour
{
    [SerializeField]
    private GameObject _futureWorld, _pastWorld, _character;
    [SerializeField]
    private Camera _pastCamera, _futureCamera;
    [SerializeField]
    private RenderTexture _overlayTexture;
    [SerializeField]
    private Transform _overlay;
    [SerializeField]
    private float _overlayTrans = 0.3f, _overlayFadeSpeed = 3f;
    [SerializeField]
    private AudioClip _futureSongClip, _pastSongClip;

    [SerializeField]
    private ParticleSystem _switchParticles;
    private CircleCollider2D _collisionTester;

    /// <summary>
    /// True from the start of a peek's fade-in until its fade-out starts. This stops Update from
    /// restarting the fade-in every frame, and it tells Update when a fade-out is due.
    /// </summary>
    private bool _fadeDebounce;

    private enum WorldState
    {
        PAST, FUTURE
    }
    private WorldState _currentWorldState;
    private AudioWrapper _overlayWrapper;
    private AudioWrapper _futureSong, _pastSong;
    private void Start()
    {
        _futureSong = AudioWrapper.CreateWrapper(_futureSongClip.name, true, _futureSongClip.name.Contains("2") ? 1f : 0.5f, playOnCreate: false, _overlay.transform);
        _pastSong = AudioWrapper.CreateWrapper(_pastSongClip.name, true, _pastSongClip.name.Contains("2")? 0.7f : 0.1f, playOnCreate: false, _overlay.transform);
        // The default enum value is PAST, so the game begins in the past and the past song is the
        // one played.
        _pastSong.Play();
        _futureSong.StartSilently();
        _overlayWrapper = AudioWrapper.CreateWrapper("peek mode", true, 1f, playOnCreate: false, transform: _overlay.transform);

        _pastWorld.SetActive(true);
        _futureWorld.SetActive(true);
        // Both worlds stay active. Only their vertical offset separates them, and it matches the
        // 200-unit character move in SwitchWorldState.
        _futureWorld.transform.position += Vector3.down * 200f;

        GameObject go = new GameObject("Collision Checker");
        go.layer = 9;
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        // Kinematic, so physics forces do not move it and only Update places it.
        rb.isKinematic = true;
        _collisionTester = go.AddComponent<CircleCollider2D>();
        _collisionTester.transform.position = _character.transform.position;
        _collisionTester.isTrigger = true;
        _collisionTester.radius = 0.7f;

        // The higher depth draws last, so the past camera's screen image is what the player sees.
        // The future camera renders only into the overlay texture.
        _futureCamera.depth = -1;
        _pastCamera.depth = 1;

        // With worldPositionStays false, each camera keeps its local offset and follows its new
        // parent.
        _futureCamera.transform.SetParent(_collisionTester.transform, false);
        _pastCamera.transform.SetParent(_character.transform, false);

        _futureCamera.targetTexture = _overlayTexture;
        _futureCamera.cullingMask = ~LayerMask.GetMask("Background");

        // A mask of -1 includes every layer.
        _pastCamera.cullingMask = -1;
        _pastCamera.targetTexture = null;
    }
    private void Update()
    {
        if (Input.GetButtonDown("Switch"))
        {
            if (_currentWorldState == WorldState.FUTURE)
            {
                SwitchWorldState(WorldState.PAST);
            }
            else
            {
                SwitchWorldState(WorldState.FUTURE);
            }
        }

        if (_currentWorldState == WorldState.FUTURE)
        {
            // In the future the tester sits 200 units up, at the same spot in the past. For
            // example, a character at y = -195 puts the tester at y = 5.
            _collisionTester.transform.position = _character.transform.position + Vector3.up * 200;
            // Keeps the overlay quad one unit along world +z from the camera that draws to screen.
            _overlay.transform.position = _futureCamera.transform.position + Vector3.forward;
        }
        else
        {
            _collisionTester.transform.position = _character.transform.position + Vector3.up * -200;
            _overlay.transform.position = _pastCamera.transform.position + Vector3.forward;
        }

        // Peeking needs the character to be against a wall, or grounded with horizontal input
        // under 0.1 in magnitude.
        bool isPeeking = _character.GetComponent<TestMovement>().isWalled || (_character.GetComponent<TestMovement>().isGrounded && Mathf.Abs(Input.GetAxis("Horizontal")) < 0.1f);

        if ((Input.GetButton("Peek") && !_fadeDebounce) && isPeeking)
        {
            // Cancels any running fade or flash, so only one coroutine writes the overlay alpha.
            StopAllCoroutines();
            StartCoroutine(FadeInOverlayCo());
            _fadeDebounce = true;
            return;
        }
        // Runs the fade-out only once per release, because the debounce is cleared right after.
        if (!Input.GetButton("Peek") || !isPeeking)
        {
            if (_fadeDebounce)
            {
                StopAllCoroutines();
                StartCoroutine(FadeOutOverlayCo());
                _fadeDebounce = false;
            }
        }
    }

    private void SwitchWorldState(WorldState worldState)
    {
        // A blocked destination refuses the switch: the overlay flashes, a failure sound plays,
        // and the state is left unchanged.
        if (_collisionTester.IsTouchingLayers())
        {
            StopAllCoroutines();
            StartCoroutine(FlashOverlayCo());
            AudioWrapper.CreateWrapper("fail-to-switch", false, 1f, playOnCreate: true, transform: this.transform);
            return;
        }
        if (worldState == WorldState.FUTURE)
        {
            _pastCamera.depth = -1;
            _futureCamera.depth = 1;
            
            _character.transform.position += Vector3.up * -200;

            _pastCamera.transform.SetParent(_collisionTester.transform, false);
            _futureCamera.transform.SetParent(_character.transform, false);

            _pastCamera.targetTexture = _overlayTexture;
            _pastCamera.cullingMask = ~LayerMask.GetMask("Background");

            _futureCamera.cullingMask = -1;
            _futureCamera.targetTexture = null;

            _pastSong.FadeOut(2f);
            _futureSong.FadeIn(2f);
        }
        else if(worldState == WorldState.PAST)
        {
            _futureCamera.depth = -1;
            _pastCamera.depth = 1;

            _character.transform.position += Vector3.up * 200;
            
            _futureCamera.transform.SetParent(_collisionTester.transform, false);
            _pastCamera.transform.SetParent(_character.transform, false);

            _futureCamera.targetTexture = _overlayTexture;
            _futureCamera.cullingMask = ~LayerMask.GetMask("Background");

            _pastCamera.cullingMask = -1;
            _pastCamera.targetTexture = null;

            _pastSong.FadeIn(2f);
            _futureSong.FadeOut(2f);
        }

        // Random.Range with int arguments excludes the maximum, so the choice is 0 or 1 and each
        // clip is picked equally.
        AudioWrapper.CreateWrapper(UnityEngine.Random.Range(0, 2) == 0 ? "switch-1" : "switch-2", false, 0.2f, playOnCreate: true, transform: this._character.transform);
        _switchParticles.Play();
        // Set last, so the next Update places the tester and overlay for the new world.
        _currentWorldState = worldState;
    }

    private IEnumerator FadeInOverlayCo()
    {
        _overlay.GetChild(0).gameObject.SetActive(true);
        _overlayWrapper.Play();
        // The alpha rises by deltaTime times the speed after each frame. The last step can
        // overshoot, so it is clamped afterward: 0.28 plus 0.05 gives 0.33, which is set to 0.3.
        while (_overlay.GetComponent<MeshRenderer>().material.color.a < _overlayTrans)
        {
            yield return new WaitForEndOfFrame();
            Color newCol = _overlay.GetComponent<MeshRenderer>().material.color;
            newCol.a += Time.deltaTime * _overlayFadeSpeed;
            _overlay.GetComponent<MeshRenderer>().material.color = newCol;
        }
        Color overCol = _overlay.GetComponent<MeshRenderer>().material.color;
        overCol.a = _overlayTrans;
        _overlay.GetComponent<MeshRenderer>().material.color = overCol;
    }

    private IEnumerator FadeOutOverlayCo()
    {
        // The alpha can drop below zero on the last step, so it is reset to exactly 0 after the
        // loop.
        while (_overlay.GetComponent<MeshRenderer>().material.color.a > 0)
        {
            yield return new WaitForEndOfFrame();
            Color newCol = _overlay.GetComponent<MeshRenderer>().material.color;
            newCol.a -= Time.deltaTime * _overlayFadeSpeed;
            _overlay.GetComponent<MeshRenderer>().material.color = newCol;
        }
        _overlayWrapper.Stop(2);
        _overlay.GetChild(0).gameObject.SetActive(false);

        Color overCol = _overlay.GetComponent<MeshRenderer>().material.color;
        overCol.a = 0;
        _overlay.GetComponent<MeshRenderer>().material.color = overCol;
    }

    private IEnumerator FlashOverlayCo()
    {
        // Each step runs to completion in turn, so the flash is one full fade in followed by one
        // full fade out. The debounce is then cleared, so a peek still held fades back in.
        yield return FadeInOverlayCo();
        yield return FadeOutOverlayCo();
        _fadeDebounce = false;
    }



}
