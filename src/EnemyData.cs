/*
 * Tracks the enemy's health and draws it as heart images worth two points each. Awake creates
 * maxHealth/2 hearts. TakeDamage subtracts the damage and redraws the hearts. At zero or below it
 * waits one second, then starts CombatManager.WinGame, and returns true so the caller skips the
 * run-off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyData : MonoBehaviour
{
    [SerializeField] private int maxHealth;
    [SerializeField] private RectTransform heartContainer;
    [SerializeField] private Image heartSprite;
    [SerializeField] private List<Sprite> sprites;

    public int health;
    private Image[] heartSprites;

    public int GetHealth()
    {
        return health;
    }

    private void Awake()
    {
        health = maxHealth;

        // Integer division, so an odd maxHealth loses its extra point from the display. For
        // example, 7 gives 3 hearts.
        heartSprites = new Image[health / 2];

        for(int i = 0; i < heartSprites.Length; i++)
        {
            heartSprites[i] = Instantiate(heartSprite, heartContainer);
        }

    }

    public bool TakeDamage(int amount, CombatManager.AttackType attackType)
    {
        health -= amount;
        UpdateHealthbar();

        if(health <= 0)
        {
            StartCoroutine(WinGame());
            return true;
        }

        return false;
    }


    IEnumerator WinGame()
    {
        yield return new WaitForSeconds(1f);
        StartCoroutine(CombatManager.instance.WinGame());
    }

    private void UpdateHealthbar()
    {
        // Odd health shows one half heart. For example, health 5 sets index 2 to sprites[1] and
        // later indices to sprites[0]. Lower hearts are not touched, since health only falls.
        // Negative health takes the else branch because -1 % 2 is -1 in C#, which empties every
        // heart.
        if(health % 2 == 1)
        {
            for (int i = 0; i < heartSprites.Length; i++)
            {
                if(i == (health - 1) / 2)
                {
                    heartSprites[i].sprite = sprites[1];
                }
                else if(i > (health - 1) / 2)
                {
                    heartSprites[i].sprite = sprites[0];
                }
            }
        }
        else
        {
            for (int i = 0; i < heartSprites.Length; i++)
            {
                if (i >= health / 2)
                    heartSprites[i].sprite = sprites[0];
            }
        }
    }
}
