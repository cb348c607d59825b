using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The customers' paths in a loaded environment: where they appear, the points they walk through,
/// the queue slots (slot 0 is where a customer orders), where they react to their food and where
/// they leave play. Handed to the spawner and the session through GameInstance once it starts.
/// </summary>
public class CustomerNavigationData : MonoBehaviour
{
    [SerializeField]
    private Transform _SpawnPoint = null;
    [SerializeField]
    private List<CharacterWaypoint> _WalkPoints = new List<CharacterWaypoint>();
    [SerializeField]
    private List<CharacterWaypoint> _QueuePoints = new List<CharacterWaypoint>();
    [SerializeField]
    private CharacterWaypoint _ReactionPoint = null;
    [SerializeField]
    private CharacterWaypoint _VanishPoint = null;

    public Transform SpawnPoint
    {
        get { return _SpawnPoint; }
    }

    public List<CharacterWaypoint> WalkPoints
    {
        get { return _WalkPoints; }
    }

    public List<CharacterWaypoint> QueuePoints
    {
        get { return _QueuePoints; }
    }

    public CharacterWaypoint ReactionPoint
    {
        get { return _ReactionPoint; }
    }

    public CharacterWaypoint VanishPoint
    {
        get { return _VanishPoint; }
    }

    /// <summary>
    /// Sent once, in Start: only listeners already subscribed then receive it. The spawner and the
    /// session subscribe in their own Start, in the truck's scene, before an environment loads.
    /// </summary>
    void Start()
    {
        if (GameInstance.Instance.HandleCustomerNavigationData != null)
        {
            GameInstance.Instance.HandleCustomerNavigationData(this);
        }
    }
}
