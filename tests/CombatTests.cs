/*
 * Drives the game's combat rooms through the host engine and checks what the player sees and
 * hears: the intros, what attacks cost in energy, the timing minigame, damage and the heart
 * display, wins and the scenes they load, bullet hits, the limits on health and energy, pickups,
 * and touching the enemy. Each test builds a room (Room.Build, Combat or Platformer), moves time
 * on with Engine.Frame, Engine.Run or Until, and presses keys through Engine.Press. It then reads
 * the room's objects, the static CootsStaticStats counters and the GlobalData win and hard-mode
 * flags. Sounds are checked through each audio source's play count.
 */
using System.Linq;
using EngineHost;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests : World
{
    /// <summary>
    /// Reads the enemy's hearts as sprite names in child order; the data rows below read an enemy
    /// at 9 health as four full hearts and a half heart.
    /// </summary>
    static string[] Hearts(Room room) => room.enemyHearts.GetComponentsInChildren<Image>().Select(i => i.sprite.name).ToArray();

    /// <summary>
    /// The room's sound sources are indexed by the sound type's numeric value, and plays counts
    /// every Play call on that source.
    /// </summary>
    static int Plays(Room room, AudioManager.SoundType type) => room.sounds[(int)type].plays;

    [Fact]
    public void LilysIntroBarksThenShowsItsViewAndSongsBeforeCombat()
    {
        Room room = Room.Build("Lily");
        Engine.Frame();
        // The cat stays disabled while Lily's intro runs. Two barks are heard by 1.2 s, the intro
        // view and its music play with the cat enabled by 3.2 s, and the combat music plays by 8
        // s.
        Assert.False(room.cat.enabled);
        Engine.Run(1.2f);
        Assert.Equal(2, Plays(room, AudioManager.SoundType.temmidavinkybark));
        Engine.Run(2);
        Assert.Equal(("intro", "hypeintro", true), (room.View, room.music.clip.name, room.cat.enabled));
        Engine.Run(4.8f);
        Assert.Equal(("combat", "hype"), (room.View, room.music.clip.name));
    }

    [Fact]
    public void LudwigsIntroRunsFromItsEventOnce()
    {
        Room room = Combat("Ludwig");
        // ActiveIntro is called twice, yet the music's final play count of 2 covers only the intro
        // track and the combat track, so the intro ran once.
        room.combat.ActiveIntro();
        room.combat.ActiveIntro();
        Assert.Equal("MikaRunIntro", room.introRunAnimator.state);
        Engine.Run(3);
        Assert.Equal("Mika Idle", room.introSpriteAnimator.state);
        Engine.Run(1);
        Assert.Equal(("intro", "hypeintro"), (room.View, room.music.clip.name));
        Engine.Run(4.8f);
        Assert.Equal(("combat", "hype", 2), (room.View, room.music.clip.name, room.music.plays));
    }

    [Fact]
    public void PokisIntroLeadsToCombat()
    {
        Room room = Room.Build("Poki");
        Engine.Frame();
        Assert.Equal(("intro", "hypeintro"), (room.View, room.music.clip.name));
        Engine.Run(4.8f);
        Assert.Equal(("combat", "hype"), (room.View, room.music.clip.name));
    }

    [Theory]
    [InlineData("Lily")]
    [InlineData("Ludwig")]
    [InlineData("Poki")]
    public void WonRoomShowsItsWonView(string name)
    {
        // All three won flags are set, so whichever room is built starts as won: its cat is shown
        // and its music is never played.
        GlobalData.lilyWon = GlobalData.ludwigWon = GlobalData.pokiWon = true;
        Room room = Room.Build(name);
        Engine.Run(5);
        Assert.Equal(("won", true), (room.View, room.cat.gameObject.activeSelf));
        Assert.Equal(0, room.music.plays);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 3)]
    [InlineData(2, 5)]
    public void AttackPaysItsEnergyAndPlaysTheMinigameAtItsSpeed(int attack, int cost)
    {
        Room room = Combat();
        // Five energy covers every data row, so the expected remainder is 5 minus the cost (2
        // after attack 1, which costs 3). The energy bar should show that many white segments.
        for (int i = 0; i < 5; i++)
            room.combat.GetEnergy();
        CombatManager.PlayerAttack(attack);
        Assert.Equal(("minigame", 5 - cost), (room.View, CootsStaticStats.GetEnergy()));
        Image[] bar = room.energy.GetComponentsInChildren<Image>();
        Assert.Equal(5 - cost, bar.Count(i => i.color == Color.white));
        float y = room.targets[0].transform.position.y;
        Engine.Frame();
        // The first target should fall 4 × (attack + 1) × 0.02 in one frame: 0.08 for attack 0 and
        // 0.24 for attack 2, checked to four decimal places.
        Assert.Equal(4 * (attack + 1) * 0.02f, y - room.targets[0].transform.position.y, 4);
    }

    [Fact]
    public void AttackWithoutEnoughEnergyDoesNothing()
    {
        Room room = Combat();
        room.combat.GetEnergy();
        room.combat.GetEnergy();
        // With 2 of the 3 energy that attack 1 costs, its cover shows the count. The attack then
        // leaves the combat view and the energy untouched, and a third energy hides the cover.
        Assert.Equal((true, "2/3 Energy"), (room.coverBiteNap.activeSelf, room.coverBiteNap.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text));
        CombatManager.PlayerAttack(1);
        Assert.Equal(("combat", 2), (room.View, CootsStaticStats.GetEnergy()));
        room.combat.GetEnergy();
        Assert.False(room.coverBiteNap.activeSelf);
    }

    [Fact]
    public void MinigameScoresHitsUsesUpNearPressesAndMovesPastMissedTargets()
    {
        Room room = Combat();
        CombatManager.PlayerAttack(0);
        // Height of a target above the hitbox; PressWhen waits until that height drops to the
        // given value, then holds Space for exactly one frame.
        float Above(int target) => room.targets[target].transform.position.y - room.hitbox.transform.position.y;
        void PressWhen(int target, float above)
        {
            Until(() => Above(target) <= above);
            Engine.Press(KeyCode.Space);
            Engine.Frame();
            Engine.Release(KeyCode.Space);
        }
        // Target 0 is hit close to the hitbox. A press 1.5 above uses up target 1, which greys
        // without scoring, while target 2 stays white. A press 4.5 above target 3 changes nothing,
        // and target 2 greys once it is a unit below the hitbox.
        PressWhen(0, 0.2f);
        Assert.Equal(Color.gray, room.targets[0].color);
        PressWhen(1, 1.5f);
        Assert.Equal((Color.gray, Color.white), (room.targets[1].color, room.targets[2].color));
        PressWhen(3, 4.5f);
        Assert.Equal(Color.white, room.targets[3].color);
        Until(() => Above(2) < -1);
        Assert.Equal(Color.gray, room.targets[2].color);
        PressWhen(3, 0.2f);
        PressWhen(4, 0.2f);
        // Only targets 0, 3 and 4 score, so the score is 3 and the enemy drops from 10 to 7, the
        // same rule the damage rows below bear out.
        Until(() => room.View != "minigame", 1.1f);
        Assert.Equal(7, room.enemy.GetHealth());
    }

    [Theory]
    [InlineData(0, 1, 9, "heart,heart,heart,heart,half heart")]
    [InlineData(0, 3, 7, "heart,heart,heart,half heart,empty heart")]
    [InlineData(1, 2, 6, "heart,heart,heart,empty heart,empty heart")]
    public void DamageIsScoreTimesAttackAndHeartsShowIt(int attack, int score, int health, string hearts)
    {
        // The rows fit a starting health of 10 and a loss of score × (attack + 1). For attack 1
        // with score 2 the loss is 4, leaving 6, shown as three full hearts and two empty ones at
        // two points per heart.
        Room room = Combat();
        for (int i = 0; i < 3; i++)
            room.combat.GetEnergy();
        CombatManager.PlayerAttack(attack);
        room.combat.AfterMiniGame(score);
        Assert.Equal((health, hearts), (room.enemy.GetHealth(), string.Join(",", Hearts(room))));
        Assert.Equal(((CombatManager.AttackType)attack).ToString(), room.attackAnimator.state);
        Assert.Equal(1, Plays(room, attack == 0 ? AudioManager.SoundType.claw : AudioManager.SoundType.bite));
        // The enemy shakes with its hit sound by 0.32 s and runs off by 1.02 s. The platformer
        // view follows by 3.02 s with the attack animator disabled.
        Engine.Run(0.32f);
        Assert.Equal(("Shake", 1), (room.runAnimator.state, Plays(room, AudioManager.SoundType.enemyHit)));
        Engine.Run(0.7f);
        Assert.Equal("RunOff", room.runAnimator.state);
        Engine.Run(2);
        Assert.Equal(("platformer", false), (room.View, room.attackAnimator.enabled));
    }

    [Theory]
    [InlineData("Lily", "Lily")]
    [InlineData("Ludwig", "Ludwig")]
    [InlineData("Poki", "Victory")]
    public void WinningHealsRecordsTheWinAndMovesOn(string name, string next)
    {
        Room room = Combat(name), reloaded = null;
        // Scene loads are routed to Room.Build so that the test can inspect the room the win
        // loads.
        Engine.SceneBuilder = scene => reloaded = Room.Build(scene);
        CootsStaticStats.TakeDamage(4);
        room.combat.AfterMiniGame(10);
        Engine.Run(2.4f);
        // The win's scene load lands between 2.4 s and 2.6 s; before it, no scene is active.
        Assert.Null(Engine.ActiveScene);
        Engine.Run(0.2f);
        // An easy-mode win brings health back from 5 to 9. Only Lily's and Ludwig's wins set a
        // flag, so their reloaded rooms show the won view; Poki moves on to Victory with no flag
        // set, and that room shows combat.
        Assert.Equal((next, 9), (Engine.ActiveScene, CootsStaticStats.GetHealth()));
        Assert.Equal((name == "Lily", name == "Ludwig", false), (GlobalData.lilyWon, GlobalData.ludwigWon, GlobalData.pokiWon));
        Engine.Frame();
        Assert.Equal(name == "Poki" ? "combat" : "won", reloaded.View);
    }

    [Fact]
    public void HardModeWinRestoresNoHealth()
    {
        GlobalData.hardMode = true;
        Room room = Combat();
        CootsStaticStats.TakeDamage(4);
        room.combat.AfterMiniGame(10);
        Engine.Run(2.6f);
        // In hard mode the same win leaves health at 9 − 4 = 5.
        Assert.Equal(("Ludwig", 5), (Engine.ActiveScene, CootsStaticStats.GetHealth()));
    }

    [Fact]
    public void BulletHitCostsHealthThenGivesHalfASecondOfSafety()
    {
        Room room = Combat();
        var look = room.cat.GetComponent<SpriteRenderer>();
        Bullet bullet = Room.BulletPrefab();
        // Each shot places a copy of the bullet prefab on the cat.
        void Shoot() => Object.Instantiate(bullet, room.cat.transform.position, Quaternion.identity);
        Shoot();
        Engine.Frame();
        Assert.Equal((8, 1), (CootsStaticStats.GetHealth(), Plays(room, AudioManager.SoundType.hit)));
        // A hit costs one health, plays the hit sound and tints the cat to 200, 113, 113 out of
        // 255. Child 8 (the ninth heart) empties while child 7 stays full, so this bar has one
        // heart per health point.
        Assert.Equal((Color)new Color32(200, 113, 113, 255), look.color);
        Assert.Equal("empty heart", room.hearts.GetChild(8).GetComponent<Image>().sprite.name);
        Assert.Equal("heart", room.hearts.GetChild(7).GetComponent<Image>().sprite.name);
        Engine.Run(0.3f);
        Assert.Equal(Color.white, look.color);
        // A second shot 0.3 s after the hit does no damage, but a third shot 0.6 s after it costs
        // one more health.
        Shoot();
        Engine.Frame();
        Assert.Equal(8, CootsStaticStats.GetHealth());
        Engine.Run(0.3f);
        Shoot();
        Engine.Frame();
        Assert.Equal(7, CootsStaticStats.GetHealth());
    }

    [Fact]
    public void LastHealthLostReturnsToTheMainAreaHealed()
    {
        // Losing all 9 health moves to MainArea with health restored. Taking 12, more than is
        // left, still ends at 9; in hard mode the same loss goes to Victory1 and leaves 0.
        CootsStaticStats.TakeDamage(9);
        Engine.Frame();
        Assert.Equal(("MainArea", 9), (Engine.ActiveScene, CootsStaticStats.GetHealth()));
        CootsStaticStats.TakeDamage(12);
        Engine.Frame();
        Assert.Equal(9, CootsStaticStats.GetHealth());
        GlobalData.hardMode = true;
        CootsStaticStats.TakeDamage(9);
        Engine.Frame();
        Assert.Equal(("Victory1", 0), (Engine.ActiveScene, CootsStaticStats.GetHealth()));
    }

    [Fact]
    public void EnergyStaysWithinZeroAndTenAndHealthWithinNine()
    {
        // Eleven additions stop at 10, removing 12 stops at 0, and healing 5 after 2 damage stops
        // at 9.
        for (int i = 0; i < 11; i++)
            CootsStaticStats.AddEnergy();
        Assert.Equal(10, CootsStaticStats.GetEnergy());
        CootsStaticStats.RemoveEnergy(12);
        Assert.Equal(0, CootsStaticStats.GetEnergy());
        CootsStaticStats.TakeDamage(2);
        CootsStaticStats.Heal(5);
        Assert.Equal(9, CootsStaticStats.GetHealth());
    }

    [Fact]
    public void PickupGivesEnergyAndGoes()
    {
        Room room = Combat();
        // The pickup is a trigger box carrying EnergyPickup at x = −3, and D is held until energy
        // rises. The result should be one energy, one pickup sound, a white first bar segment, and
        // a destroyed pickup, which tests false as a destroyed Unity object does.
        BoxCollider2D pickup = Room.Box("Energy", -3, 0.5f, 1, 1, true, typeof(EnergyPickup));
        Engine.Press(KeyCode.D);
        Until(() => CootsStaticStats.GetEnergy() > 0, 0.5f);
        Assert.Equal((1, 1), (CootsStaticStats.GetEnergy(), Plays(room, AudioManager.SoundType.energyPickUp)));
        Assert.Equal(Color.white, room.energy.GetChild(0).GetComponent<Image>().color);
        Assert.False(pickup);
    }

    [Fact]
    public void TouchingTheEnemyReturnsToCombatWithoutBullets()
    {
        Room room = Platformer();
        Engine.Run(1);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Bullet"));
        // Bullets exist after a second of platforming. Two frames after the cat is put on the
        // enemy runner, the room is back in combat: the spawner is off, every Bullet-tagged object
        // is gone, and the cat stands at x = 8 or −8.
        room.cat.transform.position = room.enemyRunner.transform.position;
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(("combat", false), (room.View, room.spawner.gameObject.activeSelf));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
        Assert.Equal(8, System.Math.Abs(room.cat.transform.position.x));
    }
}
