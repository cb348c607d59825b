// UI Element or GameObject that looks at another gameobject (Your head by default)
using UnityEngine;

/// <summary>
/// Gameobject just looks at an object, will be player if we arent applying a transform
/// </summary>
public class LookAt : MonoBehaviour
{
    [SerializeField]
    private Transform _TransformToLookAt;

    [SerializeField]
    private bool _LookAtHead = true;

    [SerializeField]
    private Vector3 _AdditionRotation = Vector3.zero;

    private void Start()
    {
        if (_LookAtHead)
        {
            // Overwrites any transform set in the inspector whenever _LookAtHead is true.
            _TransformToLookAt = GameInstance.Instance.CurrentPlayer.gameObject.transform;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        transform.LookAt(_TransformToLookAt);
        // Applied after LookAt each frame, so the offset is relative to the facing direction
        // rather than accumulating.
        transform.Rotate(_AdditionRotation);
    }
}
