/*
 * Spawns purchased fillings at a fixed list of spawn points and refills each point after its item
 * is taken. Spawn point i is paired with ItemData.Instance.Fillings[i]. On Start and after every
 * successful purchase, each empty point whose filling is owned gets a prefab loaded from Resources
 * under the Fillings folder and named by ItemID. That prefab is cached by the item's UniqueName.
 * When a point reports it is no longer occupied, a coroutine waits two seconds and instantiates
 * the cached prefab there again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class FillingsContainer : MonoBehaviour
{
    [SerializeField]
    private List<ItemSpawnPoint> _FillingSpawnPoints = new List<ItemSpawnPoint>();

    private Dictionary<string, Object> _LoadedPrefabs = new Dictionary<string, Object>();

    // Use this for initialization
    void Start ()
    {
        GameInstance.Instance.HandleItemPurchaseSuccessful += HandleItemPurchaseSuccessful;

        foreach (var spawnPoint in _FillingSpawnPoints)
        {
            spawnPoint.OnOccupiedStatusChanged += OnSpawnPointStatusChanged;
        }

        UpdateSpawningPoints();
    }

    void UpdateSpawningPoints()
    {
        // Fillings is read at the spawn point index, so it needs at least as many entries as there
        // are spawn points.
        for (int i = 0; i < _FillingSpawnPoints.Count; ++i)
        {
            // Points that already hold an item are skipped, so running this again after a purchase
            // fills only newly owned fillings.
            if (_FillingSpawnPoints[i].SpawnItem == null && PersistentData.Instance.ReturnItemAvailability(ItemData.Instance.Fillings[i].ItemID, ItemData.Instance.Fillings[i].ItemID + "00") == (int)ItemIndicator.OWNED)
            {
                string filePath = Path.Combine("Fillings", ItemData.Instance.Fillings[i].ItemID);
                Object loadedFilling = Resources.Load(filePath);
                if (loadedFilling == null)
                {
                    Debug.LogError("Unable to load Filling: " + ItemData.Instance.Fillings[i].ItemID);
                    // A failed load skips just this point, and the remaining points still spawn.
                    continue;
                }

                GameObject go = Instantiate(loadedFilling, _FillingSpawnPoints[i].transform) as GameObject;
                ChoosableItem choosable = go.GetComponentInChildren<ChoosableItem>();
                if (choosable == null)
                {
                    Debug.LogError("Created a filling that is missing a choosable item! (" + ItemData.Instance.Fillings[i].ItemID + ")");
                    continue;
                }

                // Dictionary.Add throws on a key that is already present, so each filling's
                // UniqueName may be registered only once.
                _LoadedPrefabs.Add(choosable.BaseItemInfo.UniqueName, loadedFilling);

                _FillingSpawnPoints[i].HandleSpawned(choosable.BaseItemInfo);
            }
        }
    }

    void HandleItemPurchaseSuccessful(string inItemCategory, string inItemID)
    {
        UpdateSpawningPoints();
    }

    void OnSpawnPointStatusChanged(ItemSpawnPoint inSpawnPoint)
    {
        if (!inSpawnPoint.IsOccupied)
        {
            // Only the change to unoccupied starts a respawn; becoming occupied does nothing.
            StartCoroutine(DelaySpawnItem(inSpawnPoint));
        }
    }

    private IEnumerator DelaySpawnItem(ItemSpawnPoint inSpawnPoint)
    {
        yield return new WaitForSeconds(2);
        // Finds the prefab by the name of the item this point last spawned, cached earlier by
        // UpdateSpawningPoints.
        var newItem = Instantiate(_LoadedPrefabs[inSpawnPoint.SpawnItem.UniqueName], inSpawnPoint.transform) as GameObject;
        var choosable = newItem.GetComponentInChildren<ChoosableItem>();
        inSpawnPoint.HandleSpawned(choosable.BaseItemInfo);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
