/*
 * A bow weapon that works with an ArrowPullback string. Update scrubs the paused "Pulling"
 * animation by the current pullback, spawns an arrow once a grab starts, and then keeps that arrow
 * at arrowSpawnPos. FixedUpdate watches ArrowPullback.DEBUGTEST and calls ShootArrow, which
 * launches the arrow on a strong enough draw or discards it, then resets the pullback. After
 * maxUses shots the bow removes itself with SafeDestroy.
 */
using UnityEngine;

public class BowBase : WeaponBase
{
    [Header("General Info")]
    public int arrowDamage;
    public float knockbackStrength;
    public int maxUses = 10;
    public GameObject arrowObject;
    public float arrowVelocity;
    public float animationPullbackMultiplier = 2;

    public Transform arrowSpawnPos;

    public Collider interactCollider;

    [Header("Configuration")]
    public ArrowPullback arrowPullback;
    public Collider ignoreTopPart;
    public Collider ignoreBottomPart;

    [Header("Audio")]
    public AudioClip audioLoose;
    public AudioClip audioDraw;

    private PlayerLiving _pl;

    private Collider[] _bowColls;
    private Animator _animator;
    private GameObject spawnedArrow;

    private float _currentUses;

    public override void Start()
    {
        base.Start();
        _pl = GameHandler.instance.playerLiving;
        _bowColls = GetComponents<Collider>();
        _animator = GetComponent<Animator>();
        // At speed 0 the animation only moves through the normalized time passed to Play in
        // Update.
        _animator.speed = 0;

        // Both hands' physics colliders ignore the bow's top and bottom parts, so reaching for the
        // string does not shove the bow.
        Physics.IgnoreCollision(ignoreTopPart, GameHandler.instance.leftHandPhysicsObject.GetComponent<Collider>());
        Physics.IgnoreCollision(ignoreBottomPart, GameHandler.instance.leftHandPhysicsObject.GetComponent<Collider>());
        Physics.IgnoreCollision(ignoreTopPart, GameHandler.instance.rightHandPhyicsObject.GetComponent<Collider>());
        Physics.IgnoreCollision(ignoreBottomPart, GameHandler.instance.rightHandPhyicsObject.GetComponent<Collider>());
    }

    public override void OnGrab()
    {
        base.OnGrab();
        // Every collider on this object is disabled, then interactCollider is switched back on, in
        // case it is one of them.
        foreach (Collider coll in _bowColls)
        {
            coll.enabled = false;
        }
        interactCollider.enabled = true;
        showHightlightInfo = false;
        foreach (var go in lastTouchingControllerObjects)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, go);
        }
    }

    private void Update()
    {
        // The normalized time is pullback times the multiplier. With the defaults, a full draw of
        // 0.45 times 2 gives 0.9.
        _animator.Play("Pulling", 0, arrowPullback.currentPullback * animationPullbackMultiplier);
        if (!spawnedArrow)
        {
            if (arrowPullback.isGrabbing)
            {
                // A new arrow spawns only when none exists and the string is grabbed. It ignores
                // the bow's top and bottom parts so it does not collide with its own bow.
                spawnedArrow = Instantiate(arrowObject, arrowSpawnPos.position, transform.rotation);
                Collider arrowColl = spawnedArrow.GetComponent<Collider>();
                Physics.IgnoreCollision(ignoreTopPart, arrowColl);
                Physics.IgnoreCollision(ignoreBottomPart, arrowColl);
            }
        }
        else
        {
            // While held, the arrow sits 1.01 units ahead of arrowSpawnPos and takes the bow's
            // rotation each frame.
            spawnedArrow.transform.position = arrowSpawnPos.position + transform.forward*1.01f;
            spawnedArrow.transform.rotation = transform.rotation;
        }
    }

    private void FixedUpdate()
    {
        if (arrowPullback.DEBUGTEST)
        {
            ShootArrow(arrowPullback._arrowDirection);
            arrowPullback.DEBUGTEST = false;
        }
    }

    public void ShootArrow(Vector3 _direction)
    {
        // The shot needs more than 0.25 of pullback. Damage scales with draw: arrowDamage 10 at
        // pullback 0.3 of 0.45 gives 6.67, truncated to 6.
        if (arrowPullback.currentPullback > 0.25)
        {
            spawnedArrow.GetComponent<Rigidbody>().velocity = _direction.normalized * arrowPullback.currentPullback * arrowVelocity;
            Arrow arrow = spawnedArrow.GetComponent<Arrow>();
            arrow.shot = true;
            arrow.damage = (int)(arrowDamage * (arrowPullback.currentPullback/ arrowPullback.maxPullback));
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.8f, 1.2f, audioLoose);
            _currentUses++;
            if (_currentUses >= maxUses)
            {
                SafeDestroy();
            }
            // The fired arrow is kept for 15 seconds. Clearing the reference lets Update spawn a
            // fresh arrow on the next grab.
            Destroy(spawnedArrow, 15f);
            spawnedArrow = null;
        }
        else
        {
            // On a weak draw the arrow is destroyed. The reference then reads as null to Unity, so
            // Update's !spawnedArrow check spawns a new one.
            Destroy(spawnedArrow);
        }

        arrowPullback.currentPullback = 0;
    }

    public override void OnUngrab()
    {
        base.OnUngrab();
        foreach (Collider coll in _bowColls)
        {
            coll.enabled = true;
        }
        interactCollider.enabled = true;
        // Letting go of the bow also runs Released, which sets DEBUGTEST, so a drawn arrow fires.
        arrowPullback.Released();
        showHightlightInfo = true;
    }
}
