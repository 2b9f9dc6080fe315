/*
 * Telegraphs an attack, then after a 2 s delay fires a burst of Bullet copies along the line
 * between the first two SpawnPos points and destroys itself. Claw fires five shots from the first
 * point toward the second. Base fires three from a randomly chosen end toward the other. Both need
 * at least two SpawnPos entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarningStripe : MonoBehaviour
{
    [SerializeField]
    Bullet bullet;

    [SerializeField]
    Transform[] SpawnPos;

    public void Claw()
    {
        StartCoroutine(ClawEnum());
    }

    public void Base()
    {
        StartCoroutine(Kill());
    }

    IEnumerator ClawEnum()
    {
        yield return new WaitForSeconds(2.0f);

        var spawnPos = SpawnPos[0].position;
        Vector3 direction = SpawnPos[1].position - spawnPos;
        // Rotating the path -90° about z gives the bullet's up axis, e.g. a path along +x makes up
        // point to -y.
        Vector3 perpendicular = Quaternion.Euler(0, 0, -90) * direction;
        Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, perpendicular);

        for (int i = 0; i < 5; i++)
        {
            var bullet = Instantiate(this.bullet, spawnPos, targetRotation);
            bullet.ApplyDirection((SpawnPos[1].position - SpawnPos[0].position), 8);
            yield return new WaitForSeconds(0.1f);
        }

        // Each shot waits 0.1 s, so the object is removed about 2.5 s after Claw starts.
        Destroy(this.gameObject);
    }
    IEnumerator Kill()
    {
        yield return new WaitForSeconds(2.0f);

        // Integer Random.Range excludes 2, giving even odds; side -1 fires from the first point, 1
        // from the second.
        var side = (Random.Range(0, 2) == 0) ? 1 : -1;
        var spawnPos = (side == -1) ? SpawnPos[0].position : SpawnPos[1].position;
        Vector3 endPos = (side == 1) ? SpawnPos[0].position : SpawnPos[1].position;
        Vector3 backward = spawnPos - endPos;
        // Rotating the reversed path +90° gives the same up axis Claw uses for that travel
        // direction.
        Vector3 perpendicular = Quaternion.Euler(0, 0, 90) * backward;
        Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, perpendicular);

        for (int i = 0; i < 3; i++)
        {
            var bullet = Instantiate(this.bullet, spawnPos, targetRotation);
            bullet.ApplyDirection((side == -1) ? (SpawnPos[1].position - SpawnPos[0].position) : (SpawnPos[0].position - SpawnPos[1].position), 8);
            yield return new WaitForSeconds(0.1f);
        }

        // Removed about 2.3 s after Base starts.
        Destroy(this.gameObject);
    }
}
