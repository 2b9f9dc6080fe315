/*
 * Checks the main menu, the effect-sound manager and the song manager through the static settings
 * in GlobalData that they share. The menu's first frame is expected to clear a won boss and
 * restore the cat's stats. Its setters store volumes that the audio sources pick up on a later
 * frame. Each sound type maps to one source by its enum value.
 */
using System;
using EngineHost;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuAndAudioTests : World
{
    [Fact]
    public void MenuResetsProgressAndItsSettingsReachTheAudio()
    {
        GlobalData.lilyWon = true;
        CootsStaticStats.TakeDamage(3);
        CootsStaticStats.AddEnergy();
        // Ordered hard then normal, as in the array the menu is given; toggling twice shows both
        // the flag and the sprite flip each time.
        Sprite hard = new Sprite("hard"), normal = new Sprite("normal");
        var button = Room.Add<Image>("Hard mode button");
        var menu = Room.Add<MainMenu>("Menu").Set("buttonImage", new[] { hard, normal }).Set("button", button);
        Engine.Frame();
        Assert.False(GlobalData.lilyWon);
        Assert.Equal((9, 0), (CootsStaticStats.GetHealth(), CootsStaticStats.GetEnergy()));

        menu.SetHardMode();
        Assert.True(GlobalData.hardMode);
        Assert.Same(hard, button.sprite);
        menu.SetHardMode();
        Assert.False(GlobalData.hardMode);
        Assert.Same(normal, button.sprite);

        menu.MusicVolumeSlider(0.5f);
        menu.EffectVolume(0.25f);
        // Sources are made only after the volumes were set, so the next frame must carry the
        // stored values to them.
        AudioSource[] sounds = Room.Audio();
        AudioSource music = Room.Songs(false);
        Engine.Frame();
        Assert.All(sounds, s => Assert.Equal(0.25f, s.volume));
        Assert.Equal(0.5f, music.volume);
    }

    [Fact]
    public void EachSoundPlaysItsSourceOnceScaled()
    {
        GlobalData.effectsVolume = 0.5f;
        AudioSource[] sounds = Room.Audio();
        Engine.Run(0.1f);
        // Plays every sound type once; with effects at 0.5, each source should end at half volume
        // with exactly one play.
        foreach (AudioManager.SoundType type in Enum.GetValues<AudioManager.SoundType>())
            AudioManager.PlaySound(type);
        Assert.All(sounds, s => Assert.Equal((0.5f, 1), (s.volume, s.plays)));
        // Three types get a random pitch within these ranges while claw keeps 1; the seed of 1 set
        // for each test keeps the draws repeatable.
        Assert.InRange(sounds[(int)AudioManager.SoundType.temmidavinkybark].pitch, 0.6f, 1.4f);
        Assert.InRange(sounds[(int)AudioManager.SoundType.textSound].pitch, 0.6f, 0.63f);
        Assert.InRange(sounds[(int)AudioManager.SoundType.jump].pitch, 0.8f, 1.2f);
        Assert.Equal(1, sounds[(int)AudioManager.SoundType.claw].pitch);
    }

    /// <summary>
    /// The jazz track follows the wins: none gives jazz1, Lily alone gives jazz2, and Lily with
    /// Ludwig gives jazz3.
    /// </summary>
    [Theory]
    [InlineData(false, false, "jazz1")]
    [InlineData(true, false, "jazz2")]
    [InlineData(true, true, "jazz3")]
    public void JazzFollowsTheWinsAndSongsPlayOrPause(bool lily, bool ludwig, string song)
    {
        GlobalData.lilyWon = lily;
        GlobalData.ludwigWon = ludwig;
        GlobalData.musicVolume = 0.5f;
        AudioSource music = Room.Songs(true);
        Engine.Frame();
        Assert.Equal((song, true, 0.5f), (music.clip.name, music.isPlaying, music.volume));

        SongAudioManager.PauseSong();
        Assert.False(music.isPlaying);
        SongAudioManager.PlaySong(SongAudioManager.Songs.hypeIntro);
        Assert.Equal(("hypeintro", true), (music.clip.name, music.isPlaying));
    }
}
