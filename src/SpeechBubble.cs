/*
 * Shows a speech bubble while the player is inside this object's trigger. Entering scales the
 * bubble up and types a text one character at a time; leaving scales it down. In linear confirm
 * mode the texts go in order, advancing on a controller trigger press only once typing is done;
 * otherwise each entry picks a random text. The encounter and finish UnityEvents fire at most once
 * each, and OpenEvent and CloseEvent fire after the scale animations. When the watched living
 * dies, the collider is removed and the bubble closes for good.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRTK;

public class SpeechBubble : MonoBehaviour
{
    [Tooltip("Run through the text array element after array element and confirm with trigger press")]
    public bool linearConfirmMode = false;

    [Tooltip("Should the whole text be started from index 0 after the player sees the bubble again?")]
    public bool restartLinearAfterLeave = false;

    [TextArea(2, 4)]
    public string[] textsToPrint;
    public TextMeshPro textMesh;
    public Transform bubble;
    public AudioClip clackSound;

    public GameObject triggerInfo;

    public LivingBase livingToWatch;

    public UnityEvent eventOnEncounter;
    public UnityEvent eventOnFinish;

    /// <summary>
    /// Can go past the last index after the final confirm; readers clamp or check against the
    /// length.
    /// </summary>
    private int _linearTextIndex = 0;
    private bool _encounteredOnce;
    private bool _finishedOnce;

    public delegate void SpeechbubbleEvent();
    public event SpeechbubbleEvent OpenEvent;
    public event SpeechbubbleEvent CloseEvent;

    void Start()
    {
        bubble.localScale = Vector3.zero;

        if(triggerInfo != null)
        {
            // The trigger hint is shown only in linear mode.
            triggerInfo.SetActive(linearConfirmMode);
        }

        if(livingToWatch)
        {
            livingToWatch.DeathEvent += LivingToWatch_DeathEvent;
        }
    }

    private void LivingToWatch_DeathEvent()
    {
        // Removing the collider stops further enter and exit events from reopening the bubble
        // after death; no exit comes then, so the trigger handlers are removed here.
        GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
        Destroy(GetComponent<SphereCollider>());
        StartCoroutine(RemoveSpeechbubble());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag)) { return; }

        if (textMesh)
        {
            // Cleared so the old text does not show while the bubble grows.
            textMesh.text = "";
        }

        if(!_encounteredOnce)
        {
            _encounteredOnce = true;
            eventOnEncounter?.Invoke();
        }
        // Cancels a running close animation or typing before reopening.
        StopAllCoroutines();
        StartCoroutine(PopOutText());

        // Trigger handlers stay subscribed only while the player is inside; exit removes them.
        // Removing them first keeps a second player collider from adding them twice.
        if(linearConfirmMode)
        {
            GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
            GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
            GameHandler.instance.leftControllerEvents.TriggerPressed += TriggerPressed;
            GameHandler.instance.rightControllerEvents.TriggerPressed += TriggerPressed;
        }

        if (textMesh)
        {
            if(linearConfirmMode)
            {
                // Past the last text (all confirmed, no restart) the last one shows again.
                StartCoroutine(PrintText(textsToPrint[Mathf.Min(_linearTextIndex, textsToPrint.Length - 1)]));
            }
            else
            {
                StartCoroutine(PrintText(textsToPrint[Random.Range(0, textsToPrint.Length)]));
            }
        }
    }

    /// <summary>
    /// _canContinue is false while a text is typing, so presses mid-text are ignored.
    /// </summary>
    private void TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if(_canContinue)
        {
            NextText();
        }
    }

    public void IncreaseGlobalProgress()
    {
        GameHandler.instance.playerLiving.GlobalProgress += 1;
    }


    /// <summary>
    /// Expects "title#subtitle", shown for 4 seconds; a string without '#' has no second part and
    /// indexing it throws.
    /// </summary>
    public void ShowOverlayText(string topbottom)
    {
        var v = topbottom.Split('#');
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo(v[0], v[1], 4);
    }

    private void NextText()
    {
        // With 3 texts, confirming index 2 makes it 3: finish fires the first time, the text
        // clears, and later presses keep counting up and clearing.
        _linearTextIndex++;
        if(_linearTextIndex >= textsToPrint.Length)
        {
            if(!_finishedOnce)
            {
                _finishedOnce = true;
                eventOnFinish?.Invoke();
            }

            StartCoroutine(PrintText(""));
            return;
        }
        StartCoroutine(PrintText(textsToPrint[_linearTextIndex]));
    }

    private void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag)) { return; }

        if (linearConfirmMode)
        {
            GameHandler.instance.leftControllerEvents.TriggerPressed -= TriggerPressed;
            GameHandler.instance.rightControllerEvents.TriggerPressed -= TriggerPressed;
        }

        // Re-entry starts from the first text again, but the finish event will not fire a second
        // time.
        if (restartLinearAfterLeave)
        {
            _linearTextIndex = 0;
        }

        StopAllCoroutines();
        StartCoroutine(RemoveSpeechbubble());
    }

    private IEnumerator RemoveSpeechbubble()
    {
        // Always shrinks from full size at 4 per second, about a quarter second.
        float t = 1;
        while (t > 0)
        {
            bubble.localScale = Vector3.one * t;
            t -= Time.deltaTime * 4;
            yield return null;
        }
        bubble.localScale = Vector3.zero;
        // CloseEvent fires one frame after the bubble reaches zero.
        yield return null;
        CloseEvent?.Invoke();
    }

    bool _canContinue = false;
    private IEnumerator PrintText(string text)
    {
        // Types after 0.15 s at 0.022 s per character, about 1.25 s for 50 characters, with a
        // clack on every even index.
        yield return new WaitForSeconds(0.15f);
        string txt = "";

        _canContinue = false;
        for (int i = 0; i < text.Length; i++)
        {
            txt += text.Substring(i, 1);
            textMesh.text = txt;
            yield return new WaitForSeconds(0.022f);
            if (clackSound != null && i % 2 == 0)
            {
                AudioManager.instance.PlayOneShotAt(transform.position, 0.4f, 1f, 1f, clackSound, 0, 12, false);
            }
        }
        _canContinue = true;
    }

    /// <summary>
    /// Grows from zero at 4 per second, then fires OpenEvent.
    /// </summary>
    private IEnumerator PopOutText()
    {
        float t = 0;
        while (t < 1)
        {
            bubble.localScale = Vector3.one * t;
            t += Time.deltaTime * 4;
            yield return null;
        }
        bubble.localScale = Vector3.one;
        OpenEvent?.Invoke();
    }
}
