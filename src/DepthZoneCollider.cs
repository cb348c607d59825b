using UnityEngine;
using DaydreamElements.ObjectManipulation;

/// <summary>
/// Depth zone collider is a component added to collision areas in the environment.
/// 
/// The DepthZoneCollider needs a Collider on which to collide with along with a RigidBody.
/// </summary>
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class DepthZoneCollider: MonoBehaviour {

    /// <summary>
    /// MoveablePhysicsObject contained within the DepthZoneCollider's rigidbody.
    /// </summary>
    [SerializeField] private MoveablePhysicsObject _MoveablePhysicsObject;

    /// <summary>
    /// Get Property Access to -_MoveablePhysicsObject;
    /// </summary>
    public MoveablePhysicsObject MoveablePhysicsObject {
        // Read-only, so the linked object can only be set in the Inspector.
        get {
            return _MoveablePhysicsObject;
        }
    }
}
