using System;
using EngineHost;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in an empty world, with the game's static state as a fresh start leaves it.</summary>
public abstract class World
{
    protected World()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        GlobalData.lilyWon = GlobalData.ludwigWon = GlobalData.pokiWon = GlobalData.hardMode = false;
        GlobalData.musicVolume = GlobalData.effectsVolume = 1;
        CootsStaticStats.Reset();
    }

    /// <summary>What the host can't see otherwise: a private field of the game's.</summary>
    protected static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

    /// <summary>Lets frames pass until the condition holds, within the time given.</summary>
    protected static void Until(Func<bool> done, float seconds = 10)
    {
        for (double end = Engine.Time + seconds; !done(); Engine.Frame())
            Assert.True(Engine.Time < end, "the game never got there");
    }

    /// <summary>A boss room in its combat view, once any intro of its own has run.</summary>
    protected static Room Combat(string name = "Ludwig")
    {
        Room room = Room.Build(name);
        Engine.Run(name == "Ludwig" ? 0.02f : 8.1f);
        return room;
    }

    /// <summary>The platformer phase, reached as after a round that scored nothing; aloof, the cat stands out of the patterns' reach.</summary>
    protected static Room Platformer(string name = "Ludwig", bool aloof = false)
    {
        Room room = Combat(name);
        if (aloof)
        {
            Room.Ground(0, 99, 10, 2);
            room.cat.transform.position = new UnityEngine.Vector3(0, 100.5f);
        }
        room.combat.AfterMiniGame(0);
        Until(() => room.View == "platformer");
        return room;
    }
}
