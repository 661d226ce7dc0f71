/*
 * Pulls a chain of points toward a target with alternating passes: even passes pin the far end on
 * the target and pull the chain after it, odd passes pin the first point back at its start. It
 * stops after an odd pass that leaves the last point within 0.01 of the target, or after 100
 * passes.
 */
using UnityEngine;

public static class FABRIK
{
    const int maxIterations = 100;
    private const float minAcceptableDst = 0.01f;
    public static void Solve(ref Vector3[] points, Vector3 target, float segmentLength = 0 )
    {
        // The root is saved before any reversal, so odd passes can pin it back in place.
        Vector3 point0 = points[0];
        float[] segmentLengths = new float[points.Length-1];

        for (int i = 0; i < points.Length-1; i++)
        {
            if (segmentLength > 0)
                segmentLengths[i] = segmentLength;
            else
                segmentLengths[i] = (points[i + 1] - points[i]).magnitude;
        }

        for (int j = 0; j < maxIterations; j++)
        {

            bool forward = j % 2 == 0;


            // Both arrays are reversed on every pass. After an odd pass the order is back to the
            // original, and so is the order at the end, because 100 is even.
            System.Array.Reverse(points);
            System.Array.Reverse(segmentLengths);

            points[0] = forward ? target : point0;

            for (int i = 1; i < points.Length; i++)
            {

                // The offset is cut to 2D, so each moved point takes the z of the point before it.
                // Coincident points give a zero direction and collapse together.
                Vector2 direction = ((Vector2)(points[i] - points[i - 1])).normalized;
                points[i] = points[i - 1] + (Vector3)direction * segmentLengths[i - 1];
            }
           
            float endDistance = (points[points.Length-1] - target).magnitude;
            // The check runs only after odd passes, because only then is index Length-1 the far
            // end again.
            if (forward == false && endDistance <= minAcceptableDst)
            {
                return;
            }
        }
    }
}
