using System.Linq;
using EngineHost;
using UnityEngine;
using Xunit;

public class PatternTests : World
{
    static Bullet[] Bullets() => GameObject.FindGameObjectsWithTag("Bullet").Select(b => b.GetComponent<Bullet>()).ToArray();

    [Fact]
    public void LilyPatternsChainUntilThePhaseEnds()
    {
        var room = Platformer("Lily");
        Example.Room.Ground(0, 99, 10, 2);
        room.cat.transform.position = new Vector3(0, 100.5f);
        var sw = System.Diagnostics.Stopwatch.StartNew();
        Engine.Run(60);
        Assert.Fail($"{sw.ElapsedMilliseconds} ms, {Bullets().Length}");
    }
}
