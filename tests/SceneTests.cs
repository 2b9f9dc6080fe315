/*
 * Checks moving between scenes and the doors and rooms gated by boss wins in GlobalData.
 * Engine.SceneBuilder fills each newly loaded scene with a fresh cat, captured in next. The tests
 * can then see where the carried start position puts it on the first frame after the load. The
 * StartPos prefab is handed to the door or sign. Its static instance is expected to exist across
 * the load and be gone once used.
 */
using EngineHost;
using Example;
using UnityEngine;
using Xunit;

public class SceneTests : World
{
    static StartPos StartPosPrefab() => Engine.Prefab("Start position", typeof(StartPos)).GetComponent<StartPos>();

    [Fact]
    public void DoorCarriesItsStartPositionIntoTheNextScene()
    {
        PlayerMovement next = null;
        Engine.SceneBuilder = scene => next = Room.Cat(0, 0.5f);
        Room.Audio();
        Room.Ground(0, -1, 60, 2);
        PlayerMovement cat = Room.Cat(0, 0.5f);
        Room.Box("Door", 3, 0.5f, 1, 2, true, typeof(CollisionDoor)).GetComponent<CollisionDoor>()
            .Set("scene", SceneLoader.Scenes.LilyDark).Set("startPos", new Vector2(12, 3)).Set("startPosPrefab", StartPosPrefab());
        Engine.Press(KeyCode.D);
        // Walking right into the trigger at x 3 loads LilyDark within a second; by then the old
        // cat has been destroyed.
        Until(() => Engine.ActiveScene == "LilyDark", 1);
        Engine.Release(KeyCode.D);
        Assert.False(cat);
        Assert.True(StartPos.instance);

        Engine.Frame();
        Assert.Equal(12, next.transform.position.x, 3);
        Assert.Equal(3, next.transform.position.y, 1);
        Assert.False(StartPos.instance);
    }

    [Fact]
    public void InteractionChangesTheSceneKeepingThePlayersPosition()
    {
        PlayerMovement next = null;
        Engine.SceneBuilder = scene => next = Room.Cat(0, 0.5f);
        Room.Audio();
        Room.Ground(0, -1, 60, 2);
        Room.Cat(7, 0.5f);
        // keepPosition should start the new cat at the old one's x of 7 rather than the builder's
        // 0.
        var change = Room.Add<ChangeSceneInteract>("Sign").Set("keepPosition", true).Set("startPosPrefab", StartPosPrefab());
        Engine.Frame();
        // The scene is passed by its enum value as an int; the load shows a frame later and the
        // moved cat the frame after that.
        change.ChangeScene((int)SceneLoader.Scenes.MainArea);
        Engine.Frame();
        Assert.Equal("MainArea", Engine.ActiveScene);
        Engine.Frame();
        Assert.Equal(7, next.transform.position.x, 3);
    }

    /// <summary>
    /// Ludwig's door opens with Lily's win, and Poki's with Ludwig's. When open, the collider is
    /// enabled with the first sprite; when shut, it is disabled with the second.
    /// </summary>
    [Theory]
    [InlineData("Ludwig", true, false, true)]
    [InlineData("Ludwig", false, true, false)]
    [InlineData("Poki", true, false, false)]
    [InlineData("Poki", true, true, true)]
    public void BossDoorOpensOnlyAfterThePreviousWin(string room, bool lily, bool ludwig, bool open)
    {
        GlobalData.lilyWon = lily;
        GlobalData.ludwigWon = ludwig;
        Sprite opened = new Sprite("open"), locked = new Sprite("locked");
        BoxCollider2D col = Room.Box("Door", 0, 0, 1, 2, false, typeof(SpriteRenderer), typeof(Door));
        var sr = col.GetComponent<SpriteRenderer>();
        col.GetComponent<Door>().Set("room", room).Set("col", col).Set("sr", sr).Set("sprites", new[] { opened, locked });
        Engine.Frame();
        Assert.Equal(open, col.enabled);
        Assert.Same(open ? opened : locked, sr.sprite);
    }

    [Fact]
    public void PokiPreFightLoadsThePokimaneScene()
    {
        Room.Add<PokiPreFight>("Poki").StartFight();
        Engine.Frame();
        Assert.Equal("Pokimane", Engine.ActiveScene);
    }

    [Fact]
    public void LilysDarkRoomDimsWithTheCatsDistance()
    {
        // The shadow and the cat both start at x 10, leaving the sprites white. With the cat at x
        // 37.5, 27.5 away, they turn half grey. No scene loads while Lily is unbeaten.
        var sprites = new[] { Room.Add<SpriteRenderer>("Coots"), Room.Add<SpriteRenderer>("Coots") };
        Transform cat = Room.Make("Cat", null, 10).transform;
        Room.Add<LilyDarkShadow>("Shadow", null, 10).Set("coots", sprites).Set("cootsPos", cat);
        Engine.Frame();
        Assert.All(sprites, s => Assert.Equal(new Color(1, 1, 1), s.color));
        cat.position = new Vector3(37.5f, 0);
        Engine.Frame();
        Assert.All(sprites, s => Assert.Equal(new Color(0.5f, 0.5f, 0.5f), s.color));
        Assert.Null(Engine.ActiveScene);
    }

    [Fact]
    public void LilysDarkRoomLeadsToLilyOnceSheIsBeaten()
    {
        // With Lily beaten, the dark room's first frame loads the Lily scene.
        GlobalData.lilyWon = true;
        Room.Add<LilyDarkShadow>("Shadow").Set("coots", new SpriteRenderer[0]).Set("cootsPos", Room.Make("Cat").transform);
        Engine.Frame();
        Assert.Equal("Lily", Engine.ActiveScene);
    }
}
