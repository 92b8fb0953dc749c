/*
 * Keeps run statistics that survive scene loads. The first instance is kept, and any later one
 * removes this component from its own object. Play time builds up with scaled time everywhere
 * except the end screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameData : MonoBehaviour
{

    public float time;
    public int deaths;
    public int collectables;

    public static GameData Instance;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        if (SceneManager.GetActiveScene().name != "endScreen")
        {
            time += Time.deltaTime;

        }
    }
}
