/*
 * Runs a boss's bullet patterns as coroutines that chain into one another: once OnEnable calls
 * StartCycle, the pattern set picked by room keeps going for as long as the coroutines run. Each
 * pattern spawns Bullet or WarningStripe prefabs and waits between them. It then starts its
 * successor, either directly or through StartRandomWave with a fixed index. Separately, Awake
 * hooks SpawnOnLand into PlayerMovement so that a player landing can start a rotating ring of
 * bullets around coots. The shared canSpawnCircle flag gates that ring: a 10 s cooldown or the end
 * of a ring sets it, and starting a ring clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletSpawner: MonoBehaviour
{
    /// <summary>
    /// Picks the pattern set in StartCycle and StartRandomWave; only "Lily", "Ludwig" and "Poki"
    /// start anything, and any other value leaves the spawner idle.
    /// </summary>
    [SerializeField] private string room;

    /// <summary>
    /// prefab is used by Lily's patterns, by the ring and by Floor; prefab2 only by WallBounce;
    /// prefab3 only by TripleWavy.
    /// </summary>
    [SerializeField] private Bullet prefab;
    [SerializeField] private Bullet prefab2;
    [SerializeField] private Bullet prefab3;
    /// <summary>
    /// Spears and SafeArea call Base on each copy of this prefab, and Claw calls Claw.
    /// </summary>
    [SerializeField] private WarningStripe alarm;

    /// <summary>
    /// Its position is read when a pattern starts, as the centre of the ring and the origin of
    /// spears and claws.
    /// </summary>
    [SerializeField] private Transform coots;
    /// <summary>
    /// Used as the base point by TripleWavy, SafeArea and the gizmos; Floor spawns 15 units below
    /// its y.
    /// </summary>
    [SerializeField] private Transform cam;
    [SerializeField] private PlayerMovement playerMovement;

    private bool canSpawnCircle;

    private float timer;

    /// <summary>
    /// Offsets added to a base point. Wavy needs at least 7 entries, ZigZag and the gizmos split
    /// the array in half by integer division, and SafeArea draws its safe slot from 9 up to
    /// Length-10.
    /// </summary>
    [SerializeField] private Vector2[] spawnPos;
    /// <summary>
    /// World positions whose x values seed the Floor columns; Floor reads indices 0 to 7, so it
    /// needs at least 8 entries.
    /// </summary>
    [SerializeField] private Vector2[] floorSpawnPos;
    /// <summary>
    /// World point where every WallBounce bullet starts.
    /// </summary>
    [SerializeField] private Vector2 roofSpawnPos;

    private void OnEnable()
    {
        StartCycle();
    }

    private void StartCycle()
    {
        switch(room)
        {
            case "Lily":
                StartCoroutine(ZigZag(transform.position));
                StartCoroutine(CircleCoowldown());
            break;

            case "Ludwig":
                StartCoroutine(WallBounce());
            break;

            case "Poki":
                StartCoroutine(Claw());
            break;
        }
    }

    /// <summary>
    /// Only Lily's StartCycle starts CircleCoowldown, so in other rooms canSpawnCircle stays false
    /// and landings spawn nothing.
    /// </summary>
    private void Awake()
    {
        playerMovement.function = new PlayerMovement.SpawnOnLand(SpawnOnLand);
    }

    private IEnumerator CircleCoowldown()
    {
        yield return new WaitForSeconds(10f);
        canSpawnCircle = true;
    }

    /// <summary>
    /// Clearing the flag right after starting the ring makes later landings do nothing until Circle
    /// sets it back, 10 s after the ring is gone.
    /// </summary>
    public void SpawnOnLand()
    {
        if (canSpawnCircle == false)
        {
            return;
        }

        StartCoroutine(Circle(coots.position));
        canSpawnCircle = false;
    }

    /// <summary>
    /// The finishing pattern supplies the index, so each room runs a fixed loop. Lily:
    /// ZigZag→Wavy→ZigZag. Ludwig: WallBounce→Floor(1)→TripleWavy→Floor(0)→WallBounce. Poki:
    /// Claw→Spears(1)→SafeArea→Spears(0)→Claw.
    /// </summary>
    private void StartRandomWave(int currentWave)
    {
        switch(room)
        {
            case "Lily":
                switch (currentWave)
                {
                    case 0:
                        StartCoroutine(Wavy(transform.position));
                        break;

                    case 1:
                        StartCoroutine(ZigZag(transform.position));
                        break;
                }
            break;

            case "Ludwig":
                switch (currentWave)
                {
                    case 0:
                        StartCoroutine(WallBounce());
                        break;
                    case 1:
                        StartCoroutine(TripleWavy());
                    break;
                }
            break;

            case "Poki":
                switch(currentWave)
                {
                    case 0:
                        StartCoroutine(Claw());
                        break;

                    case 1:
                        StartCoroutine(SafeArea());
                    break;
                }
            break;
        }
    }

    /// <summary>
    /// Each of the 2 waves picks 7 distinct slots and sweeps them 3 times, one sine bullet every
    /// 0.2 s. That is 3×(7×0.2+0.2) = 4.8 s per wave plus 2 s, so about 13.6 s in total, then 2 s
    /// more before ZigZag.
    /// </summary>
    private IEnumerator Wavy(Vector2 basePoint)
    {
        int size = 3;

        int waves = 2;

        int baseTimes = 7;

        List<int> allSlots = new List<int>();

        for (int i = 0; i < spawnPos.Length; i++)
        {
            allSlots.Add(i);
        }

        // Refilled in place each wave, so the same array holds the current wave's 7 picks.
        int[] slots = new int[baseTimes];

        while (waves > 0)
        {
            List<int> freeSlots = new List<int>(allSlots);

            for(int i = 0; i < baseTimes; i++)
            {
                // Removing the drawn slot from the copy keeps the 7 picks distinct, and it is also
                // why spawnPos must have at least 7 entries.
                int slot = freeSlots[Random.Range(0, freeSlots.Count)];
                slots[i] = slot;
                freeSlots.Remove(slot);
            }

            for (int i = 0; i < size; i++)
            {
                for (int times = 0; times < baseTimes; times++)
                {
                    // Only the offset's x is negated, so a bullet spawned right of basePoint
                    // travels left and one on the left travels right.
                    Vector2 direction = new Vector2(-spawnPos[slots[times]].x, 0);
                    Bullet bullet = Instantiate(prefab, basePoint + spawnPos[slots[times]], Quaternion.identity);
                    bullet.ApplySineMovement(direction, 2, 3);

                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(2f);

            waves--;
        }

        yield return new WaitForSeconds(2f);

        StartRandomWave(1);
    }


    /// <summary>
    /// Builds the ring from a parent GameObject so that rotating one transform turns every bullet
    /// around basePoint together.
    /// </summary>
    private IEnumerator Circle(Vector2 basePoint)
    {
        float disableAngle = 0.15f;

        int amountOfPoints = 30;
        // Mathf.RoundToInt rounds 30×0.15 = 4.5 to the even value 4, so 4 points are dropped from
        // the end of each half-circle.
        int disableCalc = Mathf.RoundToInt(amountOfPoints * disableAngle);

        int radius = 11;

        Transform parent = new GameObject().transform;

        parent.position = basePoint;

        // Points 0 to 10 give angles 0° to 120° in 12° steps; the int math in the angle is exact
        // because 360 divides by 30. Skipping points 11 to 14 leaves a gap before 180°.
        for (int currentPoint = 0; currentPoint < (amountOfPoints / 2) - disableCalc; currentPoint++)
        {
            float angle = currentPoint * 360 / amountOfPoints;

            Vector2 pos = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * radius;

            Instantiate(prefab, basePoint + pos, Quaternion.identity, parent);
        }

        // Points 15 to 25 give 180° to 300°, leaving a second gap from 312° to 348°, so the ring
        // has 22 bullets in two arcs of radius 11.
        for (int currentPoint = amountOfPoints / 2; currentPoint < amountOfPoints - disableCalc; currentPoint++)
        {
            float angle = currentPoint * 360 / amountOfPoints;

            Vector2 pos = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * radius;

            Instantiate(prefab, basePoint + pos, Quaternion.identity, parent);
        }

        // About 500 steps of 0.7° turn the ring roughly 350°; each step waits at least a frame, so
        // the spin lasts 5 s or longer.
        for (float i = 0; i < 5; i += 0.01f)
        {
            parent.eulerAngles += Vector3.forward * 0.7f;
            yield return new WaitForSeconds(0.01f);
        }

        // Destroying the parent also removes every bullet still parented to it.
        Destroy(parent.gameObject);

        yield return new WaitForSeconds(10);

        canSpawnCircle = true;
    }

    /// <summary>
    /// Fires the first half of spawnPos twice, 0.3 s apart, waits 1 s, then does the same with the
    /// second half, then waits 4 s before Wavy. With an odd length the extra slot falls in the
    /// second half.
    /// </summary>
    private IEnumerator ZigZag(Vector2 basePoint)
    {
        float waves = 1;

        int times = 2;

        while (waves > 0)
        {
            for (int i = 0; i < times; i++)
            {
                for (int index = 0; index < spawnPos.Length / 2; index++)
                {
                    Vector2 direction = new Vector2 (-spawnPos[index].x, 0);

                    Bullet bullet = Instantiate(prefab, basePoint + spawnPos[index], Quaternion.identity);
                    bullet.ApplyDirection(direction);
                }

                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForSeconds(1);

            for (int i = 0; i < times; i++)
            {
                for (int index = spawnPos.Length/2; index < spawnPos.Length; index++)
                {
                    Vector2 direction = new Vector2(-spawnPos[index].x, 0);

                    Bullet bullet = Instantiate(prefab, basePoint + spawnPos[index], Quaternion.identity);
                    bullet.ApplyDirection(direction);
                }

                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForSeconds(4);

            waves--;
        }

        StartRandomWave(0);
    }

    private IEnumerator WallBounce()
    {
        // Built once per call: a leftward slant with x between -1 and -0.5, and a rightward one
        // with x between 0.5 and 1, both with y of -0.35.
        Vector2[] directions = new Vector2[] {new Vector2(Random.Range(-1f, -0.5f), -0.35f), new Vector2(Random.Range(1f ,0.5f), -0.35f)};

        for (int i = 0; i <40; i++)
        {
            Bullet bullet = Instantiate(prefab2, roofSpawnPos, Quaternion.identity);
            // The int Random.Range excludes its upper bound, so each of the 40 bullets takes index
            // 0 or 1.
            bullet.ApplyDirectionWallBounce(directions[Random.Range(0, 2)]);

            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(1f);

        StartCoroutine(Floor(1));
    }

    /// <summary>
    /// Index 0 (after TripleWavy) fires from columns 0–3 and the last 4 columns, then waits 4 s
    /// before WallBounce. Index 1 (after WallBounce) fires from columns 4–7 only and goes straight
    /// on to TripleWavy. Both run 20 volleys 0.3 s apart.
    /// </summary>
    private IEnumerator Floor(int nextWave)
    {
        if(nextWave == 0)
        {
            for(int i = 0; i < 20; i++)
            {
                for(int index = 0; index < 4; index++)
                {
                    // Each column is jittered up to 2.5 units in x, starts 15 units below the
                    // camera, and is sent upward with 40 passed to ApplyGravityDirection.
                    Vector2 pos = new Vector2(floorSpawnPos[index].x + Random.Range(-2.5f, 2.5f), cam.position.y - 15);

                    Bullet bullet = Instantiate(prefab, pos, Quaternion.identity);
                    bullet.ApplyGravityDirection(new Vector2(0, 1), 40);
                }

                for(int index = 0; index < 4; index++)
                {
                    // Walks from the end of the array; with 8 entries this reads 7, 6, 5, 4, the
                    // same columns the other branch uses.
                    Vector2 pos = new Vector2(floorSpawnPos[floorSpawnPos.Length - index - 1].x + Random.Range(-2.5f, 2.5f), cam.position.y - 15);

                    Bullet bullet = Instantiate(prefab, pos, Quaternion.identity);
                    bullet.ApplyGravityDirection(new Vector2(0, 1), 40);
                }

                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForSeconds(4f);
        }
        else
        {
            for(int i = 0; i < 20; i++)
            {
                for(int index = 4; index < 8; index++)
                {
                    Vector2 pos = new Vector2(floorSpawnPos[index].x + Random.Range(-2.5f, 2.5f), cam.position.y - 15);

                    Bullet bullet = Instantiate(prefab, pos, Quaternion.identity);
                    bullet.ApplyGravityDirection(new Vector2(0, 1), 40);
                }

                yield return new WaitForSeconds(0.3f);
            }
        }

        StartRandomWave(nextWave);
    }

    /// <summary>
    /// Shuffles the array in place by drawing each element without replacement from a copy, and
    /// returns the same array it was given.
    /// </summary>
    Vector2[] RandomPosition(Vector2[] positions)
    {
        List<Vector2> listPositions = new List<Vector2>(positions);

        for (int i = 0; i < positions.Length; i++)
        {
            int randomInt = Random.Range(0, listPositions.Count);
            positions[i] = listPositions[randomInt];
            listPositions.RemoveAt(randomInt);
        }

        return positions;
    }

    /// <summary>
    /// Runs 4 waves, each picking 2 distinct slots; each slot fires a column of 3 sine bullets
    /// relative to the camera, 0.2 s apart. Each wave then waits 2 s, and after the last wave a 4 s
    /// pause leads to Floor(0).
    /// </summary>
    IEnumerator TripleWavy()
    {
        int size = 1;

        int waves = 4;

        int baseTimes = 2;

        List<int> allSlots = new List<int>();

        for (int i = 0; i < spawnPos.Length; i++)
        {
            allSlots.Add(i);
        }

        int[] slots = new int[baseTimes];

        while (waves > 0)
        {
            List<int> freeSlots = new List<int>(allSlots);

            for (int i = 0; i < baseTimes; i++)
            {
                int slot = freeSlots[Random.Range(0, freeSlots.Count)];
                slots[i] = slot;
                freeSlots.Remove(slot);
            }

            for (int i = 0; i < size; i++)
            {
                for (int times = 0; times < baseTimes; times++)
                {
                    for (int index = 0; index < 3; index++)
                    {
                        Vector2 direction = new Vector2(-spawnPos[slots[times]].x, 0);
                        // index×6−9 places the three bullets at y offsets -9, -3 and +3 from the
                        // slot.
                        Bullet bullet = Instantiate(prefab3, (Vector2)cam.position + spawnPos[slots[times]] + new Vector2(0, (index * 6) - 9), Quaternion.identity);
                        bullet.ApplySineMovement(direction, 2, 3);
                    }

                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(2f);

            waves--;
        }

        yield return new WaitForSeconds(4f);

        StartCoroutine(Floor(0));
    }


    /// <summary>
    /// Drops 10 stripes at coots every 0.5 s, then waits 3 s and starts the wave index given by the
    /// caller.
    /// </summary>
    IEnumerator Spears(int wave)
    {
        int amount = 10;

        for (int i = 0; i < amount; i++)
        {
            // The int overload gives a whole-degree tilt from -10 to 9.
            WarningStripe stripe = Instantiate(alarm, coots.position, Quaternion.Euler(0f, 0f, Random.Range(-10, 10)));
            stripe.Base();

            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(3f);

        StartRandomWave(wave);
    }

    IEnumerator SafeArea()
    {
        // Example: with 24 slots the safe slot is 9 to 14, and slots safeArea-1 to safeArea+1 get
        // no stripe, leaving a three-slot gap.
        int safeArea = Random.Range(9, spawnPos.Length - 9);

        for (int i = 0; i < spawnPos.Length; i++)
        {
            if (i != safeArea - 1 && i != safeArea && i != safeArea + 1)
            {
                WarningStripe stripe = Instantiate(alarm, (Vector2)cam.position + spawnPos[i], Quaternion.identity);
                stripe.Base();
            }
        }

        yield return new WaitForSeconds(3f);

        StartCoroutine(Spears(0));
    }

    /// <summary>
    /// Places two claws above coots, first up-right (x +1 to +5) and then up-left (x -1 to -5),
    /// both 3 to 10 units up. Each claw is three stripes, and Spears(1) follows 3 s later.
    /// </summary>
    IEnumerator Claw()
    {
        int amount = 2;

        for (int i = 0; i < amount; i++)
        {
            Vector3 pos;

            if(i == 0)
            {
                pos = (Vector2)coots.position + new Vector2(Random.Range(1f, 5f), Random.Range(3f, 10f));
            }
            else
            {
                pos = (Vector2)coots.position + new Vector2(Random.Range(-1f, -5f), Random.Range(3f, 10f));
            }

            // fowardPos points from the claw toward coots; turning it 90° about z gives the line
            // across it.
            Vector3 fowardPos = coots.position - pos;

            Vector3 perInLine = Quaternion.Euler(0, 0, 90) * fowardPos;

            // The rotation's up axis follows that perpendicular, so each stripe is turned to lie
            // across the line to coots.
            Quaternion quadPerInLine = Quaternion.LookRotation(Vector3.forward, perInLine);

            for (int times = -1; times < 2; times++)
            {
                // Offsets of -1, 0 and +1 along that up axis lay the three stripes side by side, 1
                // unit apart.
                Vector3 stripePos = pos + quadPerInLine * Vector3.up * times;
                WarningStripe stripe = Instantiate(alarm, stripePos, quadPerInLine);
                stripe.Claw();
            }
        }

        yield return new WaitForSeconds(3f);

        StartCoroutine(Spears(1));
    }

    /// <summary>
    /// Editor spheres of radius 1: spawnPos entries around the camera, plus the floor and roof
    /// positions as world points.
    /// </summary>
    private void OnDrawGizmos()
    {
        for (int i = 0; i < spawnPos.Length / 2; i++)
        {
            Gizmos.DrawSphere((Vector2)cam.transform.position + spawnPos[i], 1);
        }

        for (int i = spawnPos.Length / 2; i < spawnPos.Length; i++)
        {
            Gizmos.DrawSphere((Vector2)cam.transform.position + spawnPos[i], 1);
        }

        for(int i = 0; i < floorSpawnPos.Length; i++)
        {
            Gizmos.DrawSphere(floorSpawnPos[i], 1);
        }

        Gizmos.DrawSphere(roofSpawnPos, 1);
    }
}
