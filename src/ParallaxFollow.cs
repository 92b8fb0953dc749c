/*
 * Places this object at the followed position scaled by _followSpeed around _offset, fixed at
 * depth 100. For example, with speed 0.5, offset 0 and target x 10, it sits at x 5.
 */
using UnityEngine;

public class ParallaxFollow : MonoBehaviour
{
    [SerializeField] private Vector3 _offset = Vector3.zero;
    [SerializeField] private Transform _toFollow;
    [SerializeField] private float _followSpeed;
    void Update()
    {
        Vector3 newPos = transform.position;
        
        newPos = (_toFollow.position - _offset) * _followSpeed;

        newPos.z = 100;

        transform.position = newPos + _offset;
    }
}
