/*
 * Locks a door until the previous room is won: Ludwig's door after Lily, Poki's door after Ludwig.
 * Start checks this once, enabling the collider and showing sprites[0] when unlocked, or
 * sprites[1] when locked. Other room names are left unchanged.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    [SerializeField] private string room;
    [SerializeField] private BoxCollider2D col;
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite[] sprites;

    private void Start()
    {
        switch (room)
        {
            case "Ludwig":
                col.enabled = GlobalData.lilyWon;
                sr.sprite = GlobalData.lilyWon ? sprites[0] : sprites[1];
            break;

            case "Poki":
                col.enabled = GlobalData.ludwigWon;
                sr.sprite = GlobalData.ludwigWon ? sprites[0] : sprites[1];
            break;
        }
    }
}
