/*
 * Activates the assigned object when this component wakes, even if that object starts inactive.
 */
using UnityEngine;

public class EnableOnAwake : MonoBehaviour
{
    public GameObject toEnable;

    private void Awake()
    {
        toEnable.SetActive(true);
    }
}
