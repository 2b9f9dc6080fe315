/*
 * Plays the game's sound effects. A scene component holds one AudioSource for each SoundType and
 * stores itself in a static field on Awake. Other scripts then call the static PlaySound with an
 * enum value. Awake scales each source's volume by the global effects volume once, so changing
 * that setting later has no effect on sources that were already scaled. PlaySound maps each enum
 * value to its source and randomizes the pitch for some sounds before playing. Static calls need
 * Awake to have run in the current scene.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public enum SoundType
    {
        temmidavinkybark,
        energyPickUp,
        textSound,
        bite,
        hit,
        hitMjao,
        jump,
        claw,
        enemyHit,
        interact,
    }

    /// <summary>
    /// Set by the most recent Awake, so PlaySound always uses whichever AudioManager loaded last.
    /// </summary>
    public static AudioManager instance;

    [SerializeField] private AudioSource temmidavinkybark;
    [SerializeField] private AudioSource energyPickUp;
    [SerializeField] private AudioSource textSound;
    [SerializeField] private AudioSource bite;
    [SerializeField] private AudioSource hit;
    [SerializeField] private AudioSource hitmjao;
    [SerializeField] private AudioSource jump;
    [SerializeField] private AudioSource claw;
    [SerializeField] private AudioSource enemyhit;
    [SerializeField] private AudioSource interact;

    private void Awake()
    {
        instance = this;

        // Multiplies instead of assigning, so the inspector volume acts as a per-sound base level.
        // For example, a base of 0.8 with an effects volume of 0.5 plays at 0.4.
        instance.temmidavinkybark.volume *= GlobalData.effectsVolume;
        instance.energyPickUp.volume *= GlobalData.effectsVolume;
        instance.textSound.volume *= GlobalData.effectsVolume;
        instance.bite.volume *= GlobalData.effectsVolume;
        instance.hit.volume *= GlobalData.effectsVolume;
        instance.hitmjao.volume *= GlobalData.effectsVolume;
        instance.jump.volume *= GlobalData.effectsVolume;
        instance.claw.volume *= GlobalData.effectsVolume;
        instance.enemyhit.volume *= GlobalData.effectsVolume;
        instance.interact.volume *= GlobalData.effectsVolume;
    }
    public static void PlaySound(SoundType type)
    {
        switch (type)
        {
            case SoundType.temmidavinkybark:
            // The pitch is picked fresh from 0.6 to 1.4 on every play, so the two barks in the
            // Lily intro sound different.
            instance.temmidavinkybark.pitch = Random.Range(.6f, 1.4f);
            instance.temmidavinkybark.Play();
            break;
            case SoundType.energyPickUp:
            instance.energyPickUp.Play();
            break;
            case SoundType.textSound:
            // The narrow 0.6–0.63 range keeps text blips near one low pitch with only slight
            // variation.
            instance.textSound.pitch = Random.Range(.6f, .63f);
            instance.textSound.Play();
            break;
            case SoundType.bite:
            instance.bite.Play();
            break;
            case SoundType.hit:
            instance.hit.Play();
            break;
            case SoundType.hitMjao:
            instance.hitmjao.Play();
            break;
            case SoundType.jump:
            instance.jump.pitch = Random.Range(.8f, 1.2f);
            instance.jump.Play();
            break;
            case SoundType.claw:
            instance.claw.Play();
            break;
            case SoundType.enemyHit:
            instance.enemyhit.Play();
            break;
            case SoundType.interact:
            instance.interact.Play();
            break;
        }
    }
}
