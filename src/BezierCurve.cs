using UnityEngine;

/// <summary>
/// A cubic Bezier path through four control points placed in the scene: it starts at the first,
/// is pulled toward the second and third, and ends at the fourth.
/// </summary>
public class BezierCurve : MonoBehaviour
{
    [SerializeField]
    private Transform[] _ControlPoints = new Transform[4];

    /// <summary>
    /// t runs from 0 at the first point to 1 at the last; values outside are clamped. Reads the
    /// points' current positions, so a moved point reshapes the path at once.
    /// </summary>
    public Vector3 GetPointAt(float t)
    {
        t = Mathf.Clamp01(t);
        float u = 1f - t;

        Vector3 p0 = _ControlPoints[0].position;
        Vector3 p1 = _ControlPoints[1].position;
        Vector3 p2 = _ControlPoints[2].position;
        Vector3 p3 = _ControlPoints[3].position;

        return (u * u * u) * p0
            + (3f * u * u * t) * p1
            + (3f * u * t * t) * p2
            + (t * t * t) * p3;
    }
}
