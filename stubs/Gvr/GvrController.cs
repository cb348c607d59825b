// Stand-in for the Google VR SDK's controller: a device, so its state (buttons, touch, orientation,
// handedness) is what the host sets. GvrController is the SDK's older name for GvrControllerInput.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class GvrControllerInput
{
    public static event Action OnControllerInputUpdated;
    public static bool ClickButton { get; private set; }
    public static bool ClickButtonDown => _ClickDownFrame == Time.frameCount;
    public static bool ClickButtonUp => _ClickUpFrame == Time.frameCount;
    public static bool AppButtonDown => _AppDownFrame == Time.frameCount;
    public static bool IsTouching { get; private set; }
    public static Vector2 TouchPos { get; private set; }
    public static Quaternion Orientation { get; private set; } = Quaternion.identity;
    public static bool Recentered => _RecenterFrame == Time.frameCount;
    static int _ClickDownFrame = -1, _ClickUpFrame = -1, _AppDownFrame = -1, _RecenterFrame = -1;

    /// <summary>The host's hook: the click button pressed and held, or released, from the next frame.</summary>
    public static void SetClickButton(bool held)
    {
        if (held && !ClickButton) _ClickDownFrame = Time.frameCount + 1;
        if (!held && ClickButton) _ClickUpFrame = Time.frameCount + 1;
        ClickButton = held;
        OnControllerInputUpdated?.Invoke();
    }

    /// <summary>The host's hook: the app button pressed in the next frame.</summary>
    public static void PressAppButton() { _AppDownFrame = Time.frameCount + 1; OnControllerInputUpdated?.Invoke(); }

    /// <summary>The host's hook: the user recentres the controller, seen in the next frame.</summary>
    public static void Recenter() { _RecenterFrame = Time.frameCount + 1; OnControllerInputUpdated?.Invoke(); }

    /// <summary>The host's hook: a finger on the touchpad at a position (0..1 each way), or lifted (null).</summary>
    public static void SetTouch(Vector2? position)
    {
        IsTouching = position.HasValue;
        if (position.HasValue) TouchPos = position.Value;
        OnControllerInputUpdated?.Invoke();
    }

    /// <summary>The host's hook: the controller's orientation.</summary>
    public static void SetOrientation(Quaternion orientation) { Orientation = orientation; OnControllerInputUpdated?.Invoke(); }
}

public static class GvrController
{
    public static bool ClickButtonDown => GvrControllerInput.ClickButtonDown;
    public static Vector2 TouchPos => GvrControllerInput.TouchPos;
    public static Quaternion Orientation => GvrControllerInput.Orientation;
}

public static class GvrSettings
{
    public enum UserPrefsHandedness { Error = -1, Right = 0, Left = 1 }

    /// <summary>The device's handedness setting; the host may set it.</summary>
    public static UserPrefsHandedness Handedness { get; set; } = UserPrefsHandedness.Right;
}

/// <summary>Something that gives the player's pointing ray.</summary>
public interface IRayGiver
{
    Ray GetRay();
}

/// <summary>The tracked controller: it turns with the device's orientation, and its ray starts at its
/// transform and points along its forward.</summary>
public class GvrTrackedController : MonoBehaviour, IRayGiver
{
    public Ray GetRay() => new Ray(transform.position, transform.forward);

    void OnEnable()
    {
        GvrControllerInput.OnControllerInputUpdated += UpdatePose;
        UpdatePose();
    }

    void OnDisable() { GvrControllerInput.OnControllerInputUpdated -= UpdatePose; }

    void UpdatePose() { transform.localRotation = GvrControllerInput.Orientation; }
}

/// <summary>The controller's arm model: the values the game tunes.</summary>
public class GvrArmModel : MonoBehaviour
{
    public float addedElbowHeight;
    public float pointerTiltAngle = 15f;
}

namespace GVR.TransformControl
{
    /// <summary>Keeps a held object on a circle; the game only references it.</summary>
    public class SignedCircleConstraint : MonoBehaviour { }
}
