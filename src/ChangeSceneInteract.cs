/*
 * Loads the scene whose SceneLoader.Scenes value matches the int argument; with keepPosition set,
 * it first hands the player's current position to a new StartPos instance.
 */
using UnityEngine;

public class ChangeSceneInteract : MonoBehaviour, IInteract
{
    [SerializeField] private bool keepPosition;
    [SerializeField] private StartPos startPosPrefab;
    [SerializeField] private Vector2 startPos;

    public void ChangeScene(int scene)
    {
        if (keepPosition)
        {
            startPos = GlobalData.player.gameObject.transform.position;
            Instantiate(startPosPrefab).SetStartPos(startPos);
        }

        SceneLoader.LoadScene((SceneLoader.Scenes)scene);
    }

    public void Disable()
    {
    }
}
