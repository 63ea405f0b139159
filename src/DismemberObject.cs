/*
 * Detaches a body part from its parent and turns it into a loose physics object. Dismember runs
 * the sequence only once. It disables the listed components and objects, can kill the owning
 * LivingBase, spawns particles, removes the CharacterJoint and unparents the part. It then
 * restores the animator state lost on rebind, adds or enables a Rigidbody, and switches layers.
 * Finally it dismembers the listed children and raises DismemberEvent. TryDismember makes all of
 * this depend on chanceToDismember, and arrows stuck in the part are tied to it with FixedJoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DismemberObject : MonoBehaviour
{
    public delegate void OnDismember(GameObject g);

    [Header("Configuration")]
    [Range(0, 1)] public float chanceToDismember = 1;
    /// <summary>
    /// This mass is used only when the part has no Rigidbody and one has to be added.
    /// </summary>
    public int massToInit = 15;
    public GameObject particlesOnDismember;
    public Animator mainAnimator;
    public DismemberObject[] dismemberChildren;
    public bool changeLayerToOnlyStaticAndGround = true;
    public MonoBehaviour[] stuffToDisableOnDismember;
    public GameObject[] gameObjectsToDisableOnDismember;
    public float extraRandDismemberForce;

    MeshRenderer _meshRend;
    bool _dismembered;
    Material _thisMaterial;

    [Header("Only Set if Kill on Dismember")]
    public bool killEnemyOnDismember;
    public LivingBase livingBase;

    void Start()
    {
        _meshRend = GetComponent<MeshRenderer>();
    }

    public event OnDismember DismemberEvent;

    [ContextMenu("DISMEMBER")]
    public void Dismember()
    {
        if (!_dismembered) {
            _dismembered = true;
            StartCoroutine(IDismember());
        }
    }

    IEnumerator IDismember()
    {
        foreach (MonoBehaviour _stuff in stuffToDisableOnDismember) {
            _stuff.enabled = false;
        }

        foreach (var _stuff in gameObjectsToDisableOnDismember) {
            _stuff.SetActive(false);
        }

        // The LivingBase is marked killed before OnDeath, so any other path that checks _killed
        // will not kill it a second time.
        if (killEnemyOnDismember&& livingBase && !livingBase._killed) {
            livingBase._killed = true;
            livingBase.OnDeath(gameObject);
        }

        if (particlesOnDismember) {
            Destroy(Instantiate(particlesOnDismember, this.transform.position, Quaternion.identity), 60f);
        }

        // The pose is saved before the unparent and rebind, and written back afterwards.
        Vector3 _savedPos = transform.position;
        Quaternion _savedRot = transform.rotation;

        CharacterJoint joint = GetComponent<CharacterJoint>();
        if (joint != null) {
            Destroy(joint);
        }
        // Unity only removes a destroyed component at the end of the frame, so the routine waits
        // one frame before unparenting.
        if (joint) {
            yield return null;
        }

        transform.SetParent(null, true);

        if (mainAnimator != null) {
            // Rebind resets the animator, so the current state hash, normalized time and parameter
            // values are read first and replayed after it.
            float _oldTime = mainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            var _oldHash = mainAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;

            List<(AnimatorControllerParameterType, float, string)> paras = new List<(AnimatorControllerParameterType, float, string)>();

            foreach (var para in mainAnimator.parameters) {
                switch (para.type) {
                    case AnimatorControllerParameterType.Float:
                        paras.Add((para.type, mainAnimator.GetFloat(para.name), para.name));
                        break;
                    case AnimatorControllerParameterType.Bool:
                        // Bools are stored in the float slot as 1 or 0 and restored by testing
                        // against 0.5; ints are rounded back to whole numbers.
                        paras.Add((para.type, mainAnimator.GetBool(para.name) ? 1 : 0, para.name));
                        break;
                    case AnimatorControllerParameterType.Int:
                        paras.Add((para.type, mainAnimator.GetInteger(para.name), para.name));
                        break;
                    // Triggers are not saved, so a pending trigger is lost when the animator is
                    // rebound.
                    case AnimatorControllerParameterType.Trigger:
                        break;
                }
            }

            mainAnimator.Rebind();
            mainAnimator.Play(_oldHash, 0, _oldTime);

            foreach (var para in paras) {
                switch (para.Item1) {
                    case AnimatorControllerParameterType.Float:
                        mainAnimator.SetFloat(para.Item3, para.Item2);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        mainAnimator.SetBool(para.Item3, para.Item2 < 0.5f ? false : true);
                        break;
                    case AnimatorControllerParameterType.Int:
                        mainAnimator.SetInteger(para.Item3, Mathf.RoundToInt(para.Item2));
                        break;
                }
            }
        }
        transform.position = _savedPos;
        transform.rotation = _savedRot;

        Rigidbody _thisRB = GetComponent<Rigidbody>();
        if (_thisRB == null) {
            _thisRB = transform.gameObject.AddComponent<Rigidbody>();
            _thisRB.mass = massToInit;
        }
        _thisRB.isKinematic = false;

        if (extraRandDismemberForce != 0f) {
            // Adds a random impulse on each axis between minus and plus extraRandDismemberForce.
            _thisRB.AddForce(Util.RandVector(Vector3.one * -extraRandDismemberForce, Vector3.one * extraRandDismemberForce), ForceMode.Impulse);
        }

        Rigidbody[] _rbChildren = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody child in _rbChildren) {
            child.isKinematic = false;
        }

        // The layer change and the child dismembering wait until after a physics step with the now
        // non-kinematic bodies.
        yield return new WaitForFixedUpdate();

        if (changeLayerToOnlyStaticAndGround) {
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>()) {
                t.gameObject.layer = LayerMask.NameToLayer("OnlyStaticAndGround");
            }
        }

        yield return null;

        // Children are dismembered only after this part is loose, and each one is guarded by its
        // own _dismembered flag.
        foreach (DismemberObject d in dismemberChildren) {
            d.Dismember();
        }

        DismemberEvent?.Invoke(gameObject);


        var arrows = GetComponentsInChildren<Arrow>();
        foreach (var a in arrows) {
            a.transform.parent = null;
            // Each arrow is unparented and joined to the part by a new FixedJoint, so it falls
            // with the part.
            gameObject.AddComponent<FixedJoint>().connectedBody = a.GetComponent<Rigidbody>();
            a.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    public void TryDismember()
    {
        if (!Util.IsValid(chanceToDismember)) {
            return;
        }

        Dismember();
    }
}
