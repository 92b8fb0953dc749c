/*
 * Makes whatever stays in its trigger keep a fixed offset from it, so riders move with it. The
 * offset is refreshed each physics step, and LateUpdate reapplies it after other movement.
 */
using UnityEngine;

public class MovingPlatformTrigger : MonoBehaviour
{
    private GameObject target;
    private Vector3 offset;
    
    void Start()
    {
        target = null;
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Only one target is kept; with several colliders inside, the last one reported wins.
        target = col.gameObject;
        offset = target.transform.position - transform.position;
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        // Any exit clears the target, even if a different collider leaves.
        target = null;
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            target.transform.position = transform.position + offset;
        }
    }
}
