/*
 * Drives a deformation shader on this object's material from EnemyBase hit events. Each hit sends
 * the hit direction and contact point in local space and sets the strength to maxHitStrength;
 * Update then eases the strength back toward zero.
 */
using UnityEngine;

// Add to enemy, hook up the shader properly and this will make it deform when hit!
public class SlimeDeform : MonoBehaviour
{
    public float dampenSpeed = 5f;
    public float maxHitStrength = 0.5f;

    Material _thisMat;
    float _currentHitStrength = 0f;

    void Start()
    {
        // Reading .material creates a copy for this renderer, so the deformation affects only this
        // object.
        _thisMat = GetComponent<MeshRenderer>().material;
        GetComponent<EnemyBase>().HitEvent += SlimeDeform_HitEvent;
    }

    private void SlimeDeform_HitEvent(HitEventInfos infos, int dmg)
    {
        // The direction and point are converted into this object's local space, then sent with w
        // set to 0.
        Vector3 localHitDir = transform.InverseTransformDirection(infos.hitVelocity.normalized);
        Vector3 localHitPos = transform.InverseTransformPoint(infos.contactPos);
        _thisMat.SetVector("_HitDirection", new Vector4(localHitDir.x, localHitDir.y, localHitDir.z, 0f));
        _thisMat.SetVector("_HitPosition", new Vector4(localHitPos.x, localHitPos.y, localHitPos.z, 0f));
        _currentHitStrength = maxHitStrength;
        _thisMat.SetFloat("_HitStrength", _currentHitStrength);
    }

    void Update()
    {
        // smoothly lerp hit strength down
        _currentHitStrength = Mathf.Lerp(_currentHitStrength, 0f, Time.deltaTime * dampenSpeed);
        // The lerp removes dampenSpeed × deltaTime of the value each frame, about 8% at 5 and 60
        // fps. Updates stop once strength is 0.025 or less, leaving the shader at the last value
        // above that.
        if (_currentHitStrength > 0.025f)
            _thisMat.SetFloat("_HitStrength", _currentHitStrength);
    }
}
