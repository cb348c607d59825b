/*
 * Builds small scenes in code and drives them with frames, simulated seconds, pointer input and
 * game events raised on GameInstance. These scenes cover the tutorial scripts, text localization,
 * customer accessories, car traffic, demo mode and the session-achievement marquee. Static
 * builders assemble each component together with the serialized fields it reads, using the
 * GameTest helpers Make, MakeInactive, Set, Get, Frames and Seconds. Most objects are made
 * inactive, wired, then activated, so their start-up code finds the fields already set. Tests
 * share the GameInstance, PersistentData and SessionAchievementManager singletons, and later steps
 * in a test rely on achievements, cash or rounds played written by earlier steps.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DaydreamElements.ObjectManipulation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tutorials, languages, customer accessories, street traffic, demo mode and the session
/// achievement.</summary>
public class TutorialAndSceneTests : GameTest
{
    /// <summary>Gives each empty serialized GameObject field a blank inactive child, as a prefab's instruction objects.</summary>
    static T Wire<T>(T component) where T : Component
    {
        // The reflection covers the public and non-public instance fields that T declares or
        // inherits, without private fields of base classes. Only fields typed exactly GameObject,
        // either public or marked [SerializeField], and still null are filled, so anything a
        // builder set beforehand is kept.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.FieldType == typeof(GameObject) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(component) == null)
            {
                // A leading underscore is dropped from the child's name, so the field
                // _PickupPostcardInstruction gets a child named PickupPostcardInstruction.
                GameObject child = new GameObject(f.Name.TrimStart('_'));
                // The child starts inactive so the tests can assert that activeSelf turns true
                // once the tutorial reaches that step.
                child.SetActive(false);
                // Parenting under the component keeps the child in the prefab's hierarchy, so
                // Object.Instantiate copies it and the clone's field points at the clone's own
                // child.
                child.transform.SetParent(component.transform, false);
                f.SetValue(component, child);
            }
        // Returns the same component so callers can wire and keep it in one expression.
        return component;
    }

    /// <summary>A tutorial prefab under Tutorial/name, its instruction objects wired.</summary>
    internal static T TutorialPrefab<T>(string name) where T : Component
    {
        // Registering under "Tutorial/" plus the name matches how the tests look the prefab up
        // again: loader.CurrentTutorial() reports this same name.
        GameObject prefab = EngineHost.NewPrefab(name);
        EngineHost.AddAsset("Tutorial/" + name, prefab);
        return Wire(prefab.AddComponent<T>());
    }

    /// <summary>
    /// Makes a named child under parent, inactive unless active is true, kept at its local
    /// position.
    /// </summary>
    static GameObject Child(string name, Transform parent, bool active = false)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The scene part the loader looks at: the tablet (hidden while tutorials run) and the map canvas; then the loader.</summary>
    static TutorialScriptLoader Loader()
    {
        // The tablet manager sits under a "Tablet" parent, and it is that parent's activeSelf the
        // tests check for hidden or shown.
        Make<UITabletManager>("UITablet", new GameObject("Tablet").transform);
        Make<MapCanvas>("MapCanvas");
        // One frame passes before the loader exists, so the tablet and map canvas have started
        // before the loader first looks at them.
        Frames();
        TutorialScriptLoader loader = Make<TutorialScriptLoader>("TutorialScriptLoader");
        // This name must match a prefab registered under Tutorial/, as the burnt-food test does
        // with TutorialPrefab.
        loader.TutorialForBurningFood = "BurntItemInstruction";
        return loader;
    }

    /// <summary>
    /// Builds the order-up bell chain inactive, so its pull animation, bell clip, audio source and
    /// hover hand are set before it wakes. The clip is 100 samples of one channel at 100 Hz, one
    /// second long.
    /// </summary>
    static OrderUpPulley Cord()
    {
        OrderUpPulley cord = MakeInactive<OrderUpPulley>("Bell_Chain");
        cord.gameObject.AddComponent<MeshRenderer>();
        Set(cord, "_Animation", Anim(cord.gameObject, "Pull"));
        Set(cord, "_BellSFX", new[] { AudioClip.Create("Bell", 100, 1, 100, false) });
        Set(cord, "_BellSource", cord.gameObject.AddComponent<AudioSource>());
        Set(cord, "_OnHighlightSlothHand", new GameObject("Hand"));
        cord.gameObject.SetActive(true);
        return cord;
    }

    /// <summary>
    /// Selectors are returned with the component disabled, so the first-run test can see the
    /// tutorial enable the knife and pan.
    /// </summary>
    static ToolSelector Selector(string name, Transform parent = null)
    {
        ToolSelector selector = MakeInactive<ToolSelector>(name, parent);
        selector.gameObject.AddComponent<MeshRenderer>();
        Set(selector, "_OnHighlightSlothHand", new GameObject("Hand"));
        selector.enabled = false;
        selector.gameObject.SetActive(true);
        return selector;
    }

    /// <summary>The tutorial asada: whole (choosable), chopped, cooked and staged parts under one ItemInfo.</summary>
    static ItemInfo AsadaPrefab()
    {
        GameObject asada = EngineHost.NewPrefab("Asada");
        ItemInfo info = asada.AddComponent<ItemInfo>();
        info.UniqueName = "Asada";
        GameObject whole = Child("Whole", asada.transform, true);
        whole.AddComponent<MeshRenderer>();
        ChoosableItem choosable = whole.AddComponent<ChoosableItem>();
        Set(choosable, "_InteractiveObject", whole.AddComponent<MoveablePhysicsObject>());
        Set(choosable, "_Collider", whole.AddComponent<BoxCollider>());
        // The flag lets the asada be picked before any game session has started, which is when the
        // first-run tutorial runs.
        Set(choosable, "_CanBeSelectedOutOfGameSession", true);
        Child("Chopped", asada.transform).AddComponent<ChoppableItem>();
        Child("Cooked", asada.transform).AddComponent<CookableItem>();
        Child("Staged", asada.transform).AddComponent<StagingItem>();
        return info;
    }

    /// <summary>
    /// Walks the first-run tutorial from postcard to pulled cord. It checks that each action
    /// activates the next instruction, and that session start records the tutorial, buys its items
    /// and removes it.
    /// </summary>
    [Fact]
    public void FirstRunSpawnsOnANewSaveWalksItsStepsAndIsRecorded()
    {
        FirstRun prefab = TutorialPrefab<FirstRun>("FirstRun");
        MoveablePhysicsObject postcard = Child("Postcard", prefab.transform).AddComponent<MoveablePhysicsObject>();
        ItemSpawnPoint asadaPoint = Child("AsadaSpawn", prefab.transform).AddComponent<ItemSpawnPoint>();
        Set(asadaPoint, "_ItemToSpawnOnStart", AsadaPrefab());
        Set(prefab, "_FirstPostCardToPickUp", postcard);
        Set(prefab, "_TutorialAsada", asadaPoint);
        // SecondRun is registered so the loader has a tutorial to switch to when the session ends.
        EngineHost.AddAsset("Tutorial/SecondRun", EngineHost.NewPrefab("SecondRun"));

        OrderUpPulley cord = Cord();
        // The knife selector sits under RightHandedKnifeSpawner, and GrillEquipmentSpawner is only
        // created, not kept. Anything using these objects has to find them in the scene.
        ToolSelector knife = Selector("Knife", new GameObject("RightHandedKnifeSpawner").transform);
        ToolSelector pan = Selector("PanToolSelector");
        new GameObject("GrillEquipmentSpawner");
        // The block is wired inactive with its surface trigger and a spawn list holding its own
        // transform, then woken.
        ChoppingBlock block = MakeInactive<ChoppingBlock>("ChoppingBlock");
        Set(block, "_SurfaceCollider", MakeInactive<ObjectSurfaceTrigger>("Surface", block.transform));
        Set(block, "_ItemSpawnTransforms", new List<Transform> { block.transform });
        block.gameObject.SetActive(true);
        GameSession session = Make<GameSession>("GameSession");
        string bought = "";
        // Each purchase appends its id and a space, so "Asada00 Postcard00 " at the end checks
        // both the order and the count of purchases.
        GameInstance.Instance.HandleItemPurchaseSuccessful += (parent, id) => bought += id + " ";
        TutorialScriptLoader loader = Loader();
        // Two frames let the loader spawn FirstRun and the tutorial start.
        Frames(2);

        FirstRun run = Object.FindObjectOfType<FirstRun>();
        Assert.Equal("FirstRun", loader.CurrentTutorial());
        // While the tutorial runs, the tablet's parent is expected to be hidden.
        Assert.False(GameInstance.Instance.CurrentUITabletManager.transform.parent.gameObject.activeSelf);
        // GameObject.Find returns only active objects, so a false result means the map canvas is
        // hidden.
        Assert.False(GameObject.Find("MapCanvas"));
        Assert.True(Get<GameObject>(run, "_PickupPostcardInstruction").activeSelf);

        ISelectable card = Get<MoveablePhysicsObject>(run, "_FirstPostCardToPickUp");
        // Calling the ISelectable methods directly stands in for a hand picking the postcard up
        // and setting it down.
        card.OnSelected();
        Assert.True(Get<GameObject>(run, "_SetDownObjectInstruction").activeSelf);
        card.OnUnSelected();
        // One frame after the postcard is set down, the spawn point's asada exists and the next
        // instruction shows.
        Frames();
        ItemInfo asada = Get<ItemSpawnPoint>(run, "_TutorialAsada").InstaniatedItem;
        Assert.True(Get<GameObject>(run, "_PickupAsadaInstruction").activeSelf);

        Frames();
        ((ISelectable)asada.GetComponentInChildren<MoveablePhysicsObject>()).OnSelected();
        Assert.True(Get<GameObject>(run, "_DropOnChoppingBlockInstruction").activeSelf);
        ChoppableItem chopped = asada.GetComponentInChildren<ChoppableItem>(true);
        // Putting the chopped asada on the block is the step that enables the knife selector.
        block.SetChoppableItem(chopped);
        Assert.True(knife.enabled);
        Assert.True(Get<GameObject>(run, "_PickupKnifeInstruction").activeSelf);

        // The kitchen's steps reach the tutorial as the game's events, raised here as the tools, block and cooktop raise them.
        CookableItem cooked = asada.GetComponentInChildren<CookableItem>(true);
        // Each event moves the tutorial one step: knife picked, chopping done, item on the
        // cooktop, ready to flip, cooking done, staging item selected, item staged.
        GameInstance.Instance.HandleToolPickedUp(ToolManager.ToolType.Knife);
        Assert.True(Get<GameObject>(run, "_ChopAsadaInstruction").activeSelf);
        GameInstance.Instance.HandleChoppingComplete(chopped);
        Assert.True(Get<GameObject>(run, "_PickupChoppedMeatInstruction").activeSelf);
        GameInstance.Instance.HandleItemSetOnCooktop(cooked);
        // Setting the item on the cooktop is expected to enable the pan selector.
        Assert.True(pan.enabled);
        GameInstance.Instance.HandleReadyToFlip(cooked);
        Assert.True(Get<GameObject>(run, "_PickupPanInstruction").activeSelf);
        GameInstance.Instance.HandleCookingComplete(cooked);
        GameInstance.Instance.HandleStagingItemSelected(asada.GetComponentInChildren<StagingItem>(true));
        Assert.True(Get<GameObject>(run, "_PlateAsada").activeSelf);
        GameInstance.Instance.HandleItemStaged(asada);
        Assert.True(Get<GameObject>(run, "_PullCordInstruction").activeSelf);

        // Pulling the cord, then letting one simulated second pass, brings the map canvas back and
        // shows the get-ready instruction.
        Click(cord.gameObject);
        Seconds(1);
        Assert.True(GameObject.Find("MapCanvas"));
        Assert.True(Get<GameObject>(run, "_GetReadyToPlayInstruction").activeSelf);
        // The first run caps the session at three customers served.
        Assert.Equal(3, session._MaxCustomersServed);
        // The tutorial is not recorded as done at the cord pull; that waits for the session to
        // start.
        Assert.False(PersistentData.Instance.TryGetAchievementValue("Tutorial", "FirstRun", out _));

        // One frame after session start, the save holds FirstRun done as 1, the asada is owned,
        // both items were bought and the tutorial object is gone.
        GameInstance.Instance.HandleGameSessionStarted(session);
        Frames();
        Assert.True(PersistentData.Instance.TryGetAchievementValue("Tutorial", "FirstRun", out int done));
        Assert.Equal(1, done);
        Assert.Equal((int)ItemIndicator.OWNED, PersistentData.Instance.ReturnItemAvailability("Asada", "Asada00"));
        Assert.Equal("Asada00 Postcard00 ", bought);
        Assert.Null(Object.FindObjectOfType<FirstRun>());

        // Ending the session makes the loader move on to SecondRun without bringing FirstRun back.
        session.EndSession();
        Frames();
        Assert.Equal("SecondRun", loader.CurrentTutorial());
        Assert.Null(Object.FindObjectOfType<FirstRun>());
    }

    /// <summary>
    /// Builds a filling that starts burning. ItemInfo marks it as a Filling, so the burn counts
    /// under the session achievement "Filling"/"Burned". The frame before SetIsBurning lets the
    /// item start first.
    /// </summary>
    static BurntItem Filling()
    {
        BurntItem filling = MakeInactive<BurntItem>("Asada");
        filling.gameObject.AddComponent<ItemInfo>().TypeOfItem = ItemType.Filling;
        Set(filling, "_Renderer", new Renderer[] { filling.gameObject.AddComponent<MeshRenderer>() });
        Set(filling, "_SmokingParticles", new GameObject[0]);
        filling.gameObject.SetActive(true);
        Frames();
        filling.SetIsBurning(true);
        return filling;
    }

    /// <summary>
    /// Two burns in one session spawn a single instruction, which a pickup closes and records.
    /// After that is saved, later burns spawn nothing. A copy destroyed before completion records
    /// nothing.
    /// </summary>
    [Fact]
    public void BurntFoodShowsItsOneOffTutorialOnceUntilSomethingIsPickedUp()
    {
        BurntItemInstruction prefab = TutorialPrefab<BurntItemInstruction>("BurntItemInstruction");
        // Wire leaves _Instruction inactive, so it is switched on here to test that the spawned
        // copy shows it and that the pickup hides it.
        Get<GameObject>(prefab, "_Instruction").SetActive(true);
        // FirstRun is registered as well, as on a new save the loader chooses that tutorial.
        EngineHost.AddAsset("Tutorial/FirstRun", EngineHost.NewPrefab("FirstRun"));
        Loader();
        Frames();

        Filling();
        Filling();
        // Six and a half simulated seconds let both burns be counted: the session achievement
        // reads 2 while only one instruction exists.
        Seconds(6.5f);
        Assert.Equal(2, SessionAchievementManager.Instance.TryGetAchievementValue("Filling", "Burned"));
        BurntItemInstruction shown = Assert.Single(Object.FindObjectsOfType<BurntItemInstruction>());
        Assert.True(Get<GameObject>(shown, "_Instruction").activeSelf);

        ((ISelectable)Make<MoveablePhysicsObject>("Plate")).OnSelected();
        Frames();
        Assert.False(Get<GameObject>(shown, "_Instruction").activeSelf);
        Assert.Equal(1, SessionAchievementManager.Instance.TryGetAchievementValue("Tutorial", "BurntItem"));
        Assert.Empty(Object.FindObjectsOfType<BurntItemInstruction>());

        // Once the burn is in the save, a later scene does not listen for it at all.
        PersistentData.Instance.EndSessionUpdateAchievements();
        // NewSession clears the session counts, so any later burn record would have to come from a
        // new pickup.
        SessionAchievementManager.Instance.NewSession();
        Make<TutorialScriptLoader>("TutorialScriptLoader").TutorialForBurningFood = "BurntItemInstruction";
        Frames();
        Filling();
        Seconds(6.5f);
        Assert.Empty(Object.FindObjectsOfType<BurntItemInstruction>());

        // A tutorial gone with its scene before it was done does not finish on a later pickup.
        BurntItemInstruction unloaded = Object.Instantiate(prefab);
        Frames();
        Object.Destroy(unloaded.gameObject);
        Frames();
        ((ISelectable)Make<MoveablePhysicsObject>("Tongs")).OnSelected();
        // Zero confirms the destroyed copy did not record the BurntItem tutorial after the session
        // was reset.
        Assert.Equal(0, SessionAchievementManager.Instance.TryGetAchievementValue("Tutorial", "BurntItem"));
    }

    /// <summary>
    /// Steps the save through rounds played, cash, soda machine ownership and finished tutorials,
    /// and checks which tutorial the loader picks after each change. An override name beats the
    /// computed choice.
    /// </summary>
    [Fact]
    public void LoaderPicksTheSodaPromptThenTheDrinkTutorialAndShowsTheTabletFromRoundThree()
    {
        foreach (string name in new[] { "ThirdRun", "GoBuySodaMachine", "FourthRun", "FifthRun" })
            EngineHost.AddAsset("Tutorial/" + name, EngineHost.NewPrefab(name));
        // With two rounds played the loader picks ThirdRun and hides the tablet.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 2);
        TutorialScriptLoader loader = Loader();
        Frames();
        Assert.Equal("ThirdRun", loader.CurrentTutorial());
        GameObject tablet = GameInstance.Instance.CurrentUITabletManager.transform.parent.gameObject;
        Assert.False(tablet.activeSelf);

        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 1);
        // CheckForTutorialToLoad re-evaluates the save at once; here it picks nothing and shows
        // the tablet.
        loader.CheckForTutorialToLoad();
        Assert.Null(loader.CurrentTutorial());
        Assert.True(tablet.activeSelf);

        // With 40 cash the loader picks the prompt to buy the soda machine.
        PersistentData.Instance.Cash = 40;
        loader.CheckForTutorialToLoad();
        Assert.Equal("GoBuySodaMachine", loader.CurrentTutorial());

        // Owning SodaMachine00 moves the choice on to FourthRun, and marking FourthRun done clears
        // it again.
        PersistentData.Instance.SetItemAvailability("SodaMachine", "SodaMachine00", (int)ItemIndicator.OWNED);
        loader.CheckForTutorialToLoad();
        Assert.Equal("FourthRun", loader.CurrentTutorial());
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "FourthRun", 1);
        loader.CheckForTutorialToLoad();
        Assert.Null(loader.CurrentTutorial());

        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 1);
        loader.CheckForTutorialToLoad();
        Assert.Equal("FifthRun", loader.CurrentTutorial());
        // The override name is loaded even though the saved state points at FifthRun.
        loader.TutorialToLoadOverride = "ThirdRun";
        loader.CheckForTutorialToLoad();
        Assert.Equal("ThirdRun", loader.CurrentTutorial());
    }

    /// <summary>
    /// Checks that FifthRun and BuySodaMachineTutorial, once destroyed, no longer change the tablet
    /// or tool state, and that FifthRun is recorded only once.
    /// </summary>
    [Fact]
    public void TabletTutorialsStopFollowingTheTabletOnceGone()
    {
        FifthRun fifthPrefab = TutorialPrefab<FifthRun>("FifthRun");
        UITabletManager tablet = GameInstance.Instance.CurrentUITabletManager = MakeInactive<UITabletManager>("UITablet");
        Make<MapCanvas>("MapCanvas");
        ToolManager tools = MakeInactive<ToolManager>("ToolManager");
        tools.TabletEnabled = true;
        GameInstance.Instance.CurrentToolManager = tools;
        GameSession session = Make<GameSession>("GameSession");
        // The loader is given its two tool-tip objects and left disabled, so the scene's tutorials
        // come only from the test's own Instantiate calls.
        TutorialScriptLoader loader = MakeInactive<TutorialScriptLoader>("TutorialScriptLoader");
        loader._ToolTipFull = new GameObject("ToolTipFull");
        loader._ToolTipNoTablet = new GameObject("ToolTipNoTablet");
        loader.enabled = false;
        loader.gameObject.SetActive(true);
        Frames();

        // The fifth run gone with its scene before the recipe listing no longer locks the tablet on the shop page.
        FifthRun fifth = Object.Instantiate(fifthPrefab);
        Frames();
        GameInstance.Instance.HandleToolSetDown(ToolManager.ToolType.UITablet);
        Object.Destroy(fifth.gameObject);
        Frames();
        // The null-conditional invoke allows for OnPageSwitch having no subscribers left after the
        // tutorial is destroyed.
        tablet.OnPageSwitch?.Invoke(UITabletManager.State.ShopEquipment);
        Assert.True(tools.TabletEnabled);

        // Put down at once and again from the recipe listing: the round's start records it once, and the next round's not at all.
        fifth = Object.Instantiate(fifthPrefab);
        Frames();
        GameInstance.Instance.HandleToolSetDown(ToolManager.ToolType.UITablet);
        GameInstance.Instance.HandleToolPickedUp(ToolManager.ToolType.UITablet);
        // Moving to the recipe listing and setting the tablet down again completes FifthRun's
        // steps before the round starts.
        tablet.OnPageSwitch(UITabletManager.State.RecipeListing);
        GameInstance.Instance.HandleToolSetDown(ToolManager.ToolType.UITablet);
        GameInstance.Instance.HandleGameSessionStarted(session);
        Frames();
        // A destroyed UnityEngine.Object compares false, so this checks FifthRun removed itself on
        // session start.
        Assert.False(fifth);
        // A second session start must not record the tutorial again; the saved value stays at 1.
        GameInstance.Instance.HandleGameSessionStarted(session);
        Assert.True(PersistentData.Instance.TryGetAchievementValue("Tutorial", "FifthRun", out int done));
        Assert.Equal(1, done);

        // The soda machine tutorial gone with its scene before the tablet was picked up leaves the tablet free.
        BuySodaMachineTutorial soda = Object.Instantiate(TutorialPrefab<BuySodaMachineTutorial>("BuySodaMachineTutorial"));
        Frames();
        Object.Destroy(soda.gameObject);
        Frames();
        // With the soda tutorial destroyed, picking up the tablet is expected to leave
        // TabletEnabled true.
        GameInstance.Instance.HandleToolPickedUp?.Invoke(ToolManager.ToolType.UITablet);
        Assert.True(tools.TabletEnabled);
    }

    /// <summary>
    /// Runs action under the given UI culture. The finally block restores the previous culture even
    /// when an assertion throws, so later tests keep theirs.
    /// </summary>
    static void InCulture(string culture, System.Action action)
    {
        CultureInfo saved = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try { action(); }
        finally { CultureInfo.CurrentUICulture = saved; }
    }

    /// <summary>
    /// The label's text holds a localization key, and LocalizeTextObject is added before activation
    /// so the key is replaced when the label wakes.
    /// </summary>
    static Text Localized(string text)
    {
        Text label = MakeInactive<Text>("Label");
        label.text = text;
        label.gameObject.AddComponent<LocalizeTextObject>();
        label.gameObject.SetActive(true);
        return label;
    }

    [Fact]
    public void SpanishDeviceGetsTheSpanishColumnAndAMissingKeyStaysTheKey() => InCulture("es-ES", () =>
    {
        Text description = Localized("OnionDesc");
        Text missing = Localized("NoSuchKey");
        Frames();
        Assert.Equal("Cebolla blanca picada.", description.text);
        Assert.Equal("NoSuchKey", missing.text);
    });

    [Fact]
    public void UnlistedDeviceLanguageFallsBackToEnglish() => InCulture("pt-BR", () =>
    {
        Text description = Localized("OnionDesc");
        Frames();
        Assert.Equal("Chopped white onion.", description.text);
    });

    [Fact]
    public void PointedItemShowsItsSpanishNameAndChineseTextGetsTheChineseFont() => InCulture("zh-TW", () =>
    {
        FontManager fonts = MakeInactive<FontManager>("FontManager");
        fonts.ChineseFont = new Font();
        fonts.gameObject.SetActive(true);
        Text label = Localized("OnionDesc");

        ItemInfo onion = Make<ItemInfo>("Onion");
        onion.UniqueName = "Onion";
        ShowSpanishSub subtitle = MakeInactive<ShowSpanishSub>("Subtitle", onion.transform);
        // _2DObj is set on the subtitle, and the Text added next is the label it fills and
        // toggles.
        Set(subtitle, "_2DObj", true);
        Text subtitleText = subtitle.gameObject.AddComponent<Text>();
        Set(subtitle, "_TextLabel", subtitleText);
        subtitle.gameObject.SetActive(true);
        Frames();
        Assert.Same(fonts.ChineseFont, label.font);
        Assert.Equal("切碎的白洋蔥。", label.text);
        Assert.Equal("Cebolla", subtitleText.text);
        Assert.False(subtitleText.enabled);
        PointerEnter(subtitle.gameObject);
        Assert.True(subtitleText.enabled);
        PointerExit(subtitle.gameObject);
        Assert.False(subtitleText.enabled);
    });

    /// <summary>
    /// Builds a customer with every accessory bone, feet at x -0.2 and 0.2, three skin materials
    /// and an emote bubble prefab. Random is seeded before activation, so accessory rolls made on
    /// wake come out the same on each call.
    /// </summary>
    static Character Customer()
    {
        Character customer = MakeInactive<Character>("Armadillo");
        Set(customer, "_UniqueName", "Armadillo");
        foreach (string bone in new[] { "_HatBone", "_GlassesBone", "_NecktieBone", "_BeltBone", "_WatchBone", "_EmotePos" })
            Set(customer, bone, Child(bone, customer.transform, true).transform);
        Transform left = Child("LeftFoot", customer.transform, true).transform, right = Child("RightFoot", customer.transform, true).transform;
        left.localPosition = new Vector3(-0.2f, 0.1f, 0);
        right.localPosition = new Vector3(0.2f, 0.1f, 0);
        Set(customer, "_LeftFootBone", left);
        Set(customer, "_RightFootBone", right);
        Set(customer, "_Animator", customer.gameObject.AddComponent<Animator>());
        Set(customer, "_SkinnedMeshRenderer", customer.gameObject.AddComponent<SkinnedMeshRenderer>());
        Set(customer, "_SkinMaterials", new List<Material> { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) });
        GameObject bubble = EngineHost.NewPrefab("EmoteBubble");
        bubble.AddComponent<UIEmoteBubble>();
        Set(customer, "_EmoteBubblePrefab", bubble);
        customer.transform.position = new Vector3(5, 0, 2);
        // Seed 20 rolls under a third for the hat and the shoes and over 0.1 for the special skin.
        Random.InitState(20);
        customer.gameObject.SetActive(true);
        Frames();
        return customer;
    }

    /// <summary>
    /// Without owned items the customer wears nothing and its modifiers stay at 1. After Sombrero,
    /// Boots and SpecialArmadillo are owned, it wears the hat and shoes, and its leave-time and
    /// multiple-taco modifiers become 1.5.
    /// </summary>
    [Fact]
    public void CustomerWearsOnlyOwnedAccessoriesWithTheirModifiers()
    {
        GameObject hat = EngineHost.NewPrefab("Sombrero");
        EngineHost.AddAsset("Accessories/Armadillo/Sombrero", hat);
        GameObject boots = EngineHost.NewPrefab("Boots");
        Shoes shoes = boots.AddComponent<Shoes>();
        Set(shoes, "_LeftShoe", Child("Left", boots.transform, true));
        Set(shoes, "_RightShoe", Child("Right", boots.transform, true));
        EngineHost.AddAsset("Accessories/Armadillo/Boots", boots);

        Character plain = Customer();
        Assert.Equal(0, Get<Transform>(plain, "_HatBone").childCount);
        Assert.Equal(1f, plain.LeaveTimeModifier);
        Assert.Equal(1f, plain.MultipleTacoModifier);

        foreach (string item in new[] { "Sombrero", "Boots", "SpecialArmadillo" })
            PersistentData.Instance.SetItemAvailability(item, item, (int)ItemIndicator.OWNED);
        Character dressed = Customer();
        // GetComponentsInChildren includes the hat bone itself, so Skip(1) leaves exactly the one
        // hat clone.
        Assert.Equal("Sombrero(Clone)", Assert.Single(Get<Transform>(dressed, "_HatBone").GetComponentsInChildren<Transform>().Skip(1)).name);
        Assert.Equal(1.5f, dressed.LeaveTimeModifier);
        Assert.Equal(1.5f, dressed.MultipleTacoModifier);
        Assert.Equal(1f, dressed.DrinkChanceModifier);
        Transform leftFoot = Get<Transform>(dressed, "_LeftFootBone");
        Transform leftShoe = leftFoot.GetChild(0);
        // Each shoe is placed at its foot bone's world position.
        Assert.Equal(leftFoot.position, leftShoe.position);
        Assert.Equal(Get<Transform>(dressed, "_RightFootBone").position, Get<Transform>(dressed, "_RightFootBone").GetChild(0).position);
        Material[] skins = Get<List<Material>>(dressed, "_SkinMaterials").ToArray();
        // The renderer's first material is expected to be the same instance as the first skin
        // material.
        Assert.Same(skins[0], dressed.GetComponent<SkinnedMeshRenderer>().materials[0]);
    }

    /// <summary>
    /// A car spawned by the manager follows the four-point curve from its first point with a driver
    /// child. It is destroyed, driver included, after its duration.
    /// </summary>
    [Fact]
    public void CarsDriveTheirCurveWithADriverAndAreGoneAtTheEnd()
    {
        BezierCurve path = MakeInactive<BezierCurve>("Path");
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(10, 0, 0) };
        Set(path, "_ControlPoints", points.Select(p => { Transform t = Child("Point", path.transform, true).transform; t.position = p; return t; }).ToArray());
        path.gameObject.SetActive(true);
        GameObject carPrefab = EngineHost.NewPrefab("Car");
        carPrefab.AddComponent<CarMovement>();
        CarManager manager = MakeInactive<CarManager>("CarManager");
        Set(manager, "_CarPrefabs", new[] { carPrefab.GetComponent<CarMovement>() });
        Set(manager, "_Paths", new[] { path });
        Set(manager, "_Drivers", new[] { EngineHost.NewPrefab("Driver") });
        manager.gameObject.SetActive(true);

        Frames();
        CarMovement car = Object.FindObjectOfType<CarMovement>();
        Transform driver = car.transform.GetChild(0);
        Assert.Equal("Driver(Clone)", driver.name);
        Assert.Equal(Vector3.zero, car.transform.position);
        float duration = Get<float>(car, "_Duration");
        // The car's duration is expected to fall between 10 and 14 seconds.
        Assert.InRange(duration, 10f, 14f);

        Seconds(duration / 2);
        // Halfway through, the position must match the curve at timer / duration to within 0.001,
        // so movement is checked against the curve's own sampling.
        Vector3 onCurve = path.GetPointAt(Get<float>(car, "timer") / duration);
        Assert.True((car.transform.position - onCurve).magnitude < 0.001f);
        Assert.True(car.transform.position.x > 1 && car.transform.position.z > 5);
        Assert.Equal(driver.position, car.transform.position);

        Seconds(duration / 2 + 0.1f);
        // Unity's == treats destroyed objects as null, so both car and driver are gone once their
        // time is up.
        Assert.True(car == null);
        Assert.True(driver == null);
    }

    /// <summary>
    /// Demo mode raises rounds played to 10 as soon as it is activated. One frame later, the soda
    /// prompt is marked done, three items are owned, Recipe03 is available and tutorial popups are
    /// off.
    /// </summary>
    [Fact]
    public void DemoModeSetsTheRoundsItemsAndTutorials()
    {
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 3);
        MakeInactive<DemoMode>("DemoMode").gameObject.SetActive(true);
        Assert.True(PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out int rounds));
        // The rounds value is checked before any frame, so it is set during activation rather than
        // in a later update.
        Assert.Equal(10, rounds);
        Frames();
        Assert.True(PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out int soda));
        Assert.Equal(1, soda);
        foreach (string[] item in new[] { new[] { "Asada", "Asada00" }, new[] { "Onion", "Onion00" }, new[] { "Verde", "Verde00" } })
            Assert.Equal((int)ItemIndicator.OWNED, PersistentData.Instance.ReturnItemAvailability(item[0], item[1]));
        Assert.True(PersistentData.Instance.TryGetRecipeAvailability("Recipe03", out int recipe) && recipe > 0);
        Assert.False(PersistentData.Instance.TutorialPopupsOn);
    }

    [Fact]
    public void SessionStartAnnouncesTheSessionAchievement() => InCulture("en-US", () =>
    {
        AdditiveAsyncLevelLoader levels = Make<AdditiveAsyncLevelLoader>("LevelLoader");
        UIStartGameButton start = MakeInactive<UIStartGameButton>("StartGame");
        Set(start, "_TruckShutterObject", Anim(new GameObject("Shutter"), "Open").gameObject);
        Set(start, "_HighlightObject", new GameObject("Highlight"));
        Set(start, "_Collider", start.gameObject.AddComponent<BoxCollider>());
        Set(start, "_UIObject", new GameObject("UI"));
        Set(start, "_StartGameText", new GameObject("Text").AddComponent<TextMesh>());
        Set(start, "_LevelLoader", levels);
        start.gameObject.SetActive(true);

        UISessionAchievementDisplay display = MakeInactive<UISessionAchievementDisplay>("Marquee");
        Text marquee = display.gameObject.AddComponent<Text>();
        UITabletFlashingColors flashing = display.gameObject.AddComponent<UITabletFlashingColors>();
        Set(display, "_MarqueeLabel", marquee);
        Set(display, "_FlashingColors", flashing);
        flashing.enabled = false;
        display.gameObject.SetActive(true);
        Frames();

        // Pointer over the start button, then a press and a release on separate frames, act as a
        // click that starts the session.
        PointerEnter(start.gameObject);
        EngineHost.PressMouseButton(0);
        Frames();
        EngineHost.ReleaseMouseButton(0);
        Frames(3);
        Assert.True(GameInstance.Instance.GameSessionInPlay);
        // The marquee flashes as soon as the session starts.
        Assert.True(flashing.enabled);
        Seconds(2.1f);
        string[] names = { "Three Happy Customers", "Ten Tacos", "Three Tips", "Three Drinks" };
        // Which of the four achievements is chosen is not fixed, so any one of them in the marquee
        // format passes. After 2.1 seconds the flashing has stopped.
        Assert.Contains(names, name => marquee.text == " ** ¡Current Session Achievement: " + name + "! ** ");
        Assert.False(flashing.enabled);
    });
}
