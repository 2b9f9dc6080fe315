/*
 * Kept on the player, whose list InteractableObject triggers add themselves to and remove
 * themselves from. Each frame it turns off the prompt on every listed object and turns it back on
 * only for the nearest one, so only that object answers the key. On a tie the earlier entry wins
 * because the comparison is strict.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interact : MonoBehaviour
{
    public List<InteractableObject> objectsInRange = new List<InteractableObject>();

    private void Update()
    {
        if (objectsInRange.Count > 0)
        {
            InteractableObject closestObject = objectsInRange[0];
            objectsInRange[0].InRange(false);

            for (int i = 1; i < objectsInRange.Count; i++)
            {
                objectsInRange[i].InRange(false);

                if (Vector2.Distance(objectsInRange[i].transform.position, transform.position) < Vector2.Distance(closestObject.transform.position, transform.position))
                {
                    closestObject = objectsInRange[i];
                }
            }

            closestObject.InRange(true);
        }
    }
}
