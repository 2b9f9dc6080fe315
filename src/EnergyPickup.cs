/*
 * On player contact, plays the pickup sound, adds energy through CombatManager and destroys the
 * pickup.
 */
using UnityEngine;

public class EnergyPickup : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            AudioManager.PlaySound(AudioManager.SoundType.energyPickUp);
            CombatManager.instance.GetEnergy();
            Destroy(gameObject);
        }
    }
}
