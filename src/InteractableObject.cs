/*
 * Handles trigger-based interaction. A Player-tagged collider entering adds this object to that
 * collider's Interact list, and Interact then marks the nearest one in range. While marked, the
 * prompt text is shown and pressing key (E by default) plays a sound and invokes functions.
 * Leaving hides the prompt, removes the entry and calls Disable on a sibling IInteract component
 * when one exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InteractableObject : MonoBehaviour
{
    [SerializeField] private GameObject text;

    [SerializeField] private KeyCode key = KeyCode.E;

    [SerializeField] private UnityEvent functions;

    [SerializeField] private IInteract interactFunction;

    private bool inRange;

    private void Awake()
    {
        // Found once in Awake; objects without an IInteract component leave this null, which
        // OnTriggerExit2D checks.
        interactFunction = GetComponent<IInteract>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false) { return; }

        // The Player-tagged collider must carry an Interact component for this lookup to succeed.
        collision.GetComponent<Interact>().objectsInRange.Add(this);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false) { return; }

        inRange = false;
        text.SetActive(false);
        collision.GetComponent<Interact>().objectsInRange.Remove(this);

        if(interactFunction != null)
        {
            interactFunction.Disable();
        }
    }

    private void Update()
    {
        if (inRange == false)
        {
            return;
        }

        if (Input.GetKeyDown(key))
        {
            AudioManager.PlaySound(AudioManager.SoundType.interact);
            functions.Invoke();
        }
    }

    public void InRange(bool inRange)
    {
        this.inRange = inRange;
        text.SetActive(inRange);
    }
}
