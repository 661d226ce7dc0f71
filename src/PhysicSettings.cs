/*
 * Holds tunable physics values. Apply copies them onto every SpringJoint2D under the player, caps
 * the RelativeJoint2D torque, and pushes the body toward upright.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Physic Settings", fileName ="Physic Settings")]
public class PhysicSettings : ScriptableObject
{
    [Range(0, 1)]
    public float dampingRatio;

    [Range(0, 100000)]
    public float frequency;

    public float levelingForce;

    public bool freezeRotation;

    public void Apply(Transform player) {

        var limbs = player.GetComponentsInChildren<SpringJoint2D>();

        foreach (var limb in limbs)
        {

            limb.dampingRatio = dampingRatio;
            limb.frequency = frequency;
            limb.attachedRigidbody.freezeRotation = freezeRotation;
        }

        var relativeJoint = player.GetComponent<RelativeJoint2D>();
        var rb = player.GetComponent<Rigidbody2D>();

        relativeJoint.maxTorque = levelingForce;

        var angle = rb.rotation;

        // Folds the rotation into -180..180: -190 gives 170, and 350 gives -10.
        angle = (angle % 360 + 360) % 360;
        angle = angle > 180 ? angle - 360: angle;

        // The torque's sign opposes the angle, so -10 gets positive torque. Its size does not
        // depend on how far the body is tilted.
        rb.AddTorque(levelingForce * Time.deltaTime * -Mathf.Sign(angle));
    }
}
