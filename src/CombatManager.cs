/*
 * Runs one room's encounter by switching between five states: platforming, a combat menu, a
 * minigame, an intro and a won screen. The AfterMiniGame state reuses the combat view. SetState
 * turns the matching objects and canvases on or off. Start checks the room name against GlobalData
 * and either shows the won screen for a beaten room or starts the intro. PlayerAttack spends
 * energy and opens the minigame. AfterMiniGame receives the score, damages the enemy and runs
 * JumpPhase, which returns to platforming unless the enemy died; in that case EnemyData calls
 * WinGame. EnemyCollision calls FightPhase to go back to combat. Static members depend on instance
 * being set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public enum AttackType
    {
        Claw,
        Bite,
        Nap
    }

    public enum State
    {
        Platformer,
        Combat,
        AfterMiniGame,
        Minigame,
        Intro,
        WonGame,
    }

    public static CombatManager instance;

    [SerializeField] private bool startGame = true;
    /// <summary>
    /// Compared with "Lily", "Ludwig" and "Poki" in Start, FirstTimeEnter and WinGame. Any other
    /// value skips every branch.
    /// </summary>
    [SerializeField] private string room;
    [SerializeField] private PlayerData player;
    [SerializeField] private EnemyData enemy;
    [SerializeField] private GameObject intro;
    [SerializeField] private GameObject Coots;
    [SerializeField] private GameObject bulletSpawner;
    [SerializeField] private Transform[] spawnPoints;
    [SerializeField] private Animator attackAnimator;
    [SerializeField] private Animator RunAnimator;
    [SerializeField] private Animator SpriteAnimator;
    [SerializeField] private Animator introRunAnimation;
    [SerializeField] private Animator introSpriteAnimator;

    [SerializeField] private GameObject platformerGO;
    [SerializeField] private GameObject combatGO;
    [SerializeField] private GameObject miniGameGO;
    [SerializeField] private GameObject introGO;
    [SerializeField] private GameObject wonGameRemoveGO;
    [SerializeField] private GameObject wonGameShowGO;
    [SerializeField] private GameObject removeAfterMinigame;

    [SerializeField] private GameObject platformerCanvas;
    [SerializeField] private GameObject combatCanvas;
    [SerializeField] private GameObject miniGameCanvas;
    [SerializeField] private GameObject introCanvas;

    private bool introActive;
    private int attackType;
    /// <summary>
    /// Energy needed per attack, indexed by AttackType: Claw 0, Bite 3, Nap 5.
    /// </summary>
    private int[] energyCosts = { 0, 3, 5 };

    /// <summary>
    /// This starting value does not reach the scene objects until SetState is called.
    /// </summary>
    private State currentState = State.Combat;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // With startGame off, Start sets up nothing and the scene stays as authored.
        if (!startGame)
            return;

        introActive = false;

        if (room == "Lily")
        {
            if (GlobalData.lilyWon)
            {
                SetState(State.WonGame);
                return;
            }

            ActiveIntro();
        }
        else if (room == "Ludwig")
        {
            if (GlobalData.ludwigWon)
            {
                SetState(State.WonGame);
                return;
            }
        }
        else if(room == "Poki")
        {
            if (GlobalData.pokiWon)
            {
                SetState(State.WonGame);
                return;
            }

            ActiveIntro();
        }
    }

    public void AfterMiniGame(int score)
    {
        SetState(State.AfterMiniGame);

        bool goToJump = true;

        // Damage is the score times (attack index + 1). For example, a score of 4 with Bite (index
        // 1) deals 8. A true result means the enemy was defeated, which cancels the run-off to
        // platforming.
        if (enemy.TakeDamage(score * (attackType + 1), (AttackType)attackType))
            goToJump = false;

        StartCoroutine(JumpPhase((AttackType)attackType, goToJump));
    }

    IEnumerator FirstTimeEnter()
    {
        if (room == "Lily")
        {
            // Movement and music are stopped during the two barks and restored when the intro
            // state begins.
            Coots.GetComponent<PlayerMovement>().enabled = false;
            SongAudioManager.PauseSong();
            yield return new WaitForSeconds(1);
            AudioManager.PlaySound(AudioManager.SoundType.temmidavinkybark);
            yield return new WaitForSeconds(0.2f);
            AudioManager.PlaySound(AudioManager.SoundType.temmidavinkybark);
            yield return new WaitForSeconds(2);
            SetState(State.Intro);
            Coots.GetComponent<PlayerMovement>().enabled = true;
            SongAudioManager.PlaySong(SongAudioManager.Songs.hypeIntro);
            // The 4.8 s wait decides when hype replaces hypeIntro and the state switches to
            // Combat.
            yield return new WaitForSeconds(4.8f);
            SongAudioManager.PlaySong(SongAudioManager.Songs.hype);
            SetState(State.Combat);
        }
        else if (room == "Ludwig")
        {
            introRunAnimation.Play("MikaRunIntro");
            yield return new WaitForSeconds(3f);
            introSpriteAnimator.Play("Mika Idle");
            yield return new WaitForSeconds(1f);
            SetState(State.Intro);
            SongAudioManager.PlaySong(SongAudioManager.Songs.hypeIntro);
            yield return new WaitForSeconds(4.8f);
            SongAudioManager.PlaySong(SongAudioManager.Songs.hype);
            SetState(State.Combat);
        }
        else if(room == "Poki")
        {
            SetState(State.Intro);
            SongAudioManager.PlaySong(SongAudioManager.Songs.hypeIntro);
            yield return new WaitForSeconds(4.8f);
            SongAudioManager.PlaySong(SongAudioManager.Songs.hype);
            SetState(State.Combat);
        }
    }

    private void SetState(State state)
    {
        currentState = state;
        // This local introActive hides the field of the same name, so SetState never changes the
        // guard used by ActiveIntro.
        bool platformerActive = false, combatActive = false, miniGameActive = false, introActive = false, wonGameActive = false, afterMinigame = false;

        switch (state)
        {
            case State.Platformer:
                platformerActive = true;
                break;
            case State.Combat:
                combatActive = true;
                break;
            case State.Minigame:
                miniGameActive = true;
                break;
            case State.Intro:
                introActive = true;
                break;
            case State.WonGame:
                wonGameActive = true;
                break;
            case State.AfterMiniGame:
                afterMinigame = true;
                // Shows the combat view but hides removeAfterMinigame while the attack result
                // plays.
                combatActive = true;
                break;
        }

        platformerGO.SetActive(platformerActive);
        platformerCanvas.SetActive(platformerActive);
        bulletSpawner.SetActive(platformerActive);

        // Any state other than Platformer removes every object tagged "Bullet" left over from
        // platforming.
        if (!platformerActive)
        {
            foreach (GameObject bullet in GameObject.FindGameObjectsWithTag("Bullet"))
            {
                Destroy(bullet);
            }
        }

        // Coots is visible only while platforming and on the won screen.
        Coots.SetActive(platformerActive || wonGameActive);
        combatGO.SetActive(combatActive);
        combatCanvas.SetActive(combatActive);
        removeAfterMinigame.SetActive(!afterMinigame);
        miniGameGO.SetActive(miniGameActive);
        miniGameCanvas.SetActive(miniGameActive);
        // MiniGameManager.instance must already exist whenever any state is set.
        MiniGameManager.instance.SetActive(miniGameActive);
        introGO.SetActive(introActive);
        introCanvas.SetActive(introActive);
        wonGameRemoveGO.SetActive(!wonGameActive);
        wonGameShowGO.SetActive(wonGameActive);

    }

    public void GetEnergy()
    {
        CootsStaticStats.AddEnergy();
        player.UpdateEnergyBar();
    }

    public static void PlayerAttack(int attackType)
    {
        // Returns without doing anything when energy is too low. attackType indexes energyCosts,
        // so only 0–2 are valid.
        if (instance.energyCosts[attackType] > CootsStaticStats.GetEnergy())
            return;

        CootsStaticStats.RemoveEnergy(instance.energyCosts[attackType]);
        instance.player.UpdateEnergyBar();
        instance.attackType = attackType;
        instance.SetState(State.Minigame);
        // The minigame speed is chosen by the attack index.
        MiniGameManager.instance.SetSpeed(attackType);
    }

    public static void EnemyAttack()
    {
        instance.player.TakeDamage();
    }

    public void FightPhase()
    {
        SetState(State.Combat);
        // Integer Random.Range excludes its upper bound, so any spawn point can be chosen.
        // spawnPoints must not be empty.
        Coots.transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
    }

    public IEnumerator WinGame()
    {
        yield return new WaitForSeconds(1.5f);

        // On normal difficulty only, heals 9 before the next scene loads.
        if(!GlobalData.hardMode)
            CootsStaticStats.Heal(9);

        if (room == "Lily")
        {
            GlobalData.lilyWon = true;
            SceneLoader.LoadScene(SceneLoader.Scenes.Lily);
        }
        else if(room == "Ludwig")
        {
            GlobalData.ludwigWon = true;
            SceneLoader.LoadScene(SceneLoader.Scenes.Ludwig);
        }
        else if(room == "Poki")
        {
            // Poki sets no won flag and goes straight to the Victory scene.
            SceneLoader.LoadScene(SceneLoader.Scenes.Victory);
        }
    }

    public IEnumerator JumpPhase(AttackType type, bool goToJump)
    {
        attackAnimator.enabled = true;
        attackAnimator.Play(type.ToString());

        if (type == AttackType.Claw)
        {
            AudioManager.PlaySound(AudioManager.SoundType.claw);
        }
        else if(type == AttackType.Bite)
        {
            AudioManager.PlaySound(AudioManager.SoundType.bite);
        }
        

        // The enemy shakes 0.3 s after the attack animation starts. After 0.7 s more, it runs off
        // if the fight continues, and platforming resumes 2 s later.
        yield return new WaitForSeconds(0.3f);
        RunAnimator.enabled = true;
        RunAnimator.Play("Shake");
        AudioManager.PlaySound(AudioManager.SoundType.enemyHit);

        yield return new WaitForSeconds(0.7f);

        if (goToJump)
        {
            RunAnimator.Play("RunOff");
            SpriteAnimator.enabled = true;
            yield return new WaitForSeconds(2);
            SetState(State.Platformer);

        }

        // All three animators are turned off at the end, including when the enemy died and no
        // run-off played.
        attackAnimator.enabled = false;
        RunAnimator.enabled = false;
        SpriteAnimator.enabled = false;
    }

    public void ActiveIntro()
    {
        // Guard so the intro coroutine starts only once, even if ActiveIntro is called again.
        if (introActive)
            return;

        introActive = true;
        StartCoroutine(FirstTimeEnter());
    }
}
