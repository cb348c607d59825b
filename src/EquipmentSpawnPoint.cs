using UnityEngine;

/// <summary>
/// Holds one piece of equipment (a plate, a drink cup, a specialty station) and spawns it as its
/// child whenever it is enabled without one, so owners can read SpawnedEquipment from their Start.
/// </summary>
public class EquipmentSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private GameObject _EquipmentPrefab = null;

    /// <summary>
    /// The last piece spawned here. Owners may take it away (unparent it); it stays tracked until
    /// a new one is spawned, it is cleared, or it is destroyed.
    /// </summary>
    public GameObject SpawnedEquipment
    {
        get;
        private set;
    }

    /// <summary>
    /// OnEnable runs before any Start, and again each time a station is raised, so a re-enabled
    /// point whose equipment was destroyed spawns a fresh piece.
    /// </summary>
    void OnEnable()
    {
        if (SpawnedEquipment == null)
        {
            SpawnItem();
        }
    }

    /// <summary>
    /// Always spawns a new piece and tracks it instead of the old one, which is left where it is.
    /// </summary>
    public void SpawnItem()
    {
        GameObject instantiated = Instantiate(_EquipmentPrefab, transform.position, transform.rotation);
        // Placed under this spawn point, so GetComponentInParent finds the point from the equipment.
        instantiated.transform.parent = transform;

        SpawnedEquipment = instantiated;
    }

    /// <summary>
    /// Stops tracking the equipment without destroying it, e.g. when a customer carries the plate
    /// away; the next SpawnItem or enable makes a new one.
    /// </summary>
    public void ClearSpawnedEquipment()
    {
        SpawnedEquipment = null;
    }

    public void DestroyOldEquipment()
    {
        if (SpawnedEquipment != null)
        {
            Destroy(SpawnedEquipment);
        }

        SpawnedEquipment = null;
    }
}
