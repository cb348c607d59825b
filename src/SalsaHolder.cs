/*
 * Keeps one salsa dispenser ready at a fixed spawn point. One is spawned in Start. When it is
 * grabbed, a replacement is spawned two seconds later as a child of this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SalsaHolder : MonoBehaviour
{
    [SerializeField]
    private SalsaDispenser _SalsaPrefab;
    [SerializeField]
    private Transform _SalsaSpawnTransform;

    SalsaDispenser _SalsaDispenser;

    private void DispenserSelected()
    {
        // Unsubscribes first so that later grabs of the old dispenser trigger no further spawns;
        // only the newest dispenser is tracked.
        _SalsaDispenser.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected -= DispenserSelected;
        StartCoroutine(SpawnDelayed(2.0f));
    }

    IEnumerator SpawnDelayed(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        SpawnSalsa();

    }

    private void SpawnSalsa()
    {
        _SalsaDispenser = Instantiate(_SalsaPrefab, _SalsaSpawnTransform.position, _SalsaSpawnTransform.rotation, transform);
        _SalsaDispenser.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected += DispenserSelected;
    }

    // Use this for initialization
    void Start()
    {
        SpawnSalsa();
    }
}
