/*
 * Turns shop purchases and restored store purchases into saved ownership, spending and achievement
 * progress. Every change goes through PersistentData.Instance, whose setters write the save file
 * on each call. RestorePurchasesFromIAP maps store product IDs to items. TryPurchaseItem checks
 * the player's cash before it changes anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseManager {
  private static PurchaseManager _Instance = null;
  
  public PurchaseManager(){}

  public static PurchaseManager Instance
  {
    get
    {
      if(_Instance == null)
        _Instance = new PurchaseManager();

      return _Instance;
    }
  }

  public void RestorePurchasesFromIAP(List<string> inPurchasedProducts)
  {
    foreach(string productID in inPurchasedProducts)
    {
      BaseItem findResult;
      // Product IDs with no matching item are skipped.
      if(ItemData.Instance.TryGetItemFromIAPProductID(productID, out findResult))
      {
        // Items restored here are looked up with their own ID as both the category and the key.
        int availability = PersistentData.Instance.ReturnItemAvailability(findResult.ItemID, findResult.ItemID);

        // Items that are already OWNED or higher are left alone, so restoring again does not
        // repeat the success event or the Shop achievement.
        if(availability < (int)ItemIndicator.OWNED)
        {
          PersistentData.Instance.SetItemAvailability(findResult.ItemID, findResult.ItemID, (int)ItemIndicator.OWNED);
          GameInstance.Instance.HandleItemPurchaseSuccessful(findResult.ItemID, findResult.ItemID);
          PersistentData.Instance.UpdateAchievementValue("Shop", findResult.ItemID, 1);
        }
      }
    }
  }

    public bool TryPurchaseItem(string inItemID, string baseID)
    {
      BaseItem result = null;

      // If our base ID is invalid/null, its a base to be bought
      if(baseID == null && ItemData.Instance.TryGetItem(inItemID, out result))
      {
        // If Cash is 100 and Price is 150, this returns false before anything is written.
        if(PersistentData.Instance.Cash < result.Price)
          return false;

        // Each of these three calls writes the save file on its own. A base item bought here does
        // not raise HandleItemPurchaseSuccessful.
        PersistentData.Instance.SetItemAvailability(inItemID, inItemID, (int)ItemIndicator.OWNED);
        PersistentData.Instance.Cash -= result.Price;
        PersistentData.Instance.UpdateAchievementValue("Money", "TotalSpent", result.Price);
        return true;
      }
      else if(ItemData.Instance.TryGetItem(baseID, out result))
      {
        BaseItem itemToBuy = null;
        
        // If more than one upgrade has this ID, the last match is the one bought.
        for(int i = 0; i < result.Upgrades.Length; i++)
        {
          if(result.Upgrades[i].ItemID == inItemID)
          {
            itemToBuy = result.Upgrades[i];
          }
        }

        if(PersistentData.Instance.Cash < itemToBuy.Price)
          return false;

        // Ownership is stored under the base item's category, with the upgrade's ID as the key.
        PersistentData.Instance.SetItemAvailability(baseID, inItemID, (int)ItemIndicator.OWNED);
        PersistentData.Instance.Cash -= itemToBuy.Price;
        PersistentData.Instance.UpdateAchievementValue("Money", "TotalSpent", itemToBuy.Price);

        // We should only receive the event if we can afford it, for upgrades
        GameInstance.Instance.HandleItemPurchaseSuccessful(baseID, inItemID);
        Debug.Log("We're buying this! Item: " + itemToBuy.ItemID);

        return true;
      }

      return false;
    }
}
