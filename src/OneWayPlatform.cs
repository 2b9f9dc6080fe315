/*
 * Copies this object's BoxCollider2D size and offset onto objectCollider. Holding S turns the
 * PlatformEffector2D by 180° so the one-way side faces down and the player drops through;
 * releasing S restores it.
 */
using UnityEngine;

public class OneWayPlatform : MonoBehaviour
{
    [SerializeField] private PlatformEffector2D platsform;
    [SerializeField] private BoxCollider2D objectCollider;

    void Awake()
    {
        objectCollider.size = GetComponent<BoxCollider2D>().size;
        objectCollider.offset = GetComponent<BoxCollider2D>().offset;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.S))
        {
            platsform.rotationalOffset = 180;
        }
        else if(Input.GetKeyUp(KeyCode.S))
        {
            platsform.rotationalOffset = 0;
        }
    }
}
