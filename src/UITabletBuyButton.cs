/*
 * Handles a confirmed shop purchase. After a successful purchase it refreshes the cash label and
 * marks the listing button bought. It then updates the shop and spending achievement counters and
 * grants items that come with certain equipment. Next it counts the purchase under its shop
 * category and checks for new recipes and achievements. New recipes show a popup; new achievements
 * switch the tablet to the achievements page. SetInfo must be called first to give the button the
 * item it buys.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabletBuyButton : UITabletButton 
{
	[SerializeField] UITabletDisplayCash _CashLabel;
	[SerializeField] UITabletItemListing _ItemListingManager;
	[SerializeField] UITabletPopupNotification _NewRecipeUnlocked;
	[SerializeField] UITabletUnlockedAchievements _AchievementsPage;

	private BaseItem _ItemInfo;
	private string _BaseID;
	private UITabletUpgradeButton _ListingButton;

	//Execute when button pressed
	public override void TriggerButton()
	{
		// Nothing below runs unless the purchase manager accepts the purchase of this item ID
		// under its base ID.
		if(PurchaseManager.Instance.TryPurchaseItem(_ItemInfo.ItemID, _BaseID))
		{
			_CashLabel.RefreshLabel();
			
			if(_ListingButton != null)
			{
				_ListingButton.SetBought();
			}

			// Pass info to achievements
			PersistentData.Instance.UpdateAchievementValue("Shop", _ItemInfo.ItemID, 1, true);
			PersistentData.Instance.UpdateAchievementValue("Shop", "Buy", 1, true);
			// TotalSpent grows by the price the listing manager reports for the current item.
			PersistentData.Instance.UpdateAchievementValue("Stats", "TotalSpent", _ItemListingManager.GetPrice(), true);
			
			// Unlock secondary items
			switch(_ItemInfo.ItemID)
			{
			case "Trompo00":
				// Buying these stations also grants their matching food; the result of that second
				// purchase is not checked.
				PurchaseManager.Instance.TryPurchaseItem("AlPastor00", "AlPastor");
				break;
				
			case "MoleStation00":
				PurchaseManager.Instance.TryPurchaseItem("Mole00", "Mole");
				break;
			
			case "DeepFryer00":
				PurchaseManager.Instance.TryPurchaseItem("Snapper00", "Snapper");
				break;
				
			default:
				break;
			}
			
			// Unlock all items in secondary category - make sure table and file are properly ordered
			// Soda machines at the moment
			switch(_ItemInfo.ItemID)
			{
			case "SodaMachine00":
				// Each soda machine makes its flavor variants owned by base ID and variant ID.
				// They are set straight in persistent data and cost nothing.
				PersistentData.Instance.SetItemAvailability("Cola", "Cola00", (int)ItemIndicator.OWNED);
				break;
				
			case "SodaMachine01":
				PersistentData.Instance.SetItemAvailability("Orange", "Orange00", (int)ItemIndicator.OWNED);
				break;
				
			case "SodaMachine02":
				PersistentData.Instance.SetItemAvailability("Tamarind", "Tamarind00", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Tamarind", "Tamarind01", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Cola", "Cola01", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Orange", "Orange01", (int)ItemIndicator.OWNED);
				break;
				
			// This machine grants no extra flavors.
			case "SodaMachine03":
				break;
				
			case "SodaMachine04":
				PersistentData.Instance.SetItemAvailability("Horchata", "Horchata00", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Horchata", "Horchata01", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Horchata", "Horchata02", (int)ItemIndicator.OWNED);
				
				PersistentData.Instance.SetItemAvailability("Tamarind", "Tamarind02", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Cola", "Cola02", (int)ItemIndicator.OWNED);
				PersistentData.Instance.SetItemAvailability("Orange", "Orange02", (int)ItemIndicator.OWNED);
				break;
				
			default:
				break;
			}
			
			//Special merchandise achievement
			if(_ItemInfo.ItemID.Length > 6)
			{
				if(_ItemInfo.ItemID.Substring(0, 7) == "Special")
				{
					PersistentData.Instance.UpdateAchievementValue("Shop", "SpecialCharacters", 1, true);
				}
			}
			
			// Global item categorization
			switch(_ItemListingManager.GetShopCategory())
			{
			case UITabletManager.State.ShopAccessories:
				PersistentData.Instance.UpdateAchievementValue("Shop", "BuyAccess", 1, true);
				break;
				
			case UITabletManager.State.ShopEquipment:
				PersistentData.Instance.UpdateAchievementValue("Shop", "BuyEquip", 1, true);
				break;
				
			case UITabletManager.State.ShopFood:
				PersistentData.Instance.UpdateAchievementValue("Shop", "BuyIngreds", 1, true);
				break;
				
			case UITabletManager.State.ShopMusic:
				PersistentData.Instance.UpdateAchievementValue("Shop", "BuyMusic", 1, true);
				break;
				
			default:
				break;
			}
			
			// Check achievement and recipe unlocks
			List<string> unlockedItems = new List<string>();
			// The out parameter replaces the empty list with the recipes unlocked by this
			// purchase.
			RecipeManager.Instance.CheckRecipeUnlocks(out unlockedItems);
			
			if(unlockedItems.Count > 0)
			{
				_NewRecipeUnlocked.gameObject.SetActive(true);
				_NewRecipeUnlocked.SetNotifications("NewRecipe", unlockedItems);
			}
			
			// The same variable is reused for the new achievements; any count above zero triggers
			// the page switch below.
			unlockedItems = AchievementManager.Instance.ReturnNewAchievements();
			
			
			//This is the Achievement checking system
			if(unlockedItems.Count > 0)
			{
				// The tablet moves to the achievements page, and Listing is given as the state to
				// go back to afterwards.
				StartCoroutine(GameInstance.Instance.CurrentUITabletManager.SwitchPage(UITabletManager.State.UnlockedAchievements, this));
				_AchievementsPage.SetNewAchievements(unlockedItems, UITabletManager.State.Listing);
			}
		}
	}
	
	//Simple setter
	public void SetInfo( BaseItem itemInfo, string baseID, UITabletUpgradeButton listingButton = null)
	{
		// _ItemInfo is used in TriggerButton without a null check, so SetInfo has to run before a
		// press.
		_ItemInfo = itemInfo;
		_BaseID = baseID;
		
		if(listingButton != null)
		{
			// A null argument keeps whichever listing button was set before instead of clearing
			// it.
			_ListingButton = listingButton;
		}
	}
}
