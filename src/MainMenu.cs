/*
 * Menu callbacks. Awake resets player stats and global settings each time the menu loads. The
 * sliders write the music and effects volumes, and the hard-mode button toggles the flag and swaps
 * its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private Sprite[] buttonImage;
    [SerializeField] private Image button;

    private void Awake()
    {
        CootsStaticStats.Reset();
        GlobalData.Reset();
    }

    public void MusicVolumeSlider(float volume)
    {
        GlobalData.musicVolume = volume;
    }

    public void EffectVolume(float volume)
    {
        GlobalData.effectsVolume = volume;
    }

    public void SetHardMode()
    {
        GlobalData.hardMode = !GlobalData.hardMode;

        button.sprite = GlobalData.hardMode ? buttonImage[0] : buttonImage[1];
    }
}
