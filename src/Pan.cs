/*
 * While the pan is enabled, moves its rigidbody toward the tool manager's pan attach point along
 * one axis, chosen by the movement state. Enabling the pan turns on the collider that holds
 * cookables, switches to vertical mode and shows the hand for the player's handedness. Disabling
 * it hides both hands and the collider.
 */
using UnityEngine;

public class Pan : MonoBehaviour
{
    public enum MovementState
    {
        Vertical,
        Horizontal
    }

    [SerializeField]
    private Rigidbody _RigidBody;
    [SerializeField]
    private Collider _ContainCookableCollider;
    [SerializeField]
    private GameObject _SlothHand;
    [SerializeField]
    private GameObject _LeftSlothHand;
    [SerializeField]
    private Transform _PanBaseLimiter;

    private Transform _AttachPoint;
    private MovementState _MovementState = MovementState.Horizontal;

    private void OnEnable()
    {
        _ContainCookableCollider.enabled = true;
        _MovementState = MovementState.Vertical;
        _AttachPoint = GameInstance.Instance.CurrentToolManager.PanAttachPoint;

        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
        {
            _LeftSlothHand.SetActive(true);
        }
        else
        {
            _SlothHand.SetActive(true);
        }
    }

    private void OnDisable()
    {
        _ContainCookableCollider.enabled = false;
        _LeftSlothHand.SetActive(false);
        _SlothHand.SetActive(false);
    }

    private void FixedUpdate()
    {
        switch (_MovementState)
        {
            case MovementState.Vertical:
                // Vertical mode follows the attach point's height but never goes below the
                // limiter: with the limiter at 0.8 and the attach point at 0.5, the pan stays at
                // 0.8.
                _RigidBody.MovePosition(new Vector3(transform.position.x, Mathf.Max(_PanBaseLimiter.position.y, _AttachPoint.transform.position.y), transform.position.z));
                break;
            case MovementState.Horizontal:
                // Horizontal mode follows only the attach point's z position.
                _RigidBody.MovePosition(new Vector3(transform.position.x, transform.position.y, _AttachPoint.transform.position.z));
                break;
        }
                  
    }
}
