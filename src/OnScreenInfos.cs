/*
 * Shows a title and subtitle that fade in, stay for a set time and fade out, hidden again
 * afterwards. A new call stops any running fade and starts over with the new text and colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnScreenInfos : MonoBehaviour
{
    [SerializeField]
    private TextMesh textTitle;
    [SerializeField]
    private TextMesh textSubtitle;
    [SerializeField]
    private Color defaultColor;

    private void Start()
    {
        textTitle.gameObject.SetActive(false);
        textSubtitle.gameObject.SetActive(false);
    }

    public void ShowOnScreenInfo(string _title, string _subtitle, float _duration, Color _color)
    {
        // Stops an earlier fade so it cannot hide the new text part way through.
        StopAllCoroutines();

        textTitle.text = _title;
        textSubtitle.text = _subtitle;
        // The alpha given here is replaced, since the fade starts from 0.
        textTitle.color = textSubtitle.color = _color;
        StartCoroutine(FadeInOutRoutine(_duration));
    }

    /// <summary>
    /// Defaults: empty subtitle, 3 seconds, and the inspector's defaultColor.
    /// </summary>
    public void ShowOnScreenInfo(string _title, string _subtitle = "", float _duration = 3f)
    {
        ShowOnScreenInfo(_title, _subtitle, _duration, defaultColor);
    }

    private IEnumerator FadeInOutRoutine(float duration)
    {
        textTitle.gameObject.SetActive(true);
        textSubtitle.gameObject.SetActive(true);

        float alpha = 0;
        var col = textTitle.color;
        col.a = alpha;
        textTitle.color = textSubtitle.color = col;
        while (alpha < 1)
        {
            // At 5 per second the fade in takes about 0.2 s; the last step can pass 1, hence the
            // reset below.
            alpha += Time.deltaTime * 5f;
            col.a = alpha;
            textTitle.color = textSubtitle.color = col;
            yield return null;
        }
        alpha = 1;
        yield return new WaitForSeconds(duration);
        while (alpha > 0)
        {
            alpha -= Time.deltaTime * 5f;
            col.a = alpha;
            textTitle.color = textSubtitle.color = col;
            yield return null;
        }
        textTitle.gameObject.SetActive(false);
        textSubtitle.gameObject.SetActive(false);
    }
}
