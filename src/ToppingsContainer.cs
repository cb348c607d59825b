/*
 * Fills topping spawn points with owned topping prefabs loaded from Resources, and refills a point
 * two seconds after it becomes empty. Each loaded prefab is cached by its item's unique name so
 * that a refill can reuse it. A successful purchase runs the fill again so newly bought toppings
 * appear.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;

public class ToppingsContainer : MonoBehaviour {


    [SerializeField]
    private List<ItemSpawnPoint> _ToppingSpawnPoints = new List<ItemSpawnPoint>();
    private Dictionary<string, UnityEngine.Object> _LoadedPrefabs = new Dictionary<string, UnityEngine.Object>();

	void Start () {
        foreach (ItemSpawnPoint spawn in _ToppingSpawnPoints) {
            spawn.OnOccupiedStatusChanged += OnSpawnPointStatusChanged;
        }
        UpdateSpawningPoints();
        GameInstance.Instance.HandleItemPurchaseSuccessful += HandleItemPurchaseSuccessful;
	}

    void OnDestroy() {
        GameInstance.Instance.HandleItemPurchaseSuccessful -= HandleItemPurchaseSuccessful;
    }

    private void UpdateSpawningPoints() {
        // Topping i goes to spawn point i, so there must be at least as many points as toppings. A
        // point is filled only when it is empty and the topping's base upgrade, ItemID followed by
        // 00, is owned.
        for (int i = 0; i < ItemData.Instance.Toppings.Count; i++) {
            if (_ToppingSpawnPoints[i].SpawnItem == null 
                && PersistentData.Instance.ReturnItemAvailability(ItemData.Instance.Toppings[i].ItemID, ItemData.Instance.Toppings[i].ItemID + "00") 
                == (int)ItemIndicator.OWNED) {
                // Loads from Resources/Toppings/ItemID.
                string filePath = "Toppings" + Path.DirectorySeparatorChar + ItemData.Instance.Toppings[i].ItemID;
                UnityEngine.Object loadedObj = Resources.Load(filePath);
                if (loadedObj == null) {
                    Debug.LogError("Unable to load Topping: " + ItemData.Instance.Toppings[i].ItemID);
                    continue;
                }
                GameObject newItem = Instantiate(loadedObj, _ToppingSpawnPoints[i].transform) as GameObject;
                ChoosableItem choosable = newItem.GetComponentInChildren<ChoosableItem>();
                if (choosable == null) {
                    Debug.LogError("Created a topping that is missing a choosable item! (" + ItemData.Instance.Toppings[i].ItemID + ")");
                    continue;
                }
                // Dictionary.Add throws if this unique name is already cached.
                _LoadedPrefabs.Add(choosable.BaseItemInfo.UniqueName, loadedObj);
                _ToppingSpawnPoints[i].HandleSpawned(choosable.BaseItemInfo);
            }
        }
    }

    private void OnSpawnPointStatusChanged(ItemSpawnPoint inSpawnPoint) {
        // Only reacts when a point becomes empty, not when it is filled.
        if (!inSpawnPoint.IsOccupied) {
            StartCoroutine(DelaySpawnItem(inSpawnPoint));
        }
    }

    private IEnumerator DelaySpawnItem(ItemSpawnPoint inSpawnPoint) {
        yield return new WaitForSeconds(2.0f);
        // Looks up the cache by the item this point last spawned, so the point must first have
        // been filled by UpdateSpawningPoints.
        GameObject newItem = Instantiate(_LoadedPrefabs[inSpawnPoint.SpawnItem.UniqueName], inSpawnPoint.transform) as GameObject;
        ChoosableItem choosable = newItem.GetComponentInChildren<ChoosableItem>();
        inSpawnPoint.HandleSpawned(choosable.BaseItemInfo);
    }

    private void HandleItemPurchaseSuccessful(string inItemCategory, string inItemID) {
        UpdateSpawningPoints();
    }

	void Update () {
	
	}
}
