using UnityEngine;

/// <summary>
/// Sits at the root of the tail; its children are the tail's parts, in order. Each frame every part
/// moves toward the part before it (the first toward the anchor), displaced by partOffset, closing
/// the gap at the rate squareSpeed per second, so a larger value holds the tail tighter.
/// </summary>
public class TailAnchor : MonoBehaviour
{
    public float squareSpeed;
    public Vector2 partOffset;

    private void Update()
    {
        Vector2 previous = transform.position;

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform part = transform.GetChild(i);
            part.position = Vector2.Lerp(part.position, previous + partOffset, squareSpeed * Time.deltaTime);
            previous = part.position;
        }
    }
}
