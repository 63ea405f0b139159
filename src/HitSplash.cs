/*
 * Floating hit number. SetHitSplash sets the text, colour and size, turns it toward the headset
 * and schedules destruction after one second. Update scales it in, lets it drift upward and scales
 * it out before it is destroyed.
 */
using UnityEngine;
using TMPro;

public class HitSplash : MonoBehaviour
{
    TextMeshPro _tmesh;

    float _scaleTimer;
    float _timeAlive = 0;
    public void SetHitSplash(string hit, ATTACKTYPE attacktype, bool crit = false)
    {
        _tmesh = GetComponent<TextMeshPro>();
        _tmesh.text = hit;
        _tmesh.color = Color.red;
        _tmesh.fontSize = 7.22f;
        if(crit)
        {
            _tmesh.color = Color.white;
            _tmesh.fontSize = 12f;
        }
        // Runs after the crit branch, so an attack type colour replaces the crit white; a poison
        // crit is green at size 12.
        switch(attacktype)
        {
            case ATTACKTYPE.POISON:
                _tmesh.color = Color.green;
                break;
            case ATTACKTYPE.FIRE:
                _tmesh.color = new Color(1f, 0.5f, 0f);
                break;

            case ATTACKTYPE.LIGHTING:
                _tmesh.color = Color.cyan;
                break;
            case ATTACKTYPE.UNDEFINED:
                _tmesh.color = new Color(1f, 0.5f, 0f);
                break;
        }
        transform.LookAt(GameHandler.instance.playerHeadset);
        // LookAt points forward at the headset. Adding 180° of yaw turns the readable side toward
        // the player, and pitch and roll are dropped.
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y + 180f, 0);
        Destroy(gameObject, 1f);
    }

    private void Update()
    {
        // Scale rises 0→1 in the first 0.125 s at 8 per second and holds at 1. After 0.875 s it
        // falls back to 0 at about the moment the one-second Destroy fires. Meanwhile the text
        // rises 1.5 units per second.
        if (_timeAlive < 0.125f)
            _scaleTimer += Time.deltaTime * 8f;

        else if (_timeAlive > 0.875f)
            _scaleTimer -= Time.deltaTime * 8f;

        _scaleTimer = Mathf.Max(0, Mathf.Min(1f, _scaleTimer));

        transform.localScale = Vector3.one * _scaleTimer;

        _timeAlive += Time.deltaTime;

        transform.position += new Vector3(0, 1.5f * Time.deltaTime, 0);
    }

}
