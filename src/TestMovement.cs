/*
 * Platformer controller that splits its work between frames and physics steps. Update checks for
 * ground and walls with circle overlaps and handles jumps, wall jumps, grace timers, animation and
 * sounds. FixedUpdate writes the horizontal velocity from input plus a decaying wall-jump push, or
 * pins the player while wall sliding. Both add the velocity of a rigidbody overlapped at the feet.
 * stopAllMovement, set by DeathObject and DoorTransition, freezes all of it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class TestMovement : MonoBehaviour
{
    Rigidbody2D rb;
    public float speed;
    private float moveInput;

    public float jumpForce;
    
    /// <summary>
    /// Time after leaving the ground during which a ground jump is still accepted.
    /// </summary>
    public float jumpGracePeriod = 0.3f;

    /// <summary>
    /// Time after leaving a wall slide during which a wall jump is still accepted.
    /// </summary>
    public float wallJumpGracePeriod = 0.3f;
    
    public Animator animator;

    public bool isGrounded;

    /// <summary>
    /// Centres of the ground and side overlap circles, each of radius checkradius.
    /// </summary>
    public Transform feetPos;
    public Transform rightPos;
    public Transform leftPos;
    
    public float checkradius;

    public LayerMask whatIsGround;

    private float jumpTimeCounter;
    public float jumpTime;

    private bool isJumping;

    private bool canJump;

    private float jumpGraceTimer;

    private float wallJumpTimeCounter;

    private float _wallJumpGraceTimer;

    public float wallJumpTime;

    private bool isWallJumping;

    private bool canWallJump;

    public float wallJumpForce;

    private bool _playedLandSound;
    private bool _playedWalkSound;

    private bool _isNearWall;

    private Rigidbody2D collidingRigidbody;

    /// <summary>
    /// Looping footstep source made in Start, parented to the player and not one-shot, so it lasts
    /// with the player.
    /// </summary>
    private AudioWrapper _walkingAudio;

    /// <summary>
    /// Holds the direction to push away from the wall: a wall at rightPos gives LEFT.
    /// </summary>
    private WallState _wallState;

    /// <summary>
    /// Extra horizontal input added after a wall jump; it decays back to zero in Update.
    /// </summary>
    private float _wallJumpOffset = 0;

    /// <summary>
    /// True only while the player is airborne and pressing toward an adjacent wall.
    /// </summary>
    public bool isWalled;
    
    public bool stopAllMovement;
    
    enum WallState
    {
        LEFT,
        RIGHT
    }

// Start is called before the first frame update
    void Start()
    {   
        _walkingAudio = AudioWrapper.CreateWrapper("walking", true, 1, false, transform);
        rb = GetComponent<Rigidbody2D>();
    }

// Update is called once per frame
    void FixedUpdate()
    {
        moveInput = Input.GetAxisRaw("Horizontal");

        Vector2 parentVelocity = Vector2.zero;

        if (collidingRigidbody)
        {
            parentVelocity = collidingRigidbody.velocity;
        }

        if (isWalled)
        {
            // While wall sliding, horizontal speed is zeroed and falling speed is capped at 0.1
            // units per second.
            rb.velocity = new Vector2(0,Mathf.Clamp(rb.velocity.y, -0.1f, 200000000f)) + parentVelocity;
        }
        else
        {
            // Just after a left-wall jump, holding left gives -1 + 2.72 = 1.72, which is clamped
            // to 1.7, so the player still moves right at 1.7 × speed.
            float adjustedHorizontalDir = Mathf.Clamp(moveInput + _wallJumpOffset, -1.7f, 1.7f);
            
            rb.velocity = new Vector2(adjustedHorizontalDir * speed, rb.velocity.y) + parentVelocity;
        }
    }

    private void Update()
    {
        // Runs every frame while set and returns early, so none of the later logic runs.
        if (stopAllMovement)
        {
                animator.SetBool("Grounded", true);
            animator.SetBool("Jumping", false);
            animator.SetBool("Walled", false);
            
            animator.SetFloat("Speed", 0);
            
            // Turning off simulation stops the rigidbody from moving or colliding.
            GetComponent<Rigidbody2D>().simulated = false;
            GetComponentInChildren<CharacterDirection>().enabled = false;
            
            _walkingAudio.Stop(2);

            return;
        }

        

        Collider2D[] groundCheckResults = new Collider2D[10];

        ContactFilter2D groundCheckFilter = new ContactFilter2D();

        groundCheckFilter.SetLayerMask(whatIsGround);

        // Grounded needs a ground-layer overlap at the feet and a vertical speed of 0.1 or less,
        // so a rising player passing a ledge does not count. The results array is reused below for
        // the platform lookup.
        isGrounded = Physics2D.OverlapCircle(feetPos.position, checkradius, groundCheckFilter,
                         groundCheckResults) > 0 &&
                     rb.velocity.y <= 0.1f; //Gives us a boolean to allow for our jump and other things
        
        
        if (!isGrounded)
        {
            // The wall-jump offset is added here, so during the push the player does not count as
            // pressing back into a wall.
            float horizontalInput = Input.GetAxisRaw("Horizontal") + _wallJumpOffset;

            _isNearWall = false;
            
            bool collidingWithWall = false;

            if (Physics2D.OverlapCircle(rightPos.position, checkradius, whatIsGround))
            {
                _wallState = WallState.LEFT;
                // Being near a wall only sets _isNearWall; a wall slide also needs input toward
                // it.
                collidingWithWall = horizontalInput > 0;
                _isNearWall = true;

            }
            else if (Physics2D.OverlapCircle(leftPos.position, checkradius, whatIsGround))
            {
                _wallState = WallState.RIGHT;
                collidingWithWall = horizontalInput < 0;
                _isNearWall = true;
            }

            // Letting go of a wall slide starts the wall-jump grace window.
            if (isWalled && !collidingWithWall)
            {
                _wallJumpGraceTimer = wallJumpGracePeriod;
            }


            isWalled = collidingWithWall;
        }
        else
        {
            // Landing ends any wall slide and also starts the grace window.
            if (isWalled)
            {
                isWalled = false;
                _wallJumpGraceTimer = wallJumpGracePeriod;
            }
        }

        // Picks the first overlapped collider that has a Rigidbody2D, skipping empty slots;
        // FixedUpdate adds its velocity.
        collidingRigidbody = groundCheckResults
            .ToList().Find(c => c?.GetComponent<Rigidbody2D>() != null)?.GetComponent<Rigidbody2D>();

        


        // Near a wall in the air, wall jumps are allowed. Otherwise the grace timer counts down
        // and turns them off once it drops below zero, about 0.3 seconds with the default.
        if (_isNearWall && !isGrounded)
        {
            canWallJump = true;
        }
        else
        {
            if (_wallJumpGraceTimer < 0)
            {
                canWallJump = false;
            }
            else
            {
                _wallJumpGraceTimer -= Time.deltaTime;
            }
        }


        if (canWallJump)
        {

            if (Input.GetButtonDown("Jump"))
            {
                AudioWrapper.CreateWrapper("bloop",false, 1f, true, transform);
                isWallJumping = true;
                wallJumpTimeCounter = wallJumpTime;
                // A wall jump launches at twice jumpForce, then, from the next frame, holds at 1.5×
                // while Jump is held, for up to wallJumpTime.
                rb.velocity = Vector2.up * jumpForce * 2;
                // The push is 2.72 units of input away from the wall, negative for a wall on the
                // right.
                _wallJumpOffset = 2.72f * (_wallState == WallState.LEFT ? -1 : 1);
                isWalled = false;
            }
        }

        // The press frame is excluded so the double-strength launch is not replaced straight away.
        // Setting a purely vertical velocity zeroes x only until FixedUpdate rewrites it.
        if (Input.GetButton("Jump") && isWallJumping && !Input.GetButtonDown("Jump"))
        {
            if (wallJumpTimeCounter > 0)
            {
                rb.velocity = Vector2.up * jumpForce * 1.5f;
                wallJumpTimeCounter -= Time.deltaTime;
            }
            else
            {
                isWallJumping = false;
            }
        }

        // The offset decays toward zero at 4 per second and is clamped at zero, so 2.72 takes
        // about 0.68 seconds and never flips sign.
        if (_wallJumpOffset != 0)
        {
            if (_wallJumpOffset < 0)
            {
                _wallJumpOffset += Time.deltaTime * 4;
                if (_wallJumpOffset >= 0)
                {
                    _wallJumpOffset = 0;
                }
            }
            else
            {
                _wallJumpOffset -= Time.deltaTime * 4;
                if (_wallJumpOffset <= 0)
                {
                    _wallJumpOffset = 0;
                }
            }
        }
        
        

        if (Input.GetButtonUp("Jump"))
        {
            isWallJumping = false;
        }
        
        // Jumping with grace code
        if (isGrounded)
        {
            canJump = true;
            jumpGraceTimer = 0;
        }
        else
        {
            // After leaving the ground, canJump stays true until the timer passes jumpGracePeriod.
            if (jumpGraceTimer > jumpGracePeriod)
            {
                canJump = false;
            }
            else
            {
                jumpGraceTimer += Time.deltaTime;
            }
        }
        
        if (canJump)
        {

            if (Input.GetButtonDown("Jump"))
            {
                // Setting the timer far beyond any grace period clears canJump on the next
                // airborne frame, so there is no second jump within the window.
                jumpGraceTimer = 100;
                AudioWrapper.CreateWrapper("bloop", false, 1f, true, transform);
                isJumping = true;
                jumpTimeCounter = jumpTime;
                rb.velocity = Vector2.up * jumpForce;
            }
        }

        // Holding Jump keeps the upward speed at jumpForce for up to jumpTime; releasing it ends
        // the rise early.
        if (Input.GetButton("Jump") && isJumping)
        {

            if (jumpTimeCounter > 0)
            {
                rb.velocity = Vector2.up * jumpForce;
                jumpTimeCounter -=  Time.deltaTime;

            }
            else
            {
                isJumping = false;

            }
        }
        if (Input.GetButtonUp("Jump"))
        {
            isJumping = false;

        }
        
        animator.SetBool("Grounded", isGrounded);
        animator.SetBool("Jumping", isJumping);
        animator.SetBool("Walled", _isNearWall && !isGrounded);
        animator.SetFloat("Speed", Mathf.Abs(Input.GetAxisRaw("Horizontal")));
        
        // Play brings the footstep loop to full volume without restarting it; Stop fades it to
        // silence.
        if (isGrounded && Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.1f)
        {
            _walkingAudio.Play();
        }
        else
        {
            _walkingAudio.Stop();
        }
        
        // The latch plays one landing sound per touchdown, including the first grounded frame
        // after the scene loads, and resets once the player is airborne.
        if (isGrounded && !_playedLandSound)
        {
            AudioWrapper.CreateWrapper("landing", false, 1f, true, transform);
            _playedLandSound = true;
        }

        if (!isGrounded && _playedLandSound)
        {
            _playedLandSound = false;
        }
        
    }
}
