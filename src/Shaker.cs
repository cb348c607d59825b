using UnityEngine;

/// <summary>
/// Pourable shaker pinned to an attach point and following controller orientation.
/// </summary>
public class Shaker : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _RigidBody;
    [SerializeField]
    private Transform _AttachPoint;
    [SerializeField]
    private ParticleSystem _PourParticle;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        _RigidBody.MovePosition(_AttachPoint.transform.position);
        _RigidBody.MoveRotation(Normalize(GvrControllerInput.Orientation));
        Vector3 euler = transform.localEulerAngles;
        // Pitch clamped to 0-145 degrees so the shaker cannot tip past that angle. Local euler x
        // reads 0-360, so a small upward tilt such as 350 is read as -10 and held level at 0.
        transform.localRotation = Quaternion.Euler(Mathf.Clamp(euler.x > 180f ? euler.x - 360f : euler.x, 0f, 145f), euler.y, euler.z);
    }

    /// <summary>
    /// All-zero orientation before tracking starts is replaced by identity.
    /// </summary>
    private Quaternion Normalize(Quaternion q)
    {
        if (q.w == 0f)
            q = Quaternion.identity;

        return q;
    }
}
