/*
 * Spins its first child at 150 degrees per second. When the player touches it, it plays a pickup
 * sound, removes itself and adds one to the GameData count.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    private void Update()
    {
        transform.GetChild(0).eulerAngles = new Vector3(0, 0, Time.timeSinceLevelLoad * 150);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            AudioWrapper.CreateWrapper("pickup-sure", transform.position, false, 0.2f, true);
            Destroy(gameObject);
            
            // Destroy takes effect at the end of the frame, so this line still runs.
            FindObjectOfType<GameData>().collectables++;
        }
    }
}
