/*
 * Connects the player's hitbox to MiniGameManager. Space sends TryToHit with the overlapped
 * target's Image, or Miss when nothing overlaps. A collider leaving is reported to DisableTarget,
 * which is how a target that scrolls past unhit gets skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHitbox : MonoBehaviour
{
    private bool overLapping;

    private Image target;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (overLapping)
            {
                MiniGameManager.instance.TryToHit(target, transform.position);
            }
            else
            {
                MiniGameManager.instance.Miss(transform.position);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        overLapping = true;
        // Only the most recently entered collider is kept, so with overlapping targets the last
        // one to enter is the one tried.
        target = collision.GetComponent<Image>();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        overLapping = false;
        MiniGameManager.instance.DisableTarget(collision.GetComponent<Image>());
    }
}
