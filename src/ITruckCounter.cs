using UnityEngine;

/// <summary>
/// A counter of the truck that has a cooktop spot and a serving plate spot of its own.
/// </summary>
public interface ITruckCounter
{
    Transform GetCooktopTransform();
    Transform GetServingPlateTransform();
}
