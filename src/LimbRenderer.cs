/*
 * Each frame pins the line's first point to parent, solves the chain so its end reaches this
 * object, and draws the result. The number of points comes from the LineRenderer's authored
 * positions.
 */
using UnityEngine;

public class LimbRenderer : MonoBehaviour
{
    public Transform parent;
    LineRenderer lr;
    Vector3 [] positions;
    public float segmentLength = 1;
    private void Awake()
    {
        lr = GetComponent<LineRenderer>();
        positions = new Vector3[lr.positionCount];
        lr.GetPositions(positions);
        // Solving once here puts the line in shape before the first frame renders.
        Update();
    }

    void Update()
    {
        positions[0] = parent.position;
        FABRIK.Solve(ref positions, transform.position, segmentLength);
        lr.SetPositions(positions);
    }
}
