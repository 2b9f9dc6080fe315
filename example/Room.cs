// The host's part, shared by the example and the tests: it builds a room's objects the way its scene
// would, from the game's real classes, with blank placeholder sprites and clips, and sets their
// serialized fields. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public sealed class Room
    {
        /// <summary>
        /// Unity layer indices. Masks below use 1 &lt;&lt; GroundLayer = 8, which selects the
        /// ground layer only, so the cat's own layer 6 is never counted as ground.
        /// </summary>
        public const int GroundLayer = 3, PlayerLayer = 6;

        public Camera camera;
        /// <summary>The effect sources, in AudioManager.SoundType order.</summary>
        public AudioSource[] sounds;
        public AudioSource music;
        public PlayerMovement cat;
        public CombatManager combat;
        public PlayerData player;
        public EnemyData enemy;
        public RectTransform enemyHearts, hearts, energy;
        public BulletSpawner spawner;
        public PlayerHitbox hitbox;
        public Image[] targets;
        public GameObject enemyRunner, platformerView, combatView, miniGameView, introView, wonView, coverBiteNap;
        public Animator attackAnimator, runAnimator, introRunAnimator, introSpriteAnimator;

        /// <summary>The view that the combat manager shows.</summary>
        public string View => new[] { (wonView, "won"), (introView, "intro"), (miniGameView, "minigame"), (platformerView, "platformer"), (combatView, "combat") }
            .FirstOrDefault(v => v.Item1.activeSelf).Item2 ?? "none";

        /// <summary>
        /// The parent is set before the position, so x and y are relative to the parent. The parent
        /// setter keeps the world position, and the new object is still at the origin at that
        /// point.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component => Make(name, parent, x, y, typeof(T)).GetComponent<T>();

        public static BoxCollider2D Box(string name, float x, float y, float width, float height, bool trigger = false, params Type[] components)
        {
            // BoxCollider2D is put first so that GetComponent returns this collider, even when an
            // extra component is also a BoxCollider2D.
            var box = Make(name, null, x, y, components.Prepend(typeof(BoxCollider2D)).ToArray()).GetComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            return box;
        }

        public static BoxCollider2D Ground(float x, float y, float width, float height, params Type[] components)
        {
            BoxCollider2D ground = Box("Ground", x, y, width, height, false, components);
            ground.gameObject.layer = GroundLayer;
            return ground;
        }

        /// <summary>
        /// Each name is an AudioManager field that gets its own source. Keep the list in SoundType
        /// order, because the tests index the returned array by (int)type.
        /// </summary>
        public static AudioSource[] Audio()
        {
            var manager = Add<AudioManager>("Audio");
            return new[] { "temmidavinkybark", "energyPickUp", "textSound", "bite", "hit", "hitmjao", "jump", "claw", "enemyhit", "interact" }
                .Select(field => { var source = manager.gameObject.AddComponent<AudioSource>(); manager.Set(field, source); return source; }).ToArray();
        }

        /// <summary>
        /// Music has a single source, and each clip is set under its own field name. The tests read
        /// the playing clip's name, such as "hype" or "hypeintro".
        /// </summary>
        public static AudioSource Songs(bool playJazz)
        {
            var songs = Add<SongAudioManager>("Songs");
            var source = songs.gameObject.AddComponent<AudioSource>();
            songs.Set("source", source).Set("playJazz", playJazz);
            foreach (string clip in new[] { "hype", "hypeintro", "jazz1", "jazz2", "jazz3" })
                songs.Set(clip, new AudioClip(clip));
            return source;
        }

        /// <summary>The cat: a 1 x 1 box whose feet are at y - 0.5, with a three-part tail.</summary>
        public static PlayerMovement Cat(float x, float y)
        {
            // The "Player" tag and the player layer are set here, before any component wakes.
            // Awake only runs at the next frame.
            GameObject cat = Make("Cat", null, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerMovement), typeof(Interact), typeof(Animator), typeof(SpriteRenderer));
            cat.tag = "Player";
            cat.layer = PlayerLayer;
            cat.GetComponent<Rigidbody2D>().gravityScale = 2;
            var tail = Add<TailAnchor>("Tail", cat.transform, -0.5f, 0);
            for (int i = 1; i <= 3; i++)
                Make("Tail part", tail.transform, -0.4f * i, 0);
            GameObject bar = Make("Jump bar", cat.transform, 0, 1);
            bar.SetActive(false);
            // The ground check sits at the cat's feet (y - 0.5). Both masks select the ground
            // layer alone.
            return cat.GetComponent<PlayerMovement>().Set("moveSpeed", 8).Set("jumpForce", 10).Set("rigidBody", cat.GetComponent<Rigidbody2D>())
                .Set("groundCheck", Make("Ground check", cat.transform, 0, -0.5f).transform).Set("groundLayer", (LayerMask)(1 << GroundLayer))
                .Set("layerMask", (LayerMask)(1 << GroundLayer)).Set("animator", cat.GetComponent<Animator>()).Set("jumpBar", bar)
                .Set("jumpMask", Make("Jump mask", bar.transform).transform).Set("shadow", Make("Shadow").transform)
                .Set("dust", Add<ParticleSystem>("Dust", cat.transform)).Set("tailAnchor", tail)
                .Set("idleOffset", new Vector3(-0.4f, 0.1f, 10)).Set("runOffset", new Vector3(-0.5f, 0, 15)).Set("jumpOffset", new Vector3(-0.3f, -0.4f, 12))
                .Set("fallOffset", new Vector3(-0.3f, 0.4f, 12)).Set("chargingOffset", new Vector3(-0.2f, -0.1f, 20));
        }

        /// <summary>
        /// Slots are spaced one unit apart in child order. The tests read slot i as GetChild(i), so
        /// heart 8 is the last of nine.
        /// </summary>
        static RectTransform Bar(string name, Transform parent, int count, Sprite sprite = null)
        {
            var bar = (RectTransform)Make(name, parent, 0, 0, typeof(RectTransform)).transform;
            for (int i = 0; i < count; i++)
                Make(name, bar, i, 0, typeof(RectTransform), typeof(Image)).GetComponent<Image>().sprite = sprite;
            return bar;
        }

        public static Bullet BulletPrefab()
        {
            // The prefab is an asset and never active in the hierarchy. Only its instances act.
            GameObject go = Engine.Prefab("Bullet", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Bullet));
            // The combat manager's cleanup finds bullets by this tag, and so do the tests.
            go.tag = "Bullet";
            go.GetComponent<Rigidbody2D>().isKinematic = true;
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            return go.GetComponent<Bullet>().Set("rb", go.GetComponent<Rigidbody2D>()).Set("movSpeed", 5).Set("rotSpeed", 90);
        }

        /// <summary>A boss room ("Lily", "Ludwig" or "Poki") as its scene holds it, the cat on the ground.</summary>
        public static Room Build(string name)
        {
            var r = new Room();
            // Orthographic size is half the view height, so a camera at y = 3 with size 10 sees y
            // from -7 to 13.
            r.camera = Add<Camera>("Camera", null, 0, 3);
            r.camera.orthographicSize = 10;
            r.sounds = Audio();
            r.music = Songs(false);
            // The ground spans x from -30 to 30 and y from -2 to 0. The cat's feet, at 0.5 - 0.5,
            // rest on its top.
            Ground(0, -1, 60, 2);
            r.cat = Cat(-5, 0.5f);

            GameObject hud = Make("HUD");
            r.platformerView = Make("Platformer view");
            r.combatView = Make("Combat view");
            r.introView = Make("Intro view");
            r.wonView = Make("Won view");
            r.coverBiteNap = Make("Bite and nap cover", hud.transform);
            // These six fill the manager's remaining view and canvas fields, listed in the chain
            // at the end of this method. The tests never look at them.
            var spares = Enumerable.Range(0, 6).Select(i => Make("View part")).ToArray();
            // Only the combat view is left active, so View reads "combat" until the manager
            // changes it.
            r.platformerView.SetActive(false);
            r.introView.SetActive(false);
            r.wonView.SetActive(false);

            // The minigame lies far from the room so that its triggers touch nothing else.
            var miniGame = Add<MiniGameManager>("Minigame", null, 100, 100);
            r.miniGameView = Make("Minigame view", miniGame.transform);
            r.hitbox = Make("Hitbox", r.miniGameView.transform, 0, 0, typeof(BoxCollider2D), typeof(PlayerHitbox)).GetComponent<PlayerHitbox>();
            r.hitbox.GetComponent<BoxCollider2D>().isTrigger = true;
            // The minigame view is at (100, 100). The targets are at world y 103, 106, 109, 112
            // and 115, which is 3 to 15 above the hitbox.
            var column = (RectTransform)Make("Targets", r.miniGameView.transform, 0, 3, typeof(RectTransform)).transform;
            r.targets = Enumerable.Range(0, 5).Select(i => Make("Target", column, 0, 3 * i, typeof(RectTransform), typeof(Image), typeof(BoxCollider2D)).GetComponent<Image>()).ToArray();
            foreach (Image target in r.targets)
                target.GetComponent<BoxCollider2D>().isTrigger = true;
            miniGame.Set("target", column).Set("baseScrollSpeed", 4);
            r.miniGameView.SetActive(false);

            // The tests identify hearts by these sprite names.
            Sprite empty = new Sprite("empty heart"), half = new Sprite("half heart"), full = new Sprite("heart");
            r.hearts = Bar("Hearts", hud.transform, 9);
            r.energy = Bar("Energy", hud.transform, 10);
            r.player = Add<PlayerData>("Player data").Set("heartContainer1", r.hearts).Set("heartContainer2", Bar("Hearts", hud.transform, 9))
                .Set("energyContainer1", r.energy).Set("energyContainer2", Bar("Energy", hud.transform, 10)).Set("coots", r.cat.transform)
                .Set("sprite", new[] { empty, full }).Set("biteNapColors", new[] { r.coverBiteNap })
                .Set("biteNaptext", new[] { Add<TextMeshProUGUI>("Bite cost", r.coverBiteNap.transform), Add<TextMeshProUGUI>("Nap cost", r.coverBiteNap.transform) });

            // In the tests, maxHealth 10 shows as five hearts worth two health each. Health 9
            // shows four full hearts and one half.
            Image heart = Engine.Prefab("Enemy heart", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            heart.sprite = full;
            r.enemyHearts = (RectTransform)Make("Enemy hearts", hud.transform, 0, 0, typeof(RectTransform)).transform;
            r.enemy = Add<EnemyData>("Enemy", r.combatView.transform).Set("maxHealth", 10).Set("heartContainer", r.enemyHearts)
                .Set("heartSprite", heart).Set("sprites", new List<Sprite> { empty, half });

            // The running enemy lies above and right of the view, out of every pattern's reach.
            r.enemyRunner = Box("Running enemy", 40, 40, 2, 2, true, typeof(EnemyCollision)).gameObject;
            // The parent setter keeps the world position, so the runner stays at (40, 40).
            r.enemyRunner.transform.parent = r.platformerView.transform;
            Make("Enemy arrow", r.platformerView.transform, 0, 0, typeof(SpriteRenderer), typeof(EnemyPositionArrow)).GetComponent<EnemyPositionArrow>()
                .Set("cam", r.camera).Set("enemyPosition", r.enemyRunner.transform).Set("xOffset", 50).Set("yOffset", 50);

            Bullet bullet = BulletPrefab();
            GameObject stripe = Engine.Prefab("Warning stripe", typeof(WarningStripe));
            // The tag that the combat manager's cleanup removes, so waiting stripes go with the bullets when the phase ends.
            stripe.tag = "Bullet";
            // The stripe's two ends lie 3 units to either side of it.
            stripe.GetComponent<WarningStripe>().Set("bullet", bullet).Set("SpawnPos", new[] { Make("End", stripe.transform, -3, 0).transform, Make("End", stripe.transform, 3, 0).transform });
            GameObject spawner = Make("Bullet spawner", null, 0, 0, typeof(BulletSpawner));
            // The spawner starts inactive. The tests expect it inactive again once combat resumes.
            spawner.SetActive(false);
            // The same bullet prefab serves all three bullet kinds.
            r.spawner = spawner.GetComponent<BulletSpawner>().Set("room", name).Set("prefab", bullet).Set("prefab2", bullet).Set("prefab3", bullet)
                .Set("alarm", stripe.GetComponent<WarningStripe>()).Set("coots", r.cat.transform).Set("cam", r.camera.transform).Set("playerMovement", r.cat)
                .Set("spawnPos", Enumerable.Range(0, 20).Select(i => new Vector2(i < 10 ? -15 : 15, 0.5f + i % 10 * 0.8f)).ToArray())
                .Set("floorSpawnPos", Enumerable.Range(0, 8).Select(i => new Vector2(-14 + 4 * i, 0)).ToArray()).Set("roofSpawnPos", new Vector2(0, 12));

            Animator Animator(string part) => Add<Animator>(part, r.combatView.transform);
            r.attackAnimator = Animator("Attack");
            r.runAnimator = Animator("Enemy run");
            r.introRunAnimator = Animator("Intro run");
            r.introSpriteAnimator = Animator("Intro sprite");
            r.combat = Add<CombatManager>("Combat manager").Set("room", name).Set("player", r.player).Set("enemy", r.enemy).Set("Coots", r.cat.gameObject)
                .Set("bulletSpawner", spawner).Set("spawnPoints", new[] { Make("Spawn point", null, -8, 0.5f).transform, Make("Spawn point", null, 8, 0.5f).transform })
                .Set("attackAnimator", r.attackAnimator).Set("RunAnimator", r.runAnimator).Set("SpriteAnimator", Animator("Enemy sprite"))
                .Set("introRunAnimation", r.introRunAnimator).Set("introSpriteAnimator", r.introSpriteAnimator)
                .Set("platformerGO", r.platformerView).Set("combatGO", r.combatView).Set("miniGameGO", r.miniGameView).Set("introGO", r.introView)
                .Set("wonGameRemoveGO", spares[0]).Set("wonGameShowGO", r.wonView).Set("removeAfterMinigame", spares[1]).Set("platformerCanvas", spares[2])
                .Set("combatCanvas", spares[3]).Set("miniGameCanvas", spares[4]).Set("introCanvas", spares[5]);
            return r;
        }
    }
}
