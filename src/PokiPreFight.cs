/*
 * Switches to the Pokimane scene whenever StartFight is invoked.
 */
using AdventureGame.Dialogue;
using UnityEngine;
using UnityEngine.Events;

public class PokiPreFight : MonoBehaviour
{
    public void StartFight()
    {
        SceneLoader.LoadScene(SceneLoader.Scenes.Pokimane);
    }
}
