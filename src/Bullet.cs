/*
 * Moves an enemy projectile. A spawner calls one of the Apply methods to set the rigidbody
 * velocity and to enable extra motion modes. Update then applies those modes each frame. Sine mode
 * rewrites the y position around the spawn height. Gravity mode flips the vertical velocity once
 * after passing maxHeight. Wall-bounce mode reverses x at ±28.5. Touching a Player-tagged collider
 * reports a hit to CombatManager, and the bullet destroys itself after 50 seconds.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private Vector3 offset;
    [SerializeField] private float rotSpeed, movSpeed;

    public bool rotate = true;
    [SerializeField] private bool bounce;

    bool hasSineMovement;
    bool hasGravity;
    bool goingUp = true;
    float maxHeight;
    float baseY;
    float speed, amplitude;
    /// <summary>
    /// Seconds since spawn. This drives the sine phase and the 50-second lifetime.
    /// </summary>
    float timeAlive;
    bool wallBounce;
    bool hasBounced;

    [SerializeField] private ParticleSystem ps;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            CombatManager.EnemyAttack();
        }
    }

    public void ApplyDirection(Vector2 direction)
    {
        rb.velocity = direction.normalized * movSpeed;
    }

    public void ApplyDirection(Vector2 direction, float speed)
    {
        // speed scales movSpeed rather than replacing it. For example, a movSpeed of 5 with a
        // speed of 2 gives a velocity magnitude of 10.
        rb.velocity = direction.normalized * movSpeed * speed;
    }

    public void ApplyDirectionWallBounce(Vector2 direction)
    {
        rb.velocity = direction.normalized * movSpeed;
        wallBounce = true;
    }

    public void ApplyGravityDirection(Vector2 direction, float maxHeight)
    {
        rb.velocity = direction.normalized * movSpeed;
        hasGravity = true;
        // Stored as an absolute height: the spawn y plus the given rise. A rise of 3 from y=1
        // turns at y=4.
        this.maxHeight = transform.position.y + maxHeight;
    }

    public void ApplySineMovement(Vector2 direction, float speed, float amplitude)
    {
        rb.velocity = direction.normalized * movSpeed;
        hasSineMovement = true;
        baseY = transform.position.y;
        this.speed = speed;
        this.amplitude = amplitude;
    }

    private void Update()
    {
        timeAlive += Time.deltaTime;

        if (hasSineMovement)
        {
            // Overwrites y each frame with baseY + sin(timeAlive*speed)*amplitude, while x keeps
            // following the rigidbody velocity.
            transform.position = new Vector3(transform.position.x, baseY + Mathf.Sin(timeAlive * speed) * amplitude);
        }

        // goingUp makes the flip happen only once. After it, the bullet keeps its reversed
        // vertical velocity.
        if (hasGravity && transform.position.y > maxHeight && goingUp)
        {
            goingUp = false;
            rb.velocity = new Vector2(rb.velocity.x, -rb.velocity.y);
        }

        if (wallBounce)
        {
            if(transform.position.x >= 28.5f || transform.position.x <= -28.5f)
            {
                // hasBounced stops x from flipping again on every frame while the bullet is still
                // past the edge. It resets only once the bullet is back inside ±28.5.
                if (!hasBounced)
                {
                    rb.velocity = new Vector2(-rb.velocity.x, rb.velocity.y);
                    hasBounced = true;
                }
            }
            else
            {
                hasBounced = false;
            }
        }

        if (bounce)
        {
            // Bouncing bullets face along their velocity instead of spinning.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, rb.velocity);
        }
        else if (rotate)
        {
            transform.eulerAngles += Vector3.forward * Time.deltaTime * rotSpeed;

            if (transform.childCount > 0)
                transform.GetChild(0).position = transform.position + offset;
        }

        if(timeAlive > 50)
        {
            Destroy(gameObject);
        }
    }
}
