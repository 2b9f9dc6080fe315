/*
 * Moves the platform back and forth between startPos and endPos, easing in and out with
 * SmoothStep. t ping-pongs between 0 and 1, so a speed of 0.5 takes two seconds per leg. A speed
 * of 0 freezes the platform.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] private Vector2 startPos, endPos;
    [SerializeField] private float speed;
    [SerializeField] private Rigidbody2D rb;

    bool returning;
    float t;

    private void Update()
    {
        if (speed == 0)
            return;

        if (returning)
        {
            t -= Time.deltaTime * speed;
            if(t <= 0)
            {
                returning = false;
            }
        }
        else
        {
            t += Time.deltaTime * speed;
            if(t >= 1)
            {
                returning = true;
            }
        }
        // t can overshoot 1 or drop below 0 for one frame. SmoothStep clamps t, so the platform
        // stays on the endpoints.
        float x = Mathf.SmoothStep(startPos.x, endPos.x, t);
        float y = Mathf.SmoothStep(startPos.y, endPos.y, t);

        transform.position = new Vector3(x, y);
    }
}
