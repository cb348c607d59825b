/*
 * Handles a press on a tablet achievement button. A trophy button takes the current achievement
 * key from the page script, plays confetti and shows the description box with the localized title
 * and "Won" text. It then marks each item tied to that achievement as new in persistent data.
 * Postcards also become owned and are spawned; other items, apart from picture frames and the
 * Doll, are listed under a "new in store" line. A button that isn't a trophy hides the box.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabletAchievementButton : UITabletButton 
{
	[SerializeField] ParticleSystem _ConfettiVFX;
	[SerializeField] UITabletUnlockedAchievements _PageScript;
	[SerializeField] GameObject _DescBox;
	[SerializeField] UnityEngine.UI.Text _DescLabel;
	[SerializeField] bool _Trophy;
	[SerializeField] UITabletButton _ResetMe;
	[SerializeField] DecorationSpawnPoint _NewPostcard;

	//Executes when button pressed
	public override void TriggerButton()
	{
		if(_Trophy)
		{
			string achievementTextKey = _PageScript.GetCurrentAchievement();

			// A null or empty key means there is no current achievement, so only the reset step at
			// the end runs.
			if(!string.IsNullOrEmpty(achievementTextKey))
			{
				_ConfettiVFX.gameObject.SetActive(true);
				_ConfettiVFX.Play ();
				
				_DescBox.SetActive(true);
				_DescBox.GetComponent<Animation>().Play();
				
				string won = LocalizationManager.Instance.Get(achievementTextKey + "Won");
				
				// A leading '#' is cut from the localized Won text before it is shown, so "#Abc"
				// becomes "Abc".
				if(won[0] == '#')
				{
					won = won.Substring(1);
				}
				
				// Display info
				_DescLabel.text = "<color=#FFC300FF>" + LocalizationManager.Instance.Get(achievementTextKey) + "</color>: " + won;
				
				// Unlock item
				List<BaseItem> itemsMatchingAchievement = ItemData.Instance.GetItemsMatchingAchievementID(achievementTextKey);

				bool _TextShown = false ;

				foreach(BaseItem item in itemsMatchingAchievement)
				{
					string itemID = item.ItemID;

					// An item with no upgrades is unlocked under its own ID; otherwise its first
					// upgrade's ID is used as the unlocked variant.
					if(item.Upgrades == null)
					{
						PersistentData.Instance.SetItemAvailability(itemID, itemID, (int)ItemIndicator.NEW);
					}
					else
					{
						PersistentData.Instance.SetItemAvailability(itemID, item.Upgrades [0].ItemID, (int)ItemIndicator.NEW);
					}

					//To Check for things that are unlockable and buyable
					if(itemID.Substring (0,itemID.Length-2) == "Postcard")
					{
						// The base name is the ID without its last two characters, so "Postcard03"
						// gives "Postcard". Postcards are marked owned rather than only new, and
						// the spawn point is shown with that ID.
						PersistentData.Instance.SetItemAvailability(itemID, itemID, (int)ItemIndicator.OWNED );
						_NewPostcard.SetDecorationID( itemID ) ; 
						_NewPostcard.gameObject.SetActive(true);
					}
					else if(itemID.Substring (0,itemID.Length-2) != "PictureFrame" && itemID != "Doll" )
					{
						// The flag adds the NewInStore line once; every later store item is
						// appended after it, followed by a space.
						if(!_TextShown)
						{
							_DescLabel.text +=  "\n" + LocalizationManager.Instance.Get("NewInStore" ) ;
							_TextShown = true ; 
						}
						_DescLabel.text += LocalizationManager.Instance.Get(itemID) + " ";
					}
					else
					{
						// When the achievement has only this one picture frame or Doll, the label
						// is rebuilt from the title and the freshly fetched Won text, without the
						// color tag or the '#' trimming.
						if(itemsMatchingAchievement.Count == 1)
						{
							//fixes Picture frame things
							if(itemID.Substring (0,itemID.Length-2) != "PictureFrame" || itemID != "Doll"  ||  itemID.Substring (0,itemID.Length-2) == "Postcard") 
							{
								_DescLabel.text = LocalizationManager.Instance.Get(achievementTextKey) + ": " + LocalizationManager.Instance.Get(achievementTextKey + "Won");
							}
						}
					}
				}
			}
		}
		else
		{
			_DescBox.SetActive(false);
		}

		// The linked button is reset, which turns its collider back on and gives it its neutral
		// color.
		if(_PageScript.GetAchievementCount() > 0 || _Trophy)
		{
			_ResetMe.ButtonReset();
		}
	}

}
