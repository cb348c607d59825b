/*
 * Owns one spot where an item sits. It can create an item as its child at start, records which
 * ItemInfo occupies it, and reports every occupied-status change through OnOccupiedStatusChanged.
 * When the global item-selected event names the recorded item, the spot empties; with a positive
 * respawn timer, it creates a fresh item after that delay while a particle object shows for 1.5
 * seconds. Other code can place its own item here by calling HandleSpawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawnPoint : MonoBehaviour
{
    [Header("Item Spawning")]
    [Header("OPTIONAL: Will spawn this prefab on start and track it")]
    [Header("With no respawn timer there will be no respawning")]
    [SerializeField]
    ItemInfo _ItemToSpawnOnStart;
    [SerializeField]
    float _RespawnTimer;
    [SerializeField]
    GameObject _RespawnParticlePrefab;
    
    /// <summary>
    /// Called when the occupied status of this spawn point changes.
    /// </summary>
    public System.Action<ItemSpawnPoint> OnOccupiedStatusChanged;

    /// <summary>
    /// When false, picking up the item never empties the spot, so it neither notifies nor respawns.
    /// </summary>
    [SerializeField]
    bool _ChangeOccupiedStatusOnPickup = true;

    public bool IsOccupied
    {
        get;
        private set;
    }

    public ItemInfo SpawnItem
    {
        get;
        private set;
    }

    public ItemInfo InstaniatedItem
    {
        get;
        private set;
    }

    /// <summary>
    /// Marks the spot occupied and notifies listeners even if it was already occupied;
    /// InstaniatedItem is not changed here.
    /// </summary>
    public void HandleSpawned(ItemInfo inBaseItemSpawned)
    {
        SpawnItem = inBaseItemSpawned;
        IsOccupied = true;

        if (OnOccupiedStatusChanged != null)
        {
            OnOccupiedStatusChanged(this);
        }
    }

    void Start()
    {
        GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableItemSelected;

        InstantiateItem();

        // With no particle assigned, a child named Particle is used instead and hidden until a
        // respawn.
        if(_RespawnParticlePrefab == null)
        {
            Transform particle = transform.Find("Particle");
            if(particle != null)
            {
                _RespawnParticlePrefab = particle.gameObject;
                _RespawnParticlePrefab.SetActive(false);
            }
        }
    }

    public void InstantiateItem()
    {
        //Instantiate object, set the spawned object as the child of this ItemSpawnPoint
        if (_ItemToSpawnOnStart != null)
        {
            GameObject instantiated = Instantiate(_ItemToSpawnOnStart.gameObject, transform.position, transform.rotation);
            instantiated.transform.parent = transform;

            InstaniatedItem = instantiated.GetComponent<ItemInfo>();
            
            // Records the new instance's ItemInfo, the one its pickup reports.
            HandleSpawned(InstaniatedItem);
        }
    }
    
    void HandleChoosableItemSelected(ChoosableItem inChoosableItem)
    {
        // Matching is by reference to the recorded ItemInfo, so only the item this spot last
        // registered frees it.
        if(IsOccupied && _ChangeOccupiedStatusOnPickup && inChoosableItem.BaseItemInfo == SpawnItem)
        {
            IsOccupied = false;

            if (OnOccupiedStatusChanged != null)
            {
                OnOccupiedStatusChanged(this);
            }

            if (_RespawnTimer > 0)
            {
                StartCoroutine(RespawnItem());
            }
        }
    }

    IEnumerator RespawnItem()
    {
        yield return new WaitForSeconds(_RespawnTimer);

        if (_RespawnParticlePrefab != null)
        {
            _RespawnParticlePrefab.SetActive(true);
        }

        // The particle is shown before the item appears and hidden 1.5 seconds later: a timer of 3
        // brings the item at 3 seconds and hides the particle at 4.5.
        InstantiateItem();

        yield return new WaitForSeconds(1.5f);

        if (_RespawnParticlePrefab != null)
        {
            _RespawnParticlePrefab.SetActive(false);
        }
    }
}
