/*
 * Any trigger entering this collider, with no tag check, sends the encounter into combat through
 * FightPhase.
 */
using UnityEngine;

public class EnemyCollision : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        CombatManager.instance.FightPhase();
    }
}
