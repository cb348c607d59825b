/*
 * Drives the tablet UI end to end by building it the way a scene would, then acting as the player.
 * BuildTablet creates the pages, tabs, buttons and listing prefabs under an inactive root and
 * wires each component's private fields by name, then activates the root so every component wakes
 * with its references already in place. Press moves the hand's trigger collider onto a button,
 * clicks the controller and moves the hand away, one frame per step; Go adds a wait for the page
 * transition. Assertions read the manager's State, the pages' active flags, the buttons' colliders
 * and PersistentData, which most tests seed before building so the tablet reads it as it wakes.
 * BuildTruck, BuildStoreEntries and the radio and ranking tests build their own pieces in the same
 * inactive-then-activate way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using State = UITabletManager.State;

/// <summary>The tablet, built as its scene would be; the hand presses a button by touching it and clicking.</summary>
public class TabletTests : GameTest
{
    /// <summary>
    /// A point far from every built object, all of which sit at y = 50, so the hand's trigger
    /// touches nothing; Press parks the hand here after each click.
    /// </summary>
    static readonly Vector3 Away = new Vector3(-100, -100, -100);
    /// <summary>
    /// Availability values cast to int so they compare directly with what ReturnItemAvailability
    /// returns and what SetItemAvailability takes.
    /// </summary>
    const int Locked = (int)ItemIndicator.LOCKED, New = (int)ItemIndicator.NEW, Owned = (int)ItemIndicator.OWNED;
    /// <summary>
    /// Shared counter that gives each new object its own x position; it is static, so it keeps
    /// counting across tests rather than restarting at 0.
    /// </summary>
    static int _Spot;

    /// <summary>
    /// References to the built pieces, filled by BuildTablet (Truck and Walls by BuildTruck) so
    /// tests can press buttons and read labels without searching the hierarchy.
    /// </summary>
    GameObject Hand, Root;
    UITabletManager Manager;
    Animation Home, Shop, ShopItems, ListingPage, RecipesPage, RecipeListingPage, AchPage, BlogPage, UnlockedPage, FullGamePage;
    /// <summary>
    /// Mode buttons switch the manager to the State they were built with; Continue and FullGameTab
    /// are also checked for being shown or hidden.
    /// </summary>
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
    UITabletModeButton FullGameBack;
    AudioSource Preview;
    Image Filling, Salsa;
    Image[] Toppings;
    TruckDecoration Truck;
    GameObject[] Walls;
    DecorationSpawnPoint PostcardSpot;
    GameObject Reviews;
    UITabletBlogButton RankingsBtn, ReviewsBtn;

    // ---- building, as the scene would ----

    static GameObject Go(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps its local transform; the world position is
        // set just after in any case.
        if (parent != null) go.transform.SetParent(parent, false);
        // Pre-increment spacing: the first object lands at x = 2, the next at x = 4, so with 0.05
        // button colliders and the hand's 0.01 trigger, the hand overlaps only the one button it
        // is moved to.
        go.transform.position = new Vector3(++_Spot * 2, 50, 0);
        // Objects built inactive defer Awake until activated, which lets every component and field
        // be added first.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds a T to a new child and sets its fields from the trailing name/value pairs.
    /// </summary>
    static T Child<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        T c = Go(name, parent).AddComponent<T>();
        SetFields(c, fields);
        return c;
    }

    /// <summary>
    /// A pressable button: an Image, a small BoxCollider the hand's trigger can overlap, then T
    /// with its fields; On reads this collider to tell whether the button is live.
    /// </summary>
    static T Btn<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.05f;
        T c = go.AddComponent<T>();
        SetFields(c, fields);
        return c;
    }

    static Text TextChild(string name, Transform parent) => Child<Text>(name, parent);
    static string Localized(string key) => LocalizationManager.Instance.Get(key);
    static PersistentData Data => PersistentData.Instance;
    /// <summary>
    /// A button counts as live when its collider is enabled; an object with no Collider makes this
    /// fail instead of returning false.
    /// </summary>
    static bool On(Component c) => c.GetComponent<Collider>().enabled;
    static bool On(GameObject go) => go.GetComponent<Collider>().enabled;

    static void SetFields(object c, params object[] fields)
    {
        // Arguments come in pairs, entry i a field name and i + 1 its value, e.g. ("_Label", text,
        // "_LockIcon", go) sets two fields.
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
    }

    /// <summary>
    /// Each page is a child of Root whose Animation comes from Anim with the transition clip; only
    /// Home is built active, the rest wait for the manager to show them.
    /// </summary>
    Animation Page(string name, bool active = false)
    {
        Animation page = Anim(Go(name, Root.transform), "UITablet_PageTransition");
        page.gameObject.SetActive(active);
        return page;
    }

    /// <summary>
    /// Needs no rounds played to be enabled; shopListing flags the category tabs that sit inside
    /// the shop page.
    /// </summary>
    UITabletModeButton Tab(string name, Transform parent, State to, bool shopListing = false) =>
        Btn<UITabletModeButton>(name, parent, "_ButtonFunction", to, "_NumberOfRoundsForActivation", 0, "IsShopListingButton", shopListing);

    /// <summary>
    /// Template for the listing icons the manager fills its icon list with: a clickable image, a
    /// label, and a hidden New banner whose border animates and whose text flashes; the two flags
    /// mark recipe and music icons.
    /// </summary>
    static GameObject IconPrefab(string name, bool recipe, bool music)
    {
        GameObject p = EngineHost.NewPrefab(name);
        p.AddComponent<Image>();
        p.AddComponent<BoxCollider>().size = Vector3.one * 0.05f;
        UITabletItemListingButton b = p.AddComponent<UITabletItemListingButton>();
        Set(b, "_IconLabel", TextChild("Label", p.transform));
        GameObject banner = Go("New", p.transform, false);
        banner.AddComponent<Image>();
        banner.AddComponent<UIAnimateBorder>();
        TextChild("NewText", banner.transform).gameObject.AddComponent<UITabletFlashingColors>();
        SetFields(b, "_NewLabel", banner, "_IconImage", p.GetComponent<Image>(), "_Frames", new[] { new Sprite(), new Sprite() }, "_IsRecipe", recipe,
            "_IsMusic", music);
        return p;
    }

    /// <summary>
    /// Ingredient images get a Spanish subtitle with its own text child; the recipe test reads its
    /// _TranslatedName.
    /// </summary>
    static ShowSpanishSub Sub(Image image)
    {
        ShowSpanishSub sub = image.gameObject.AddComponent<ShowSpanishSub>();
        Set(sub, "_TextLabel", TextChild("Sub", image.transform));
        Set(sub, "_2DObj", true);
        return sub;
    }

    /// <summary>The tablet with its pages, tabs, carousels, listing page and popups, woken as a scene loads.</summary>
    void BuildTablet()
    {
        GameObject ui = new GameObject("UI");
        // Four hover sounds and one click sound under an object named UI, made before the tablet
        // wakes.
        for (int i = 0; i < 4; i++) Make<AudioSource>("HoverSFX" + i, ui.transform);
        Make<AudioSource>("ClickSFX", ui.transform);
        // The hand is tagged, has a tiny trigger, and a Rigidbody, which Unity needs on one side
        // of a contact to report trigger events against the buttons' static colliders.
        Hand = new GameObject("Hand") { tag = "SlothHand" };
        BoxCollider touch = Hand.AddComponent<BoxCollider>();
        touch.size = Vector3.one * 0.01f;
        touch.isTrigger = true;
        Hand.AddComponent<Rigidbody>();
        Hand.transform.position = Away;
        EngineHost.AddAsset("Shop/Temp", EngineHost.NewPrefab("Temp"));

        // The root stays inactive until every page and component below it is wired; the end of
        // this method activates it.
        Root = Go("Tablet", null, false);
        Manager = Root.AddComponent<UITabletManager>();
        // The purchaser sits on the root; the IAP button on the full-game page is given this same
        // instance.
        IAPPurchaser purchaser = Root.AddComponent<IAPPurchaser>();

        Home = Page("Home", true);
        Shop = Page("Shop");
        // The scrolling strip of shop icons, a child of the shop page with its own appear clip;
        // both arrow buttons move it.
        ShopItems = Anim(Go("ShopItems", Shop.transform), "UITablet_ShopItems_Appear");
        ListingPage = Page("Listing");
        RecipesPage = Page("Recipes");
        RecipeListingPage = Page("RecipeListing");
        AchPage = Page("Achievements");
        BlogPage = Page("Blog");
        UnlockedPage = Page("UnlockedAchievements");
        FullGamePage = Page("UnlockFullGame");

        ShopTab = Tab("ShopTab", Home.transform, State.ShopEquipment);
        RecipesTab = Tab("RecipesTab", Home.transform, State.Recipes);
        AchTab = Tab("AchievementsTab", Home.transform, State.Achievements);
        BlogTab = Tab("BlogTab", Home.transform, State.Blog);
        FullGameTab = Tab("FullGameTab", Home.transform, State.UnlockFullGame);
        // Besides switching state, this tab checks the full-game product ID; the approval test
        // expects it hidden once that product is bought.
        Set(FullGameTab, "_IAPProductIDToCheck", "full_game_unlock");
        FoodTab = Tab("FoodTab", Shop.transform, State.ShopFood, true);
        EquipTab = Tab("EquipmentTab", Shop.transform, State.ShopEquipment, true);
        AccessTab = Tab("AccessoriesTab", Shop.transform, State.ShopAccessories, true);
        MusicTab = Tab("MusicTab", Shop.transform, State.ShopMusic, true);
        // The only way from the shop back to Home; the shop test presses it in the middle of an
        // arrow slide.
        ShopBack = Tab("ShopBack", Shop.transform, State.Home);
        PageNum = TextChild("PageNum", Shop.transform);
        // Both arrows move ShopItems and write the page tracker; only Right carries the right-hand
        // flag, and each holds the other, so the shop test expects pressing one to enable its
        // partner and disable itself at the last or first page.
        Left = Btn<UITabletPageButton>("Left", Shop.transform, "_LerpThis", ShopItems.gameObject, "_PageNumTracker", PageNum);
        Right = Btn<UITabletPageButton>("Right", Shop.transform, "_LerpThis", ShopItems.gameObject, "_PageNumTracker", PageNum, "_RightButton", true);
        Set(Left, "_OtherArrowButton", Right);
        Set(Right, "_OtherArrowButton", Left);

        // The item page: name, price, tiers, buy and skin buttons, and the turning preview.
        Listing = ListingPage.gameObject.AddComponent<UITabletItemListing>();
        CashLabel = TextChild("Cash", ListingPage.transform);
        Set(ListingPage.gameObject.AddComponent<UITabletDisplayCash>(), "_Label", CashLabel);
        Header = TextChild("Header", ListingPage.transform);
        Price = TextChild("Price", ListingPage.transform);
        PreviewParent = Go("PreviewParent", ListingPage.transform);
        PreviewParent.AddComponent<Animation>();
        // Three upgrade tiers, each with label, lock, bought and new icons; those icon objects
        // hang off Root, not off the tier.
        Tiers = Enumerable.Range(0, 3).Select(i => Btn<UITabletUpgradeButton>("Tier" + i, ListingPage.transform,
            "_Label", TextChild("Label", Root.transform), "_LockIcon", Go("Lock", Root.transform), "_BoughtIcon", Go("Bought", Root.transform),
            "_NewIcon", Go("New", Root.transform))).ToArray();
        // Its target is ShopFood; the tests expect leaving an item page to land there and rebuild
        // that page's icons.
        ListingBack = Tab("ListingBack", ListingPage.transform, State.ShopFood);
        PriceGroup = Go("PriceGroup", ListingPage.transform);
        // Buy lives inside PriceGroup, so hiding the group hides the button; the tests read
        // PriceGroup to tell whether anything is for sale.
        Buy = Btn<UITabletBuyButton>("Buy", PriceGroup.transform, "_CashLabel", ListingPage.GetComponent<UITabletDisplayCash>(), "_ItemListingManager", Listing);
        SkinLabel = TextChild("SkinLabel", Root.transform);
        // Two colour pairs for the skin button's set and remove looks; the label text switches
        // between the localized SetSkin and RemoveSkin.
        SetSkin = Btn<UITabletSetSkin>("SetSkin", ListingPage.transform, "_Label", SkinLabel,
            "SetThisColors", new[] { Color.white, Color.yellow }, "RemoveThisColors", new[] { Color.red, Color.yellow });
        Preview = Child<AudioSource>("Preview", ListingPage.transform);
        SetFields(Listing, "_HeaderLabel", Header, "_Description", TextChild("Description", ListingPage.transform), "_ObjPreviewParent", PreviewParent,
            "_ObjPreviewGroup", Go("PreviewGroup", ListingPage.transform), "_UpgradeButtons", Tiers, "_PriceLabel", Price, "_BackButton", ListingBack,
            "_PriceButtonGroup", PriceGroup, "_BuyButton", Buy, "_AudioSource", Preview, "_SetSkinBtn", SetSkin);

        // The popup and the page of new achievements with its trophy.
        PopupLabel = TextChild("PopupLabel", Root.transform);
        // The popup is itself a button: each press moves it to its next notice, as NextPopup
        // relies on; it starts hidden until a purchase or store result shows it.
        Popup = Btn<UITabletPopupNotification>("Popup", Root.transform, "_Label", PopupLabel,
            "_PopupAnim", Anim(Go("PopupAnim", Root.transform), "UITablet_NewRecipePopup"), "_DisableColliders", new Collider[0]);
        Popup.gameObject.SetActive(false);
        Unlocked = UnlockedPage.gameObject.AddComponent<UITabletUnlockedAchievements>();
        NumNew = TextChild("NumNew", UnlockedPage.transform);
        // Continue starts hidden and is handed to the achievements page as _SetNextPage, so its
        // destination can change: the achievements test expects it to lead to the listing page
        // rather than Home.
        Continue = Tab("Continue", UnlockedPage.transform, State.Home);
        ContinueGo = Continue.gameObject;
        ContinueGo.SetActive(false);
        Exclamation = Go("Exclamation", UnlockedPage.transform);
        SetFields(Unlocked, "_NumNewAchievements", NumNew, "_ContinueButton", ContinueGo, "_SetNextPage", Continue, "_ExclamationPoint", Exclamation,
            "_ParticleEffect", Go("Particles", UnlockedPage.transform));
        // Description box, hidden until the trophy is pressed; CloseDesc sits inside it.
        DescBox = Go("DescBox", UnlockedPage.transform, false);
        Anim(DescBox, "Appear");
        DescLabel = TextChild("DescLabel", UnlockedPage.transform);
        // A root-level spawn point left inactive; the achievements test expects it active with one
        // child once the postcard achievement is seen.
        PostcardSpot = Child<DecorationSpawnPoint>("PostcardSpot", null);
        PostcardSpot.gameObject.SetActive(false);
        // Trophy and CloseDesc name each other as _ResetMe, so closing the description and
        // pressing the trophy each act on the other button.
        Trophy = Btn<UITabletAchievementButton>("Trophy", UnlockedPage.transform, "_Trophy", true, "_PageScript", Unlocked,
            "_DescBox", DescBox, "_DescLabel", DescLabel, "_ConfettiVFX", Child<ParticleSystem>("Confetti", UnlockedPage.transform),
            "_NewPostcard", PostcardSpot);
        CloseDesc = Btn<UITabletAchievementButton>("CloseDesc", DescBox.transform, "_PageScript", Unlocked, "_DescBox", DescBox, "_ResetMe", Trophy);
        Set(Trophy, "_ResetMe", CloseDesc);
        // Buy reaches both the popup, for recipes a purchase completes, and the achievements page,
        // which the tablet switches to when a purchase earns achievements.
        Set(Buy, "_NewRecipeUnlocked", Popup);
        Set(Buy, "_AchievementsPage", Unlocked);

        // Recipes: the book and one recipe's card.
        UITabletRecipeListing card = RecipeListingPage.gameObject.AddComponent<UITabletRecipeListing>();
        RecipeHeader = TextChild("RecipeHeader", RecipeListingPage.transform);
        Filling = Child<Image>("Filling", RecipeListingPage.transform);
        Salsa = Child<Image>("Salsa", RecipeListingPage.transform);
        Toppings = Enumerable.Range(0, 3).Select(i => Child<Image>("Topping" + i, RecipeListingPage.transform)).ToArray();
        // The three toppings, then filling and salsa, each get a subtitle.
        foreach (Image image in Toppings.Append(Filling).Append(Salsa)) Sub(image);
        SetFields(card, "_HeaderLabel", RecipeHeader, "_FillingImg", Filling, "_SalsaImg", Salsa, "_ToppingImg", Toppings);
        RecipeBack = Tab("RecipeBack", RecipeListingPage.transform, State.Recipes);

        // The blog's ranking and the full-game page.
        Rows = Enumerable.Range(0, 10).Select(i => TextChild("Row" + i, BlogPage.transform)).ToArray();
        Set(BlogPage.gameObject.AddComponent<UITabletBlogRanking>(), "_TextObjs", Rows);
        RankLabel = TextChild("Rank", BlogPage.transform);
        Reviews = Go("Reviews", BlogPage.transform, false);
        RankingsBtn = Btn<UITabletBlogButton>("RankingsButton", BlogPage.transform, "_TurnOn", Rows[0].gameObject, "_TurnOff", Reviews);
        ReviewsBtn = Btn<UITabletBlogButton>("ReviewsButton", BlogPage.transform, "_TurnOn", Reviews, "_TurnOff", Rows[0].gameObject, "_ResetThis", RankingsBtn);
        Set(RankingsBtn, "_ResetThis", ReviewsBtn);
        Set(BlogPage.gameObject.AddComponent<UITabletBlogSetRank>(), "_RankLabel", RankLabel);
        // Success effect, hidden until an approved store purchase turns it on.
        SuccessFX = Go("SuccessFX", FullGamePage.transform, false);
        IAPButton = Btn<UITabletIAPButton>("IAP", FullGamePage.transform, "_PopupNotification", Popup, "_AchievementsPage", Unlocked,
            "_PriceLabel", TextChild("IAPPrice", FullGamePage.transform), "_IAPPurchaser", purchaser, "_ProductID", "full_game_unlock", "_SuccessFX", SuccessFX);
        // The IAP button is given its own collider, whose enabled flag the refusal test expects
        // back on so the button can be pressed again.
        Set(IAPButton, "_ButtonCollider", IAPButton.GetComponent<Collider>());
        FullGameBack = Tab("FullGameBack", FullGamePage.transform, State.Home);

        // Template for achievement icons, with name, fill, earned and new parts that Part reads
        // back.
        GameObject achIcon = EngineHost.NewPrefab("AchievementIcon");
        UITabletAchievementListing achListing = achIcon.AddComponent<UITabletAchievementListing>();
        SetFields(achListing, "_NameLabel", TextChild("Name", achIcon.transform), "_Fill", Go("Fill", achIcon.transform),
            "_EarnedIcon", Go("Earned", achIcon.transform), "_NewLabel", Go("New", achIcon.transform));

        // Hands the manager every page, group, template and button it drives; only the right arrow
        // is passed as _ShopArrowButtons.
        SetFields(Manager, "_TabletAnimation", Anim(Root, "UITablet_SessionPos"), "_HomePage", Home, "_ShopPage", Shop, "_ShopItemPage", ShopItems,
            "_BlogPage", BlogPage, "_AchievementsPage", AchPage, "_RecipesPage", RecipesPage, "_UnlockFullGame", FullGamePage,
            "_RecipesListingGroup", Go("RecipeGroup", RecipesPage.transform).transform,
            "_AchievementsListingGroup", Go("AchievementGroup", AchPage.transform).transform, "_ListingPage", ListingPage,
            "_RecipeListingPage", RecipeListingPage, "_UnlockedAchievementsPage", UnlockedPage,
            "_ItemListingIcon", IconPrefab("ItemIcon", false, false), "_MusicListingIcon", IconPrefab("MusicIcon", false, true),
            "_RecipeListingIcon", IconPrefab("RecipeIcon", true, false), "_AchievementListingIcon", achIcon,
            "_RecipeBackButton", RecipeBack.gameObject, "_ShopArrowButtons", Right, "_ShopEquipmentButton", EquipTab,
            "_RecipeListingSubs", new ShowSpanishSub[0], "_NoRecipeLabel", Go("NoRecipes", RecipesPage.transform));

        // Activating the root wakes the whole tablet at once; one frame lets every component's
        // Start run before a test acts.
        Root.SetActive(true);
        Frames(1);
    }

    /// <summary>
    /// Materials named name0, name1, ..., e.g. Mats("Wall", 3) gives Wall0 to Wall2, so tests tell
    /// which one a renderer got by its name; no shader is given.
    /// </summary>
    static Material[] Mats(string name, int count) =>
        Enumerable.Range(0, count).Select(i => new Material((Shader)null) { name = name + i }).ToArray();

    /// <summary>The truck's dressable parts: walls with their materials, and the lights.</summary>
    void BuildTruck()
    {
        // Built inactive like the tablet; activating it makes the truck dress itself from the
        // saved choice, which the skin test checks both before and after a restart.
        GameObject truck = Go("Truck", null, false);
        Truck = truck.AddComponent<TruckDecoration>();
        // Three wall variants; the skin test expects exactly one of them active at a time,
        // Walls[0] when no skin is saved.
        Walls = Enumerable.Range(0, 3).Select(i => Go("Wall" + i, truck.transform)).ToArray();
        SetFields(Truck, "_WallOptions", Walls, "_WallMaterials", Mats("Wall", 3), "_ShelfMaterials", Mats("Shelf", 3), "_FloorMaterials", Mats("Floor", 3),
            "_LightingOptions", new[] { Go("Light0", truck.transform), Go("Light1", truck.transform) }, "_CounterOptions", new GameObject[0],
            "_WallRenderers", new Renderer[] { Child<MeshRenderer>("WallMesh", truck.transform) },
            "_ShelfRenderers", new Renderer[] { Child<MeshRenderer>("ShelfMesh", truck.transform) },
            "_FloorRenderer", Child<MeshRenderer>("FloorMesh", truck.transform));
        truck.SetActive(true);
        Frames(1);
    }

    /// <summary>The full-game poster in the truck, a locked city on the map, and the tool manager that hands over the tablet.</summary>
    (UIUnlockGamePoster poster, UIMapCityLock cityLock, GameObject city) BuildStoreEntries()
    {
        // The scene starts inactive so the tool manager, poster and city lock are all wired before
        // they wake.
        GameObject scene = Go("Scene", null, false);
        // The tool manager's tablet is a model with the pick-up clip; its other five object fields
        // get empty placeholders.
        ToolManager tools = Child<ToolManager>("Tools", scene.transform, "_UITablet", Anim(Go("TabletModel", scene.transform), "UITablet_PickUp").gameObject);
        foreach (string f in new[] { "_UITabletArm", "_UITabletHand", "_Selector", "_NonSelectorParent", "_PointerVisual" }) Set(tools, f, Go(f, scene.transform));
        // The poster is tied to the manager and the full-game product ID; the poster-clicking
        // helper expects a click on it to open the full-game page.
        UIUnlockGamePoster poster = Child<UIUnlockGamePoster>("Poster", scene.transform, "_UITabletManager", Manager, "_IAPProductIDToCheck", "full_game_unlock",
            "_ClickSFX", Child<AudioSource>("PosterClick", scene.transform), "_HoverSFX", Child<AudioSource>("PosterHover", scene.transform));
        poster.gameObject.AddComponent<Image>();
        GameObject city = Go("Oaxaca", scene.transform, false);
        // A city lock that asks for rank 100 and the full-game product; its city starts hidden,
        // and the refusal test expects it to stay so.
        UIMapCityLock cityLock = Child<UIMapCityLock>("OaxacaLock", scene.transform, "_CityButton", city.AddComponent<UIMapCityButton>(),
            "_TextLabel", TextChild("LockLabel", scene.transform), "_RequiredRank", 100, "_ThisCityName", "Oaxaca", "_IAPProductIDToCheck", "full_game_unlock");
        cityLock.gameObject.AddComponent<Image>();
        scene.SetActive(true);
        Frames(1);
        return (poster, cityLock, city);
    }

    /// <summary>Points at the poster and clicks it, then waits for the tablet to show the full-game page.</summary>
    void OpenStoreFromPoster(UIUnlockGamePoster poster)
    {
        // The poster is clicked with the pointer and mouse button, not with the hand; the button
        // is held down for one frame.
        PointerEnter(poster.gameObject);
        EngineHost.PressMouseButton(0);
        Frames(1);
        EngineHost.ReleaseMouseButton(0);
        PointerExit(poster.gameObject);
        // 1.8 seconds lets the tablet come up and reach the full-game page before the state is
        // checked.
        Seconds(1.8f);
        Assert.Equal(State.UnlockFullGame, Manager.CurrentState);
        Assert.True(FullGamePage.gameObject.activeSelf);
    }

    // ---- the player's hand ----

    /// <summary>The hand touches the button, the controller clicks, the hand leaves.</summary>
    void Press(Component button)
    {
        // Each step gets its own frame, so touching, clicking down, releasing and leaving land on
        // separate frames in that order.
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

    /// <summary>
    /// Read from the manager on each access, so it always reflects whichever page last built its
    /// icons.
    /// </summary>
    List<GameObject> Icons => Get<List<GameObject>>(Manager, "_ItemListingIcons");

    /// <summary>
    /// First icon whose item ID matches; First throws when none does, so naming an item not on the
    /// current page fails the test there.
    /// </summary>
    UITabletItemListingButton Icon(string itemID) => Icons.Select(i => i.GetComponent<UITabletItemListingButton>())
        .First(b => Get<BaseItem>(b, "_ItemInfo").ItemID == itemID);

    static GameObject Part(GameObject icon, string field) => Get<GameObject>(icon.GetComponent<UITabletAchievementListing>(), field);

    /// <summary>
    /// Takes the category then the item, e.g. ("Pollo", "Pollo00").
    /// </summary>
    static int Availability(string parent, string id) => Data.ReturnItemAvailability(parent, id);

    /// <summary>
    /// Targets of every handler on an event delegate, or none when it is null; the tests use it to
    /// check that a destroyed component has left the event.
    /// </summary>
    static IEnumerable<object> Listeners(Delegate handlers) => handlers?.GetInvocationList().Select(h => h.Target) ?? new object[0];

    static void Tutorials(params string[] done)
    {
        // Each named tutorial step is recorded with value 1, which is how the tests mark it done.
        foreach (string step in done) Data.UpdateAchievementValue("Tutorial", step, 1);
    }

    // ---- pages ----

    [Fact]
    public void TabsArrowsAndAnItemPage()
    {
        // The finished soda-machine step opens every shop icon; the rules test shows only the
        // first one open without it.
        Tutorials("GoBuySodaMachine");
        Data.Cash = 100;
        // A preview prefab that does not rotate, stored under the path the shop loads Pollo's
        // preview from; opening Pollo should put one child under the preview parent with its
        // animation off.
        GameObject preview = EngineHost.NewPrefab("PolloPreview");
        preview.AddComponent<ShopPreviewNoRotation>();
        EngineHost.AddAsset("Shop/Pollo", preview);
        BuildTablet();
        // Waking registers this manager on the game instance.
        Assert.Same(Manager, GameInstance.Instance.CurrentUITabletManager);

        Go(ShopTab);
        Assert.Equal(State.ShopEquipment, Manager.CurrentState);
        Assert.False(Home.gameObject.activeSelf);
        // The shop tab opens the equipment page, with eight icons.
        Assert.Equal(8, Icons.Count);

        Go(FoodTab);
        Assert.Equal(State.ShopFood, Manager.CurrentState);
        Assert.Equal(10, Icons.Count);
        // Ten food icons span two pages: _NumPages is 1 while the tracker reads "1/2", and
        // _CurrentPageNum counts from 0.
        Assert.Equal(1, Manager._NumPages);
        // A new item's banner blinks and its text flashes through its colours.
        GameObject banner = Get<GameObject>(Icon("Pollo"), "_NewLabel");
        Assert.True(banner.activeSelf);
        Assert.False(Get<GameObject>(Icon("Asada"), "_NewLabel").activeSelf);
        List<bool> shown = new List<bool>();
        HashSet<Color> colours = new HashSet<Color>();
        // Frames(1) runs in the loop's increment, so each of the 46 samples is taken one frame
        // after the last.
        for (int i = 0; i < 46; i++, Frames(1))
        {
            shown.Add(banner.GetComponent<Image>().enabled);
            colours.Add(banner.GetComponentInChildren<Text>().color);
        }
        // Zip pairs each sample with the next, so [on, on, off, off, on] counts two changes;
        // exactly two are expected.
        Assert.Equal(2, shown.Zip(shown.Skip(1), (a, b) => a != b).Count(changed => changed));
        Assert.Equal(3, colours.Count);
        Assert.Equal("1/2", PageNum.text);
        Assert.False(On(Left));

        Press(Right);
        // The page number and tracker change at once; icon colliders are checked only after the
        // 1.5 second slide.
        Assert.Equal(1, Manager._CurrentPageNum);
        Assert.Equal("2/2", PageNum.text);
        Seconds(1.5f);
        // Icons on the page slid out are disabled and those slid in enabled: Pollo is on the first
        // page, Roja on the second.
        Assert.False(On(Icon("Pollo")));
        Assert.True(On(Icon("Roja")));
        Assert.True(On(Left));
        Assert.False(On(Right));

        Press(Left);
        Assert.Equal(0, Manager._CurrentPageNum);
        Assert.Equal("1/2", PageNum.text);
        Seconds(1.5f);
        Assert.True(On(Icon("Pollo")));

        Go(Icon("Pollo"));
        Assert.Equal(State.Listing, Manager.CurrentState);
        Assert.Equal(Localized("Pollo00"), Header.text);
        // With 100 cash and a price of 40, only the first tier is shown and Buy is live.
        Assert.Equal("40", Price.text);
        Assert.True(Tiers[0].gameObject.activeSelf);
        Assert.False(Tiers[1].gameObject.activeSelf);
        Assert.True(PriceGroup.activeSelf);
        Assert.True(On(Buy));
        Assert.False(PreviewParent.GetComponent<Animation>().enabled);
        Assert.Equal(1, PreviewParent.transform.childCount);

        Go(ListingBack);
        Assert.Equal(State.ShopFood, Manager.CurrentState);
        Assert.False(ListingPage.gameObject.activeSelf);
        // Leaving the page removes the preview object and turns the preview parent's animation
        // back on, and the food page is rebuilt with its ten icons.
        Assert.Equal(0, PreviewParent.transform.childCount);
        Assert.True(PreviewParent.GetComponent<Animation>().enabled);
        Assert.Equal(10, Icons.Count);

        // Leaving the shop in the middle of a slide leaves the arrow working on the way back.
        Press(Right);
        Go(ShopBack);
        // The equipment page reopened also spans two pages, so the arrow can reach "2/2".
        Go(ShopTab);
        Press(Right);
        Assert.Equal(1, Manager._CurrentPageNum);
        Assert.Equal("2/2", PageNum.text);
    }

    // ---- buy with cash ----

    [Fact]
    public void BuyAnItemAndAnUpgradeWithCashAndNotWithout()
    {
        Tutorials("GoBuySodaMachine");
        // 30 cash is less than Pollo's price of 40 seen on its item page.
        Data.Cash = 30;
        // Plate01 marked New, so the plate's second tier is for sale.
        Data.SetItemAvailability("Plate", "Plate01", New);
        BuildTablet();
        Go(ShopTab);
        Go(FoodTab);

        // Too little cash: the buy button is shown inactive and a press does nothing.
        Go(Icon("Pollo"));
        Assert.True(PriceGroup.activeSelf);
        Assert.False(On(Buy));
        Press(Buy);
        // Neither the cash nor Pollo's availability moves on a refused press.
        Assert.Equal(30, Data.Cash);
        Assert.Equal(New, Availability("Pollo", "Pollo00"));

        // With the cash: bought, the label counts down, and the recipes it completes pop up.
        Data.Cash = 200;
        Go(ListingBack);
        Go(Icon("Pollo"));
        Press(Buy);
        Assert.Equal(160, Data.Cash);
        Assert.Equal(Owned, Availability("Pollo", "Pollo00"));
        Assert.True(Get<GameObject>(Tiers[0], "_BoughtIcon").activeSelf);
        Frames(10);
        // Ten frames after the purchase, Substring(1) drops the leading "$" and the label is
        // expected between the old and new totals, still counting.
        int shown = int.Parse(CashLabel.text.Substring(1));
        Assert.InRange(shown, 161, 199);
        Seconds(2);
        Assert.Equal("$160", CashLabel.text);
        Assert.True(Popup.gameObject.activeSelf);
        // The recipe notice may be any of the first three, so their texts are joined and searched
        // for the quoted recipe name.
        Assert.Contains("\"" + Localized("Recipe05") + "\"", PopupLabel.text + NextPopup() + NextPopup());

        // An upgrade: pick its tier on the item page, then buy it.
        Go(ListingBack);
        Go(EquipTab);
        Go(Icon("Plate"));
        // Plate opens at 150; the first tier is owned, so selecting it hides the price, while the
        // New second tier shows it again.
        Assert.Equal("150", Price.text);
        Press(Tiers[0]);
        Assert.False(PriceGroup.activeSelf);
        Press(Tiers[1]);
        Assert.True(PriceGroup.activeSelf);
        Press(Buy);
        // 160 - 150 leaves 10.
        Assert.Equal(10, Data.Cash);
        Assert.Equal(Owned, Availability("Plate", "Plate01"));
        Assert.True(Get<GameObject>(Tiers[1], "_BoughtIcon").activeSelf);

        // Once the page with the cash label is gone, later purchases no longer reach the label.
        UITabletDisplayCash cash = ListingPage.GetComponent<UITabletDisplayCash>();
        Go(ListingBack);
        // The cash display lived on the listing page, so destroying that page removes it.
        UnityEngine.Object.Destroy(ListingPage.gameObject);
        Frames(1);
        Assert.DoesNotContain(cash, Listeners(GameInstance.Instance.HandleItemPurchaseSuccessful));
    }

    /// <summary>Presses the popup for its next notice and returns what it shows.</summary>
    string NextPopup()
    {
        // Waits 0.6 seconds before pressing so the popup is ready for the next notice.
        Seconds(0.6f);
        Press(Popup);
        return PopupLabel.text;
    }

    // ---- achievements (and the truck's postcard, which an achievement places) ----

    [Fact]
    public void NewAchievementsShownOneAtATimeAndMarkedSeen()
    {
        // Tutorial steps done beforehand, so the achievements page is not held up by them.
        Tutorials("GoBuySodaMachine", "AchievementsPage", "FirstRun");
        // The shop's buy count seeded at 9 before this purchase.
        Data.UpdateAchievementValue("Shop", "Buy", 9);
        Data.Cash = 100;
        // Postcard asset the postcard achievement places into the spawn point.
        EngineHost.AddAsset("Decorations/Postcard01", EngineHost.NewPrefab("Postcard01"));
        BuildTablet();
        Go(ShopTab);
        Go(AccessTab);
        Go(Icon("Sombrero"));
        Press(Buy);
        Seconds(1.2f);
        // Sombrero costs 40 here: 100 - 40 = 60; the purchase earns three achievements and the
        // tablet switches to the page that shows them.
        Assert.Equal(60, Data.Cash);
        Assert.Equal(State.UnlockedAchievements, Manager.CurrentState);
        Assert.Equal("3", NumNew.text);
        Assert.False(ContinueGo.activeSelf);

        // Order in which trophy presses reveal them; each has status 1 before its press and 2
        // after.
        string[] order = { "RankAchievement028", "RankAchievement027", "RankAchievement000" };
        for (int i = 0; i < order.Length; i++)
        {
            Assert.Equal(1, Data.ReturnAchievementStatus()[order[i]]);
            Press(Trophy);
            Assert.Equal(2, Data.ReturnAchievementStatus()[order[i]]);
            // The remaining count drops 2, 1, 0 as i goes 0, 1, 2.
            Assert.Equal((2 - i).ToString(), NumNew.text);
            Assert.Contains(Localized(order[i]), DescLabel.text);
            Assert.True(DescBox.activeSelf);
            Press(CloseDesc);
            Assert.False(DescBox.activeSelf);
        }
        // Once all three are seen Continue appears, the exclamation goes and the achievement
        // manager has none left as new.
        Assert.True(ContinueGo.activeSelf);
        Assert.False(Exclamation.activeSelf);
        Assert.Empty(AchievementManager.Instance.ReturnNewAchievements());

        // The last one was a postcard: owned and put up in the truck.
        Assert.Equal(Owned, Availability("Postcard01", "Postcard01"));
        Assert.True(PostcardSpot.gameObject.activeSelf);
        Assert.Equal(1, PostcardSpot.transform.childCount);

        // After the last one the trophy is not re-armed, so a press shows nothing more.
        Assert.False(On(Trophy));
        Press(Trophy);
        Assert.False(DescBox.activeSelf);
        // A list whose achievements were all seen already leaves none to give out.
        Unlocked.SetNewAchievements(new List<string> { order[0] }, State.Listing);
        Assert.Equal("0", NumNew.text);
        Assert.Null(Unlocked.GetCurrentAchievement());
        Assert.True(ContinueGo.activeSelf);

        Go(Continue);
        Assert.Equal(State.Listing, Manager.CurrentState);
        Assert.False(PriceGroup.activeSelf);
        Go(ListingBack);
        Go(ShopBack);
        Go(AchTab);
        // The achievements page lists one icon per achievement: the seen one is earned and no
        // longer new, and icons 7 and 8 differ in their fill.
        Assert.Equal(AchievementManager.Instance.NumAchievements, Icons.Count);
        GameObject earned = Icons[28];
        Assert.True(Part(earned, "_EarnedIcon").activeSelf);
        Assert.False(Part(earned, "_NewLabel").activeSelf);
        Assert.True(Part(Icons[7], "_Fill").activeSelf);
        Assert.False(Part(Icons[8], "_Fill").activeSelf);
    }

    // ---- truck skins ----

    [Fact]
    public void SetAndRemoveAWallSkinKeptForTheNextStart()
    {
        // Wall01 and Wall02 are stored as 3 before anything is built.
        foreach (string wall in new[] { "Wall01", "Wall02" }) Data.SetItemAvailability("WallSkin", wall, 3);
        BuildTruck();
        Assert.True(Walls[0].activeSelf);
        BuildTablet();
        // The skin button only reaches the truck through this field, set after both are built.
        Set(SetSkin, "_TruckDecoration", Truck);
        Go(ShopTab);
        // The wall skin is on the equipment page's second page, reached after the slide.
        Press(Right);
        Seconds(1.5f);
        Go(Icon("WallSkin"));
        // Owned skins show no price, only the skin button with its set label.
        Assert.False(PriceGroup.activeSelf);
        Assert.True(SetSkin.gameObject.activeSelf);
        Assert.Equal(Localized("SetSkin"), SkinLabel.text);

        // The first press puts up the third wall with material Wall2 and saves wall 2; the label
        // turns to RemoveSkin after half a second.
        Press(SetSkin);
        Assert.True(Walls[2].activeSelf);
        Assert.False(Walls[0].activeSelf);
        Assert.Equal("Wall2", Get<Renderer[]>(Truck, "_WallRenderers")[0].material.name);
        Assert.Equal(2, Data.TruckWall);
        Seconds(0.5f);
        Assert.Equal(Localized("RemoveSkin"), SkinLabel.text);

        // A second press removes it: the first wall comes back and the save returns to 0.
        Press(SetSkin);
        Assert.True(Walls[0].activeSelf);
        Assert.False(Walls[2].activeSelf);
        Assert.Equal(0, Data.TruckWall);
        Seconds(0.5f);

        // Another tier of the same skin, picked on the item page.
        Press(Tiers[1]);
        Assert.True(SetSkin.gameObject.activeSelf);
        Press(SetSkin);
        Assert.True(Walls[1].activeSelf);

        // The next start reads the save and dresses the truck again.
        EngineHost.Reset();
        // Clearing the private static instance makes the next use of Data create PersistentData
        // afresh instead of reusing the one in memory.
        typeof(PersistentData).GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        BuildTruck();
        Assert.True(Walls[1].activeSelf);
        Assert.False(Walls[0].activeSelf);
        // The floor follows the saved choice too, getting Floor1 from the Mats names.
        Assert.Equal("Floor1", Get<Renderer>(Truck, "_FloorRenderer").material.name);
    }

    // ---- recipes book ----

    [Fact]
    public void RecipeBookShowsARecipeWithItsIngredients()
    {
        // Three recipes marked 1 before the tablet wakes.
        foreach (string recipe in new[] { "Recipe05", "Recipe10", "Recipe12" }) Data.UpdateRecipeAvailability(recipe, 1);
        // One sprite per ingredient, stored under the RecipeIngredients path, so the card's images
        // can be compared by reference.
        Dictionary<string, Sprite> art = new[] { "Asada", "Roja", "Onion", "Cilantro" }.ToDictionary(n => n, n => new Sprite { name = n });
        foreach (var pair in art) EngineHost.AddAsset("RecipeIngredients/" + pair.Key, pair.Value);
        BuildTablet();

        Go(RecipesTab);
        Assert.Equal(State.Recipes, Manager.CurrentState);
        Assert.Equal(2, Icons.Count);
        // Single throws unless exactly one icon is labelled "Street Taco".
        UITabletItemListingButton street = Icons.Select(i => i.GetComponent<UITabletItemListingButton>())
            .Single(b => Get<Text>(b, "_IconLabel").text == "Street Taco");
        Assert.True(Get<GameObject>(street, "_NewLabel").activeSelf);

        Go(street);
        Assert.Equal(State.RecipeListing, Manager.CurrentState);
        Assert.Equal("Street Taco", RecipeHeader.text);
        Assert.Same(art["Asada"], Filling.sprite);
        Assert.Same(art["Roja"], Salsa.sprite);
        // The first topping slot is hidden and the other two hold onion and cilantro, the second
        // with its Spanish name as subtitle.
        Assert.False(Toppings[0].gameObject.activeSelf);
        Assert.Same(art["Onion"], Toppings[1].sprite);
        Assert.Same(art["Cilantro"], Toppings[2].sprite);
        Assert.True(Toppings[2].gameObject.activeSelf);
        Assert.Equal(LocalizationManager.Instance.GetSpanish("Cilantro"), Get<string>(Toppings[2].GetComponent<ShowSpanishSub>(), "_TranslatedName"));
        // Opening the card moves Recipe10 from 1 to 2, so it is no longer shown as new.
        Assert.True(Data.TryGetRecipeAvailability("Recipe10", out int seen));
        Assert.Equal(2, seen);

        GameObject icon = street.gameObject;
        Go(RecipeBack);
        Assert.Equal(State.Recipes, Manager.CurrentState);
        // The same icon object is still listed after going back, so the recipe list is kept rather
        // than rebuilt.
        Assert.Contains(icon, Icons);
    }

    // ---- the soda-machine tutorial steers the player through the shop ----

    [Fact]
    public void SodaPromptRecordsThePurchaseAndHandsOnToTheDrinkTutorial()
    {
        // Both runs of the prompt are cloned from this one prefab.
        GoBuySodaMachine prompt = TutorialAndSceneTests.TutorialPrefab<GoBuySodaMachine>("GoBuySodaMachine");
        // Asset for the next step; the prompt is expected to spawn it as FourthRun(Clone) when the
        // tablet is set down.
        EngineHost.AddAsset("Tutorial/FourthRun", EngineHost.NewPrefab("FourthRun"));
        Data.Cash = 40;
        // An inactive tool manager registered as the current one, so the prompt and the tool
        // events act on it.
        ToolManager tools = MakeInactive<ToolManager>("ToolManager");
        GameInstance.Instance.CurrentToolManager = tools;
        Make<MapCanvas>("MapCanvas");
        BuildTablet();

        // With the tablet in hand from the start it may go down before the purchase: that step ends and
        // follows neither the pages nor the purchase (the next step it hands on to is not under test here).
        tools.TabletEnabled = true;
        GoBuySodaMachine early = UnityEngine.Object.Instantiate(prompt);
        Frames();
        Go(ShopTab);
        Go(Icon("SodaMachine"));
        // Set down while an item page is open, before any purchase.
        GameInstance.Instance.HandleToolSetDown(ToolManager.ToolType.UITablet);
        Frames();
        // The early run's next step is destroyed, so the final Find can only see the one the
        // second run spawns.
        UnityEngine.Object.Destroy(GameObject.Find("FourthRun(Clone)"));
        Go(ListingBack);
        Go(ShopBack);
        // The ended early run left the tablet enabled.
        Assert.True(tools.TabletEnabled);

        GoBuySodaMachine run = UnityEngine.Object.Instantiate(prompt);
        Frames();
        Assert.True(Get<GameObject>(run, "_PickUpTabletInstruct").activeSelf);

        // Picking up the tablet turns TabletEnabled off until the soda machine is bought.
        GameInstance.Instance.HandleToolPickedUp(ToolManager.ToolType.UITablet);
        Assert.False(tools.TabletEnabled);
        Go(ShopTab);
        Assert.True(Get<GameObject>(run, "_ClickSodaMachineInstruct").activeSelf);
        // Back on the home page it points at the shop again.
        Go(ShopBack);
        Assert.True(Get<GameObject>(run, "_ClickShopInstruct").activeSelf);
        Assert.False(Get<GameObject>(run, "_ClickSodaMachineInstruct").activeSelf);

        // The soda machine is the equipment page's first icon, the one open before this step is done.
        Go(ShopTab);
        Go(Icon("SodaMachine"));
        Assert.True(Get<GameObject>(run, "_SodaMachineListingInstruct").activeSelf);
        Press(Buy);
        // Only the second run reacts to the purchase; the early run ended and shows nothing.
        Assert.True(Get<GameObject>(run, "_OnBoughtInstruct").activeSelf);
        Assert.False(Get<GameObject>(early, "_OnBoughtInstruct").activeSelf);
        // Buying turns the tablet back on and records the tutorial step as 1.
        Assert.True(tools.TabletEnabled);
        Assert.True(Data.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out int bought));
        Assert.Equal(1, bought);

        GameInstance.Instance.HandleToolSetDown(ToolManager.ToolType.UITablet);
        Frames();
        // A destroyed Unity object compares as false, so the prompt is gone and its next step
        // exists.
        Assert.False(run);
        Assert.NotNull(GameObject.Find("FourthRun(Clone)"));
    }

    // ---- blog ranking ----

    [Fact]
    public void BlogListsTheRankingWithThePlayersTruck()
    {
        // The rankings tutorial step done first.
        Tutorials("RankingsPage");
        // At rank 7 the first six rows are other trucks and row 7 is the player's, with the label
        // showing #7.
        Data.Rank = 7;
        BuildTablet();
        Go(BlogTab);
        Assert.Equal(State.Blog, Manager.CurrentState);
        Assert.Equal("1. " + Localized("TacoTruck01"), Rows[0].text);
        Assert.Equal("6. " + Localized("TacoTruck06"), Rows[5].text);
        Assert.Equal("7. Taco Sloth", Rows[6].text);
        Assert.Equal("#7", RankLabel.text);

        // Each button shows its own object and hides the other's.
        Press(ReviewsBtn);
        Assert.True(Reviews.activeSelf);
        Assert.False(Rows[0].gameObject.activeSelf);
        Press(RankingsBtn);
        Assert.True(Rows[0].gameObject.activeSelf);
        Assert.False(Reviews.activeSelf);

        // After a round the truck moves up; the page shown again gives the new rank in the list and the label.
        Data.Rank = 5;
        // The ranking is told directly that a session ended, then the tablet is reset and reopened
        // after the 1.2 second wait.
        BlogPage.GetComponent<UITabletBlogRanking>().HandleGameSessionEnded(null);
        Manager.ResetTablet();
        Seconds(1.2f);
        Go(BlogTab);
        Assert.Equal("5. Taco Sloth", Rows[4].text);
        Assert.Equal("#5", RankLabel.text);
    }

    // ---- radio ----

    static void ClickOn(Component target)
    {
        PointerEnter(target.gameObject);
        GvrControllerInput.SetClickButton(true);
        Frames(1);
        GvrControllerInput.SetClickButton(false);
        PointerExit(target.gameObject);
    }

    [Fact]
    public void RadioPlaysPausesSkipsAndAdvances()
    {
        // Only Music02 is stored as 3; Music01 is left alone, so next skips its track.
        Data.SetItemAvailability("Music02", "Music02", 3);
        // Three mono clips of 3 seconds each: 44100 × 3 samples at 44100 Hz.
        AudioClip[] songs = Enumerable.Range(0, 3).Select(i => AudioClip.Create("Song" + i, 44100 * 3, 1, 44100, false)).ToArray();
        GameObject cab = Go("Cab", null, false);
        Radio radio = cab.AddComponent<Radio>();
        AudioSource speaker = cab.AddComponent<AudioSource>();
        Text title = TextChild("Title", cab.transform);
        GameObject pauseIcon = Go("Pause", cab.transform), playIcon = Go("Play", cab.transform), repeatIcon = Go("Repeat", cab.transform);
        // The radio is wired to the speaker, its three state icons, the clips and the title text
        // before the cab wakes.
        SetFields(radio, "_AudioSource", speaker, "_ButtonSFX", Child<AudioSource>("Click", cab.transform), "_PauseIcon", pauseIcon, "_PlayIcon", playIcon,
            "_PlayRepeatIcon", repeatIcon, "_Songs", songs, "_Text", title);
        PlayPauseButton playPause = Child<PlayPauseButton>("PlayPause", cab.transform, "_Radio", radio, "_HighlightMat", new Material((Shader)null));
        NextTrackButton next = Child<NextTrackButton>("Next", cab.transform, "_Radio", radio, "_RightButton", true, "_HighlightMat", new Material((Shader)null));
        // Both buttons get a press clip and their own click sound.
        foreach (Component button in new Component[] { playPause, next })
        {
            Anim(button.gameObject, "Press");
            Set(button, "_ButtonSFX", button.gameObject.AddComponent<AudioSource>());
        }
        cab.SetActive(true);
        Frames(1);

        // Waking starts the first track with its localized title between a bullet and a trailing
        // space.
        Assert.True(radio.IsPlaying);
        Assert.Same(songs[0], speaker.clip);
        Assert.Equal("• " + Localized("Music00") + " ", title.text);

        // Next skips the track not owned.
        ClickOn(next);
        Assert.Same(songs[2], speaker.clip);
        Assert.Equal("• " + Localized("Music02") + " ", title.text);
        // The skip also counts once in the session's Special/Music tracking.
        Assert.Equal(1, SessionAchievementManager.Instance.SessionTracking["Special"]["Music"]);

        ClickOn(playPause);
        Assert.Equal(Radio.RadioState.Paused, radio.ReturnState());
        Assert.False(radio.IsPlaying);
        Assert.True(pauseIcon.activeSelf);
        // Paused, the title is blank, and after 4 seconds, longer than the clip, the same clip is
        // still loaded.
        Assert.Equal("", title.text);
        Seconds(4);
        Assert.Same(songs[2], speaker.clip);

        // Play again: first it repeats the track, a second press plays on through the list.
        ClickOn(playPause);
        Assert.Equal(Radio.RadioState.PlayRepeat, radio.ReturnState());
        Assert.True(repeatIcon.activeSelf);
        // In repeat mode, 3.5 seconds, past the 3 second clip, still finds the same track playing.
        Seconds(3.5f);
        Assert.True(radio.IsPlaying);
        Assert.Same(songs[2], speaker.clip);
        ClickOn(playPause);
        Assert.Equal(Radio.RadioState.Play, radio.ReturnState());
        Assert.True(playIcon.activeSelf);
        // Six seconds covers the rest of the third track; the list then wraps to the first song,
        // which is playing.
        Seconds(6);
        Assert.Same(songs[0], speaker.clip);
        Assert.True(radio.IsPlaying);
    }

    // ---- buy with real money ----

    [Fact]
    public void StoreRefusesTheFullGameAndNothingUnlocks()
    {
        // Five rounds played before waking; the approval test expects that to earn an achievement
        // once the game is bought.
        Data.UpdateAchievementValue("Stats", "RoundsPlayed", 5);
        BuildTablet();
        var (poster, cityLock, city) = BuildStoreEntries();
        int purchases = 0;
        // Counts every purchase event raised during the test; a refused store purchase should
        // raise none.
        GameInstance.Instance.HandleItemPurchaseSuccessful += (category, id) => purchases++;
        OpenStoreFromPoster(poster);

        // With no approval arranged, the store refuses; after two frames the popup shows the
        // failure title and message.
        Press(IAPButton);
        Frames(2);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Contains(Localized("PurchaseFailureTitle"), PopupLabel.text);
        Assert.Contains(Localized("PurchaseFailureMessage"), PopupLabel.text);
        // Nothing the full game would unlock changes: the engine item stays locked, the poster
        // stays and the city stays behind its lock.
        Assert.Equal(Locked, Availability("TruckEngine", "TruckEngine"));
        Assert.Equal(0, purchases);
        Assert.False(SuccessFX.activeSelf);
        Assert.True(poster.gameObject.activeSelf);
        Assert.False(city.activeSelf);
        Assert.True(cityLock.gameObject.activeSelf);
        // The button can be pressed again.
        Assert.True(On(IAPButton));

        Go(FullGameBack);
        // Back on Home, the full-game tab is still offered.
        Assert.True(FullGameTab.gameObject.activeSelf);
    }

    [Fact]
    public void StoreApprovingUnlocksTheFullGame()
    {
        Data.UpdateAchievementValue("Stats", "RoundsPlayed", 5);
        BuildTablet();
        var (poster, _, _) = BuildStoreEntries();
        List<string> purchases = new List<string>();
        GameInstance.Instance.HandleItemPurchaseSuccessful += (category, id) => purchases.Add(category + "/" + id);
        OpenStoreFromPoster(poster);

        // Arranged before the press so the store approves this purchase.
        Store.ApproveNextPurchaseForTest();
        Press(IAPButton);
        Frames(2);
        Assert.Equal(Owned, Availability("TruckEngine", "TruckEngine"));
        // Exactly one purchase event, for the engine item in its own category.
        Assert.Equal(new[] { "TruckEngine/TruckEngine" }, purchases);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Contains(Localized("PurchaseSuccessTitle"), PopupLabel.text);
        Assert.Contains(Localized("TruckEngine"), PopupLabel.text);
        Assert.True(SuccessFX.activeSelf);
        // The poster has removed itself, so the destroyed object compares as false.
        Assert.False(poster);

        // Five rounds played earned an achievement, shown next; then home, where the offer is gone.
        Seconds(1.2f);
        Assert.Equal(State.UnlockedAchievements, Manager.CurrentState);
        Assert.Equal("1", NumNew.text);
        Press(Trophy);
        Press(CloseDesc);
        Go(Continue);
        Assert.Equal(State.Home, Manager.CurrentState);
        Assert.False(FullGameTab.gameObject.activeSelf);
    }

    // ---- the rules the tablet rests on ----

    [Fact]
    public void ItemPageOffersOnlyWhatCanBeBoughtAndPreviewsMusic()
    {
        // Enough cash for any item here, so a hidden price means nothing is for sale, not a
        // shortage.
        Data.Cash = 100;
        // A 5 second clip stored where the listing loads Music01's preview.
        AudioClip track = AudioClip.Create("Music01", 44100 * 5, 1, 44100, false);
        EngineHost.AddAsset("Music/Music01", track);
        BuildTablet();
        Go(ShopTab);
        // Until the soda-machine tutorial is done only the first item can be opened.
        Assert.True(On(Icon("SodaMachine")));
        Assert.False(On(Icon("Knife")));

        // An owned tier whose next tier is still locked leaves nothing to buy.
        Tutorials("GoBuySodaMachine");
        Go(EquipTab);
        Go(Icon("Knife"));
        Assert.Equal(Localized("Knife00"), Header.text);
        Assert.False(PriceGroup.activeSelf);

        Go(ListingBack);
        Go(MusicTab);
        // Every music icon is live.
        Assert.All(Icons, i => Assert.True(On(i)));
        Go(Icon("Music00"));
        // Music00 is owned, so its page offers nothing.
        Assert.False(PriceGroup.activeSelf);
        Go(ListingBack);

        // A track not owned, opened after an owned one: for sale, and its preview plays.
        Go(Icon("Music01"));
        Assert.True(PriceGroup.activeSelf);
        Assert.True(On(Buy));
        Assert.Equal("20", Price.text);
        // The unowned track costs 20 and its clip plays as a preview; leaving stops it and clears
        // the clip, and no cash is spent.
        Assert.Same(track, Preview.clip);
        Assert.True(Preview.isPlaying);
        Go(ListingBack);
        Assert.False(Preview.isPlaying);
        Assert.Null(Preview.clip);
        Assert.Equal(100, Data.Cash);
    }

    /// <summary>
    /// Tests the purchase rules directly through PurchaseManager, then through the tablet.
    /// </summary>
    [Fact]
    public void PurchasesNeedTheCashAndBringTheirExtras()
    {
        Tutorials("GoBuySodaMachine");
        Data.Cash = 50;
        Data.SetItemAvailability("Plate", "Plate01", New);
        // All three direct attempts fail: Plate01's price seen on its page is 150, above the 50
        // held, and "Nothing" names no item; cash and availability stay as they were.
        Assert.False(PurchaseManager.Instance.TryPurchaseItem("Wristwatch", null));
        Assert.False(PurchaseManager.Instance.TryPurchaseItem("Plate01", "Plate"));
        Assert.False(PurchaseManager.Instance.TryPurchaseItem("Nothing", null));
        Assert.Equal(50, Data.Cash);
        Assert.Equal(New, Availability("Wristwatch", "Wristwatch"));
        Assert.Equal(New, Availability("Plate", "Plate01"));

        // A soda machine brings its flavour with it.
        BuildTablet();
        Go(ShopTab);
        Go(Icon("SodaMachine"));
        Press(Buy);
        // The soda machine costs 40: 50 - 40 = 10, it comes with Cola00, and the total spent is
        // recorded as 40.
        Assert.Equal(10, Data.Cash);
        Assert.Equal(Owned, Availability("SodaMachine", "SodaMachine00"));
        Assert.Equal(Owned, Availability("Cola", "Cola00"));
        Assert.True(Data.TryGetAchievementValue("Money", "TotalSpent", out int spent));
        Assert.Equal(40, spent);
    }

    /// <summary>
    /// Checks pieces that wake outside the tablet: a tab needing 5 rounds, the full-game poster and
    /// the blog ranking.
    /// </summary>
    [Fact]
    public void TabletPiecesOpenWithRoundsPlayedAndKeepTheRank()
    {
        Data.Rank = 3;
        GameObject scene = Go("Scene", null, false);
        // A blog tab that asks for 5 rounds before it is enabled.
        UITabletModeButton tab = Btn<UITabletModeButton>("Tab", scene.transform, "_ButtonFunction", State.Blog, "_NumberOfRoundsForActivation", 5);
        UIUnlockGamePoster poster = Child<UIUnlockGamePoster>("Poster", scene.transform, "_IAPProductIDToCheck", "full_game_unlock");
        Text[] rows = Enumerable.Range(0, 10).Select(i => TextChild("Row" + i, scene.transform)).ToArray();
        Child<UITabletBlogRanking>("Ranking", scene.transform, "_TextObjs", rows);
        scene.SetActive(true);
        // With no rounds played, the tab is off, the poster hidden, and the rank-3 player already
        // fills the third row.
        Frames(1);
        Assert.False(On(tab));
        Assert.False(poster.gameObject.activeSelf);
        Assert.Equal("3. Taco Sloth", rows[2].text);

        // Rounds are recorded as 4 and then 1; only after the second session end do the tab and
        // poster come on.
        Data.UpdateAchievementValue("Stats", "RoundsPlayed", 4);
        GameInstance.Instance.HandleGameSessionEnded(null);
        Assert.False(On(tab));
        Assert.False(poster.gameObject.activeSelf);

        Data.UpdateAchievementValue("Stats", "RoundsPlayed", 1);
        GameInstance.Instance.HandleGameSessionEnded(null);
        Assert.True(On(tab));
        Assert.True(poster.gameObject.activeSelf);
        // The blog reshuffles the other trucks after a round; the leader and the player keep their rows.
        Assert.Equal("1. " + Localized("TacoTruck01"), rows[0].text);
        Assert.Equal("3. Taco Sloth", rows[2].text);
        // Besides the player's row, the nine other rows are all different after the reshuffle.
        Assert.Equal(9, rows.Select(r => r.text).Distinct().Count(t => t != "3. Taco Sloth"));

        // Once the scene is gone, a later round's end no longer reaches the blog.
        UITabletBlogRanking ranking = scene.GetComponentInChildren<UITabletBlogRanking>();
        // Destroying the scene destroys the ranking with it, which then must not stay on the
        // session-ended event.
        UnityEngine.Object.Destroy(scene);
        Frames(1);
        Assert.DoesNotContain(ranking, Listeners(GameInstance.Instance.HandleGameSessionEnded));
    }
}
