/*
 * Plays background music through one AudioSource reached via a static instance set in Awake. The
 * static methods work only after an instance has woken and act on the latest one. On wake, a
 * jazz-flagged instance picks a track from game progress, then scales volume by the global music
 * setting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SongAudioManager : MonoBehaviour
{
    private static SongAudioManager instance;

    public enum Songs
    {
        hype,
        hypeIntro,
        jazz1,
        jazz2,
        jazz3
    }

    [SerializeField]
    AudioSource source;

    [SerializeField]
    bool playJazz;

    [SerializeField]
    AudioClip hype;
    [SerializeField]
    AudioClip hypeintro;
    [SerializeField]
    AudioClip jazz1;
    [SerializeField]
    AudioClip jazz2;
    [SerializeField]
    AudioClip jazz3;

    private void Awake()
    {
        instance = this;

        // Ludwig's win outranks Lily's; with neither, the first jazz track plays.
        if (playJazz)
        {
            if (GlobalData.ludwigWon)
            {
                PlaySong(Songs.jazz3);
            }
            else if (GlobalData.lilyWon)
            {
                PlaySong(Songs.jazz2);
            }
            else
            {
                PlaySong(Songs.jazz1);
            }
        }

        // Multiplies the inspector volume, e.g. 0.8 with a setting of 0.5 gives 0.4.
        source.volume *= GlobalData.musicVolume;
    }

    public static void PauseSong()
    {
        instance.source.Pause();
    }

    public static void PlaySong(Songs song)
    {
        // An unmatched value keeps the current clip, which Play restarts.
        switch (song)
        {
            case Songs.hype:
                instance.source.clip = instance.hype;
                break;
            case Songs.hypeIntro:
                instance.source.clip = instance.hypeintro;
                break;
            case Songs.jazz1:
                instance.source.clip = instance.jazz1;
                break;
            case Songs.jazz2:
                instance.source.clip = instance.jazz2;
                break;
            case Songs.jazz3:
                instance.source.clip = instance.jazz3;
                break;
            default:
                break;
        }
        instance.source.Play();
    }
}
