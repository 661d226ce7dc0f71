/*
 * Drives a two-jaw gripper from an analog value. value keeps the raw input for the UI.
 */
using UnityEngine;

public class Pincher : MonoBehaviour
{
    public Transform left;
    public Transform right;

    public FixedJoint2D joint;

    public Transform pinchPoint;
    public Vector2 angleLimits;
    bool holding = false;
    public float value;

    private void Awake()
    {
        SetPinchPercentage(0);
    }

    public void SetPinchPercentage(float v) {
        value = v;

        // Above 0.8 counts as fully closed. A grab is tried only on the change from open to
        // closed: a single 0.1-radius overlap at pinchPoint. If nothing is found, there is no new
        // try until the input drops to 0.8 or below.
        if (v > 0.8f)
        {
            v = 1f;

            if (holding == false) {
                holding = true;

                var collider = Physics2D.OverlapCircle(pinchPoint.position, 0.1f);

                if (collider != null)
                {
                    var root = collider.attachedRigidbody;

                    if (root != null)
                    {
                        joint.connectedBody = root;
                        // Auto-configuring the anchor keeps the grabbed body at its current offset
                        // instead of snapping it to the pincher.
                        joint.autoConfigureConnectedAnchor = true;
                        joint.enabled = true;
                    }
                }
            }
           
        }
        else
        {
            holding = false;
            joint.enabled = false;
        }

        float angle = v.Map(0, 1, angleLimits.x, angleLimits.y);

        // The jaws turn by opposite angles, so they close symmetrically.
        left.localRotation = Quaternion.Euler(0, 0, angle);
        right.localRotation = Quaternion.Euler(0, 0, -angle);
    }
}
