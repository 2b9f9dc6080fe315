/*
 * Checks each boss's bullet patterns in the platformer phase with the cat raised out of reach,
 * then tests the bullet, warning stripe and off-screen arrow alone. Live bullets are found by the
 * Bullet tag, and pattern modes are read from private bool fields by name, so Count tells how many
 * are in a mode. Timings are measured against Engine.Time from the phase's start. Each chain is
 * expected to repeat until the cat reaches the enemy runner, which returns the room to combat with
 * no bullets left.
 */
using System.Linq;
using EngineHost;
using Example;
using UnityEngine;
using Xunit;

public class PatternTests : World
{
    /// <summary>
    /// Warning stripes share the Bullet tag, so objects without a Bullet component are dropped by
    /// Unity's bool conversion of a missing component.
    /// </summary>
    static Bullet[] Bullets() => GameObject.FindGameObjectsWithTag("Bullet").Select(b => b.GetComponent<Bullet>()).Where(b => b).ToArray();

    static int Count(string mode) => Bullets().Count(b => Field<bool>(b, mode));

    static Vector2 Velocity(Bullet b) => b.GetComponent<Rigidbody2D>().velocity;

    /// <summary>The platformer phase with the cat standing out of the patterns' reach.</summary>
    static Room Phase(string name) => Platformer(name, aloof: true);

    [Fact]
    public void LilysZigZagWavyAndLandingCircleChainUntilThePhaseEnds()
    {
        Room room = Phase("Lily");
        double start = Engine.Time;
        // Waits until the phase clock reaches t, with a millisecond of slack so a frame landing
        // just short still counts.
        void At(float t) => Until(() => Engine.Time >= start + t - 0.001, 60);
        Bullet[] first = Bullets();
        // Lily opens with ten bullets at x −15 moving right at 5, and by 1.7 seconds some move
        // left at 5, with no wavy ones yet.
        Assert.Equal(10, first.Length);
        Assert.All(first, b => Assert.Equal((-15f, 5f), (b.transform.position.x, Velocity(b).x)));
        At(1.7f);
        Assert.Contains(Bullets(), b => Velocity(b).x == -5);
        Assert.Equal(0, Count("hasSineMovement"));
        At(6.5f);
        Bullet wavy = Bullets().First(b => Field<bool>(b, "hasSineMovement"));
        // A wavy bullet's height is its base plus 3 times the sine of twice its age.
        Assert.Equal(Field<float>(wavy, "baseY") + Mathf.Sin(Field<float>(wavy, "timeAlive") * 2) * 3, wavy.transform.position.y, 3);

        // A jump near 10.1 seconds. By 11.5 seconds a ring of 22 parented bullets stands 11 units
        // from the cat. A second later it has moved yet kept that radius.
        At(10.1f);
        Engine.Press(KeyCode.Space);
        Engine.Frame();
        Engine.Release(KeyCode.Space);
        At(11.5f);
        Vector2 cat = room.cat.transform.position;
        Bullet[] ring = Bullets().Where(b => b.transform.parent != null).ToArray();
        Assert.Equal(22, ring.Length);
        Assert.All(ring, b => Assert.Equal(11, Vector2.Distance(b.transform.position, cat), 2));
        Vector2 before = ring[0].transform.position;
        At(12.5f);
        Assert.NotEqual(before.y, ring[0].transform.position.y, 1);
        Assert.Equal(11, Vector2.Distance(ring[0].transform.position, cat), 2);

        // About 22 seconds in, ten bullets under 0.3 seconds old and moving right at 5 start the
        // chain again; the first wave lives until between 49.9 and 50.1 seconds.
        At(22.05f);
        Assert.Equal(10, Bullets().Count(b => Field<float>(b, "timeAlive") < 0.3f && Velocity(b).x == 5));
        At(49.9f);
        Assert.All(first, b => Assert.True(b));
        At(50.1f);
        Assert.All(first, b => Assert.False(b));

        room.cat.transform.position = room.enemyRunner.transform.position;
        Engine.Run(10);
        Assert.Equal("combat", room.View);
        Assert.Empty(Bullets());
    }

    [Fact]
    public void LudwigsWallFloorAndTripleWavyChain()
    {
        Phase("Ludwig");
        // Ludwig starts with one wall bouncer, every bullet at height 12 moving down. Then four
        // gravity bullets come up from below y −11 at speed 5, then three wavy ones, and a new
        // wall bouncer shows the chain loops.
        Assert.Equal(1, Count("wallBounce"));
        Assert.All(Bullets(), b => Assert.Equal((12f, true), (b.transform.position.y, Velocity(b).y < 0)));
        Until(() => Count("hasGravity") > 0, 8);
        Assert.Equal(4, Count("hasGravity"));
        Assert.All(Bullets().Where(b => Field<bool>(b, "hasGravity")), b => Assert.Equal((true, 5f), (b.transform.position.y < -11, Velocity(b).y)));
        Until(() => Count("hasSineMovement") > 0, 8);
        Assert.Equal(3, Count("hasSineMovement"));
        int wall = Count("wallBounce");
        Until(() => Count("wallBounce") > wall, 30);
    }

    [Fact]
    public void PokisClawsSpearsAndSafeAreaChain()
    {
        Room room = Phase("Poki");
        // With its collider off and its body kinematic, the cat neither falls nor touches the
        // patterns while the claws aim at it.
        room.cat.GetComponent<BoxCollider2D>().enabled = false;
        room.cat.GetComponent<Rigidbody2D>().isKinematic = true;
        GameObject[] Warnings() => GameObject.FindGameObjectsWithTag("Bullet").Where(o => o.GetComponent<WarningStripe>()).ToArray();
        int Near(float min, float max) => Warnings().Count(w => Vector2.Distance(w.transform.position, room.cat.transform.position) is float d && d >= min && d < max);
        // Two claws of three stripes each, all 2 to 12 units from the cat, and no bullets yet.
        Assert.Equal((6, 6, 0), (Warnings().Length, Near(2, 12), Bullets().Length));
        // Each claw's three stripes stand a unit apart, across the line to the cat.
        Vector3[] p = Warnings().Select(w => w.transform.position).ToArray();
        // Indices 0 and 3 start each claw, so the tagged objects must come back grouped by claw.
        foreach (int i in new[] { 0, 3 })
        {
            Assert.Equal(1, (p[i] - p[i + 1]).magnitude, 3);
            Assert.Equal(Vector2.Distance(p[i], room.cat.transform.position), Vector2.Distance(p[i + 2], room.cat.transform.position), 3);
        }
        // Within 2.1 seconds each stripe fires one bullet at speed 40 from its first child's
        // position.
        Until(() => Bullets().Length > 0, 2.1f);
        Assert.Equal(6, Bullets().Length);
        Assert.All(Bullets(), b => Assert.Equal(40, Velocity(b).magnitude, 2));
        Assert.All(Bullets(), b => Assert.Contains(Warnings(), w => Vector2.Distance(w.transform.GetChild(0).position, b.transform.position) < 0.01f));
        // Once the stripes clear, 30 bullets are live. Then one warning lands on the cat itself,
        // later at least 17 show at once, and finally six claw stripes appear 2 to 12 units away.
        Until(() => Warnings().Length == 0, 1);
        Assert.Equal(30, Bullets().Length);
        Until(() => Warnings().Length > 0, 1);
        Assert.Equal(1, Near(0, 0.01f));
        Until(() => Warnings().Length >= 17, 10);
        Until(() => Near(2, 12) == 6, 15);

        room.cat.GetComponent<BoxCollider2D>().enabled = true;
        room.cat.transform.position = room.enemyRunner.transform.position;
        Engine.Run(3);
        Assert.Equal(("combat", 0, 0), (room.View, Warnings().Length, Bullets().Length));
    }

    [Fact]
    public void GravityBulletsTurnOnceAtTheirHeightAndWallBulletsBounceOncePerVisit()
    {
        Bullet prefab = Room.BulletPrefab();
        // Given (0, 3) and 2, the first bullet ends up a second later falling at 5 with no
        // sideways speed. The second starts at x 28 moving right and comes back left at 5 past x
        // 25.
        Bullet up = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity), wall = Object.Instantiate(prefab, new Vector3(28, 0), Quaternion.identity);
        up.ApplyGravityDirection(new Vector2(0, 3), 2);
        wall.ApplyDirectionWallBounce(new Vector2(1, 0));
        Engine.Run(1);
        Assert.Equal((0f, -5f), (Velocity(up).x, Velocity(up).y));
        Assert.Equal(-5, Velocity(wall).x);
        Assert.True(wall.transform.position.x < 25);
    }

    [Fact]
    public void ArrowPointsAtTheEnemyFromTheEdgeOnlyWhileItIsOffScreen()
    {
        var cam = Room.Add<Camera>("Camera");
        cam.orthographicSize = 10;
        Transform enemy = Room.Make("Enemy", null, 40, 0).transform;
        var arrow = Room.Add<SpriteRenderer>("Arrow");
        // The camera has size 10. An enemy at x 40 puts the arrow near x 16.78 on the centre line
        // at z 90. An enemy at (3, 4) hides the arrow, and one straight below puts it at y −9 with
        // z 0.
        arrow.gameObject.AddComponent<EnemyPositionArrow>().Set("cam", cam).Set("enemyPosition", enemy).Set("xOffset", 54).Set("yOffset", 54);
        Engine.Frame();
        Assert.Equal((16.78f, 0f, true), (arrow.transform.position.x, arrow.transform.position.y, arrow.enabled), new Near());
        Assert.Equal(90, arrow.transform.eulerAngles.z, 2);
        enemy.position = new Vector3(3, 4);
        Engine.Frame();
        Assert.False(arrow.enabled);
        enemy.position = new Vector3(0, -30);
        Engine.Frame();
        Assert.Equal((0f, -9f, true), (arrow.transform.position.x, arrow.transform.position.y, arrow.enabled), new Near());
        Assert.Equal(0, arrow.transform.eulerAngles.z, 2);
    }

    /// <summary>
    /// Positions match within 0.01 and the flag exactly; the constant hash sends every comparison
    /// through Equals.
    /// </summary>
    sealed class Near : System.Collections.Generic.IEqualityComparer<(float, float, bool)>
    {
        public bool Equals((float, float, bool) a, (float, float, bool) b) => System.Math.Abs(a.Item1 - b.Item1) < 0.01f && System.Math.Abs(a.Item2 - b.Item2) < 0.01f && a.Item3 == b.Item3;
        public int GetHashCode((float, float, bool) a) => 0;
    }
}
