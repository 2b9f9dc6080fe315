/*
 * Loads the Lily scene at Start if Lily is already won. Each frame it darkens the coots sprites by
 * their x distance from this object: value = 1 - d/55, so d 0 is white, 27.5 is mid-grey and 55 is
 * black.
 */
using UnityEngine;

public class LilyDarkShadow : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] coots;

    [SerializeField] private Transform cootsPos;

    void Start()
    {
        if(GlobalData.lilyWon == true)
        {
            SceneLoader.LoadScene(SceneLoader.Scenes.Lily);
        }
    }

    void Update()
    {
        float distance = cootsPos.position.x - transform.position.x;

        float value = 1 - (distance/55);

        foreach (SpriteRenderer image in coots)
        {
            image.color = new Color(value, value, value);
        }
    }
}
