/*
 * Moves an object along a Bezier curve over a set duration, turns it to face its direction of
 * travel, and destroys it when the time is up. SetCurve supplies the path and duration, and Update
 * does nothing while no curve is set.
 */
using UnityEngine;

public class CarMovement : MonoBehaviour {
    [SerializeField] private BezierCurve _Curve;

    private float _Duration = 2.0f;
    private float timer;

    private Vector3 rotateVector;
    private Vector3 newPos;

    public void SetCurve(BezierCurve newPath, float newDuration) {
        _Curve = newPath;
        _Duration = newDuration;
    }

    private void Update() {
        if (_Curve != null) {
            timer += Time.deltaTime;

            if (timer >= _Duration) {
                timer = 0;
                Destroy(gameObject);
            }
            else {

                float t = Mathf.Min(timer / _Duration, 1.0f);
                // Snaps the last stretch to the curve's end: with a 12 s duration, any time past
                // about 11.82 s lands exactly on t = 1.
                if (t > 0.985f) {
                    t = 1.0f;
                }
                newPos = _Curve.GetPointAt(t);

                rotateVector = newPos - transform.position;

                transform.position = newPos;

                if (rotateVector != Vector3.zero) {
                    transform.rotation = Quaternion.LookRotation(rotateVector);
                }
            }
        }
    }
}
