/*
 * Checks the cat's running, charged jump and landing, plus the level pieces that move it or react
 * to it. Tests drive them with key presses and timed runs on the engine host. Most tests build
 * ground, a cat and the audio sources that the jump sound is counted on. They read private fields
 * by reflection and round positions before comparing. The tail check takes the offset of the
 * tail's first child from the tail, rounded to one decimal. It shows the tail trailing opposite
 * the motion and sagging or lifting through a jump.
 */
using EngineHost;
using Example;
using UnityEngine;
using Xunit;

public class MovementTests : World
{
    [Fact]
    public void CatRunsChargesJumpsLandsAndItsTailTrails()
    {
        AudioSource jump = Room.Audio()[(int)AudioManager.SoundType.jump];
        Room.Ground(0, -1, 60, 2);
        PlayerMovement cat = Room.Cat(0, 0.5f);
        var body = cat.GetComponent<Rigidbody2D>();
        var animator = cat.GetComponent<Animator>();
        // The tail is the cat's first child, and Tail measures the tail's own first child against
        // it.
        Transform tail = cat.transform.GetChild(0), bar = Field<GameObject>(cat, "jumpBar").transform;
        (float, float) Tail() => ((float)System.Math.Round(tail.GetChild(0).position.x - tail.position.x, 1), (float)System.Math.Round(tail.GetChild(0).position.y - tail.position.y, 1));
        Engine.Run(1);
        int landings = 0;
        // Hooked after the first second, so only the landing of the jump below is counted.
        cat.function = () => landings++;
        Assert.Equal((-0.4f, 0.1f), Tail());
        Assert.Equal(1.25f, Field<Transform>(cat, "shadow").localScale.x, 3);

        // Half a second of A moves the cat to about x −4, a run speed near 8 units a second. This
        // matches the animator Speed of −8 and the scale flipped to −1.
        Engine.Press(KeyCode.A);
        Engine.Run(0.5f);
        Assert.Equal((0.5f, 0f), Tail());
        Engine.Release(KeyCode.A);
        Assert.Equal(-4, cat.transform.position.x, 0);
        Assert.Equal((-1f, -8), (cat.transform.localScale.x, animator.GetInteger("Speed 0")));
        Engine.Run(1);
        Assert.Equal((0.4f, 0.1f), Tail());

        // The charge bar appears only after a short hold: it is still hidden at 0.06 seconds and
        // shown by 0.16.
        Engine.Press(KeyCode.Space);
        Engine.Run(0.06f);
        Assert.False(bar.gameObject.activeSelf);
        Engine.Run(0.1f);
        Assert.True(bar.gameObject.activeSelf);
        Assert.True(animator.GetBool("Charging"));
        Engine.Run(0.4f);
        Assert.Equal((0.2f, -0.1f), Tail());
        // After about 0.56 seconds of charge, releasing gives an upward speed of 15, one jump
        // sound and dust, and hides the bar. The short-charge test shows 0.2 seconds giving 12
        // with no dust.
        Engine.Release(KeyCode.Space);
        Engine.Frame();
        Assert.Equal(15, body.velocity.y, 3);
        Assert.Equal(1, jump.plays);
        Assert.True(Field<ParticleSystem>(cat, "dust").isPlaying);
        Assert.False(bar.gameObject.activeSelf);
        Engine.Run(0.3f);
        Assert.False(animator.GetBool("IsGrounded"));
        Assert.Equal((0.3f, -0.4f), Tail());
        Engine.Run(0.7f);
        Assert.Equal((0.3f, 0.4f), Tail());

        // Holding S in the air raises the gravity scale to 4. Until waits for the vertical speed
        // to reach zero, and the landing callback runs only on the frame after that.
        Engine.Press(KeyCode.S);
        Engine.Frame();
        Assert.Equal(4, body.gravityScale);
        Until(() => body.velocity.y == 0, 3);
        Assert.Equal(0, landings);
        Engine.Frame();
        Assert.Equal(1, landings);
        Assert.Equal(0.5f, cat.transform.position.y, 3);
        Assert.True(animator.GetBool("IsGrounded"));
    }

    [Fact]
    public void ShortChargeJumpsLowerWithoutDust()
    {
        Room.Audio();
        Room.Ground(0, -1, 60, 2);
        PlayerMovement cat = Room.Cat(0, 0.5f);
        Engine.Frame();
        Engine.Press(KeyCode.W);
        Engine.Run(0.2f);
        Engine.Release(KeyCode.W);
        Engine.Frame();
        Assert.Equal(12, cat.GetComponent<Rigidbody2D>().velocity.y, 3);
        Assert.False(Field<ParticleSystem>(cat, "dust").isPlaying);
    }

    [Fact]
    public void MovingPlatformEasesBackAndForthCarryingTheCat()
    {
        Room.Audio();
        // A kinematic platform from x 0 to x 10 at speed 0.5 is expected at x 5 after one second,
        // x 10 after two and near x 5 after three. So one leg takes two seconds, easing at its
        // ends, while the cat rides within half a unit at height 1.
        BoxCollider2D platform = Room.Ground(0, 0, 4, 1, typeof(Rigidbody2D), typeof(MovingPlatform));
        var body = platform.GetComponent<Rigidbody2D>();
        body.isKinematic = true;
        platform.GetComponent<MovingPlatform>().Set("startPos", new Vector2(0, 0)).Set("endPos", new Vector2(10, 0)).Set("speed", 0.5f).Set("rb", body);
        PlayerMovement cat = Room.Cat(0, 1);
        Engine.Run(1);
        Assert.Equal(5, platform.transform.position.x, 1);
        Assert.InRange(cat.transform.position.x, 4.5f, 5.5f);
        Engine.Run(1);
        Assert.Equal(10, platform.transform.position.x, 1);
        Engine.Run(1);
        Assert.InRange(platform.transform.position.x, 4.5f, 5.5f);
        Assert.InRange(cat.transform.position.x - platform.transform.position.x, -0.5f, 0.5f);
        Assert.Equal(1, cat.transform.position.y, 3);

        // A body newly stood on is measured from where it stands, so a still one gives no push.
        Room.Ground(20, 0, 4, 1, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().isKinematic = true;
        // Placed on a still kinematic block; the x read after one frame must hold through the next
        // half second.
        cat.transform.position = new Vector3(20, 1);
        Engine.Frame();
        float x = cat.transform.position.x;
        Engine.Run(0.5f);
        Assert.Equal(x, cat.transform.position.x, 3);
    }

    [Fact]
    public void HoldingSDropsTheCatThroughAOneWayPlatform()
    {
        Room.Audio();
        Room.Ground(0, -11, 60, 2);
        // The one-way piece gets its effector and a second collider. Holding S turns the
        // effector's offset to 180, and releasing turns it back to 0, by which time the cat has
        // fallen below y −1.
        BoxCollider2D platform = Room.Ground(0, 0, 6, 1, typeof(PlatformEffector2D), typeof(OneWayPlatform));
        var effector = platform.GetComponent<PlatformEffector2D>();
        platform.GetComponent<OneWayPlatform>().Set("platsform", effector).Set("objectCollider", platform.gameObject.AddComponent<BoxCollider2D>());
        PlayerMovement cat = Room.Cat(0, 1);
        Engine.Run(0.2f);
        Assert.Equal(1, cat.transform.position.y, 3);
        Engine.Press(KeyCode.S);
        Engine.Frame();
        Assert.Equal(180, effector.rotationalOffset);
        Engine.Run(0.5f);
        Engine.Release(KeyCode.S);
        Engine.Frame();
        Assert.Equal(0, effector.rotationalOffset);
        Assert.True(cat.transform.position.y < -1);
    }

    [Fact]
    public void ParallaxLayerMovesByItsFractionsOfTheCamera()
    {
        Transform cam = Room.Make("Camera").transform;
        // The layer starts at (3, 2). The camera moves by (10, 4), and the factors 0.5 and 0.25
        // give 3 + 5 = 8 and 2 + 1 = 3.
        var layer = Room.Add<Parralax>("Layer", null, 3, 2).Set("cam", cam.gameObject).Set("parralaxEffect", 0.5f).Set("yEffect", 0.25f);
        Engine.Frame();
        cam.position = new Vector3(10, 4);
        Engine.Frame();
        Assert.Equal((8f, 3f), (layer.transform.position.x, layer.transform.position.y));
    }
}
