using UnityEngine;

/// <summary>
/// A testtarget for the tutorial which moves around for some time
/// </summary>
public class TestTarget : MonoBehaviour
{
    public int moveStyle = 0;
    private Vector3 startPos;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Values past 1 leave the target still.
        switch (moveStyle)
        {
            case 0:
                break;
            case 1:
                // Swings up to 3 units each side of the start along its right axis, one cycle
                // every 2π seconds.
                transform.position = startPos + transform.right * Mathf.Sin(Time.time) * 3;
                break;
        }
    }

    /// <summary>
    /// Called via event in the tutorial, checks by itself what to do
    /// </summary>
    public void UpdateMoveStyle()
    {
        // Each tutorial event moves the target one step forward: the first starts the swing, the
        // next stops it.
        moveStyle++;
    }
}
