/*
 * Shows the player's health and energy and handles being hit. Awake collects the heart and energy
 * images from two pairs of containers, saves each Coots sprite's original color, and draws the
 * energy bar. TakeDamage, reached through CombatManager.EnemyAttack, removes one health in
 * CootsStaticStats, plays hit sounds and refreshes the hearts. It also tints the sprites red for
 * 0.2 s and ignores further hits for 0.5 s. The values themselves live in CootsStaticStats; this
 * class only displays them and reacts to hits.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerData : MonoBehaviour
{
    [SerializeField] private RectTransform heartContainer1, heartContainer2, energyContainer1, energyContainer2;
    [SerializeField] private Transform coots;
    [SerializeField] private Sprite[] sprite;
    [SerializeField] private GameObject[] biteNapColors;
    [SerializeField] private TextMeshProUGUI[] biteNaptext;
    
    private SpriteRenderer[] spriteRenderers;
    private Color[] colors;
    private Image[] heartSprites1, heartSprites2, energySprites1, energySprites2;

    /// <summary>
    /// Set by the Invinsible coroutine. While it is true, TakeDamage returns before changing
    /// health.
    /// </summary>
    private bool invinsible;

    private void Awake()
    {
        heartSprites1 = heartContainer1.GetComponentsInChildren<Image>();
        heartSprites2 = heartContainer2.GetComponentsInChildren<Image>();
        energySprites1 = energyContainer1.GetComponentsInChildren<Image>();
        energySprites2 = energyContainer2.GetComponentsInChildren<Image>();
        spriteRenderers = coots.GetComponentsInChildren<SpriteRenderer>();
        colors = new Color[spriteRenderers.Length];

        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            // The originals are saved so TurnRed can restore each renderer's own color.
            colors[i] = spriteRenderers[i].color;
        }
        UpdateEnergyBar();
    }

    public void TakeDamage()
    {
        if (invinsible)
            return;

        CootsStaticStats.TakeDamage(1);

        // Integer Random.Range returns 0 to 4, so about one hit in five also plays hitMjao.
        if (Random.Range(0, 5) == 0)
        {
            AudioManager.PlaySound(AudioManager.SoundType.hitMjao);
        }
        
        AudioManager.PlaySound(AudioManager.SoundType.hit);
        StartCoroutine(Invinsible());
        UpdateHealthbar();
        StartCoroutine(TurnRed());
    }


    public void UpdateHealthbar()
    {
        for (int i = 0; i < heartSprites1.Length; i++)
        {
            // Heart i gets sprite[1] when i is below the current health, otherwise sprite[0]. For
            // example, health 2 with 4 hearts gives two of each.
            if(i >= CootsStaticStats.GetHealth())
            {
                heartSprites1[i].sprite = sprite[0];
            }
            else
            {
                heartSprites1[i].sprite = sprite[1];
            }
        }

        for (int i = 0; i < heartSprites2.Length; i++)
        {
            if (i >= CootsStaticStats.GetHealth())
            {
                heartSprites2[i].sprite = sprite[0];
            }
            else
            {
                heartSprites2[i].sprite = sprite[1];
            }
        }
    }

    public void UpdateEnergyBar()
    {
        // energySprites1's length is also used to index energySprites2, so both containers need at
        // least as many images as the first.
        for(int i = 0; i < energySprites1.Length; i++)
        {
            if (i >= CootsStaticStats.GetEnergy())
            {
                energySprites1[i].color = energySprites2[i].color = Color.gray;
            }
            else
            {
                energySprites1[i].color = energySprites2[i].color = Color.white;
            }
        }

        // Below 3 energy, the first biteNapColors object is shown and every text reads, for
        // example, "2/3 Energy". At 3 or more it is hidden and the texts keep their last value.
        if(CootsStaticStats.GetEnergy() < 3)
        {
            biteNapColors[0].SetActive(true);

            foreach(TextMeshProUGUI text in biteNaptext)
            {
                text.text = CootsStaticStats.GetEnergy().ToString() + "/3 Energy";
            }
        }
        else
        {
            biteNapColors[0].SetActive(false);
        }
    }



    IEnumerator TurnRed()
    {
        foreach(SpriteRenderer renderer in spriteRenderers)
        {
            // The 0.2 s tint is shorter than the 0.5 s invincibility, so tints from separate hits
            // never overlap.
            renderer.color = new Color32(200,113,113,255);
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].color = colors[i];
        }
    }


    IEnumerator Invinsible()
    {
        invinsible = true;
        yield return new WaitForSeconds(0.5f);
        invinsible = false;
    }
}
