using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tablet: J3 buy with cash, J18 pages, J19 real-money store, J20 skins and postcards, J21
/// recipes, J22 achievements, J23 blog ranking, J24 radio. The tablet is built as its scene would
/// be; the hand presses a button by touching it and clicking, as the player does.
/// </summary>
public class TabletTests : GameTest
{
    static readonly Vector3 Away = new Vector3(-100, -100, -100);
    static int _Spot;

    GameObject Hand, Root;
    UITabletManager M;
    Animation Home, Shop, ShopItems, ListingPage, RecipesPage, RecipeListingPage, AchPage, BlogPage, UnlockedPage, FullGamePage;
    UITabletModeButton ShopTab, RecipesTab, AchTab, BlogTab, FoodTab, EquipTab, AccessTab, MusicTab, ShopBack, ListingBack, RecipeBack, Continue, FullGameTab;
    UITabletPageButton Left, Right;
    Text PageNum, CashLabel, Header, Price, PopupLabel, NumNew, DescLabel, SkinLabel, RecipeHeader, RankLabel;
    Text[] Rows;
    UITabletItemListing Listing;
    UITabletUpgradeButton[] Tiers;
    UITabletBuyButton Buy;
    GameObject PriceGroup, PreviewParent, ContinueGo, Exclamation, DescBox, SuccessFX;
    UITabletSetSkin SetSkin;
    UITabletPopupNotification Popup;
    UITabletUnlockedAchievements Unlocked;
    UITabletAchievementButton Trophy, CloseDesc;
    UITabletIAPButton IAPButton;
    AudioSource Preview;
    Image Filling, Salsa;
    Image[] Toppings;
    TruckDecoration Truck;
    GameObject[] Walls;
    DecorationSpawnPoint PostcardSpot;

    // ---- building, as the scene would ----

    static GameObject Go(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(++_Spot * 2, 50, 0);
        go.SetActive(active);
        return go;
    }

    static T C<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        T c = Go(name, parent).AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static T Btn<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.05f;
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static Text T(string name, Transform parent) => C<Text>(name, parent);

    Animation Page(string name, bool active = false)
    {
        Animation page = Anim(Go(name, Root.transform), "UITablet_PageTransition");
        page.gameObject.SetActive(active);
        return page;
    }

    UITabletModeButton Tab(string name, Transform parent, UITabletManager.State to, bool shopListing = false) =>
        Btn<UITabletModeButton>(name, parent, "_ButtonFunction", to, "_NumberOfRoundsForActivation", 0, "IsShopListingButton", shopListing);

    static GameObject IconPrefab(string name, bool recipe, bool music)
    {
        GameObject p = EngineHost.NewPrefab(name);
        p.AddComponent<Image>();
        p.AddComponent<BoxCollider>().size = Vector3.one * 0.05f;
        UITabletItemListingButton b = p.AddComponent<UITabletItemListingButton>();
        Set(b, "_IconLabel", T("Label", p.transform));
        Set(b, "_NewLabel", Go("New", p.transform, false));
        Set(b, "_IconImage", p.GetComponent<Image>());
        Set(b, "_Frames", new[] { new Sprite(), new Sprite() });
        Set(b, "_IsRecipe", recipe);
        Set(b, "_IsMusic", music);
        return p;
    }

    static ShowSpanishSub Sub(Image image)
    {
        ShowSpanishSub sub = image.gameObject.AddComponent<ShowSpanishSub>();
        Set(sub, "_TextLabel", T("Sub", image.transform));
        Set(sub, "_2DObj", true);
        return sub;
    }

    /// <summary>The tablet with its pages, tabs, carousels, listing page and popups, woken as a scene loads.</summary>
    void BuildTablet()
    {
        GameObject ui = new GameObject("UI");
        for (int i = 0; i < 4; i++) Make<AudioSource>("HoverSFX" + i, ui.transform);
        Make<AudioSource>("ClickSFX", ui.transform);
        Hand = new GameObject("Hand") { tag = "SlothHand" };
        BoxCollider touch = Hand.AddComponent<BoxCollider>();
        touch.size = Vector3.one * 0.01f;
        touch.isTrigger = true;
        Hand.AddComponent<Rigidbody>();
        Hand.transform.position = Away;
        EngineHost.AddAsset("Shop/Temp", EngineHost.NewPrefab("Temp"));

        Root = Go("Tablet", null, false);
        M = Root.AddComponent<UITabletManager>();
        IAPPurchaser purchaser = Root.AddComponent<IAPPurchaser>();

        Home = Page("Home", true);
        Shop = Page("Shop");
        ShopItems = Anim(Go("ShopItems", Shop.transform), "UITablet_ShopItems_Appear");
        ListingPage = Page("Listing");
        RecipesPage = Page("Recipes");
        RecipeListingPage = Page("RecipeListing");
        AchPage = Page("Achievements");
        BlogPage = Page("Blog");
        UnlockedPage = Page("UnlockedAchievements");
        FullGamePage = Page("UnlockFullGame");

        ShopTab = Tab("ShopTab", Home.transform, UITabletManager.State.ShopEquipment);
        RecipesTab = Tab("RecipesTab", Home.transform, UITabletManager.State.Recipes);
        AchTab = Tab("AchievementsTab", Home.transform, UITabletManager.State.Achievements);
        BlogTab = Tab("BlogTab", Home.transform, UITabletManager.State.Blog);
        FullGameTab = Tab("FullGameTab", Home.transform, UITabletManager.State.UnlockFullGame);
        Set(FullGameTab, "_IAPProductIDToCheck", "full_game_unlock");
        FoodTab = Tab("FoodTab", Shop.transform, UITabletManager.State.ShopFood, true);
        EquipTab = Tab("EquipmentTab", Shop.transform, UITabletManager.State.ShopEquipment, true);
        AccessTab = Tab("AccessoriesTab", Shop.transform, UITabletManager.State.ShopAccessories, true);
        MusicTab = Tab("MusicTab", Shop.transform, UITabletManager.State.ShopMusic, true);
        ShopBack = Tab("ShopBack", Shop.transform, UITabletManager.State.Home);
        PageNum = T("PageNum", Shop.transform);
        Left = Btn<UITabletPageButton>("Left", Shop.transform, "_LerpThis", ShopItems.gameObject, "_PageNumTracker", PageNum);
        Right = Btn<UITabletPageButton>("Right", Shop.transform, "_LerpThis", ShopItems.gameObject, "_PageNumTracker", PageNum, "_RightButton", true);
        Set(Left, "_OtherArrowButton", Right);
        Set(Right, "_OtherArrowButton", Left);

        // The item page: name, price, tiers, buy and skin buttons, and the turning preview.
        Listing = ListingPage.gameObject.AddComponent<UITabletItemListing>();
        CashLabel = T("Cash", ListingPage.transform);
        Set(ListingPage.gameObject.AddComponent<UITabletDisplayCash>(), "_Label", CashLabel);
        Header = T("Header", ListingPage.transform);
        Price = T("Price", ListingPage.transform);
        PreviewParent = Go("PreviewParent", ListingPage.transform);
        PreviewParent.AddComponent<Animation>();
        Tiers = Enumerable.Range(0, 3).Select(i => Btn<UITabletUpgradeButton>("Tier" + i, ListingPage.transform,
            "_Label", T("Label", Root.transform), "_LockIcon", Go("Lock", Root.transform), "_BoughtIcon", Go("Bought", Root.transform),
            "_NewIcon", Go("New", Root.transform))).ToArray();
        ListingBack = Tab("ListingBack", ListingPage.transform, UITabletManager.State.ShopFood);
        PriceGroup = Go("PriceGroup", ListingPage.transform);
        Buy = Btn<UITabletBuyButton>("Buy", PriceGroup.transform, "_CashLabel", ListingPage.GetComponent<UITabletDisplayCash>(), "_ItemListingManager", Listing);
        SkinLabel = T("SkinLabel", Root.transform);
        SetSkin = Btn<UITabletSetSkin>("SetSkin", ListingPage.transform, "_Label", SkinLabel,
            "SetThisColors", new[] { Color.white, Color.yellow }, "RemoveThisColors", new[] { Color.red, Color.yellow });
        Preview = C<AudioSource>("Preview", ListingPage.transform);
        Set(Listing, "_HeaderLabel", Header);
        Set(Listing, "_Description", T("Description", ListingPage.transform));
        Set(Listing, "_ObjPreviewParent", PreviewParent);
        Set(Listing, "_ObjPreviewGroup", Go("PreviewGroup", ListingPage.transform));
        Set(Listing, "_UpgradeButtons", Tiers);
        Set(Listing, "_PriceLabel", Price);
        Set(Listing, "_BackButton", ListingBack);
        Set(Listing, "_PriceButtonGroup", PriceGroup);
        Set(Listing, "_BuyButton", Buy);
        Set(Listing, "_AudioSource", Preview);
        Set(Listing, "_SetSkinBtn", SetSkin);

        // The popup and the page of new achievements with its trophy.
        PopupLabel = T("PopupLabel", Root.transform);
        Popup = Btn<UITabletPopupNotification>("Popup", Root.transform, "_Label", PopupLabel,
            "_PopupAnim", Anim(Go("PopupAnim", Root.transform), "UITablet_NewRecipePopup"), "_DisableColliders", new Collider[0]);
        Popup.gameObject.SetActive(false);
        Unlocked = UnlockedPage.gameObject.AddComponent<UITabletUnlockedAchievements>();
        NumNew = T("NumNew", UnlockedPage.transform);
        Continue = Tab("Continue", UnlockedPage.transform, UITabletManager.State.Home);
        ContinueGo = Continue.gameObject;
        ContinueGo.SetActive(false);
        Exclamation = Go("Exclamation", UnlockedPage.transform);
        Set(Unlocked, "_NumNewAchievements", NumNew);
        Set(Unlocked, "_ContinueButton", ContinueGo);
        Set(Unlocked, "_SetNextPage", Continue);
        Set(Unlocked, "_ExclamationPoint", Exclamation);
        Set(Unlocked, "_ParticleEffect", Go("Particles", UnlockedPage.transform));
        DescBox = Go("DescBox", UnlockedPage.transform, false);
        Anim(DescBox, "Appear");
        DescLabel = T("DescLabel", UnlockedPage.transform);
        PostcardSpot = C<DecorationSpawnPoint>("PostcardSpot", null);
        PostcardSpot.gameObject.SetActive(false);
        Trophy = Btn<UITabletAchievementButton>("Trophy", UnlockedPage.transform, "_Trophy", true, "_PageScript", Unlocked,
            "_DescBox", DescBox, "_DescLabel", DescLabel, "_ConfettiVFX", C<ParticleSystem>("Confetti", UnlockedPage.transform),
            "_NewPostcard", PostcardSpot);
        CloseDesc = Btn<UITabletAchievementButton>("CloseDesc", DescBox.transform, "_PageScript", Unlocked, "_DescBox", DescBox, "_ResetMe", Trophy);
        Set(Trophy, "_ResetMe", CloseDesc);
        Set(Buy, "_NewRecipeUnlocked", Popup);
        Set(Buy, "_AchievementsPage", Unlocked);

        // Recipes: the book and one recipe's card.
        UITabletRecipeListing card = RecipeListingPage.gameObject.AddComponent<UITabletRecipeListing>();
        RecipeHeader = T("RecipeHeader", RecipeListingPage.transform);
        Filling = C<Image>("Filling", RecipeListingPage.transform);
        Salsa = C<Image>("Salsa", RecipeListingPage.transform);
        Toppings = Enumerable.Range(0, 3).Select(i => C<Image>("Topping" + i, RecipeListingPage.transform)).ToArray();
        foreach (Image image in Toppings.Append(Filling).Append(Salsa)) Sub(image);
        Set(card, "_HeaderLabel", RecipeHeader);
        Set(card, "_FillingImg", Filling);
        Set(card, "_SalsaImg", Salsa);
        Set(card, "_ToppingImg", Toppings);
        RecipeBack = Tab("RecipeBack", RecipeListingPage.transform, UITabletManager.State.Recipes);

        // The blog's ranking and the full-game page.
        Rows = Enumerable.Range(0, 10).Select(i => T("Row" + i, BlogPage.transform)).ToArray();
        Set(BlogPage.gameObject.AddComponent<UITabletBlogRanking>(), "_TextObjs", Rows);
        RankLabel = T("Rank", BlogPage.transform);
        Set(BlogPage.gameObject.AddComponent<UITabletBlogSetRank>(), "_RankLabel", RankLabel);
        SuccessFX = Go("SuccessFX", FullGamePage.transform, false);
        IAPButton = Btn<UITabletIAPButton>("IAP", FullGamePage.transform, "_PopupNotification", Popup, "_AchievementsPage", Unlocked,
            "_PriceLabel", T("IAPPrice", FullGamePage.transform), "_IAPPurchaser", purchaser, "_ProductID", "full_game_unlock", "_SuccessFX", SuccessFX);
        Set(IAPButton, "_ButtonCollider", IAPButton.GetComponent<Collider>());

        GameObject achIcon = EngineHost.NewPrefab("AchievementIcon");
        UITabletAchievementListing achListing = achIcon.AddComponent<UITabletAchievementListing>();
        Set(achListing, "_NameLabel", T("Name", achIcon.transform));
        Set(achListing, "_Fill", Go("Fill", achIcon.transform));
        Set(achListing, "_EarnedIcon", Go("Earned", achIcon.transform));
        Set(achListing, "_NewLabel", Go("New", achIcon.transform));

        Set(M, "_TabletAnimation", Anim(Root, "UITablet_SessionPos"));
        Set(M, "_HomePage", Home);
        Set(M, "_ShopPage", Shop);
        Set(M, "_ShopItemPage", ShopItems);
        Set(M, "_BlogPage", BlogPage);
        Set(M, "_AchievementsPage", AchPage);
        Set(M, "_RecipesPage", RecipesPage);
        Set(M, "_UnlockFullGame", FullGamePage);
        Set(M, "_RecipesListingGroup", Go("RecipeGroup", RecipesPage.transform).transform);
        Set(M, "_AchievementsListingGroup", Go("AchievementGroup", AchPage.transform).transform);
        Set(M, "_ListingPage", ListingPage);
        Set(M, "_RecipeListingPage", RecipeListingPage);
        Set(M, "_UnlockedAchievementsPage", UnlockedPage);
        Set(M, "_ItemListingIcon", IconPrefab("ItemIcon", false, false));
        Set(M, "_MusicListingIcon", IconPrefab("MusicIcon", false, true));
        Set(M, "_RecipeListingIcon", IconPrefab("RecipeIcon", true, false));
        Set(M, "_AchievementListingIcon", achIcon);
        Set(M, "_RecipeBackButton", RecipeBack.gameObject);
        Set(M, "_ShopArrowButtons", Right);
        Set(M, "_ShopEquipmentButton", EquipTab);
        Set(M, "_RecipeListingSubs", new ShowSpanishSub[0]);
        Set(M, "_NoRecipeLabel", Go("NoRecipes", RecipesPage.transform));

        Root.SetActive(true);
        Frames(1);
    }

    // ---- the player's hand ----

    /// <summary>The hand touches the button, the controller clicks, the hand leaves.</summary>
    void Press(Component button)
    {
        Hand.transform.position = button.transform.position;
        Frames(1);
        GvrControllerInput.SetClickButton(true);
        Frames(1);
        GvrControllerInput.SetClickButton(false);
        Hand.transform.position = Away;
        Frames(1);
    }

    /// <summary>Presses a button that switches pages and waits until the new page is in.</summary>
    void Go(Component button)
    {
        Press(button);
        Seconds(1.2f);
    }

    List<GameObject> Icons => Get<List<GameObject>>(M, "_ItemListingIcons");

    UITabletItemListingButton Icon(string itemID) => Icons.Select(i => i.GetComponent<UITabletItemListingButton>())
        .First(b => Get<BaseItem>(b, "_ItemInfo").ItemID == itemID);

    static int Availability(string parent, string id) => PersistentData.Instance.ReturnItemAvailability(parent, id);

    static void Tutorials(params string[] done)
    {
        foreach (string step in done) PersistentData.Instance.UpdateAchievementValue("Tutorial", step, 1);
    }

    // ---- J18: pages ----

    [Fact]
    public void TabsArrowsAndAnItemPage()
    {
        Tutorials("GoBuySodaMachine");
        PersistentData.Instance.Cash = 100;
        GameObject preview = EngineHost.NewPrefab("PolloPreview");
        preview.AddComponent<ShopPreviewNoRotation>();
        EngineHost.AddAsset("Shop/Pollo", preview);
        BuildTablet();
        Assert.Same(M, GameInstance.Instance.CurrentUITabletManager);

        Go(ShopTab);
        Assert.Equal(UITabletManager.State.ShopEquipment, M.CurrentState);
        Assert.False(Home.gameObject.activeSelf);
        Assert.True(Shop.gameObject.activeSelf);
        Assert.Equal(8, Icons.Count);

        Go(FoodTab);
        Assert.Equal(UITabletManager.State.ShopFood, M.CurrentState);
        Assert.Equal(10, Icons.Count);
        Assert.Equal(1, M._NumPages);
        Assert.Equal("1/2", PageNum.text);
        Assert.False(Left.GetComponent<Collider>().enabled);

        Press(Right);
        Assert.Equal(1, M._CurrentPageNum);
        Assert.Equal("2/2", PageNum.text);
        Seconds(1.5f);
        Assert.False(Icon("Pollo").GetComponent<Collider>().enabled);
        Assert.True(Icon("Roja").GetComponent<Collider>().enabled);
        Assert.True(Left.GetComponent<Collider>().enabled);
        Assert.False(Right.GetComponent<Collider>().enabled);

        Press(Left);
        Assert.Equal(0, M._CurrentPageNum);
        Assert.Equal("1/2", PageNum.text);
        Seconds(1.5f);
        Assert.True(Icon("Pollo").GetComponent<Collider>().enabled);

        Go(Icon("Pollo"));
        Assert.Equal(UITabletManager.State.Listing, M.CurrentState);
        Assert.True(ListingPage.gameObject.activeSelf);
        Assert.Equal(LocalizationManager.Instance.Get("Pollo00"), Header.text);
        Assert.Equal("40", Price.text);
        Assert.True(Tiers[0].gameObject.activeSelf);
        Assert.False(Tiers[1].gameObject.activeSelf);
        Assert.True(PriceGroup.activeSelf);
        Assert.True(Buy.GetComponent<Collider>().enabled);
        Assert.False(PreviewParent.GetComponent<Animation>().enabled);
        Assert.Equal(1, PreviewParent.transform.childCount);

        Go(ListingBack);
        Assert.Equal(UITabletManager.State.ShopFood, M.CurrentState);
        Assert.False(ListingPage.gameObject.activeSelf);
        Assert.Equal(0, PreviewParent.transform.childCount);
        Assert.True(PreviewParent.GetComponent<Animation>().enabled);
        Assert.Equal(10, Icons.Count);
    }

    // ---- J3: buy with cash ----

    [Fact]
    public void BuyAnItemAndAnUpgradeWithCashAndNotWithout()
    {
        Tutorials("GoBuySodaMachine");
        PersistentData.Instance.Cash = 30;
        PersistentData.Instance.SetItemAvailability("Plate", "Plate01", (int)ItemIndicator.NEW);
        BuildTablet();
        Go(ShopTab);
        Go(FoodTab);

        // Too little cash: the buy button is shown inactive and a press does nothing.
        Go(Icon("Pollo"));
        Assert.True(PriceGroup.activeSelf);
        Assert.False(Buy.GetComponent<Collider>().enabled);
        Press(Buy);
        Assert.Equal(30, PersistentData.Instance.Cash);
        Assert.Equal((int)ItemIndicator.NEW, Availability("Pollo", "Pollo00"));

        // With the cash: bought, the label counts down, and the recipes it completes pop up.
        PersistentData.Instance.Cash = 200;
        Go(ListingBack);
        Go(Icon("Pollo"));
        Press(Buy);
        Assert.Equal(160, PersistentData.Instance.Cash);
        Assert.Equal((int)ItemIndicator.OWNED, Availability("Pollo", "Pollo00"));
        Assert.True(Get<GameObject>(Tiers[0], "_BoughtIcon").activeSelf);
        Frames(10);
        int shown = int.Parse(CashLabel.text.Substring(1));
        Assert.InRange(shown, 161, 199);
        Seconds(2);
        Assert.Equal("$160", CashLabel.text);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Contains("\"" + LocalizationManager.Instance.Get("Recipe05") + "\"", PopupLabel.text + NextPopup() + NextPopup());

        // An upgrade: pick its tier on the item page, then buy it.
        Go(ListingBack);
        Go(EquipTab);
        Go(Icon("Plate"));
        Assert.Equal("150", Price.text);
        Press(Tiers[0]);
        Assert.False(PriceGroup.activeSelf);
        Press(Tiers[1]);
        Assert.True(PriceGroup.activeSelf);
        Press(Buy);
        Assert.Equal(10, PersistentData.Instance.Cash);
        Assert.Equal((int)ItemIndicator.OWNED, Availability("Plate", "Plate01"));
        Assert.True(Get<GameObject>(Tiers[1], "_BoughtIcon").activeSelf);
        Assert.True(PersistentData.Instance.TryGetAchievementValue("Shop", "BuyEquip", out int equip));
        Assert.Equal(1, equip);
    }

    /// <summary>Presses the popup for its next notice and returns what it shows.</summary>
    string NextPopup()
    {
        Seconds(0.6f);
        Press(Popup);
        return PopupLabel.text;
    }

    // ---- J22: achievements (and J20's postcard, which an achievement places) ----

    [Fact]
    public void NewAchievementsShownOneAtATimeAndMarkedSeen()
    {
        Tutorials("GoBuySodaMachine", "AchievementsPage", "FirstRun");
        PersistentData.Instance.UpdateAchievementValue("Shop", "Buy", 9);
        PersistentData.Instance.Cash = 100;
        EngineHost.AddAsset("Decorations/Postcard01", EngineHost.NewPrefab("Postcard01"));
        BuildTablet();
        Go(ShopTab);
        Go(AccessTab);
        Go(Icon("Sombrero"));
        Press(Buy);
        Seconds(1.2f);
        Assert.Equal(60, PersistentData.Instance.Cash);
        Assert.Equal(UITabletManager.State.UnlockedAchievements, M.CurrentState);
        Assert.Equal("3", NumNew.text);
        Assert.False(ContinueGo.activeSelf);

        string[] order = { "RankAchievement028", "RankAchievement027", "RankAchievement000" };
        for (int i = 0; i < order.Length; i++)
        {
            Assert.Equal(1, PersistentData.Instance.ReturnAchievementStatus()[order[i]]);
            Press(Trophy);
            Assert.Equal(2, PersistentData.Instance.ReturnAchievementStatus()[order[i]]);
            Assert.Equal((2 - i).ToString(), NumNew.text);
            Assert.Contains(LocalizationManager.Instance.Get(order[i]), DescLabel.text);
            Assert.True(DescBox.activeSelf);
            Press(CloseDesc);
            Assert.False(DescBox.activeSelf);
        }
        Assert.True(ContinueGo.activeSelf);
        Assert.False(Exclamation.activeSelf);
        Assert.Empty(AchievementManager.Instance.ReturnNewAchievements());

        // The last one was a postcard: owned and put up in the truck.
        Assert.Equal((int)ItemIndicator.OWNED, Availability("Postcard01", "Postcard01"));
        Assert.True(PostcardSpot.gameObject.activeSelf);
        Assert.Equal(1, PostcardSpot.transform.childCount);

        // After the last one the trophy is not re-armed, so a press shows nothing more.
        Assert.False(Trophy.GetComponent<Collider>().enabled);
        Press(Trophy);
        Assert.False(DescBox.activeSelf);

        Go(Continue);
        Assert.Equal(UITabletManager.State.Listing, M.CurrentState);
        Assert.False(PriceGroup.activeSelf);
        Go(ListingBack);
        Go(ShopBack);
        Go(AchTab);
        Assert.Equal(AchievementManager.Instance.NumAchievements, Icons.Count);
        GameObject earned = Icons[28];
        Assert.True(Get<GameObject>(earned.GetComponent<UITabletAchievementListing>(), "_EarnedIcon").activeSelf);
        Assert.False(Get<GameObject>(earned.GetComponent<UITabletAchievementListing>(), "_NewLabel").activeSelf);
        Assert.False(Get<GameObject>(Icons[29].GetComponent<UITabletAchievementListing>(), "_EarnedIcon").activeSelf);
        Assert.True(Get<GameObject>(Icons[7].GetComponent<UITabletAchievementListing>(), "_Fill").activeSelf);
        Assert.False(Get<GameObject>(Icons[8].GetComponent<UITabletAchievementListing>(), "_Fill").activeSelf);
    }
}
