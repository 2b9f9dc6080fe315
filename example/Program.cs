// The example: one round in Lily's room, from the intro to the cat being hit. It does the host's
// part only (builds the room, presses keys, lets frames pass) and prints what the game does.
using System;
using System.IO;
using System.Linq;
using EngineHost;
using Example;
using UnityEngine;

// Debug.Log goes to the player's log, which is not shown here.
Console.SetError(TextWriter.Null);
UnityEngine.Random.InitState(7);
Engine.SceneBuilder = scene => Console.WriteLine($"scene {scene} loads");
Room room = Room.Build("Lily");

void Say(string what) => Console.WriteLine($"{Engine.Time,6:F2} s  {what}");
int Bullets() => GameObject.FindGameObjectsWithTag("Bullet").Length;

// Lets frames pass until the condition holds; a round that stalls fails the run.
void Until(string what, Func<bool> done, float seconds = 30)
{
    for (double end = Engine.Time + seconds; !done(); Engine.Frame())
    {
        if (Engine.Time > end)
            throw new Exception($"gave up waiting for: {what}");
    }
}

Engine.Frame();
Say($"room {room.View}; cat movement enabled: {room.cat.enabled}; cat health {CootsStaticStats.GetHealth()}, energy {CootsStaticStats.GetEnergy()}; enemy health {room.enemy.GetHealth()}");
Until("the barks", () => room.sounds[(int)AudioManager.SoundType.temmidavinkybark].plays == 2);
Say("Lily barks twice");
Until("the intro", () => room.View == "intro");
Say($"intro view, song {room.music.clip.name}; cat movement enabled: {room.cat.enabled}");
Until("combat", () => room.View == "combat");
Say($"combat view, song {room.music.clip.name}");

CombatManager.PlayerAttack((int)CombatManager.AttackType.Claw);
Say($"claw chosen: {room.View} view");
int presses = 0;
Until("the minigame's end", () =>
{
    Engine.Release(KeyCode.Space);
    if (room.targets.Any(t => Math.Abs(t.transform.position.y - room.hitbox.transform.position.y) < 0.3f && t.color == Color.white))
    {
        Engine.Press(KeyCode.Space);
        presses++;
    }
    return room.View != "minigame";
});
Say($"{presses} targets hit with Space; enemy health {room.enemy.GetHealth()}, hearts: {string.Join(", ", room.enemyHearts.GetComponentsInChildren<UnityEngine.UI.Image>().Select(i => i.sprite.name))}");
Until("the platformer phase", () => room.View == "platformer");
Say($"platformer phase after the {room.attackAnimator.state} animation: the enemy's {room.runAnimator.state}; bullet spawner on: {room.spawner.gameObject.activeSelf}");
Until("a hit", () => CootsStaticStats.GetHealth() < 9);
Say($"a bullet hits the cat: health {CootsStaticStats.GetHealth()}, energy {CootsStaticStats.GetEnergy()}, {room.hearts.GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.sprite.name == "heart")} full hearts; hit sound played: {room.sounds[(int)AudioManager.SoundType.hit].isPlaying}; {Bullets()} bullets alive");

Engine.Press(KeyCode.D);
Engine.Run(0.5f);
Engine.Release(KeyCode.D);
Say($"the cat runs right to x = {room.cat.transform.position.x:F2}");
Engine.Press(KeyCode.Space);
Engine.Run(0.6f);
Engine.Release(KeyCode.Space);
Engine.Frame();
float top = 0;
Until("the landing", () => (top = Math.Max(top, room.cat.transform.position.y)) > 0 && room.cat.GetComponent<Rigidbody2D>().velocity.y == 0);
Say($"the cat jumped, up to y = {top:F2}, and landed; jump sound played {room.sounds[(int)AudioManager.SoundType.jump].plays} time(s); health {CootsStaticStats.GetHealth()}; {Bullets()} bullets alive");
