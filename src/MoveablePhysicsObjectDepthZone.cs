// When moving an object, use a Z distance zone to allow for dynamic distances
using UnityEngine;
using DaydreamElements.ObjectManipulation;

/// <summary>
/// Z-Depth zone that applies a trigger to change how far or close the moveable object is to the player.
/// </summary>
public class MoveablePhysicsObjectDepthZone : MonoBehaviour
{
    [SerializeField]
    private float _OnEnterDepth = 0.5f;

    [SerializeField]
    private float _OnEnterDepthLeft = 0.5f;

    /// <summary>
    /// Assigned nowhere in this class since no exit handler exists.
    /// </summary>
    [SerializeField]
    private float _OnExitDepth = 0.5f;
    
    private void OnTriggerEnter(Collider other)
    {
        // Object Manipulation works with its own script "MoveablePhysicsObject"
        // Fire the event to set its control distance
        MoveablePhysicsObject moveablePhysicsObject = other.GetComponent<MoveablePhysicsObject>();
        if (moveablePhysicsObject != null)
        {
            // Left-handed users get a separate depth so the held object can sit at a different
            // distance for the off hand.
            moveablePhysicsObject.targetControlZDistance = (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right) ? _OnEnterDepth : _OnEnterDepthLeft;
        }
        else
        {
            // Otherwise look for a depth zone collider that points at the moveable object
            // and set its Z distance
            DepthZoneCollider depthZoneCollider = other.GetComponent<DepthZoneCollider>();
            if (depthZoneCollider != null)
            {
                depthZoneCollider.MoveablePhysicsObject.targetControlZDistance = (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right) ? _OnEnterDepth : _OnEnterDepthLeft;
            }
        }
    }
}
