/*
 * Flips the x scale from raw horizontal input: right gives -1, left gives 1, and a dead zone of
 * ±0.1 keeps the last facing.
 */
using UnityEngine;

public class CharacterDirection : MonoBehaviour
{
    void Update()
    {
        float x = Input.GetAxisRaw("Horizontal");

        Vector3 scale = transform.localScale;

        if (x > 0.1f)
        {
            scale.x = -1;
        }
        else if (x < -0.1f)
        {
            scale.x = 1;
        }

        transform.localScale = scale;
    }
}
