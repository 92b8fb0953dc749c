/*
 * Physics-step player controller that tracks its own vertical speed. Gravity builds it while
 * airborne, and holding Space sustains an upward speed for up to jumpTime. A ceiling hit ends the
 * jump. Horizontal input, this vertical speed and the velocity of any rigidbody stood on are
 * combined into the final velocity.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    public Rigidbody2D rb;
    public float speed = 10;
    public float jumpTime = 0.2f;
    public float jumpSpeed = 10;
    public float gravity = 3f;
    
    /// <summary>
    /// Vertical speed owned by this script, not read back from the rigidbody.
    /// </summary>
    private float _velocityY = 0;
    
    private float _jumpTimer = 0f;
    
    private bool _jumping = false;

    private Rigidbody2D _groundedRigidBody;

    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();

    }

    private void FixedUpdate()
    {
        bool isGrounded = IsGrounded();

        if (!isGrounded)
        {
            // Inside FixedUpdate, deltaTime is the fixed step, so gravity builds by gravity units
            // per second each second.
            _velocityY -= gravity * Time.deltaTime;
        }
        else
        {
            _velocityY = 0;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            
            // Allows either continuing a jump that is still within jumpTime or starting a new one
            // from the ground.
            if ((_jumpTimer < jumpTime && _jumping) || (isGrounded && !_jumping))
            {
                bool hasHitBonk = CheckBonk();

                // On the first step of a jump, it plays the sound and resets the timer.
                if (!_jumping)
                {
                    AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("bloop"), transform.position);
                    _jumpTimer = 0f;
                }

                if (hasHitBonk)
                {
                    // A ceiling hit gives a small downward speed and uses up the timer, so holding
                    // Space cannot resume the rise.
                    _velocityY = -gravity * Time.deltaTime;
                    _jumpTimer = jumpTime;
                }
                else
                {
                    // With jumpTime 0.2 and a 0.02 step, the player rises at jumpSpeed for about
                    // ten steps.
                    _jumpTimer += Time.deltaTime;
                    _velocityY = jumpSpeed;
                    _jumping = true; 
                }
            }
        }
        
        // Landing with Space released re-arms the next jump.
        if (isGrounded && !Input.GetKey(KeyCode.Space))
        {
            _jumpTimer = 0;
            _jumping = false;
        }

        if (!Input.GetKey(KeyCode.Space))
        {
            // Releasing Space mid-air uses up the timer, so the jump cannot continue until a
            // grounded reset.
            _jumpTimer = jumpTime;
        }

        Vector2 parentVelocity = Vector2.zero;

        if (_groundedRigidBody != null)
        {
            parentVelocity = _groundedRigidBody.velocity;
        }
        
        Vector2 direction = new Vector3(Input.GetAxis("Horizontal"), 0 ,0);

        
        // The platform's velocity is added so the player travels along with it.
        rb.velocity = (direction * speed) + (Vector2.up * _velocityY) + parentVelocity;
    }

    bool IsGrounded()
    {
        Vector2 position = transform.position;
        Vector2 direction = Vector2.down;
        // The capsule is shrunk to half height and scaled by the x scale before casting.
        Vector2 size = GetComponent<CapsuleCollider2D>().size * transform.localScale.x;
        size.y /= 2;

        // Casts down a little over a quarter of the capsule height, ignoring the Player layer.
        RaycastHit2D hit = Physics2D.CapsuleCast(position, size, CapsuleDirection2D.Vertical, 0f, direction,  (size.y/2) + 0.01f, ~LayerMask.GetMask("Player"));

        if (hit.collider != null)
        {
            // Holds null when the ground has no rigidbody, so nothing is added to the velocity.
            _groundedRigidBody = hit.collider.GetComponent<Rigidbody2D>();
            return true;
        }

        // Cleared when airborne, so a platform's speed is only added while standing on it.
        _groundedRigidBody = null;
        return false;
    }

    bool CheckBonk()
    {
        Vector2 position = transform.position;
        Vector2 direction = Vector2.up;
        Vector2 size = GetComponent<CapsuleCollider2D>().size * transform.localScale.x;
        size.y /= 2;

        // Same cast as IsGrounded but upward, with a 0.1 margin for the ceiling.
        RaycastHit2D hit = Physics2D.CapsuleCast(position, size, CapsuleDirection2D.Vertical, 0f, direction, (size.y / 2) + 0.1f,
            ~LayerMask.GetMask("Player"));
        
        
        return hit.collider;
    }
}
