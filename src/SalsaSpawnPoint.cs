/*
 * A spawn slot that clones a given salsa dispenser prefab under itself and reports when it becomes
 * occupied or empty. SetAndSpawn stores the prefab and spawns the first copy. Each grab clears the
 * slot and notifies listeners. If the respawn time is positive, the grab also starts a coroutine
 * that spawns again with a brief particle effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SalsaSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private GameObject _RespawnParticlePrefab;

    public bool IsOccupied {get; private set;}
    public SalsaDispenser SpawnItem { get; private set; }
    public SalsaDispenser InstaniatedItem { get; private set; }
    public System.Action<SalsaSpawnPoint> OnOccupiedStatusChanged;
    [SerializeField]
    private float _RespawnTimer = 2.0f;

    // Use this for initialization
    void Start()
    {
        // With no particle assigned, a child named "Particle" is used instead and stays hidden
        // until a respawn.
        if(_RespawnParticlePrefab == null)
        {
            Transform particle = transform.Find("Particle");
            if (particle != null)
            {
                _RespawnParticlePrefab = particle.gameObject;
                _RespawnParticlePrefab.SetActive(false);
            }
        }
    }

    public void SetAndSpawn(SalsaDispenser inSalsaSpawnItem)
    {
        SpawnItem = inSalsaSpawnItem;
        InstantiateItem();
    }

    public void InstantiateItem()
    {
        // Does nothing until SetAndSpawn has supplied a prefab.
        if (SpawnItem != null)
        {
            GameObject clone = Instantiate(SpawnItem.gameObject, transform.position, transform.rotation);
            clone.transform.parent = transform;
            InstaniatedItem = clone.GetComponent<SalsaDispenser>();
            InstaniatedItem.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected += DispenserSelected;
            IsOccupied = true;
            if (OnOccupiedStatusChanged != null)
            {
                OnOccupiedStatusChanged(this);
            }
        }
    }

    void DispenserSelected()
    {
        // The IsOccupied guard and the unsubscribe below make each clone trigger at most one
        // respawn.
        if (IsOccupied)
        {
            InstaniatedItem.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected -= DispenserSelected;
            IsOccupied = false;
            if (OnOccupiedStatusChanged != null)
            {
                OnOccupiedStatusChanged(this);
            }
            if (_RespawnTimer > 0.0f)
            {
                StartCoroutine(RespawnItem());
            }
        }
    }
    private void OnDestroy()
    {
        // Halts any pending respawn coroutine.
        StopAllCoroutines();
    }
    IEnumerator RespawnItem()
    {
        yield return new WaitForSeconds(_RespawnTimer);
        if (_RespawnParticlePrefab != null)
        {
            _RespawnParticlePrefab.SetActive(true);
        }
        InstantiateItem();
        // The particle stays visible for 1.5 s after the new clone appears.
        yield return new WaitForSeconds(1.5f);
        if (_RespawnParticlePrefab != null)
        {
            _RespawnParticlePrefab.SetActive(false);
        }
    }
}
