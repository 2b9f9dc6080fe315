/*
 * When the player enters the trigger, spawns a StartPos object carrying the configured position,
 * then loads the configured scene.
 */
using UnityEngine;

public class CollisionDoor : MonoBehaviour
{
    [SerializeField] private SceneLoader.Scenes scene;
    [SerializeField] private Vector2 startPos;
    [SerializeField] private StartPos startPosPrefab;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Instantiate(startPosPrefab).SetStartPos(startPos);
            SceneLoader.LoadScene(scene);
        }
    }
}
