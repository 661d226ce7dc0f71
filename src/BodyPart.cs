using UnityEngine;

/// <summary>
/// A limb's end (an arm or a leg): each physics step its spring's anchor is the one it had at Awake, moved by the
/// stick input times reach.
/// </summary>
public class BodyPart : MonoBehaviour
{
    public Vector2 input;
    public float reach = 1;
    SpringJoint2D spring;
    Vector2 restAnchor;

    void Awake()
    {
        spring = GetComponent<SpringJoint2D>();
        restAnchor = spring.connectedAnchor;
    }

    void FixedUpdate()
    {
        spring.connectedAnchor = restAnchor + input * reach;
    }
}
