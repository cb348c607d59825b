/*
 * A list button for one upgrade item. SetInfo stores the item and its availability code and shows
 * the lock icon, the bought icon or neither. SetUnlockedBuyable and SetBought change the icons
 * later. On a press, TriggerButton turns the code into a number and passes it, the item and itself
 * to the UITabletItemListing on its parent.
 */
using UnityEngine;

public class UITabletUpgradeButton : UITabletButton {




	[SerializeField] UnityEngine.UI.Text _Label;
	[SerializeField] GameObject _LockIcon;
	[SerializeField] GameObject _BoughtIcon;
	[SerializeField] GameObject _NewIcon;

	BaseItem _UpgradeInfo;
	string _ParentID;
	int _AvailabilityNum;

	public bool purchasable;

	public void SetInfo(string parentID, BaseItem newInfo, int availabilityNum)
	{

		_UpgradeInfo = newInfo;

		_ParentID = parentID;

		_Label.text = LocalizationManager.Instance.Get(_UpgradeInfo.ItemID);

		_AvailabilityNum = availabilityNum;

		

		// Code 1 shows no icon, 2 shows the lock and saves 2 for this item under its parent, and 3
		// shows the bought icon. Any other value leaves the icons as they were.
		switch(_AvailabilityNum)
		{
			case 1:
				_LockIcon.SetActive(false);
				_NewIcon.SetActive(false);
				_BoughtIcon.SetActive(false);
				break;
				
			case 2:
				_LockIcon.SetActive(true);
				_NewIcon.SetActive(false);
				_BoughtIcon.SetActive(false);
				PersistentData.Instance.SetItemAvailability(parentID, _UpgradeInfo.ItemID, 2);
				break;
			case 3: //Bought, but still need to show unbought stuff as having a box.
				_LockIcon.SetActive(false);
				_NewIcon.SetActive(false);
				_BoughtIcon.SetActive(true);
				break;
			default:
				break;
		}
	}

	public void SetUnlockedBuyable()
	{
		_BoughtIcon.SetActive(false);
		_NewIcon.SetActive(false);
		_LockIcon.SetActive(false);
		purchasable = true;
	}

	public void SetBought()
	{
		_BoughtIcon.SetActive(true);
		_NewIcon.SetActive(false);
		_LockIcon.SetActive(false);
	}


	#region BaseButton
	public override void TriggerButton()
	{
		int sendBackNum = 0;
		// This icon-based value holds only for codes outside 0 to 3. The switch below overwrites
		// it for each of those codes.
		if(_BoughtIcon.activeSelf || _LockIcon.activeSelf)
		{
			sendBackNum = 0;
		}
		else
		{
			sendBackNum = 2;
		}


		switch(_AvailabilityNum)
		{
			

			case 0: //Default means it's always there
				sendBackNum = 0;
				break;
			//Means this was never unlocked. Shouldn't be clickable.
			case 1:
				sendBackNum = 2;
				break;

			//unlocked, but is not purchasable
			case 2:
				sendBackNum = 0;
				break;

			case 3: //Bought already, don't do anything
				sendBackNum = 0;
				break;

		}

		// The new icon is cleared on the first press, whatever the availability code is.
		if(_NewIcon.activeSelf)
		{
			_NewIcon.SetActive(false);
		}

		// The parent must carry a UITabletItemListing. Otherwise GetComponent returns null and
		// this call throws.
		transform.parent.GetComponent<UITabletItemListing>().SwitchListing(_UpgradeInfo, sendBackNum, this);
	}

	#endregion
}
