/*
 * Slides a spatula selector in when the gameplay zone changes to cooking and out when it changes
 * away. One coroutine runs at a time, and both slides share the _MoveTime timer. The selector is
 * also placed by controller handedness whenever controller input updates. The cooktop and serving
 * plate transforms are handed out on request. Start subscribes to the input and zone events, and
 * OnDestroy removes both.
 */
using System.Collections;
using UnityEngine;

public class CookingCounter : MonoBehaviour, ITruckCounter
{
    [SerializeField]
    private Transform _CooktopTransform = null;
    [SerializeField]
    private Transform _ServingPlateTransform = null;

    [SerializeField]
    private Transform _LeftHandedSpatulaPosition = null;
    [SerializeField]
    private Transform _RightHandedSpatulaPosition = null;

    [SerializeField]
    private GameObject _SpatulaSelector = null;

    [Header("Prop Movement")]
    [SerializeField]
    private Transform _SpatulaStartPosition = null;
    [SerializeField]
    private Transform _SpatulaEndPosition = null;
    [SerializeField]
    private float _TimeOfCookingMove = 1f;
    float _MoveTime = 0f;
    Coroutine _MoveRoutine = null;

    /// <summary>
    /// Calls OnControllerInputUpdated once so the selector is placed before any input event
    /// arrives.
    /// </summary>
    void Start()
    {
        GvrControllerInput.OnControllerInputUpdated += OnControllerInputUpdated;
        OnControllerInputUpdated();
        GameInstance.Instance.HandleGameplayZoneChanged += HandleGameplayZoneChanged;
    }

    void OnDestroy()
    {
        GvrControllerInput.OnControllerInputUpdated -= OnControllerInputUpdated;
        GameInstance.Instance.HandleGameplayZoneChanged -= HandleGameplayZoneChanged;
    }

    void HandleGameplayZoneChanged(GameplayZone inPreviousZone, GameplayZone inNewZone)
    {
        // A slide still running is stopped before the next one starts, so only one slide moves
        // the spatula and the new one runs from zero.
        if (_MoveRoutine != null && (inPreviousZone == GameplayZone.Cooking || inNewZone == GameplayZone.Cooking))
        {
            StopCoroutine(_MoveRoutine);
            _MoveTime = 0f;
        }

        // Leaving cooking is checked first, so a change from Cooking to Cooking runs the outward
        // slide.
        if (inPreviousZone == GameplayZone.Cooking)
        {
            _MoveRoutine = StartCoroutine(HandleSwitchFromCookingCounter());
        }
        else if (inNewZone == GameplayZone.Cooking)
        {
            _MoveRoutine = StartCoroutine(HandleSwitchToCookingCounter());
        }
    }

    IEnumerator HandleSwitchToCookingCounter()
    {
        _SpatulaSelector.SetActive(true);

        // _MoveTime is shared by both slides; only one runs at a time. It is advanced before the
        // lerp, so the last frame lands on the end position.
        while (_MoveTime < _TimeOfCookingMove)
        {
            _MoveTime += Time.deltaTime;
            float lerpParam = Mathf.Min(1f, _MoveTime / _TimeOfCookingMove);

            _SpatulaSelector.transform.position = Vector3.Lerp(_SpatulaStartPosition.position, _SpatulaEndPosition.position, lerpParam);


            yield return null;
        }

        _MoveTime = 0f;
    }

    /// <summary>
    /// With _TimeOfCookingMove at 1 and 0.4-second frames, the timer reads 0.4, 0.8, then 1.2,
    /// which clamps to 1, so the selector lands exactly on the start position before it is hidden.
    /// </summary>
    IEnumerator HandleSwitchFromCookingCounter()
    {
        while (_MoveTime < _TimeOfCookingMove)
        {
            _MoveTime += Time.deltaTime;
            float lerpParam = Mathf.Min(1f, _MoveTime / _TimeOfCookingMove);

            _SpatulaSelector.transform.position = Vector3.Lerp(_SpatulaEndPosition.position, _SpatulaStartPosition.position, lerpParam);

            yield return null;
        }

        _SpatulaSelector.SetActive(false);
        _MoveTime = 0f;

    }

    /// <summary>
    /// A left-handed setting uses the left transform; any other setting falls back to the right
    /// one.
    /// </summary>
    protected virtual void OnControllerInputUpdated()
    {
        GvrSettings.UserPrefsHandedness handedness = GvrSettings.Handedness;

        if (handedness == GvrSettings.UserPrefsHandedness.Left)
        {
            _SpatulaSelector.transform.SetPositionAndRotation(_LeftHandedSpatulaPosition.position, _LeftHandedSpatulaPosition.rotation);
        }
        else
        {
            _SpatulaSelector.transform.SetPositionAndRotation(_RightHandedSpatulaPosition.position, _RightHandedSpatulaPosition.rotation);
        }
    }

    void Update()
    {

    }

    public Transform GetCooktopTransform()
    {
        return _CooktopTransform;
    }

    public Transform GetServingPlateTransform()
    {
        return _ServingPlateTransform;
    }
}
