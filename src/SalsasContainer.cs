/*
 * Fills the salsa spawn points with the salsas the player owns, once at Start and again after
 * every successful purchase. Each salsa prefab is loaded from Resources by its item ID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class SalsasContainer : MonoBehaviour
{
    [SerializeField]
    private List<SalsaSpawnPoint> _SalsasSpawnPoints = new List<SalsaSpawnPoint>();

    // Use this for initialization
    void Start()
    {
        UpdateSpawningPoints();
        GameInstance.Instance.HandleItemPurchaseSuccessful += HandleItemPurchaseSuccessful;
    }

    void HandleItemPurchaseSuccessful(string inItemCategory, string inItemID)
    {
        UpdateSpawningPoints();
    }

    void UpdateSpawningPoints()
    {
        // Salsa i from ItemData goes to spawn point i, so the list needs at least as many points
        // as there are salsas.
        for (int i = 0; i < ItemData.Instance.Salsas.Count; ++i)
        {
            // Points that already have a prefab are skipped, so repeated calls only fill salsas
            // that have become owned since the last call.
            if (_SalsasSpawnPoints[i].SpawnItem == null && PersistentData.Instance.ReturnItemAvailability(ItemData.Instance.Salsas[i].ItemID, ItemData.Instance.Salsas[i].ItemID + "00") == (int)ItemIndicator.OWNED)
            {
                // Prefabs are expected under a Resources folder at Salsas/<ItemID>; a missing one
                // is logged and skipped.
                string finalPath = Path.Combine("Salsas", ItemData.Instance.Salsas[i].ItemID);
                GameObject loadedSalsa = Resources.Load(finalPath) as GameObject;
                if (loadedSalsa == null)
                {
                    Debug.LogError("Unable to load Salsa: " + ItemData.Instance.Salsas[i].ItemID);
                    continue;
                }
                SalsaDispenser salsaSpawnItem = loadedSalsa.GetComponent<SalsaDispenser>();
                if (salsaSpawnItem == null)
                {
                    Debug.LogError("Created a salsa that is missing a choosable item! (" + salsaSpawnItem + ")");
                    continue;
                }
                _SalsasSpawnPoints[i].SetAndSpawn(salsaSpawnItem);
            }
        }
    }
}
