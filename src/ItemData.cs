/*
 * Holds the game's item catalogue, loaded from the JSON text asset at Data/Items into ten category
 * lists, and links it to the saved availability kept by PersistentData. Lookups by item ID, IAP
 * product ID, achievement ID or accessory type scan those lists in a fixed category order and
 * return the first match. UpdateNewShopItems marks items and upgrades whose achievement appears in
 * a given list. BuildItemsDictionary merges each item's initial availability into an existing
 * per-item dictionary without overwriting saved values. The Get…AsBaseList helpers flatten each
 * typed list into a new List<BaseItem>, so the shared routines can treat all categories alike.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Krill;
using Newtonsoft.Json;

public class ItemData {
    /// <summary>
    /// Created on the first read of Instance; every later read returns this same object, so the
    /// JSON is parsed once for the singleton.
    /// </summary>
    private static ItemData _Instance = null;
    /// <summary>
    /// Each public list's field name is the JSON property that PopulateObject fills, so renaming a
    /// field stops that category from loading out of Data/Items.
    /// </summary>
    public List<Filling> Fillings = new List<Filling>();
    public List<Topping> Toppings = new List<Topping>();
    public List<Salsa> Salsas = new List<Salsa>();
    public List<Drink> Drinks = new List<Drink>();
    public List<Equipment> Equipment = new List<Equipment>();
    public List<Music> Music = new List<Music>();
    public List<Accessories> Accessories = new List<Accessories>();
    public List<Decoration> Decorations = new List<Decoration>();
	public List<Postcard> Postcards = new List<Postcard>();
	public List<BaseItem> Misc = new List<BaseItem>();

	/// <summary>
	/// The public constructor also loads the file, so creating an instance directly gives a
	/// separate copy of the catalogue rather than the singleton.
	/// </summary>
	public ItemData(){
		LoadFile();
	}
    public static ItemData Instance {
        get{
			if(_Instance == null){
				_Instance = new ItemData();
			}
			return _Instance;
		}
    }
	
	/// <summary>
	/// Resources.Load returns null when no TextAsset exists at this path, and reading .text then
	/// throws. The lists start empty, so after PopulateObject each one holds exactly the JSON's
	/// entries for its category.
	/// </summary>
	void LoadFile(){
		string fileLocation = "Data/Items";
		
		TextAsset loadedFile = Resources.Load<TextAsset>(fileLocation);
		
		JsonConvert.PopulateObject(loadedFile.text, this);
	}
	
	/// <summary>
	/// Returns IDs of owned items for four categories only; any other ItemType returns null rather
	/// than an empty list, so callers must check for null. Ownership is read from the entry stored
	/// under the item ID with "00" appended; for example, item "Cola" is looked up as ("Cola",
	/// "Cola00").
	/// </summary>
	public List<string> GetUnlockedItemNames(ItemType itemType){
		List<string> names = new List<string>();
		switch(itemType){
		case ItemType.Drink:
			foreach(Drink current in Drinks){
				if(PersistentData.Instance.ReturnItemAvailability(current.ItemID, current.ItemID + "00") == (int)ItemIndicator.OWNED){
					names.Add(current.ItemID);
				}
			}
			break;
		case ItemType.Filling:
			foreach(Filling current in Fillings){
				if(PersistentData.Instance.ReturnItemAvailability(current.ItemID, current.ItemID + "00") == (int)ItemIndicator.OWNED){
					names.Add(current.ItemID);
				}
			}
			break;
		case ItemType.Salsa:
			foreach(Salsa current in Salsas){
				if(PersistentData.Instance.ReturnItemAvailability(current.ItemID, current.ItemID + "00") == (int)ItemIndicator.OWNED){
					names.Add(current.ItemID);
				}
			}
			break;
		case ItemType.Topping:
			foreach(Topping current in Toppings){
				if(PersistentData.Instance.ReturnItemAvailability(current.ItemID, current.ItemID + "00") == (int)ItemIndicator.OWNED){
					names.Add(current.ItemID);
				}
			}
			break;
		default:
			return null;
		}
		return names;
	}

    /// <summary>
    /// Runs CheckCategoryForUpdate over every category list except Postcards. Decorations are
    /// flagged so that their unlocked upgrades become owned rather than new.
    /// </summary>
    public void UpdateNewShopItems(List<string> achievements)
    {
        List<BaseItem> equipList = GetEquipmentAsBaseList();

        List<BaseItem> accessoriesList = GetAccessoriesAsBaseList();

        List<BaseItem> musicList = GetMusicAsBaseList();

        List<BaseItem> fillingsList = GetFillingsAsBaseList();

        List<BaseItem> toppingsList = GetToppingsAsBaseList();

        List<BaseItem> salsasList = GetSalsasAsBaseList();

        List<BaseItem> drinksList = GetDrinksAsBaseList();

        List<BaseItem> decorationsList = GetDecorationsAsBaseList();

		CheckCategoryForUpdate(equipList, achievements);
	
		CheckCategoryForUpdate(accessoriesList, achievements);
		
		CheckCategoryForUpdate(musicList, achievements);
		
		CheckCategoryForUpdate(fillingsList, achievements);
		
		CheckCategoryForUpdate(toppingsList, achievements);
		
		CheckCategoryForUpdate(salsasList, achievements);
		
		CheckCategoryForUpdate(drinksList, achievements);
		
		CheckCategoryForUpdate(decorationsList, achievements, true);
		
		CheckCategoryForUpdate(Misc, achievements);
		
    }
	
	/// <summary>
	/// For each achievement ID, scans the category. An item with upgrades is judged only by its
	/// upgrades' AchievementID, never its own, and each matching upgrade is stored under (parent
	/// ID, upgrade ID). An item without upgrades is stored under (its ID, its ID). Matches become
	/// NEW, except upgrades in the decoration pass, which become OWNED. An empty achievements list
	/// changes nothing.
	/// </summary>
	void CheckCategoryForUpdate(List<BaseItem> categoryList, List<string> achievements, bool decoration = false){
		
		for (int i = 0; i < achievements.Count; i++) {
            foreach (BaseItem item in categoryList) {
				if (item.Upgrades != null && item.Upgrades.Length > 0) {
					foreach (BaseItem upgradeItem in item.Upgrades) {
						if (upgradeItem.AchievementID == achievements[i]) {
							Debug.Log("THIS ITEM CAN NOW BE BOUGHT: " + upgradeItem.ItemID);
                            if (decoration)
                            {
                                PersistentData.Instance.SetItemAvailability(item.ItemID, upgradeItem.ItemID, (int)ItemIndicator.OWNED);
                            }else{
                                PersistentData.Instance.SetItemAvailability(item.ItemID, upgradeItem.ItemID, (int)ItemIndicator.NEW);
                            }
						}
					}
				} else if (item.AchievementID == achievements[i]) {
                    // Plain items become NEW even in the decoration pass; only upgrades honour the
                    // decoration flag.
                    Debug.Log("THIS ITEM CAN NOW BE BOUGHT: " + item.ItemID);
					PersistentData.Instance.SetItemAvailability(item.ItemID, item.ItemID, (int)ItemIndicator.NEW);
				}
			}
        }
	}
	
	
	/// <summary>
	/// Merges defaults into the saved dictionary. It is keyed by item ID, and each inner dictionary
	/// maps an upgrade ID, or the item's own ID when it has no upgrades, to an availability int. A
	/// missing item gets all its InitialAvailability values; an existing item keeps every saved
	/// value and only gains the upgrade keys it lacks. Example: saved A → {A1: 2}, with item A
	/// having upgrades A1 and A2, yields A → {A1: 2, A2: A2's InitialAvailability}.
	/// </summary>
	AchievementDictionary IterateThroughCategory(AchievementDictionary existingDictionary, List<BaseItem> categoryList){
		StringIntDictionary itemAvailability = null;
        foreach (BaseItem item in categoryList)
        {
            // On a hit, itemAvailability is the saved inner dictionary, which the else-if branch
            // below extends in place.
            if (!existingDictionary.TryGetValue(item.ItemID, out itemAvailability))
            {
                itemAvailability = new StringIntDictionary();
                if (item.Upgrades != null && item.Upgrades.Length > 0)
                {
                    foreach (BaseItem upgrade in item.Upgrades)
                    {
                        Debug.Log(item.ItemID + ", " + upgrade.ItemID + ": " + upgrade.InitialAvailability);
                        itemAvailability.Add(upgrade.ItemID, upgrade.InitialAvailability);
                    }

                }
                else
                {
                    itemAvailability.Add(item.ItemID, item.InitialAvailability);
                }
                // A repeated ItemID, later in the same or another category, takes the
                // existing-entry path instead of reaching this Add.
                existingDictionary.Add(item.ItemID, itemAvailability);
            }
            else if (item.Upgrades != null && item.Upgrades.Length > 0)
            {

                foreach (BaseItem upgrade in item.Upgrades)
                {
                    if (!itemAvailability.ContainsKey(upgrade.ItemID))
                    {
                        itemAvailability.Add(upgrade.ItemID, upgrade.InitialAvailability);

                    }
                }
                // This stores back the same inner dictionary. An existing item without upgrades
                // skips this branch and stays unchanged.
                existingDictionary[item.ItemID] = itemAvailability;
            }
        }
		
		return existingDictionary;
		
	}

    /// <summary>
    /// Feeds the dictionary through every category, Postcards and Misc included, and returns it.
    /// The argument is changed in place as well as returned, and it must not be null because
    /// TryGetValue is called on it.
    /// </summary>
    public AchievementDictionary BuildItemsDictionary(AchievementDictionary existingDictionary)
    {
		
		existingDictionary = IterateThroughCategory(existingDictionary, GetEquipmentAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetAccessoriesAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetMusicAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetFillingsAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetToppingsAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetSalsasAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetDrinksAsBaseList());
        existingDictionary = IterateThroughCategory(existingDictionary, GetDecorationsAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, GetPostcardsAsBaseList());
		existingDictionary = IterateThroughCategory(existingDictionary, Misc);
		
		return existingDictionary;

    }
	
	/// <summary>
	/// Searches the categories in a fixed order, Fillings first and Misc last, and returns the
	/// first item whose IAPProductID equals inProductID by ordinal string comparison. A product ID
	/// shared across items therefore resolves to the earlier category. A null inProductID matches
	/// the first item whose IAPProductID is null.
	/// </summary>
	public bool TryGetItemFromIAPProductID(string inProductID, out BaseItem outItem){
		
        foreach (Filling current in Fillings)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Topping current in Toppings)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Salsa current in Salsas)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Drink current in Drinks)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Equipment current in Equipment)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Music current in Music)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Accessories current in Accessories)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }
		
		
        foreach (Decoration current in Decorations)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Postcard current in Postcards)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (BaseItem current in Misc)
        {
            if (current.IAPProductID == inProductID)
            {
                outItem = current;
                return true;
            }
        }

        // outItem must be assigned on every path, so a miss sets it to null alongside returning
        // false.
        outItem = null;
        return false;
		
		
	}
	
	/// <summary>
	/// Uses the same search order and first-match rule as TryGetItemFromIAPProductID, but compares
	/// ItemID. Only top-level items are searched; entries nested in Upgrades are not.
	/// </summary>
	public bool TryGetItem(string inItemID, out BaseItem outItem)
	{
		
        foreach (Filling current in Fillings)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Topping current in Toppings)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Salsa current in Salsas)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Drink current in Drinks)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Equipment current in Equipment)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        foreach (Music current in Music)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }

        foreach (Accessories current in Accessories)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
        foreach (Decoration current in Decorations)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
        foreach (Postcard current in Postcards)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
        foreach (BaseItem current in Misc)
        {
            if (current.ItemID == inItemID)
            {
                outItem = current;
                return true;
            }
        }
		
        outItem = null;
        return false;
	}

	/// <summary>
	/// Each helper copies its typed list into a new List&lt;BaseItem&gt;, because
	/// List&lt;Equipment&gt; cannot be passed where List&lt;BaseItem&gt; is expected. Adding to or
	/// removing from the result does not change the catalogue lists.
	/// </summary>
	List<BaseItem> GetEquipmentAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Equipment equip in Equipment)
        {
            tempBaseList.Add(equip);
        }
        return tempBaseList;
    }

    List<BaseItem> GetAccessoriesAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Accessories accessories in Accessories)
        {
            tempBaseList.Add(accessories);
        }
        return tempBaseList;
    }

    List<BaseItem> GetMusicAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Music music in Music)
        {
            tempBaseList.Add(music);
        }
        return tempBaseList;
    }

    List<BaseItem> GetFillingsAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Filling filling in Fillings)
        {
            tempBaseList.Add(filling);
        }
        return tempBaseList;
    }

    List<BaseItem> GetToppingsAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Topping topping in Toppings)
        {
            tempBaseList.Add(topping);
        }
        return tempBaseList;
    }

    List<BaseItem> GetSalsasAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Salsa salsa in Salsas)
        {
            tempBaseList.Add(salsa);
        }
        return tempBaseList;
    }

    List<BaseItem> GetDrinksAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Drink drink in Drinks)
        {
            tempBaseList.Add(drink);
        }
        return tempBaseList;
    }

    List<BaseItem> GetDecorationsAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Decoration dec in Decorations)
        {
            tempBaseList.Add(dec);
        }
        return tempBaseList;
    }
	
	List<BaseItem> GetPostcardsAsBaseList()
    {
        List<BaseItem> tempBaseList = new List<BaseItem>();
        foreach (Postcard cards in Postcards)
        {
            tempBaseList.Add(cards);
        }
        return tempBaseList;
    }
	
	
	/// <summary>
	/// Returns a new list, which is empty when no accessory has the given Type.
	/// </summary>
	public List<Accessories> GetAccessoriesOfType(AccessoryType inType)
	{
		List<Accessories> outList = new List<Accessories>();

		foreach (Accessories current in Accessories)
		{
			if (current.Type == inType)
			{
				outList.Add(current);
			}
		}

		return outList;
	}

    /// <summary>
    /// Compares against top-level items only, so an upgrade unlocked by inAchievementID is not
    /// returned here; upgrades are matched in CheckCategoryForUpdate.
    /// </summary>
    public List<BaseItem> GetItemsMatchingAchievementID(string inAchievementID)
    {
        IEnumerable<BaseItem> matchingItems = from item in AllItems where item.AchievementID == inAchievementID select item;
        return matchingItems.ToList();
    }

    /// <summary>
    /// Rebuilt on every read, allocating nine intermediate lists plus the result. The category
    /// order is the same as in the TryGet searches.
    /// </summary>
    public List<BaseItem> AllItems
    {
        get
        {
            List<BaseItem> outList = new List<BaseItem>();
            outList.AddRange(GetFillingsAsBaseList());
            outList.AddRange(GetToppingsAsBaseList());
            outList.AddRange(GetSalsasAsBaseList());
            outList.AddRange(GetDrinksAsBaseList());
            outList.AddRange(GetEquipmentAsBaseList());
            outList.AddRange(GetMusicAsBaseList());
            outList.AddRange(GetAccessoriesAsBaseList());
            outList.AddRange(GetDecorationsAsBaseList());
            outList.AddRange(GetPostcardsAsBaseList());
            outList.AddRange(Misc);

            return outList;
        }
    }
}
