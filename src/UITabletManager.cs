/*
 * Drives the in-game tablet as a page state machine. Buttons call SwitchPage with a target State.
 * It animates the current page out, deactivates it, records the new state, fills the incoming page
 * and animates it in. Shop, recipe and achievement pages are carousels of instantiated icons laid
 * out in columns. _ItemListingIcons keeps those icons in creation order, so each page covers a
 * fixed index range. The arrow buttons call DisableShopListings and EnableShopListings around a
 * slide to toggle one page of icons at a time. The instance registers itself on GameInstance at
 * Start, and session start and end events push the tablet to the recipe and wrap-up pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BeatTheBuzzStats;

public class UITabletManager : MonoBehaviour
{
	/// <summary>
	/// Pages the tablet can show. The four Shop states share _ShopPage and fall into the default
	/// branches of SwitchPage and PageAnimationTransition. Listing and RecipeListing are detail
	/// pages that return to the shop and recipe carousels without rebuilding them.
	/// </summary>
	public enum State
	{
		Home,
		ShopFood,
		ShopEquipment,
		ShopAccessories,
		ShopMusic,
		Achievements,
		Blog,
		Listing,
		Recipes,
		RecipeListing,
		Wrapup,
		UnlockedAchievements,
        UnlockFullGame
	}
	
	/// <summary>
	/// The length of its UITablet_SessionPos clip sets how long the wrap-up waits after a session
	/// ends.
	/// </summary>
	[SerializeField]
	private Animation _TabletAnimation;
	
	[SerializeField]
	private Animation _HomePage;
    [SerializeField]
    private Animation _ShopPage;
    [SerializeField]
    private Animation _ShopItemPage;
    [SerializeField]
    private Animation _BlogPage;
    [SerializeField]
    private Animation _AchievementsPage;
    [SerializeField]
    private Animation _RecipesPage;
    [SerializeField]
    private Animation _UnlockFullGame;

    /// <summary>
    /// Parents for recipe and achievement icons; shop icons are parented under _ShopItemPage
    /// instead.
    /// </summary>
    [SerializeField]
    private Transform _RecipesListingGroup;
    [SerializeField]
    private Transform _AchievementsListingGroup;
	
    [SerializeField]
    private Animation _ListingPage;
    [SerializeField]
    private Animation _RecipeListingPage;
    [SerializeField]
    private Animation _UnlockedAchievementsPage;

    [SerializeField]
    private GameObject _ItemListingIcon;
    [SerializeField]
    private GameObject _MusicListingIcon;
    [SerializeField]
    private GameObject _AchievementListingIcon;
    [SerializeField]
    private GameObject _RecipeListingIcon;
    /// <summary>
    /// Hidden while a session runs, and shown again when the session ends or the tablet is reset.
    /// </summary>
    [SerializeField]
    private GameObject _RecipeBackButton;

    [SerializeField]
    private UITabletPageButton _ShopArrowButtons;

    [SerializeField]
    private UITabletModeButton _ShopPageBackButton;

    [SerializeField]
    private UIWrapupScreen _WrapupScreen;

    [SerializeField]
    private ShowSpanishSub[] _RecipeListingSubs;

    /// <summary>
    /// Stored as _OldButton when Home switches to ShopEquipment, so it is reset on the next switch.
    /// </summary>
    [SerializeField]
    private UITabletModeButton _ShopEquipmentButton;
    [SerializeField]
    private GameObject _NoRecipeLabel;

	/// <summary>
	/// Changed only by SwitchPage, between the outgoing and incoming transitions.
	/// </summary>
	public State CurrentState
	{ get; private set;}
	public State PreviousState
	{ get; private set;}

    /// <summary>
    /// True from the start of SwitchPage until the incoming page begins animating.
    /// </summary>
    public bool IsSwitchingPage
    { get; private set; }

	/// <summary>
	/// Zero-based index of the last carousel page, not a count: 20 achievements give (20 - 1) / 8 =
	/// 2, so pages 0 to 2.
	/// </summary>
	public int _NumPages;
	/// <summary>
	/// Zero-based page on screen. It is reset to 0 whenever a carousel is built or destroyed, and
	/// moved only by DisableShopListings.
	/// </summary>
	public int _CurrentPageNum;
	
	/// <summary>
	/// Icons of the current carousel in creation order. With page size n, page p holds indices p*n
	/// to p*n+n-1, which the enable and disable methods rely on.
	/// </summary>
	List<GameObject> _ItemListingIcons;

	/// <summary>
	/// The button that opened the current page; it is reset at the next page switch.
	/// </summary>
	UITabletButton _OldButton;

    /// <summary>
    /// Set by SetListingPage and handed to the listing page when State.Listing is entered.
    /// </summary>
    private BaseItem _CurrentItemInfo;
    private State _CurrentCategory;

    /// <summary>
    /// Raised with the new state after the old page is deactivated and before the new page is
    /// filled.
    /// </summary>
    public Action<State> OnPageSwitch;
	
	// Use this for initialization
	void Start () 
	{
        // The mode and page buttons reach this manager through GameInstance, so it has to be
        // registered before they are used.
        GameInstance.Instance.CurrentUITabletManager = this;
		CurrentState = State.Home;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
	}

    /// <summary>
    /// Runs only while the tablet is active, because coroutines can't start on an inactive object.
    /// It opens the recipes page and hides its back button for the session.
    /// </summary>
    public void HandleGameSessionStarted(GameSession inGameSession)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SwitchPage(State.Recipes));
            _RecipeBackButton.SetActive(false);
        }
    }
	
    /// <summary>
    /// Waits, selects the tablet tool, then switches to the wrap-up page; UnlockFullGame below
    /// follows the same steps for its own page.
    /// </summary>
    private IEnumerator ShowWrapUp(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        
        GameInstance.Instance.CurrentToolManager.HandleToolSelected(ToolManager.ToolType.UITablet);
        StartCoroutine (SwitchPage(State.Wrapup));
    }

    public IEnumerator UnlockFullGame(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);

        GameInstance.Instance.CurrentToolManager.HandleToolSelected(ToolManager.ToolType.UITablet);
        StartCoroutine(SwitchPage(State.UnlockFullGame));
    }

	/// <summary>
	/// The wrap-up screen receives the session at once, while the page switch waits the length of
	/// the tablet's UITablet_SessionPos clip.
	/// </summary>
	public void HandleGameSessionEnded(GameSession inGameSession)
	{
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowWrapUp(_TabletAnimation["UITablet_SessionPos"].length));
            _WrapupScreen.HandleGameSession(inGameSession);
            _RecipeBackButton.SetActive(true);
        }
    }

    public void ChangeRecipeListingSubs(bool setSubs)
    {
        for (int i = 0; i < _RecipeListingSubs.Length; ++i)
        {
            _RecipeListingSubs[i].SetTabletPickedUp(setSubs);
        }
    }

    /// <summary>
    /// Coroutine that callers start through StartCoroutine. It waits one _HomePage clip length for
    /// the outgoing animation, swaps pages, then waits again before the wrap-up tally, so a switch
    /// takes about two clip lengths. The button argument, when given, is the button that triggered
    /// the switch.
    /// </summary>
    public IEnumerator SwitchPage(State newState, UITabletButton button = null)
    {
        IsSwitchingPage = true;
        bool shopPageTrans = false;

        // Kept because CurrentState is overwritten halfway through, and the load step needs to
        // know which page was left.
        State oldState = CurrentState;

        // Leaving a shop category for anything but Home or Listing animates only the item strip.
        // Its appear clip plays forward here and backward at the end, and the shop page itself
        // stays up.
        if (newState != State.Home && newState != State.Listing && (CurrentState == State.ShopAccessories
            || CurrentState == State.ShopEquipment || CurrentState == State.ShopFood || CurrentState == State.ShopMusic))
        {
            _ShopItemPage["UITablet_ShopItems_Appear"].time = 0.0f;
            _ShopItemPage["UITablet_ShopItems_Appear"].speed = 1.0f;
            _ShopItemPage.Play();
            shopPageTrans = true;
        }
        else
        {
            // CurrentState still names the old page here, so PageAnimationTransition animates the
            // old page out.
            PageAnimationTransition(true);
        }

        //wait before switching out button sprite could skip if you wanted to make it happen faster
        yield return new WaitForSeconds(_HomePage.clip.length);

        // A mode button that isn't a shop listing button, or an item listing button, is reset once
        // the outgoing animation ends. Other buttons stay as they are until they are replaced as
        // _OldButton.
        if (button != null && (button.GetComponent<UITabletModeButton>() != null && !button.GetComponent<UITabletModeButton>().IsShopListingButton 
            ||
            button.GetComponent<UITabletItemListingButton>() != null))
        {
            button.ButtonReset();
        }

        if (_OldButton != null)
        {
            _OldButton.ButtonReset();
        }

        _OldButton = button;
		
		// Deactivates the outgoing page. Carousels are destroyed when leaving Achievements, when
		// leaving Recipes for anything but RecipeListing, and when leaving a shop for Home. This
		// lets the detail pages return to an intact carousel.
		switch (CurrentState)
		{
            case State.Home:
                _HomePage.gameObject.SetActive(false);
                if (newState == State.ShopEquipment)
                {
                    _OldButton = _ShopEquipmentButton;
                }
                break;
            case State.Blog:
                _BlogPage.gameObject.SetActive(false);
                break;
            case State.Achievements:
                _AchievementsPage.gameObject.SetActive(false);
                DestroyCarousel();
                break;
            case State.Listing:
                _ListingPage.GetComponent<UITabletItemListing>().ExitListingPage();               
                _ListingPage.gameObject.SetActive(false);
                break;
            case State.Recipes:
                _RecipesPage.gameObject.SetActive(false);
                if (newState != State.RecipeListing)
                {
                    DestroyCarousel();
                }
                
                break;
            case State.RecipeListing:
                _RecipeListingPage.gameObject.SetActive(false);
                break;
            case State.Wrapup:
                _WrapupScreen.gameObject.SetActive(false);

                int statValue;
                // Each condition counts only when the stored value exists. Fewer than 8 rounds
                // played, or a GoBuySodaMachine value below 1, asks the tutorial loader for a
                // pending tutorial.
                if ((PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out statValue) && statValue < 8)
                    || (PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out statValue) && statValue < 1))
                {
                    GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>().CheckForTutorialToLoad();
                }
                break;
            case State.UnlockedAchievements:
                _UnlockedAchievementsPage.gameObject.SetActive(false);
                break;
            case State.UnlockFullGame:
                _UnlockFullGame.gameObject.SetActive(false);
                break;
            // Reached for the four shop states. A shop-to-shop switch leaves _ShopPage active and
            // only rebuilds the carousel.
            default:
                if (newState == State.Home)
                {
                    _ShopPage.gameObject.SetActive(false);
                    DestroyCarousel();
                }
                break;
        }
		
		// From here on, PageAnimationTransition and the load methods see the new page.
		CurrentState = newState;

        if (OnPageSwitch != null)
        {
            OnPageSwitch(CurrentState);
        }
		
		// Coming back from Listing keeps the existing shop carousel and page number; any other
		// arrival in a shop category rebuilds it. Recipes is likewise kept when coming back from
		// RecipeListing.
		if (oldState != State.Listing && (CurrentState == State.ShopAccessories || CurrentState == State.ShopEquipment || CurrentState == State.ShopFood || CurrentState == State.ShopMusic))
		{
			LoadShopCarousel();
		}
        else if (CurrentState == State.Recipes && oldState != State.RecipeListing)
        {
            LoadRecipeCarousel();
        }
        else if (CurrentState == State.Achievements)
        {
            LoadAchievementsCarousel();
        }
        else if (CurrentState == State.Listing)
        {
            // Uses whatever SetListingPage stored last, so that call has to come before switching
            // to Listing.
            _ListingPage.GetComponent<UITabletItemListing>().SetListing(_CurrentItemInfo, _CurrentCategory);
        }
        else if (CurrentState == State.Wrapup)
        {
        }

        // RefreshArrows first sets the arrows for the new carousel's page count, then the strip's
        // appear clip plays backward from its end.
        if (shopPageTrans)
        {
            _ShopArrowButtons.RefreshArrows();
            _ShopItemPage["UITablet_ShopItems_Appear"].time = _ShopItemPage.clip.length;
            _ShopItemPage["UITablet_ShopItems_Appear"].speed = -1.0f;
            _ShopItemPage.Play();
        }
        else
        {
            // Activates the new page and plays its transition backward, which is how pages are
            // shown.
            PageAnimationTransition(false);
        }

        // Cleared before the second wait, so IsSwitchingPage reads false while the new page is
        // still animating in.
        IsSwitchingPage = false;

        //wait for new list to come on screen
        yield return new WaitForSeconds(_HomePage.clip.length);

        // The tally starts only after the wrap-up screen has finished coming on screen.
        if (CurrentState == State.Wrapup)
        {
            LoadWrapUp();
        }
	}

    /// <summary>
    /// Only stores the values; SwitchPage to State.Listing applies them.
    /// </summary>
    public void SetListingPage(BaseItem itemInfo, State setCategory)
    {
        _CurrentItemInfo = itemInfo;
        _CurrentCategory = setCategory;
    }

    public void SetRecipe(List<string> newRecipe)
    {
        _RecipeListingPage.GetComponent<UITabletRecipeListing>().SetRecipe(newRecipe);
    }

    /// <summary>
    /// Picks the Animation of the page named by CurrentState; the default branch covers the four
    /// shop states. Each page needs a UITablet_PageTransition clip. Going out plays it forward from
    /// 0. Coming in activates the page first and plays it backward from clip.length, so one clip
    /// serves both directions.
    /// </summary>
    private void PageAnimationTransition(bool transOut)
    {
        Animation currentAnimation;

        switch (CurrentState)
        {
            case State.Home:
                currentAnimation = _HomePage;
                break;
            case State.Blog:
                currentAnimation = _BlogPage;
                break;
            case State.Achievements:
                currentAnimation = _AchievementsPage;
                break;
            case State.Listing:
                currentAnimation = _ListingPage;
                break;
            case State.Recipes:
                currentAnimation = _RecipesPage;
                break;
            case State.RecipeListing:
                currentAnimation = _RecipeListingPage;
                break;
            case State.Wrapup:
                currentAnimation = _WrapupScreen.GetComponent<Animation>();
                break;
            case State.UnlockedAchievements:
                currentAnimation = _UnlockedAchievementsPage;
                break;
            case State.UnlockFullGame:
                currentAnimation = _UnlockFullGame;
                break;
            default:
                currentAnimation = _ShopPage;
                break;
        }

        if (transOut)
        {
            currentAnimation["UITablet_PageTransition"].time = 0.0f;
            currentAnimation["UITablet_PageTransition"].speed = 1.0f;
        }
        else
        {
            currentAnimation.gameObject.SetActive(true);

            currentAnimation["UITablet_PageTransition"].time = currentAnimation.clip.length;
            currentAnimation["UITablet_PageTransition"].speed = -1.0f;
        }

        currentAnimation.Play();
    }

	/// <summary>
	/// Destroys every icon from the last build and resets the page to 0. It does nothing before the
	/// first carousel has been built.
	/// </summary>
	void DestroyCarousel()
	{
		if (_ItemListingIcons != null)
		{
			//destroy leftover items
			foreach (GameObject ListingIcon in _ItemListingIcons)
			{
				Destroy(ListingIcon);
			}
			
			_CurrentPageNum = 0;
		}
	}

    /// <summary>
    /// Goes back Home unless already there, and shows the recipe back button again in either case.
    /// </summary>
    public void ResetTablet()
    {
        if (CurrentState != State.Home)
        {
            StartCoroutine(SwitchPage(State.Home));
        }
        _RecipeBackButton.SetActive(true);
    }

    /// <summary>
    /// Builds one icon per achievement in columns of 8, each column being one page wide.
    /// </summary>
    private void LoadAchievementsCarousel()
    {
        DestroyCarousel();

        _ItemListingIcons = new List<GameObject>();

        // The division is integer before FloorToInt: 8 achievements give 7 / 8 = 0, 9 give 1, and
        // 0 give -1 / 8 = 0, so no arrows show.
        int currentAchievementNum = AchievementManager.Instance.NumAchievements;

        //calculate how many pages there'll be
        _NumPages = Mathf.FloorToInt((currentAchievementNum - 1) / 8);

        //using travel variable to move the individual listing icons
        Vector3 achDefaultSpot = new Vector3(0.13f, 0.0747f, 0.0f);
        // Each icon sits 0.032 below the previous one. After every 8th icon, y resets and x moves
        // 0.39 right, the same distance the page arrows slide.
        Vector3 achievementTravel = achDefaultSpot;

        // loop through all stats and add them into carousel slots
        for (int i = 0; i < currentAchievementNum; ++i)
        {
            // The status key is the index zero-padded to three digits: i = 5 gives
            // RankAchievement005, and i = 42 gives RankAchievement042.
            GameObject ListingIcon = Instantiate(_AchievementListingIcon);

            //assign info to listing carousel icon
            if (i < 10)
                ListingIcon.GetComponent<UITabletAchievementListing>().SetStatus("RankAchievement00" + i.ToString());
            else if (i < 100)
                ListingIcon.GetComponent<UITabletAchievementListing>().SetStatus("RankAchievement0" + i.ToString());
            else
                ListingIcon.GetComponent<UITabletAchievementListing>().SetStatus("RankAchievement" + i.ToString());
            
            //position listing icon
            ListingIcon.transform.SetParent(_AchievementsListingGroup, false);
            ListingIcon.transform.localPosition = achievementTravel;
            ListingIcon.transform.localRotation = Quaternion.identity;
            ListingIcon.transform.localScale = Vector3.one;

            //calculate position for next listing icon
            if (((i + 1) % 8) == 0)
            {
                achievementTravel.y = achDefaultSpot.y;
                achievementTravel.x += 0.39f;
            }
            else
            {
                achievementTravel.y += -0.032f;
            }

            // Only the first 8 icons, page 0, activate on start. EnableShopListings turns on the
            // others' fill when their page slides in.
            if (i > 7)
                ListingIcon.GetComponent<UITabletAchievementListing>().SetActivateOnStart(false);
            else
                ListingIcon.GetComponent<UITabletAchievementListing>().SetActivateOnStart(true);

            _ItemListingIcons.Add(ListingIcon);
        }
    }

    void LoadWrapUp()
    {
        // init vars for wrapup screen stat tally
        _WrapupScreen.StartTally();
    }

    /// <summary>
    /// Builds the recipe carousel from RecipeManager's viable recipes in columns of 6, and shows
    /// the no-recipe label when none are left.
    /// </summary>
    private void LoadRecipeCarousel()
    {
        DestroyCarousel();

        _ItemListingIcons = new List<GameObject>();

        StringIntDictionary viableRecipes = RecipeManager.Instance.ReturnViableRecipes();

        // j from 0 to 8 removes the keys Recipe00 to Recipe08 before counting, so those recipes
        // get no icon and don't add to the page count.
        for (int j = 0; j < 9; ++j)
        {
            viableRecipes.Remove("Recipe0" + j.ToString());
        }


        int currentNumofRecipes = viableRecipes.Count;

        //calculate how many pages there'll be
        _NumPages = Mathf.FloorToInt((currentNumofRecipes - 1) / 6);

        Debug.Log("Num Recipes: " + currentNumofRecipes + " NumPage: " + _NumPages);

        //using travel variable to move the individual listing icons
        Vector3 recDefaultSpot = new Vector3(0.1314f, 0.0728f, 0.0f);
        Vector3 recipeTravel = recDefaultSpot;

        // loop through all stats and add them into carousel slots
        GameObject ListingIcon;

        int i = 0;

        // Icons follow the dictionary's enumeration order. A value of 1 marks a recipe as new and
        // turns on its banner.
        foreach (KeyValuePair<string, int> recipe in viableRecipes)
        {
            ListingIcon = Instantiate(_RecipeListingIcon);

            //assign info to listing carousel icon
            ListingIcon.GetComponent<UITabletItemListingButton>().SetRecipeInfo(recipe.Key);

            //position listing icon
            ListingIcon.transform.SetParent(_RecipesListingGroup, false);
            ListingIcon.transform.localPosition = recipeTravel;
            ListingIcon.transform.localRotation = Quaternion.identity;
            ListingIcon.transform.localScale = Vector3.one;

            if (recipe.Value == 1)
            {
                ListingIcon.GetComponent<UITabletItemListingButton>().TurnOnNewBanner();
            }

            //calculate position for next listing icon
            if (((i + 1) % 6) == 0)
            {
                // A column steps down by 0.0435 per icon; after the 6th, the next column starts
                // 0.3896 to the right at the top row.
                recipeTravel.y = recDefaultSpot.y;
                recipeTravel.x += 0.3896f;
            }
            else
            {
                recipeTravel.y += -0.0435f;
            }

            // Icons past the first 6 start with their colliders off, so hidden pages can't be
            // clicked until EnableShopListings resets them.
            if (i > 5)
                ListingIcon.GetComponent<Collider>().enabled = false;

            _ItemListingIcons.Add(ListingIcon);
            ++i;
        }

        if (viableRecipes.Count == 0)
        {
            _NoRecipeLabel.SetActive(true);
        }
        else
        {
            _NoRecipeLabel.SetActive(false);
        }

        // DestroyCarousel resets this only when a list existed, so it is reset here again to cover
        // the first build.
        _CurrentPageNum = 0;

    }
	
	// loads current information for the shop carousel based on state
	private void LoadShopCarousel()
    {
        //create a list which will store the currently used ingredients
        List<BaseItem> itemList = new List<BaseItem>();

        // Gathers what the category may list. Food merges fillings, toppings and salsas in that
        // order. Food and equipment are filtered by their first upgrade's InitialAvailability, and
        // music by the item's own.
        switch (CurrentState)
        {
            case State.ShopFood:
                foreach (Filling fillIng in ItemData.Instance.Fillings)
                {
                    if (fillIng.Upgrades[0].InitialAvailability != (int)ItemIndicator.LOCKED)
                        itemList.Add(fillIng);
                }

                foreach (Topping toppIng in ItemData.Instance.Toppings)
                {
                    if (toppIng.Upgrades[0].InitialAvailability != (int)ItemIndicator.LOCKED)
                        itemList.Add(toppIng);
                }

                foreach (Salsa salsIng in ItemData.Instance.Salsas)
                {
                    if (salsIng.Upgrades[0].InitialAvailability != (int)ItemIndicator.LOCKED)
                        itemList.Add(salsIng);
                }
                break;
            case State.ShopAccessories:
                foreach (Accessories accIng in ItemData.Instance.Accessories)
                {
                    // An accessory is listed if either its first upgrade or the item itself is not
                    // marked LOCKED; Upgrades may be null.
                    if ((accIng.Upgrades != null && accIng.Upgrades[0].InitialAvailability != (int)ItemIndicator.LOCKED) 
                        || accIng.InitialAvailability != (int)ItemIndicator.LOCKED)
                    {
                        itemList.Add(accIng);
                    }
                }
                break;
            case State.ShopMusic:
                foreach (Music musIng in ItemData.Instance.Music)
                {
                    if (musIng.InitialAvailability != (int)ItemIndicator.LOCKED)
                        itemList.Add(musIng);
                }
                break;
            case State.ShopEquipment:
                foreach (Equipment equipIng in ItemData.Instance.Equipment)
                {
                    if (equipIng.Upgrades[0].InitialAvailability != (int)ItemIndicator.LOCKED)
                        itemList.Add(equipIng);
                }
                break;
            default:
                break;
        }

		// Runs after the list is gathered and before the new icons are created, so the new
		// carousel starts at page 0.
		DestroyCarousel();

        _ItemListingIcons = new List<GameObject>();

        GameObject ListingIcon;
        
        //using travel variable to move the individual listing icons
        Vector3 defaultSpot;
        Vector3 travel;
        int currentItemNum = 0;

        // Music uses a single column of 5 per page; the other categories use a grid of 3 columns
        // by 2 rows, 6 per page.
        if (CurrentState == State.ShopMusic)
        {
            //calculate how many pages there'll be
            _NumPages = Mathf.FloorToInt((itemList.Count - 1) / 5);
            
            defaultSpot = new Vector3(0.129f, 0.0565f, 0.0f);
            travel = defaultSpot;

            // loop through all stats and add them into carousel slots
            foreach (BaseItem listing in itemList)
            {
                ListingIcon = Instantiate(_MusicListingIcon);

                //assign info to listing carousel icon
                ListingIcon.GetComponent<UITabletItemListingButton>().SetItemInfo(listing, CurrentState);

                //position listing icon
                ListingIcon.transform.parent = _ShopItemPage.transform;
                ListingIcon.transform.localPosition = travel;
                ListingIcon.transform.localRotation = Quaternion.identity;
                ListingIcon.transform.localScale = Vector3.one;

                // The banner shows for items that PersistentData still reports as new.
                if (PersistentData.Instance.CheckCategoryNew(listing.ItemID))
                {
                    ListingIcon.GetComponent<UITabletItemListingButton>().TurnOnNewBanner();
                }
                
                // Counted before the layout test, so the 5th item ends the column: y resets and x
                // moves 0.377.
                ++currentItemNum;

                //calculate position for next listing icon
                if (((currentItemNum) % 5) == 0)
                {
                    travel.y = defaultSpot.y;
                    travel.x += 0.377f;
                }
                else
                {
                    travel.y += -0.0464f;
                }

                // Items from the 6th on lie beyond page 0 and start unclickable.
                if (currentItemNum > 5)
                    ListingIcon.GetComponent<Collider>().enabled = false;

                _ItemListingIcons.Add(ListingIcon);
            }
        }
        else
        {
            //calculate how many pages there'll be
            _NumPages = Mathf.FloorToInt((itemList.Count - 1) / 6);

            defaultSpot = new Vector3(0.0f - 0.00137f, 0.0336f, 0.0f);
            travel = defaultSpot;

            // loop through all stats and add them into carousel slots
            foreach (BaseItem listing in itemList)
            {
                ListingIcon = Instantiate(_ItemListingIcon);

                //assign info to listing carousel icon
                ListingIcon.GetComponent<UITabletItemListingButton>().SetItemInfo(listing, CurrentState);

                //position listing icon
                ListingIcon.transform.SetParent(_ShopItemPage.transform, false);
                ListingIcon.transform.localPosition = travel;
                ListingIcon.transform.localRotation = Quaternion.identity;
                ListingIcon.transform.localScale = Vector3.one;
                

                if (PersistentData.Instance.CheckCategoryNew(listing.ItemID))
                {
                    ListingIcon.GetComponent<UITabletItemListingButton>().TurnOnNewBanner();
                }
                ++currentItemNum;
                //calculate position for next listing icon
                if (currentItemNum > 1)
                {
                    // Every item after the first is made inactive until the GoBuySodaMachine value
                    // exists and is at least 1.
                    int number;
                    if (!PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out number) || number < 1)
                    {
                        ListingIcon.GetComponent<UITabletItemListingButton>().ButtonInactive();
                    }
                }
                
                // The grid uses x steps of 0.1298. Items 1 and 2 each move x right. Item 3 drops y
                // by 0.1168 and takes x back 0.2596 to the first column. Items 4 and 5 step right
                // again, and item 6 resets y and steps right once more. The next page therefore
                // starts 0.3894 from the first.
                switch (currentItemNum % 6)
                {
                    case 0:
                        travel.y = defaultSpot.y;
                        travel.x += 0.1298f;
                        break;
                    case 3:
                        travel.y = defaultSpot.y - 0.1168f;
                        travel.x -= 0.2596f;
                        break;
                    default:
                        travel.x += 0.1298f;
                        break;
                }

                // Items from the 7th on lie on later pages and start with their colliders off.
                if (currentItemNum > 6)
                    ListingIcon.GetComponent<Collider>().enabled = false;

                _ItemListingIcons.Add(ListingIcon);
            }
        }

        _CurrentPageNum = 0;
    }
	
	/// Disables the shop listing. newPage is adjustment could be forward or backwards
	
	public void DisableShopListings(int newPage)
	{
        // Page size has to match the build: 6 for shop and recipes, 5 for music, 8 for
        // achievements. Icons on the page being left lose their collider, or their fill for
        // achievements. The page number then moves by newPage, which the arrows pass as +1 or -1.
        int iconNumPerPage = 6;
        
        if (CurrentState == State.ShopMusic)
        {
            iconNumPerPage = 5;
        }
        if (CurrentState == State.Recipes)
        {
            iconNumPerPage = 6;
        }

        if (CurrentState != State.Achievements)
        {
            // The bound check covers a short last page: 14 items at page 2 try indices 12 to 17,
            // but only 12 and 13 exist.
            for (int i = 0; i < iconNumPerPage; ++i)
            {
                if (iconNumPerPage * _CurrentPageNum + i < _ItemListingIcons.Count)
                    _ItemListingIcons[iconNumPerPage * _CurrentPageNum + i].GetComponent<Collider>().enabled = false;
            }
        }
        else
        {
            iconNumPerPage = 8;

            for (int i = 0; i < iconNumPerPage; ++i)
            {
                if (iconNumPerPage * _CurrentPageNum + i < _ItemListingIcons.Count)
                    _ItemListingIcons[iconNumPerPage * _CurrentPageNum + i].GetComponent<UITabletAchievementListing>().ActivateFill(false);
            }
        }

        // The arrows call this only when the target page lies within 0 to _NumPages, which keeps
        // the page number in range.
        _CurrentPageNum += newPage;
	}

    /// <summary>
    /// Counterpart run after a slide ends, when _CurrentPageNum already holds the new page. It
    /// resets that page's icons, or turns on their achievement fill, using the same page sizes.
    /// </summary>
    public void EnableShopListings()
    {
        int iconNumPerPage = 6;

        if (CurrentState == State.Recipes)
        {
            iconNumPerPage = 6;
        }
        if (CurrentState == State.ShopMusic)
        {
            iconNumPerPage = 5;
        }

        if (CurrentState != State.Achievements)
        {
            for (int i = 0; i < iconNumPerPage; ++i)
            {
                if (iconNumPerPage * _CurrentPageNum + i < _ItemListingIcons.Count)
                    _ItemListingIcons[(iconNumPerPage * _CurrentPageNum + i)].GetComponent<UITabletButton>().ButtonReset();
            }
        }
        else
        {
            iconNumPerPage = 8;

            for (int i = 0; i < iconNumPerPage; ++i)
            {
                if ((iconNumPerPage * _CurrentPageNum + i) < _ItemListingIcons.Count)
                    _ItemListingIcons[(iconNumPerPage * _CurrentPageNum + i)].GetComponent<UITabletAchievementListing>().ActivateFill(true);
            }
        }
    }
}
