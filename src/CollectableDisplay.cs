/*
 * Finds three Text objects by name at start. Every frame it looks up GameData and writes the
 * collectable count, the elapsed time and the death count.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CollectableDisplay : MonoBehaviour
{

    public Text CollectableText;
    public Text TimeText;
    public Text DeathText;
    // Start is called before the first frame update
    void Start()
    {
        CollectableText = GameObject.Find("CollectableText").GetComponent<Text>();
        TimeText = GameObject.Find("TimeText").GetComponent<Text>();
        DeathText = GameObject.Find("DeathText").GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        GameData gameData = FindObjectOfType<GameData>();
        
        CollectableText.text = "Collectables: " + gameData.collectables;
        // The int cast truncates the time, so 12.9 seconds shows as 12.
        TimeText.text = "Time: " + (int)gameData.time;
        DeathText.text = "Deaths: " + gameData.deaths;
    }
}
