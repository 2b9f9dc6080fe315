/*
 * Runs an NPC conversation. Talk points the Cinemachine camera at cameraPoint, zooms in to size 6
 * and shows the bubble, then types the current line unless one is still typing. Disable, which
 * InteractableObject calls when the player walks away, gives the camera back to the Player-tagged
 * object at size 10 and hides the bubble. Each finished line advances currentDialog, wrapping at
 * maxDialog; when the index equals finalDialog, afterTalkFunction runs instead of any text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DialogInteract : MonoBehaviour, IInteract
{
    [SerializeField] private string[] text;

    [SerializeField] private GameObject chatBubble;

    [SerializeField] private GameObject cameraPoint;

    [SerializeField] private TextMeshPro textMesh;

    [SerializeField] private CinemachineVirtualCamera cam;

    [SerializeField] private int maxDialog;

    private int currentDialog;

    [SerializeField] private UnityEvent afterTalkFunction;

    [SerializeField] private int finalDialog = 4;

    private bool inConversation;

    public void Talk()
    {
        cam.Follow = cameraPoint.transform;
        cam.m_Lens.OrthographicSize = 6;
        chatBubble.SetActive(true);

        if(inConversation)
        {
            return;
        }


        StartCoroutine(DisplayText());
    }

    public void Disable()
    {
        cam.Follow = GameObject.FindGameObjectWithTag("Player").transform;
        cam.m_Lens.OrthographicSize = 10;
        chatBubble.SetActive(false);
    }

    IEnumerator DisplayText()
    {
        if (finalDialog == currentDialog)
        {
            afterTalkFunction.Invoke();
        }
        else
        {
            textMesh.text = text[currentDialog];
            // Lets TextMeshPro fit the full line once, then fixes that font size so the text does
            // not resize while it is typed in character by character.
            textMesh.enableAutoSizing = true;

            textMesh.ForceMeshUpdate();
            float maxFontSize = textMesh.fontSize;

            textMesh.enableAutoSizing = false;
            textMesh.fontSize = maxFontSize;

            textMesh.text = "";

            string totalText = "";

            inConversation = true;

            for (int i = 0; i < text[currentDialog].Length; i++)
            {
                totalText += text[currentDialog][i].ToString();
                textMesh.text = totalText;

                if(char.IsWhiteSpace(text[currentDialog][i]) == false)
                {
                    AudioManager.PlaySound(AudioManager.SoundType.textSound);
                    // The pause per character is 2 s divided by the line length, jittered by
                    // 0.95–1.105; for a 40-character line that is about 0.05 s. Whitespace adds no
                    // pause, so a line takes at most about 2 s.
                    float secondsPerCharacter = 2f / text[currentDialog].Length;
                    yield return new WaitForSeconds(secondsPerCharacter * UnityEngine.Random.Range(0.95f, 1.105f));
                }
            }

            inConversation = false;
        }

        // Advances only after typing finishes or afterTalkFunction runs, so pressing again
        // mid-line does not skip a line.
        currentDialog++;

        if (currentDialog >= maxDialog)
        {
            currentDialog = 0;
        }
    }
}
