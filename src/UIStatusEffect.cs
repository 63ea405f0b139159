/*
 * Shows a named status effect with its whole seconds left, counts down each frame and hides itself
 * once the time runs out.
 */
using TMPro;
using UnityEngine;

public class UIStatusEffect : MonoBehaviour
{
    public string nameOfEffect;
    public TextMeshProUGUI txtDesc;
    int _lastTimerVal;
    float _timer;

    public void ActivateEffect(float time)
    {
        _timer = time;

        this.gameObject.SetActive(true);
    }

    public void DeactivateEffect()
    {
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        _timer -= Time.deltaTime;

        // The text is rebuilt only when the truncated second changes, so 4.9 and 4.1 both show 4.
        if ((int)_timer != _lastTimerVal)
        {
            _lastTimerVal = (int)_timer;
            txtDesc.text = nameOfEffect + "   " + _lastTimerVal;
        }

        if (_timer < 0f)
        {
            DeactivateEffect();
        }
    }
}
