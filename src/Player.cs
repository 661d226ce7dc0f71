using UnityEngine;

public class Player : MonoBehaviour
{

    public PhysicSettings physicSettings;
    public FrictionJoint2D frictionJoint;
    /// <summary>
    /// Applies the settings asset every physics step, which also delivers the leveling torque each
    /// step.
    /// </summary>
    private void FixedUpdate()
    {
        if (physicSettings != null)
        {
            physicSettings.Apply(transform);
        }
    }
}
