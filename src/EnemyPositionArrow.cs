/*
 * Keeps an indicator on the screen edge pointing at the enemy. Each frame it maps the screen
 * rectangle, inset by the pixel offsets, into world space and clamps the enemy position into it.
 * It hides the sprite when the enemy lies strictly inside, then turns the arrow toward the enemy.
 */
using UnityEngine;

public class EnemyPositionArrow : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private Transform enemyPosition;
    [SerializeField] private float yOffset;
    [SerializeField] private float xOffset;

    private void Update()
    {
        Vector2 bottomLeft = cam.ScreenToWorldPoint(new Vector3(0 + xOffset, 0 + yOffset));
        Vector2 topRight = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth - xOffset, cam.pixelHeight - yOffset));
        float x = Mathf.Clamp(enemyPosition.position.x, bottomLeft.x, topRight.x);
        float y = Mathf.Clamp(enemyPosition.position.y, bottomLeft.y, topRight.y);

        // The comparisons are strict. A clamped value sitting on an edge means the enemy was
        // outside on that axis, so the arrow stays visible.
        if (x < topRight.x && x > bottomLeft.x && y < topRight.y && y > bottomLeft.y)
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }

        transform.position = new Vector3(x, y);

        Rotate();
    }


    private void Rotate()
    {
        Vector3 direction = enemyPosition.position - transform.position;
        // The 180° turn reverses the direction before LookRotation, so the sprite's down side
        // points at the enemy.
        Vector3 rotatedPosition = Quaternion.Euler(0, 0, 180) * direction;
        Quaternion toRotation = Quaternion.LookRotation(Vector3.forward, rotatedPosition);
        transform.rotation = toRotation;
    }
}
