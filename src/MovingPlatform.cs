/*
 * Sets the rigidbody's velocity toward the end point and then back toward the start point. It
 * switches target once it is within 0.5 units of the current one.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] private float speed = 5;
    [SerializeField] private Transform _startPoint;

    [SerializeField] private Transform _endPoint;
    
    private Rigidbody2D _rigidbody;
    
    private bool _goingToEnd = true;

    // Start is called before the first frame update
    void Start()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        
        if (_goingToEnd)
        {
            // Vector2.Distance ignores z, so only the 2D gap counts toward the 0.5 threshold.
            if (Vector2.Distance(transform.position, _endPoint.position) < 0.5f)
            {
                // On the frame the target switches, velocity is not set, so the previous velocity
                // carries on for that frame.
                _goingToEnd = false;
            }
            else
            {
                Vector3 direction = (_endPoint.position - transform.position).normalized;
                // Direction is normalized, so the platform moves at speed units per second however
                // far the target is.
                _rigidbody.velocity = direction * speed;
            }
        }
        else
        {
            if (Vector2.Distance(transform.position, _startPoint.position) < 0.5f)
            {
                _goingToEnd = true;
            }
            else
            {
                Vector3 direction = (_startPoint.position - transform.position).normalized;
                _rigidbody.velocity = direction * speed;
            }
        }
    }
}
