/*
 * Drives a 2D player body from keyboard input. Update reads the horizontal axis, checks ground
 * contact, handles charged jumps and places the ground shadow. FixedUpdate applies velocity,
 * facing and tail pose. The ground check also records the rigidbody underfoot, and Update turns
 * that body's frame-to-frame displacement into a carry velocity, which the next FixedUpdate adds
 * to horizontal speed and then clears. Holding jump on the ground stops walking and builds a
 * multiplier that scales the launch and, until the body rests again, later run speed.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour {
    /// <summary>
    /// Scales run speed; set to the charge reached at the last jump and reset to 1 once vertical
    /// velocity is zero while not charging.
    /// </summary>
    public float permaJumpForceMod = 1.0f;
    /// <summary>
    /// Charge built while jump is held, from 1.0 up to 1.5, back to 1.0 after each launch.
    /// </summary>
    float jumpForceMod = 1.0f;

    [SerializeField] private ParticleSystem dust;

    public delegate void SpawnOnLand();
    
    [SerializeField] private float moveSpeed;
    [SerializeField] private float jumpForce;
    [SerializeField] private Rigidbody2D rigidBody;
    [SerializeField] private Transform groundCheck;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private Animator animator;
    [SerializeField] private Transform jumpMask;
    [SerializeField] private Transform shadow;
    [SerializeField] private GameObject jumpBar;

    [SerializeField] private LayerMask layerMask;
    /// <summary>
    /// Invoked once per landing, after touchdown and once vertical velocity is exactly zero.
    /// </summary>
    public SpawnOnLand function;

    [Header("Tail Offsets")]
    [SerializeField] private Vector3 idleOffset;
    [SerializeField] private Vector3 runOffset;
    [SerializeField] private Vector3 jumpOffset;
    [SerializeField] private Vector3 fallOffset;
    [SerializeField] private Vector3 chargingOffset;
    [SerializeField] private TailAnchor tailAnchor;

    private float moveInput;
    private bool isGrounded;
    private bool charging;
    private bool didLand;

    private Transform originalParent;

    /// <summary>
    /// Cleared at the end of every FixedUpdate, so it only holds what the latest ground check
    /// found.
    /// </summary>
    public Rigidbody2D connectedBody;
    public Rigidbody2D previusConnectedBody;
    /// <summary>
    /// Example: 0.05 units moved in a 0.0167 s frame gives 3 units/s.
    /// </summary>
    public Vector2 connectionVelocity;
    public Vector2 connectionWorldPosition;

    private void Awake() {
        GlobalData.player = this;
        if (StartPos.instance != null)
        {
            StartPos.instance.GetStartPos(this.transform);
        }
    }

    private void Start() {
    
    }

    private void Update() {
        moveInput = Input.GetAxisRaw("Horizontal");
        LandCheck();
        Jump();
        DrawShadow();

        if (connectedBody && isGrounded) {
            //if its kinematic or heavier than us, move with it
            if (connectedBody.isKinematic || (connectedBody.mass >= rigidBody.mass) ) {
                //update velocity if connected body is constant
                if (connectedBody == previusConnectedBody)
                {
                    // Measured against last frame's stored position, so the first frame on a new
                    // body only records its position.
                    Vector2 connectionMovement = connectedBody.position - connectionWorldPosition;
                    connectionVelocity = connectionMovement / Time.deltaTime;
                }
                connectionWorldPosition = connectedBody.position;
            }
        }
    }
    
    private void FixedUpdate() {
        Move();
        Flip();
        UpdateTailOffset();

        // Cleared after Move, so if two fixed steps run between Updates the second gets no carry.
        connectionVelocity = Vector2.zero;
        previusConnectedBody = connectedBody;
        connectedBody = null;
    }

    private void Move() {
        // Holding S doubles gravity, 4 instead of 2, for faster falls.
        rigidBody.gravityScale = (Input.GetKey(KeyCode.S)) ? 4 : 2;
        // Example: input 1, moveSpeed 5, permaJumpForceMod 1.5 gives 7.5 units/s; charging forces
        // 0, and vertical velocity is kept from physics.
        Vector2 velocity = new Vector2(moveInput * permaJumpForceMod * ((charging) ? 0 : moveSpeed), rigidBody.velocity.y);
        // Only the x part of the carry is added, limited to -15..15.
        rigidBody.velocity = velocity + new Vector2(Mathf.Clamp(connectionVelocity.x, -15, 15), 0);

        Debug.Log(connectionVelocity);

        // The animator gets rounded intended speeds, without the platform carry.
        animator.SetInteger("Speed 0", Mathf.RoundToInt(velocity.x));
        animator.SetInteger("VSpeed 0", Mathf.RoundToInt(velocity.y));
    }

    private void UpdateTailOffset() {
        Vector2 offset = Vector2.zero;
        float squeezeMod = 0;
        // First match wins: charging, fully still, rising, falling, then horizontal-only motion;
        // each offset's z holds the squeeze value.
        if (charging) {
            offset = chargingOffset;
            squeezeMod = chargingOffset.z;
        } else if (rigidBody.velocity.x == 0 && rigidBody.velocity.y == 0) {
            offset = idleOffset;
            squeezeMod = idleOffset.z;
        } else if (rigidBody.velocity.y > 0) {
            offset = jumpOffset;
            squeezeMod = jumpOffset.z;
        } else if (rigidBody.velocity.y < 0) {
            offset = fallOffset;
            squeezeMod = fallOffset.z;
        } else if (rigidBody.velocity.x != 0) {
            offset = runOffset;
            squeezeMod = runOffset.z;
        }

        // Flip offset based on player's direction
        Vector2 flippedOffset = new Vector2(offset.x * transform.localScale.x, offset.y);

        // Assign the adjusted offset to the TailAnchor
        tailAnchor.squareSpeed = squeezeMod;
        tailAnchor.partOffset = flippedOffset;
    }

    private void Jump() {
        // Leaving the ground cancels the charge pose, so a key release in the air launches
        // nothing.
        if(isGrounded == false) {
            charging = false;
            animator.SetBool("Charging", charging);

            return;
        }

        if(Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.W)) {
            if(charging == false) {
                charging = true;
                animator.SetBool("Charging", charging);
            }

            // Adds elapsed seconds, so full charge 1.5 is reached after 0.5 s; the bar appears
            // past 1.1, about 0.1 s in.
            jumpForceMod = Mathf.Clamp(jumpForceMod + Time.deltaTime, 1.0f, 1.5f);
            if (jumpForceMod > 1.1f)
            {
                jumpBar.SetActive(true);
            }

            // Maps charge 1.0-1.5 to bar width 0-1, e.g. 1.25 gives 0.5.
            jumpMask.localScale = new Vector2((jumpForceMod - 1.0f) / 0.5f, 1);
        }
        else if(Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.W)) {
            if (jumpForceMod > 1.25f)
            {
                CreateDust();
            }
            
            // Both current horizontal speed and the launch scale with the charge; at 1.5 a
            // jumpForce of 10 launches at 15.
            rigidBody.velocity = new Vector2(rigidBody.velocity.x * jumpForceMod, jumpForce * jumpForceMod);
            AudioManager.PlaySound(AudioManager.SoundType.jump);
            permaJumpForceMod = jumpForceMod;
            jumpForceMod = 1.0f;
            charging = false;
            animator.SetBool("Charging", charging);
            jumpBar.SetActive(false);
        }

    }

    private void Flip() {
        // Zero input keeps the last facing.
        if (moveInput > 0) {
            transform.localScale = new Vector2(1f, 1f);
        } else if (moveInput < 0) {
            transform.localScale = new Vector2(-1f, 1f);
        }
    }

    private void LandCheck() {
        // Checked before the new ground test, so the callback fires no earlier than the frame
        // after touchdown.
        if (didLand && rigidBody.velocity.y == 0) {
            didLand = false;
            function?.Invoke();
        }

        bool prevGrounded = isGrounded;
        CheckIfGrounded();

        if (!prevGrounded && isGrounded) {
            didLand = true;
        }
    }

    private bool CheckIfGrounded() {
        // The hit collider's attached rigidbody becomes the connected body.
        var groundCollider = Physics2D.OverlapCircle(groundCheck.position, 0.1f, groundLayer);
        if (groundCollider != null)
        {
            connectedBody = groundCollider.attachedRigidbody;
        }
        isGrounded = Physics2D.OverlapCircle(groundCheck.position, 0.1f, groundLayer);
        animator.SetBool("IsGrounded", isGrounded);
        
        // Resting vertically outside a charge ends the boost from the last jump.
        if (!charging && rigidBody.velocity.y == 0)
        {
            permaJumpForceMod = 1.0f;
        }

        return isGrounded;
    }

    void CreateDust()
    {
        dust.Play();
    }
    
    void DrawShadow()
    {
        var raycast = Physics2D.Raycast(transform.position, Vector2.down, 8f, layerMask, -10f, 10f);
        if (raycast.collider == null)
        {
            // Nothing within 8 units below hides the shadow.
            shadow.localScale = Vector3.zero;
            return;
        }
        // Shrinks with height: distance 2 gives 1.0, distance 8 gives 0, with y squashed to 60%.
        float shadowMod = (8 - raycast.distance) / 6; 
        shadow.localScale = new Vector2(shadowMod, shadowMod * 0.6f);
        shadow.position = new Vector2(shadow.transform.position.x, raycast.point.y);
    }

    public void SetParent(Transform parent)
    {
        // Null restores originalParent rather than detaching.
        if (parent == null)
        {
            this.transform.parent = originalParent;
            return;
        }

        this.transform.parent = parent;
    }

    private void UpdateRelativeMovement()
    {
    }
}
