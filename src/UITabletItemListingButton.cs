/*
 * A grid button in the tablet shop or recipe list. For items, it shows the localized name and an
 * icon from Resources, and opens the listing page for its item and category. For recipes, it shows
 * a name from the recipe data and opens the recipe page. It then hides the new banner and records
 * availability 2 for that recipe.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITabletItemListingButton : UITabletButton {
    [SerializeField]
    private Image _IconImage;
    [SerializeField]
    private Text _IconLabel;
    [SerializeField]
    private GameObject _NewLabel;
    [SerializeField]
    private bool _IsRecipe;
    [SerializeField]
    private bool _IsMusic;
    [SerializeField]
    private Sprite[] _Frames;

    private BaseItem _ItemInfo;
    private UITabletManager.State _ShopCategory;
    private List<string> _Recipe;
    private string _RecipeStringID;

    private void Start()
    {
        // Random.Range with int arguments excludes the upper bound, so only frames 0 and 1 are
        // ever picked.
        if(!_IsRecipe && !_IsMusic)  {GetComponent<Image>().sprite = _Frames[Random.Range(0, 2)]; }
    }

    public void SetItemInfo(BaseItem itemInfo, UITabletManager.State setCategory)
    {
        _ItemInfo = itemInfo;
        _IconLabel.text = LocalizationManager.Instance.Get(itemInfo.ItemID);
        _ShopCategory = setCategory;      
        if (!_IsMusic && !_IsRecipe)
        {
            // The icon comes from "ShopIcons/<ItemID>"; if it is missing, "ShopIcons/Temp" is
            // used.
            Sprite tmpSprite = Resources.Load<Sprite>("ShopIcons/" + itemInfo.ItemID);
            if (tmpSprite == null)
            {
                tmpSprite = Resources.Load<Sprite>("ShopIcons/Temp");
            }
            _IconImage.sprite = tmpSprite;
        }
    }

    public void SetRecipeInfo(string newRecipe)
    {
        _Recipe = RecipeManager.Instance.Get(newRecipe);
        _RecipeStringID = newRecipe;
        // The label is taken from element 2 of the recipe list that RecipeManager returns.
        _IconLabel.text = _Recipe[2];
    }

    public void TurnOnNewBanner()
    {
        _NewLabel.SetActive(true);
    }

    public override void TriggerButton()
    {
        if (_IsRecipe)
        {
            // The recipe is handed to the manager after the page-switch coroutine has started.
            StartCoroutine(GameInstance.Instance.CurrentUITabletManager.SwitchPage(UITabletManager.State.RecipeListing, this));
            GameInstance.Instance.CurrentUITabletManager.SetRecipe(_Recipe);
            _NewLabel.SetActive(false);
            PersistentData.Instance.UpdateRecipeAvailability(_RecipeStringID, 2);
        }
        else
        {
            // In this branch the listing page is filled before the switch to it starts, the
            // reverse of the recipe branch above.
            GameInstance.Instance.CurrentUITabletManager.SetListingPage(_ItemInfo, _ShopCategory);
            StartCoroutine(GameInstance.Instance.CurrentUITabletManager.SwitchPage(UITabletManager.State.Listing, this));
        }
    }
}
