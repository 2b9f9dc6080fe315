/*
 * Carries a spawn position into the next scene and applies it once: the player's Awake moves
 * there, then this object destroys itself.
 */
using UnityEngine;

public class StartPos : MonoBehaviour
{
    public static StartPos instance;
    Vector2 startPos;
    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void GetStartPos(Transform position)
    {
        position.position = startPos;
        Destroy(this.gameObject);
    }

    public void SetStartPos(Vector2 pos)
    {
        startPos = pos;
    }
}
