/*
 * Runs the target minigame. While active, the target panel scrolls down, and PlayerHitbox reports
 * each Space press or each target leaving the hitbox. Targets count in child order through
 * nextTarget = targets[targetIndex]: a hit scores and pulses, while a nearby miss or a target
 * scrolling past unhit is skipped and greyed. After the last one, EndMiniGame clears nextTarget,
 * waits 1 s and passes score to CombatManager; SetActive(false) resets index, score, position and
 * colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameManager : MonoBehaviour
{
    public static MiniGameManager instance;

    [SerializeField] private RectTransform target;

    private float scrollSpeed;

    [SerializeField] private float baseScrollSpeed = 1;

    public Vector2 startPos;

    private Image[] targets;

    private Image nextTarget;

    private int targetIndex;

    public bool isActive;

    private int score;

    void Awake()
    {
        instance = this;
        // GetComponentsInChildren returns Images in hierarchy order, including one on target
        // itself, and that order sets the required hit order.
        targets = target.GetComponentsInChildren<Image>();
        startPos = target.transform.localPosition;
        nextTarget = targets[0];
    }

    public void SetSpeed(int state)
    {
        // For example, state 0 gives the base speed and state 2 gives three times the base speed.
        scrollSpeed = baseScrollSpeed * (state + 1);
    }

    public void SetActive(bool isActive)
    {
        this.isActive = isActive;

        if(isActive == false)
        {
            targetIndex = 0;
            score = 0;
            target.localPosition = startPos;
            nextTarget = targets[0];

            foreach(Image target in targets)
            {
                target.color = Color.white;
            }
        }
    }

    void Update()
    {
        if (isActive == false)
        {
            return;
        }

        // Scaled by deltaTime so the scroll rate is per second, not per frame.
        target.localPosition -= Vector3.up * Time.deltaTime * scrollSpeed;
    }

    void GetScore()
    {
        StartCoroutine(GrowInSize(nextTarget.transform));

        AudioManager.PlaySound(AudioManager.SoundType.energyPickUp);
        targetIndex++;
        nextTarget.color = Color.gray;
        if (targetIndex < targets.Length)
        {
            nextTarget = targets[targetIndex];
        }
        else
        {
            StartCoroutine(EndMiniGame());
        }

        score++;
    }

    /// <summary>
    /// Scales the target from 1 up to 1.5 and back with SmoothStep over about 15 steps each way,
    /// each step waiting at least 0.01 s.
    /// </summary>
    private IEnumerator GrowInSize(Transform target)
    {
        float t = 0;
        while (t <= 0.15f)
        {
            t += 0.01f;
            target.localScale = Vector3.one * Mathf.SmoothStep(1, 1.5f, t / 0.15f);
            yield return new WaitForSeconds(0.01f);
        }

        while (t >= 0)
        {
            t -= 0.01f;
            target.localScale = Vector3.one * Mathf.SmoothStep(1, 1.5f, t / 0.15f);
            yield return new WaitForSeconds(0.01f);
        }
    }

    public void TryToHit(Image target, Vector2 position)
    {
        if(target == nextTarget)
        {
            GetScore();
        }
        else
        {
            Miss(position);
        }
    }

    public void Miss(Vector3 position)
    {
        if (nextTarget == null)
        {
            return;
        }

        // Presses farther than √10 ≈ 3.16 world units from the next target are ignored; closer
        // ones use up that target without scoring.
        if ((nextTarget.transform.position - position).sqrMagnitude > 10)
        {
            return;
        }

        targetIndex++;
        nextTarget.color = Color.gray;
        if (targetIndex < targets.Length)
        {
            nextTarget = targets[targetIndex];
        }
        else
        {
            StartCoroutine(EndMiniGame());
            return;
        }
    }

    /// <summary>
    /// Called when a target leaves the hitbox: if it was the next target, the index moves on
    /// without scoring; either way the target is greyed.
    /// </summary>
    public void DisableTarget(Image target)
    {
        if(target == null)
        {
            return;
        }

        if(target == nextTarget)
        {
            targetIndex++;
            if (targetIndex < targets.Length)
            {
                nextTarget = targets[targetIndex];
            }
            else
            {
                StartCoroutine(EndMiniGame());
            }
        }

        target.color = Color.gray;
    }

    IEnumerator EndMiniGame()
    {
        // A null nextTarget makes Miss return early, so presses during the 1 s wait are ignored.
        nextTarget = null;
        yield return new WaitForSeconds(1);
        CombatManager.instance.AfterMiniGame(score);
    }
}
