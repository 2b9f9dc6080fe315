/*
 * Loads scenes by enum name, so each member must match a scene name exactly, e.g. Scenes.MainArea
 * loads "MainArea".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public enum Scenes
    {
        MainMenu,
        MainArea,
        Comat,
        MiniGame,
        Lily,
        LilyDark,
        Ludwig,
        Pokimane,
        PokimanePreFight,
        Victory,
        Victory1
    }

    public static void LoadScene(Scenes sceneToLoad)
    {
        SceneManager.LoadScene(sceneToLoad.ToString());
    }
}
