/*
 * Keeps health (starting at 9, capped at 9) and energy (kept between 0 and 10) in static fields,
 * so they survive scene loads until Reset.
 */
using UnityEngine;

public static class CootsStaticStats
{
    private static int health = 9;
    private static int energy = 0;

    public static void Reset()
    {
        health = 9;
        energy = 0;
    }

    public static void TakeDamage(int amount)
    {
        health -= amount;

        if (health > 0)
        {
            return;
        }

        // In hard mode a defeat loads Victory1 and health is left at zero or below.
        if (GlobalData.hardMode)
        {
            SceneLoader.LoadScene(SceneLoader.Scenes.Victory1);

            return;
        }

        // Heal(9 - health) always lands exactly on 9; for example health -1 gets +10. The player
        // then returns to MainArea.
        Heal(9 - health);
        SceneLoader.LoadScene(SceneLoader.Scenes.MainArea);
    }

    public static int GetHealth()
    {
        return health;
    }

    public static int GetEnergy()
    {
        return energy;
    }

    public static void AddEnergy()
    {
        energy += 1;

        if(energy > 10)
        {
            energy = 10;
        }
    }

    public static void RemoveEnergy(int amount)
    {
        energy -= amount;

        if(energy < 0)
        {
            energy = 0;
        }
    }

    public static void Heal(int amount)
    {
        health += amount;

        if(health > 9)
        {
            health = 9;
        }
    }
}
