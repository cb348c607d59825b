/*
 * Fills the shop detail page for one item: header, description, price, buy button, upgrade
 * buttons, an optional skin button, a 3D preview loaded from Resources and, for music, a preview
 * track. SetListing chooses which entry to show. For items with upgrades, it picks the next
 * buyable upgrade, or else the last owned one. SwitchListing changes the entry when an upgrade
 * button is pressed. The ShopCategory set by SetListing decides the preview path and whether
 * enabling fades music in. ExitListingPage tears down the preview and audio, and GetPrice reads
 * the price back from the label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITabletItemListing : MonoBehaviour {
    [SerializeField]
    private Text _HeaderLabel;
    [SerializeField]
    private Text _Description;
    [SerializeField]
    private GameObject _ObjPreviewParent;
    [SerializeField]
    private GameObject _ObjPreviewGroup;
    [SerializeField]
    private UITabletUpgradeButton[] _UpgradeButtons;
    [SerializeField]
    private Text _PriceLabel;
    [SerializeField]
    private UITabletModeButton _BackButton;
    [SerializeField]
    private GameObject _PriceButtonGroup;
    [SerializeField]
    private UITabletBuyButton _BuyButton;
    [SerializeField]
    private GameObject _LockedButton;
    [SerializeField]
    private AudioSource _AudioSource;
    [SerializeField]
    private UITabletSetSkin _SetSkinBtn;

    private GameObject _CurrentPreviewObj;
    /// <summary>
    /// Before SetListing runs, this holds the enum's default value.
    /// </summary>
    private UITabletManager.State ShopCategory;
    /// <summary>
    /// The upgrade button for the entry currently shown; SwitchListing resets it and UpdateButton
    /// marks it bought. The no-upgrades branch of SetListing leaves it unchanged.
    /// </summary>
    private UITabletButton PrevButton;
    private AudioClip LoadedTrack;
	private bool FullyUpgraded;
    private BaseItem CurrentListing;
    private string BaseItemID;

    void OnEnable ()
    {
        // Music fades in on enable only for music listings, using the clip that SetListing
        // assigned.
        if (ShopCategory == UITabletManager.State.ShopMusic)
        {
            StartCoroutine(FadeInMusic());
        }
        _ObjPreviewGroup.SetActive(true);
    }
	
	public void SetListing (BaseItem newListing, UITabletManager.State newState)
    {
        ShopCategory = newState;
        _BackButton.SetBackButtonDest(newState);
        _BackButton.ButtonReset();
        BaseItemID = newListing.ItemID;

        // upgradeIndex starts at -1 and goes up once per owned upgrade. For example, with three
        // upgrades and the first two owned, it ends at 1.
        int upgradeIndex = -1;
        // Every upgrade button is reset and hidden first; only those with availability above zero
        // are shown again below.
        for(int i = 0; i < _UpgradeButtons.Length; i++)
        {
            _UpgradeButtons[i].ButtonReset();
            _UpgradeButtons[i].gameObject.SetActive(false);
        }

        if (newListing.Upgrades != null)
        {
			// FullyUpgraded starts true, and any upgrade that is not owned clears it.
			FullyUpgraded = true;
			foreach (BaseItem item in newListing.Upgrades)
            {
                if(PersistentData.Instance.ReturnItemAvailability(newListing.ItemID,item.ItemID) == (int)ItemIndicator.OWNED)
                {
                    upgradeIndex++;
                }
                else
                {
                    FullyUpgraded = false;
                }
            }

            // If an upgrade follows the last owned one and its availability is above zero, it
            // becomes the shown entry with its price and buy button. For example, with one of
            // three upgrades owned, index 0 becomes 1 when Upgrades[1] is available. Otherwise
            // FullyUpgraded is forced true and the last owned upgrade is shown.
            if (upgradeIndex+1< newListing.Upgrades.Length && PersistentData.Instance.ReturnItemAvailability(newListing.ItemID, newListing.Upgrades[upgradeIndex + 1].ItemID)>0)
            {
                upgradeIndex++;
                _PriceLabel.text = newListing.Upgrades[upgradeIndex].Price.ToString();
                _BuyButton.SetInfo(newListing.Upgrades[upgradeIndex],newListing.ItemID,_UpgradeButtons[upgradeIndex]);
                _UpgradeButtons[upgradeIndex].SetUnlockedBuyable();
            }
            else
            {
                FullyUpgraded = true;
            }

            _HeaderLabel.text = LocalizationManager.Instance.Get(newListing.Upgrades[upgradeIndex].ItemID);
            _Description.text = LocalizationManager.Instance.Get(newListing.Upgrades[upgradeIndex].Description);           
            _UpgradeButtons[upgradeIndex].ButtonActivated();


            for (int i = 0; i < newListing.Upgrades.Length; i++)
            {

                if(newListing.Upgrades[i] != null)
                {
                    int tmpStatus = PersistentData.Instance.ReturnItemAvailability(newListing.ItemID, newListing.Upgrades[i].ItemID);

                    if (tmpStatus > 0)
                    {
                        _UpgradeButtons[i].gameObject.SetActive(true);
                        // The shown entry's button gets status 1 instead of its stored
                        // availability.
                        if(i == upgradeIndex)
                        {
                            _UpgradeButtons[i].SetInfo(newListing.ItemID, newListing.Upgrades[i], 1);
                        }
                        else
                        {
                            _UpgradeButtons[i].SetInfo(newListing.ItemID, newListing.Upgrades[i], tmpStatus);
                        }  
                    }
                }   
            }

            PrevButton = _UpgradeButtons[upgradeIndex];
            LoadNewPreviewObj(newListing.Upgrades[upgradeIndex].ItemID);
            CurrentListing = newListing.Upgrades[upgradeIndex];
        }
        else
        {
			FullyUpgraded = false;
			// Without upgrades, only ownership of the item itself decides FullyUpgraded.
			if (PersistentData.Instance.ReturnItemAvailability (newListing.ItemID, newListing.ItemID) == (int)ItemIndicator.OWNED) 
			{
				FullyUpgraded = true;
			}
            _HeaderLabel.text = LocalizationManager.Instance.Get(newListing.ItemID);
            _Description.text = LocalizationManager.Instance.Get(newListing.Description);
            _PriceLabel.text = newListing.Price.ToString();
            _BuyButton.SetInfo(newListing,null,null);
            LoadNewPreviewObj(newListing.ItemID);
            CurrentListing = newListing;

            // A NEW item is marked SEEN once its detail page is opened.
            if(PersistentData.Instance.ReturnItemAvailability(newListing.ItemID, newListing.ItemID) == (int)ItemIndicator.NEW)
            {
                PersistentData.Instance.SetItemAvailability(newListing.ItemID, newListing.ItemID, (int)ItemIndicator.SEEN);
            }

        }

        _ObjPreviewGroup.SetActive(true);

        // Status 0 hides the price group and status 2 shows an active buy button. The skin button
        // appears only when the entry is owned and the base item ID contains "Skin".
        if (FullyUpgraded)
        {
            SetBuyButton(0);
			if (BaseItemID.Contains("Skin"))
            {
                SetSkinButton(true);
            }
        }
        else
        {
            SetBuyButton(2);
            SetSkinButton(false);
        }

        if(newState == UITabletManager.State.ShopMusic)
        {
            // The clip is loaded from Resources under "Music/<ItemID>"; the as cast yields null if
            // the asset is missing or is not an AudioClip.
            LoadedTrack = Resources.Load("Music/" + newListing.ItemID) as AudioClip;
            _AudioSource.clip = LoadedTrack;
        }
    }

    private IEnumerator FadeInMusic()
    {
        _AudioSource.Play();
        // Volume rises by 0.05 per frame until it reaches 0.5. Starting from 0, as left by
        // ExitListingPage, that takes about ten frames.
        while(_AudioSource.volume < 0.5f)
        {
            _AudioSource.volume += 0.05f;
            yield return null;
        }

    }

    public void SwitchListing(BaseItem newListing, int buyStatus, UITabletButton newButton)
    {
        // This is called with the pressed upgrade button; newButton is cast to
        // UITabletUpgradeButton when passed to the buy button.
        CurrentListing = newListing;
        _HeaderLabel.text = LocalizationManager.Instance.Get(newListing.ItemID);
        _Description.text = LocalizationManager.Instance.Get(newListing.Description);
        _PriceLabel.text = newListing.Price.ToString();
        // The previously shown button is reset before it is replaced, so only the new one stays
        // highlighted.
        PrevButton.ButtonReset();
        PrevButton = newButton;
        _BuyButton.SetInfo(newListing,BaseItemID,(UITabletUpgradeButton)newButton);
        SetBuyButton(buyStatus);
        if (BaseItemID.Contains("Skin") && buyStatus == 0)
        {
            SetSkinButton(true);
        }
        else
        {
            SetSkinButton(false);
        }
        LoadNewPreviewObj(newListing.ItemID);
    }

    public int GetPrice()
    {
        int price = 0;
        // The price is read back from the label text; if the text does not parse, the result is 0.
        int.TryParse(_PriceLabel.text, out price);
        return price;
    }

    private void SetSkinButton(bool setBtn)
    {
        _SetSkinBtn.gameObject.SetActive(setBtn);
        // SetInfo runs even when the button is hidden, so it always holds the current entry's ID.
        _SetSkinBtn.SetInfo(CurrentListing.ItemID);
    }

    public void SetBuyButton(int buyStatus)
    {
        _BuyButton.ButtonReset();

        // An unaffordable entry drops from status 2 to 1, while an owned entry (0) stays 0. For
        // example, price 500 with cash 300 and status 2 shows an inactive buy button.
        if(CurrentListing.Price > PersistentData.Instance.Cash && buyStatus > 0)
        {
            buyStatus = 1;
        }

        switch (buyStatus)
        {
            case 0:
                _PriceButtonGroup.SetActive(false);
                break;
            case 1:
                _PriceButtonGroup.SetActive(true);
                _BuyButton.gameObject.SetActive(true);
                _BuyButton.ButtonInactive();
                break;
            case 2:
                _PriceButtonGroup.SetActive(true);
                _BuyButton.gameObject.SetActive(true);
                _BuyButton.ButtonReset();
                break;

        }
    }

    public void ExitListingPage()
    {
        // The preview instance is destroyed and the audio is stopped. Volume is reset to 0 so the
        // next fade starts from silence, and the loaded track's sample data is released.
        Destroy(_CurrentPreviewObj);
        _ObjPreviewGroup.SetActive(false);
        _AudioSource.Stop();
        _AudioSource.volume = 0f;
        _AudioSource.clip = null;
        if (LoadedTrack != null)
        {
            LoadedTrack.UnloadAudioData();
        }
    }

    public UITabletManager.State GetShopCategory()
    {
        return ShopCategory;
    }

    public void UpdateButton()
    {
        PrevButton.GetComponent<UITabletUpgradeButton>().SetBought();
    }

    private void LoadNewPreviewObj(string itemID)
    {
        if (ShopCategory == UITabletManager.State.ShopFood)
        {
            // Food item IDs lose their last two characters before the lookup. For example, "Pie01"
            // would become "Pie".
            itemID = itemID.Substring(0, itemID.Length - 2);
        }
        if (ShopCategory == UITabletManager.State.ShopMusic)
        {
            // Every music listing shares the single preview "Shop/Music".
            itemID = "Music";
        }
        if (ShopCategory == UITabletManager.State.ShopAccessories)
        {
            itemID = "Accessories/" + itemID;
        }
        GameObject tmpPreviewObj = Resources.Load("Shop/" + itemID) as GameObject;
        // When no matching prefab exists, "Shop/Temp" is used instead.
        if (tmpPreviewObj == null)
        {
            tmpPreviewObj = Resources.Load("Shop/Temp") as GameObject;
        }
        Destroy(_CurrentPreviewObj);
        _CurrentPreviewObj = Instantiate(tmpPreviewObj);
        _CurrentPreviewObj.transform.parent = _ObjPreviewParent.transform;
        _CurrentPreviewObj.transform.localPosition = Vector3.zero;
        // Only the root object's layer is set; child objects keep their own layers.
        _CurrentPreviewObj.layer = 17;
        if(_CurrentPreviewObj.GetComponent<ShopPreviewNoRotation>() != null)
        {
            // A preview carrying ShopPreviewNoRotation switches off the preview parent's
            // Animation.
            _ObjPreviewParent.GetComponent<Animation>().enabled = false;
        }
    }
}
