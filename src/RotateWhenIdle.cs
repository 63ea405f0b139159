/*
 * Makes an idle object spin and bob around a rest position until a VR hand grabs it. Start records
 * the rest position and rotation and subscribes to the VRTK grab events. A grab disables the
 * component, and a release resumes the motion from the drop point only when stopRotatingAfterGrab
 * is false. UpdatePosition and SetDistanceOverGround move the rest position, optionally after a
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class RotateWhenIdle : MonoBehaviour
{
    public bool stopRotatingAfterGrab = true;
    public bool shouldRotate = true;
    public Vector3 rotateDir = new Vector3(0, 90, 0);

    public bool shouldMoveUpDown = true;
    public Vector3 upDownAmount = new Vector3(0, 0.05f, 0);

    private Vector3 startPos;

    private Rigidbody rigidb;
    private bool grabbedOnce;
    private Vector3 startRotation;

    public void UpdatePosition(Vector3 _pos, float _delay)
    {
        StartCoroutine(PosUpdate(_pos, _delay));
    }

    private IEnumerator PosUpdate(Vector3 _pos, float _delay)
    {
        if (_delay > 0f)
            yield return new WaitForSeconds(_delay);
        startPos = _pos;
    }

    public void SetDistanceOverGround(float dist, float delay)
    {
        // The ray reaches 3 units down and only hits the Ground layer. The new rest height is y -
        // hit distance + dist: at y 2 with ground 1.5 below and dist 0.3, the rest height is 0.8.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit _hit, 3f, LayerMask.GetMask("Ground")))
        {
            UpdatePosition(new Vector3(transform.position.x, transform.position.y - _hit.distance + dist, transform.position.z), delay);
        }
        else
        {
            Debug.LogWarning("SetDistanceOverGround could not hit a ground");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
        rigidb = GetComponent<Rigidbody>();
        startRotation = transform.eulerAngles;

        VRTK_InteractableObject _interObj = GetComponent<VRTK_InteractableObject>();

        if (_interObj)
        {
            _interObj.InteractableObjectUngrabbed += _interObj_InteractableObjectUngrabbed;
            _interObj.InteractableObjectGrabbed += _interObj_InteractableObjectGrabbed;
        }
    }

    private void _interObj_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        if (!stopRotatingAfterGrab)
        {
            UpdatePosition(transform.position, 0f);
            enabled = true;
        }
    }

    private void _interObj_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (shouldRotate)
        {
            // rotateDir is in degrees per second. startRotation is read back every frame, so the
            // turn keeps adding up.
            transform.rotation = Quaternion.Euler(startRotation.x + rotateDir.x * Time.deltaTime,
                                                  startRotation.y + rotateDir.y * Time.deltaTime,
                                                  startRotation.z + rotateDir.z * Time.deltaTime);
            startRotation = transform.eulerAngles;
        }
        if (shouldMoveUpDown)
        {
            // The target swings as sin(2t), a cycle of about 3.14 seconds, and a lerp factor of
            // deltaTime eases toward it. Zeroing the Rigidbody velocity keeps physics from pulling
            // the object away, so a Rigidbody is required whenever bobbing is on.
            transform.position = Vector3.Lerp(transform.position, startPos + Mathf.Sin(Time.time * 2f) * upDownAmount, Time.deltaTime * 1f);

            rigidb.velocity = Vector3.zero;
        }
    }
}
