/*
 * Shows the left-hand or the right-hand sloth hand object to match the controller handedness
 * setting, hiding the other. The check runs on enable, on start and on every controller input
 * update, and the input subscription is removed on destroy.
 */
using UnityEngine;

public class HandMeshSwapper : MonoBehaviour
{
    [SerializeField]
    GameObject _LeftSlothHand;

    [SerializeField]
    GameObject _SlothHand;

    void AdjustHandedness()
    {
        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
        {
            _LeftSlothHand.SetActive(true);
            _SlothHand.SetActive(false);
        }
        else
        {
            _LeftSlothHand.SetActive(false);
            _SlothHand.SetActive(true);
        }
    }

    void OnEnable()
    {
        AdjustHandedness();
    }

    // Use this for initialization
    void Start()
    {
        GvrControllerInput.OnControllerInputUpdated += OnControllerInputUpdated;
        AdjustHandedness();
    }

    /// Handles input updated event.
    protected virtual void OnControllerInputUpdated()
    {
        AdjustHandedness();
    }

    void OnDestroy()
    {
        GvrControllerInput.OnControllerInputUpdated -= OnControllerInputUpdated;
    }
}
