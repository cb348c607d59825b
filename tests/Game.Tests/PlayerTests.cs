using System;
using System.Collections.Generic;
using System.Reflection;
using DaydreamElements.ObjectManipulation;
using GVR.Samples.Pancakes;
using UnityEngine;
using Xunit;

/// <summary>Holding tools and changing zones, picking up and pointing, and the controller pan sample.</summary>
public class PlayerTests : GameTest
{
    public PlayerTests()
    {
        System.IO.Directory.CreateDirectory(DataDir);
        // The controller is a device that outlives a test: lift its buttons and touch, and drop the
        // listeners of the last test's (destroyed) objects.
        GvrControllerInput.SetClickButton(false);
        GvrControllerInput.SetTouch(null);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        typeof(GvrControllerInput).GetField("OnControllerInputUpdated", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static void Press() { GvrControllerInput.SetClickButton(true); Frames(); }
    static void Lift() { GvrControllerInput.SetClickButton(false); Frames(); }
    static void AppButton() { GvrControllerInput.PressAppButton(); Frames(); }

    static void Swipe(float dx, float dy)
    {
        GvrControllerInput.SetTouch(new Vector2(0.5f, 0.5f));
        Frames();
        GvrControllerInput.SetTouch(new Vector2(0.5f + dx, 0.5f + dy));
        Frames();
        GvrControllerInput.SetTouch(null);
        Frames();
    }

    // ---- the rig, built as the scene holds it ----

    ToolManager _Tools;
    UITabletManager _Tablet;
    UITabletHand _Hand;
    Dictionary<string, GameObject> _Parts = new Dictionary<string, GameObject>();

    void BuildTools()
    {
        _Tools = MakeInactive<ToolManager>("ToolManager");
        Transform t = _Tools.transform;
        foreach (string part in new[] { "_NonSelectorParent", "_PanArmModel", "_KnifeArmModel", "_Spoon", "_AlPastorKnifeArmModel",
                                        "_MoleArmModel", "_UITabletArm", "_UITabletHand", "_PointerVisual" })
        {
            _Parts[part] = Child(part, t, false);
            Set(_Tools, part, _Parts[part]);
        }
        _Parts["_Selector"] = Child("_Selector", t);
        _Parts["_Selector"].AddComponent<GvrArmModel>();
        Set(_Tools, "_Selector", _Parts["_Selector"]);
        _Parts["_PointerVisual"].SetActive(true);
        _Parts["_UITablet"] = Child("_UITablet", t);
        Anim(_Parts["_UITablet"], "UITablet_PickUp", "UITablet_SessionPickUp");
        Set(_Tools, "_UITablet", _Parts["_UITablet"]);
        Set(_Tools, "_Knives", new List<GameObject> { Child("Knife00", t, false), Child("Knife01", t, false) });

        _Tablet = MakeInactive<UITabletManager>("UITablet");
        Set(_Tablet, "_RecipeBackButton", Child("RecipeBack", _Tablet.transform));
        _Tablet.gameObject.SetActive(true);

        _Hand = MakeInactive<UITabletHand>("TabletHand");
        Set(_Hand, "_PosUpdate", Child("PosUpdate", _Hand.transform.parent));
        Set(_Hand, "_TabletAnim", Anim(Child("TabletAnim", null), "UITablet_PickUp"));
        Set(_Hand, "_HandAnim", Anim(Child("HandAnim", null), "Tap"));
        Set(_Hand, "_TapParticles", Child("Tap", null).AddComponent<ParticleSystem>());
        Set(_Hand, "_HandObject", Child("SlothHand", _Hand.transform, false));
        Set(_Hand, "_LeftHandObject", Child("LeftSlothHand", _Hand.transform, false));
        _Hand.gameObject.SetActive(true);
        _Tools.gameObject.SetActive(true);
    }

    ToolSelector BuildSelector(ToolManager.ToolType inType)
    {
        ToolSelector selector = MakeInactive<ToolSelector>(inType + "Selector");
        selector.gameObject.AddComponent<Renderer>();
        Set(selector, "_ToolType", inType);
        Set(selector, "_OnHighlightMat", new Material((Shader)null) { name = "Highlight" });
        Set(selector, "_OnHighlightSlothHand", Child("SlothHand", selector.transform));
        selector.gameObject.SetActive(true);
        return selector;
    }

    GameObject Part(string inName) => _Parts[inName];
    GameObject Knife(int i) => Get<List<GameObject>>(_Tools, "_Knives")[i];

    Player BuildPlayer(int inMask = 0)
    {
        Player player = MakeInactive<Player>("Player");
        Set(player, "_Controller", Make<GvrTrackedController>("Controller", player.transform));
        Set(player, "_RaycastMask", (LayerMask)inMask);
        player.gameObject.SetActive(true);
        return player;
    }

    ChoppingCounter _Chopping;
    CookingCounter _Cooking;
    SpecialCounter _Special;

    static Transform Spot(string inName, float x) { Transform t = new GameObject(inName).transform; t.position = new Vector3(x, 0, 0); return t; }

    void BuildCounters()
    {
        Make<ControllerSwipe>("Touchpad");
        _Chopping = MakeInactive<ChoppingCounter>("ChoppingCounter");
        Set(_Chopping, "_KnifeSelector", Child("KnifeSelector", _Chopping.transform));
        Set(_Chopping, "_LeftHandedKnifePosition", Spot("KnifeL", -1));
        Set(_Chopping, "_RightHandedKnifePosition", Spot("KnifeR", 1));
        foreach (string prop in new[] { "_FillingContainer", "_ToppingsContainer", "_ChoppingBoard" })
        {
            Set(_Chopping, prop == "_ChoppingBoard" ? "_ChoppingBoardParent" : prop, Child(prop, _Chopping.transform));
            Set(_Chopping, prop + "Start", Spot(prop + "Start", 0));
            Set(_Chopping, prop + "End", Spot(prop + "End", 2));
        }
        _Chopping.gameObject.SetActive(true);

        _Cooking = MakeInactive<CookingCounter>("CookingCounter");
        Set(_Cooking, "_SpatulaSelector", Child("SpatulaSelector", _Cooking.transform, false));
        Set(_Cooking, "_LeftHandedSpatulaPosition", Spot("SpatulaL", -1));
        Set(_Cooking, "_RightHandedSpatulaPosition", Spot("SpatulaR", 1));
        Set(_Cooking, "_SpatulaStartPosition", Spot("SpatulaStart", 0));
        Set(_Cooking, "_SpatulaEndPosition", Spot("SpatulaEnd", 3));
        _Cooking.gameObject.SetActive(true);

        _Special = MakeInactive<SpecialCounter>("SpecialCounter");
        Set(_Special, "_SpecialGameObject", Child("Specials", _Special.transform, false));
        Set(_Special, "_StartSpecialTransform", Spot("SpecialStart", 0));
        Set(_Special, "_EndSpecialTransform", Spot("SpecialEnd", 4));
        _Special.gameObject.SetActive(true);
    }

    GameObject ChoppingProps => Get<GameObject>(_Chopping, "_FillingContainer");
    GameObject Spatula => Get<GameObject>(_Cooking, "_SpatulaSelector");
    GameObject Specials => Get<GameObject>(_Special, "_SpecialGameObject");

    // ---- holding tools and changing zones ----

    [Fact]
    public void TabletButtonAndToolSelectorPutToolsInHand()
    {
        BuildTools();
        ToolSelector knifeSelector = BuildSelector(ToolManager.ToolType.Knife);
        List<ToolManager.ToolType> pickedUp = new List<ToolManager.ToolType>(), setDown = new List<ToolManager.ToolType>();
        GameInstance.Instance.HandleToolPickedUp += pickedUp.Add;
        GameInstance.Instance.HandleToolSetDown += setDown.Add;
        Frames();

        // The app button picks the tablet up: the tablet arm and the hand holding it show.
        AppButton();
        Assert.Equal(ToolManager.ToolType.UITablet, _Tools.CurrentTool);
        Assert.Equal(new[] { ToolManager.ToolType.UITablet }, pickedUp);
        Assert.True(Part("_UITabletArm").activeSelf);
        Assert.True(Get<GameObject>(_Hand, "_HandObject").activeSelf);
        Assert.False(Part("_Selector").activeSelf);
        Assert.True(Part("_UITablet").GetComponent<Animation>().IsPlaying("UITablet_PickUp"));

        // Pressed again, it puts the tablet down and the pointer comes back.
        AppButton();
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        Assert.Equal(new[] { ToolManager.ToolType.UITablet }, setDown);
        Assert.False(Get<GameObject>(_Hand, "_HandObject").activeSelf);
        Assert.True(Part("_Selector").activeSelf);

        // Pointing at the knife on the counter and clicking puts the knife in hand.
        PointerEnter(knifeSelector.gameObject);
        Press();
        Assert.Equal(ToolManager.ToolType.Knife, _Tools.CurrentTool);
        Assert.Equal(ToolManager.ToolType.Knife, pickedUp[1]);
        Assert.True(Part("_KnifeArmModel").activeSelf);
        Assert.True(Knife(0).activeSelf);
        Assert.False(knifeSelector.gameObject.activeSelf);
        Lift();

        // Recentred while holding it, the rig turns toward the head's right.
        EngineHost.SetHeadRotation(Quaternion.Euler(0, 90, 0));
        Frames(5);
        GvrControllerInput.Recenter();
        Frames();
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), _Tools.transform.right) < 0.01f);

        // The next click sets it down: the arm goes and the knife is back on the counter.
        Press();
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        Assert.Equal(ToolManager.ToolType.Knife, setDown[1]);
        Assert.False(Part("_KnifeArmModel").activeSelf);
        Assert.False(Knife(0).activeSelf);
        Assert.True(Part("_Selector").activeSelf);
        Assert.True(knifeSelector.gameObject.activeSelf);
        Lift();
    }

    [Fact]
    public void SwipeMovesToTheNextCounterOnceADelayAndNeverWhileHolding()
    {
        BuildCounters();
        Player player = BuildPlayer();
        List<(GameplayZone, GameplayZone)> changes = new List<(GameplayZone, GameplayZone)>();
        GameInstance.Instance.HandleGameplayZoneChanged += (from, to) => changes.Add((from, to));
        Seconds(1.5f);

        Swipe(0.3f, 0);
        Assert.Equal(GameplayZone.Cooking, player.CurrentZone);
        Assert.Equal(new[] { (GameplayZone.Chopping, GameplayZone.Cooking) }, changes);
        Assert.True(Spatula.activeSelf);

        // A second swipe within the delay does nothing.
        Swipe(0, 0.3f);
        Assert.Equal(GameplayZone.Cooking, player.CurrentZone);
        Assert.Single(changes);

        // The counters finish their slides: the chopping props go, the spatula arrives.
        Seconds(1.6f);
        Assert.False(ChoppingProps.activeSelf);
        Assert.True(Spatula.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(3, 0, 0), Spatula.transform.position) < 0.15f);

        // While an object is held no swipe moves the player; once it is put down one does.
        MoveablePhysicsObject held = Make<MoveablePhysicsObject>("Held");
        ((ISelectable)held).OnSelected();
        Swipe(0, 0.3f);
        Assert.Equal(GameplayZone.Cooking, player.CurrentZone);
        ((ISelectable)held).OnUnSelected();
        Swipe(0, 0.3f);
        Assert.Equal(GameplayZone.Special, player.CurrentZone);
        Assert.True(Specials.activeSelf);
        Seconds(1.6f);
        Assert.False(Spatula.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(4, 0, 0), Specials.transform.position) < 0.15f);
    }

    // ---- picking up and pointing ----

    ChoosableItem BuildIngredient(string inName, Vector3 inPosition, int inLayer)
    {
        GameObject holder = new GameObject(inName + "Holder");
        ChoosableItem item = MakeInactive<ChoosableItem>(inName, holder.transform);
        GameObject go = item.gameObject;
        go.transform.position = inPosition;
        go.layer = inLayer;
        // Its solid collider goes off while it is held; the ray keeps to its pointer (trigger) collider.
        BoxCollider box = go.AddComponent<BoxCollider>();
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<Renderer>();
        Set(item, "_InteractiveObject", go.AddComponent<MoveablePhysicsObject>());
        Set(item, "_Collider", box);
        Set(item, "_CanBeSelectedOutOfGameSession", true);
        Set(item, "_HighlightMaterial", new Material((Shader)null) { name = "Highlight" });
        Set(item, "_DefaultMaterial", new Material((Shader)null) { name = "Default" });
        Set(item, "_IndividualPieces", new GameObject[0]);
        go.SetActive(true);
        return item;
    }

    [Fact]
    public void RayHighlightsClickPicksUpReleasePutsDown()
    {
        int cookable = LayerMask.NameToLayer("Cookable");
        Player player = BuildPlayer(LayerMask.GetMask("Cookable"));
        ChoosableItem onion = BuildIngredient("Onion", new Vector3(0, 0, 2), cookable);
        AudioSFXManager sfx = MakeInactive<AudioSFXManager>("SFX");
        AudioSource pickUp = Child("PickUp", sfx.transform).AddComponent<AudioSource>(), drop = Child("Drop", sfx.transform).AddComponent<AudioSource>();
        pickUp.clip = AudioClip.Create("PickUp", 22050, 1, 44100, false);
        drop.clip = AudioClip.Create("Drop", 22050, 1, 44100, false);
        Set(sfx, "_PickUpSFX", pickUp);
        Set(sfx, "_DropSFX", drop);
        sfx.gameObject.SetActive(true);
        List<string> events = new List<string>();
        GameInstance.Instance.HandlePhysicsObjectSelected += o => events.Add("selected " + o.name);
        GameInstance.Instance.HandlePhysicsObjectReleased += o => events.Add("released " + o.name);

        Frames();
        Assert.True(onion.IsHighlighted);
        Assert.Equal("Highlight", onion.GetComponent<Renderer>().material.name);

        Press();
        MoveablePhysicsObject moveable = onion.GetComponent<MoveablePhysicsObject>();
        Assert.Equal(BaseInteractiveObject.ObjectState.Selected, moveable.State);
        Assert.True(GameInstance.Instance.HasObjectSelected);
        Assert.Equal(new[] { "selected Onion" }, events);
        Assert.True(pickUp.isPlaying);
        Frames(5);

        // Turned, the controller's ray carries the item; a release after the turn puts it down.
        for (int angle = 5; angle <= 45; angle += 5)
        {
            GvrControllerInput.SetOrientation(Quaternion.Euler(0, angle, 0));
            Frames();
        }
        Assert.True(Vector3.Distance(new Vector3(1, 0, 1).normalized * moveable.targetControlZDistance, onion.transform.position) < 0.01f);
        Lift();
        Assert.Equal(BaseInteractiveObject.ObjectState.Released, moveable.State);
        Assert.False(GameInstance.Instance.HasObjectSelected);
        Assert.Equal(new[] { "selected Onion", "released Onion" }, events);
        Assert.True(drop.isPlaying);
        Assert.True(onion.GetComponent<BoxCollider>().enabled);
    }

    // ---- the rules holding tools and changing zones rest on ----

    [Fact]
    public void ToolRules_KnifeUpgradeTabletLimitsHoldingAndSessionEnd()
    {
        BuildTools();
        ToolSelector knifeSelector = BuildSelector(ToolManager.ToolType.Knife);
        Frames();
        // The tablet's pages are not part of these rules: its session handlers stay out.
        _Tablet.gameObject.SetActive(false);

        // The knife in hand is the last upgrade owned.
        PersistentData.Instance.SetItemAvailability("Knife", "Knife01", (int)ItemIndicator.OWNED);
        PointerEnter(knifeSelector.gameObject);
        Press();
        Assert.True(Knife(1).activeSelf);
        Assert.False(Knife(0).activeSelf);
        Lift();

        // The app button does not take the tablet while a tool is held; the session's end puts the tool down.
        AppButton();
        Assert.Equal(ToolManager.ToolType.Knife, _Tools.CurrentTool);
        GameInstance.Instance.HandleGameSessionEnded(null);
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        Assert.False(Knife(1).activeSelf);
        Assert.True(knifeSelector.gameObject.activeSelf);
        Assert.False(knifeSelector.enabled);

        // No tablet while it is switched off or hidden; a click does not put a held tablet down.
        _Tools.TabletEnabled = false;
        AppButton();
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        _Tools.TabletEnabled = true;
        Part("_UITablet").SetActive(false);
        AppButton();
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        Part("_UITablet").SetActive(true);
        GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Left;
        try
        {
            AppButton();
            Assert.True(Get<GameObject>(_Hand, "_LeftHandObject").activeSelf);
            Assert.False(Get<GameObject>(_Hand, "_HandObject").activeSelf);
        }
        finally { GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Right; }
        Press();
        Assert.Equal(ToolManager.ToolType.UITablet, _Tools.CurrentTool);
        Assert.True(Get<Animation>(_Hand, "_HandAnim").isPlaying);
        Lift();

        // While a physics object is held the pointer hides and no tool selector lights up or picks.
        AppButton();
        GameInstance.Instance.HandleGameSessionStarted(null);
        MoveablePhysicsObject held = Make<MoveablePhysicsObject>("Held");
        ((ISelectable)held).OnSelected();
        Assert.False(Part("_PointerVisual").activeSelf);
        PointerEnter(knifeSelector.gameObject);
        Press();
        Assert.Equal(ToolManager.ToolType.Selector, _Tools.CurrentTool);
        Lift();
        held.ForceDeselect();
        Assert.True(Part("_PointerVisual").activeSelf);
    }

    [Fact]
    public void SwipeRules_DirectionKeysStagingAndCooldown()
    {
        BuildCounters();
        Player player = BuildPlayer();
        List<GameplayZone> entered = new List<GameplayZone>();
        GameInstance.Instance.HandleGameplayZoneChanged += (from, to) => entered.Add(to);
        Seconds(1.5f);

        // A touch that moves less than 0.1 is no swipe; the larger axis decides a diagonal.
        Swipe(0.05f, 0.05f);
        Assert.Empty(entered);
        Swipe(-0.3f, 0.2f);
        Assert.Empty(entered); // left, toward the zone the player is in
        Swipe(0.3f, -0.2f);
        Assert.Equal(new[] { GameplayZone.Cooking }, entered);

        // Down (or K) never reaches Staging; I, J and L reach the special, chopping and cooking counters.
        void Key(KeyCode inKey) { Seconds(1.4f); EngineHost.PressKey(inKey); Frames(); EngineHost.ReleaseKey(inKey); Frames(); }
        Seconds(1.4f);
        Swipe(0, -0.3f);
        Key(KeyCode.K);
        Assert.Equal(GameplayZone.Cooking, player.CurrentZone);
        Key(KeyCode.I);
        Key(KeyCode.J);
        Key(KeyCode.L);
        Assert.Equal(new[] { GameplayZone.Cooking, GameplayZone.Special, GameplayZone.Chopping, GameplayZone.Cooking }, entered);

        // A move toward the zone the player is in leaves the next move free at once.
        Seconds(1.4f);
        Swipe(0.3f, 0);
        Swipe(-0.3f, 0);
        Assert.Equal(GameplayZone.Chopping, player.CurrentZone);

        // Back at chopping, its props slide in again, the spatula goes.
        Seconds(1.6f);
        Assert.True(ChoppingProps.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(2, 0, 0), ChoppingProps.transform.position) < 0.15f);
        Assert.False(Spatula.activeSelf);
        Assert.False(Specials.activeSelf);

        // Left mid-slide and entered again, the cooking counter ends with its spatula shown and in.
        Set(_Cooking, "_TimeOfCookingMove", 3f);
        Key(KeyCode.L);
        Seconds(3.1f);
        Key(KeyCode.I);
        Key(KeyCode.L);
        Seconds(3.1f);
        Assert.True(Spatula.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(3, 0, 0), Spatula.transform.position) < 0.15f);
    }

    // ---- the rules picking up and pointing rest on ----

    [Fact]
    public void PointingRules_LayerSwapHeldClickSessionAndKeys()
    {
        int cookable = LayerMask.NameToLayer("Cookable");
        Player player = BuildPlayer(LayerMask.GetMask("Cookable"));
        ChoosableItem onion = BuildIngredient("Onion", new Vector3(0, 0, 2), cookable);
        ChoosableItem tomato = BuildIngredient("Tomato", new Vector3(2, 0, 2), cookable);
        ChoosableItem wall = BuildIngredient("Wall", new Vector3(-2, 0, 2), 0);
        ChoosableItem fish = BuildIngredient("Fish", new Vector3(0, 2, 2), cookable);
        Set(fish, "_CanBeSelectedOutOfGameSession", false);
        MoveablePhysicsObject onionHold = onion.GetComponent<MoveablePhysicsObject>(), fishHold = fish.GetComponent<MoveablePhysicsObject>();
        Frames();

        // Off the mask's layers the ray sees nothing.
        Hand.Aim(wall.transform.position);
        Frames();
        Assert.False(wall.IsHighlighted);
        Press();
        Assert.False(GameInstance.Instance.HasObjectSelected);
        Lift();

        // The highlight follows the ray from one item to the next.
        Hand.Aim(onion.transform.position);
        Frames();
        Assert.True(onion.IsHighlighted);
        Hand.Aim(tomato.transform.position);
        Frames();
        Assert.False(onion.IsHighlighted);
        Assert.True(tomato.IsHighlighted);

        // An item kept for the session neither lights up nor is picked up before it starts.
        Hand.Aim(fish.transform.position);
        Frames();
        Assert.False(fish.IsHighlighted);
        Press();
        Assert.Equal(BaseInteractiveObject.ObjectState.None, fishHold.State);
        Lift();

        // Held, the item stays the ray's item while the ray passes another, and the release reaches it.
        Hand.Aim(onion.transform.position);
        Frames();
        Press();
        Hand.Aim(tomato.transform.position);
        Frames(2);
        Assert.False(tomato.IsHighlighted);
        Hand.Aim(onion.transform.position);
        Lift();
        Assert.Equal(BaseInteractiveObject.ObjectState.Released, onionHold.State);

        // Space picks up too; the session's end lets go of what is held.
        GameInstance.Instance.HandleGameSessionStarted(null);
        Hand.Aim(fish.transform.position);
        Frames();
        EngineHost.PressKey(KeyCode.Space);
        Frames();
        Assert.Equal(BaseInteractiveObject.ObjectState.Selected, fishHold.State);
        Assert.True(GameInstance.Instance.HasObjectSelected);
        GameInstance.Instance.HandleGameSessionEnded(null);
        Assert.Equal(BaseInteractiveObject.ObjectState.Released, fishHold.State);
        Assert.False(GameInstance.Instance.HasObjectSelected);
        EngineHost.ReleaseKey(KeyCode.Space);
        Frames();

        // An item free outside sessions can still be picked up after the session's end.
        Hand.Aim(onion.transform.position);
        Frames();
        Press();
        Assert.Equal(BaseInteractiveObject.ObjectState.Selected, onionHold.State);
        Lift();
    }

    [Fact]
    public void HandednessRules_DepthZonesHandsAndCounterTools()
    {
        MoveablePhysicsObjectDepthZone zone = MakeInactive<MoveablePhysicsObjectDepthZone>("DepthZone");
        zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Set(zone, "_OnEnterDepth", 0.8f);
        Set(zone, "_OnEnterDepthLeft", 0.6f);
        zone.gameObject.SetActive(true);
        MoveablePhysicsObject taco = Make<MoveablePhysicsObject>("Taco");
        taco.gameObject.AddComponent<BoxCollider>();
        taco.gameObject.AddComponent<Rigidbody>();
        taco.transform.position = new Vector3(5, 0, 0);
        MoveablePhysicsObject plate = Make<MoveablePhysicsObject>("Plate");
        DepthZoneCollider plateEdge = MakeInactive<DepthZoneCollider>("PlateEdge");
        plateEdge.gameObject.AddComponent<BoxCollider>();
        plateEdge.gameObject.AddComponent<Rigidbody>();
        Set(plateEdge, "_MoveablePhysicsObject", plate);
        plateEdge.gameObject.SetActive(true);
        plateEdge.transform.position = new Vector3(-5, 0, 0);

        HandMeshSwapper hands = MakeInactive<HandMeshSwapper>("Hands");
        Set(hands, "_LeftSlothHand", Child("Left", hands.transform));
        Set(hands, "_SlothHand", Child("Right", hands.transform));
        hands.gameObject.SetActive(true);
        BuildCounters();
        Frames();

        // Right-handed: the moveable object entering the zone, and the one behind a depth collider, come to the right depth.
        taco.transform.position = Vector3.zero;
        Frames();
        Assert.Equal(0.8f, taco.targetControlZDistance);
        Assert.True(Get<GameObject>(hands, "_SlothHand").activeSelf);
        Assert.True(Get<GameObject>(_Chopping, "_KnifeSelector").transform.position == new Vector3(1, 0, 0));

        GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Left;
        try
        {
            GvrControllerInput.SetTouch(null);
            plateEdge.transform.position = Vector3.zero;
            Frames();
            Assert.Equal(0.6f, plate.targetControlZDistance);
            Assert.True(Get<GameObject>(hands, "_LeftSlothHand").activeSelf);
            Assert.False(Get<GameObject>(hands, "_SlothHand").activeSelf);
            Assert.True(Get<GameObject>(_Chopping, "_KnifeSelector").transform.position == new Vector3(-1, 0, 0));
            Assert.True(Spatula.transform.position == new Vector3(-1, 0, 0));
        }
        finally { GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Right; }

        // Once the hands are destroyed, controller updates no longer reach them.
        GameObject.Destroy(hands.gameObject);
        Frames();
        GvrControllerInput.SetTouch(null);
        Assert.False(Get<GameObject>(hands, "_SlothHand").activeSelf);
    }

    // ---- the controller pan sample ----

    [Fact]
    public void PanFollowsTheControllerAndAClickDispenses()
    {
        PanController pan = MakeInactive<PanController>("Pan");
        pan.ActiveRigidbody = pan.gameObject.AddComponent<Rigidbody>();
        pan.DispensePancakeEvent = new UnityEngine.Events.UnityEvent();
        int dispensed = 0;
        pan.DispensePancakeEvent.AddListener(() => dispensed++);
        pan.gameObject.SetActive(true);

        Quaternion tilt = Quaternion.Euler(20, 40, -10);
        GvrControllerInput.SetOrientation(tilt);
        Frames();
        Assert.True(pan.transform.rotation == tilt);
        Assert.Equal(0, dispensed);

        Press();
        Frames(3);
        Assert.Equal(1, dispensed);
        Lift();

        // A reading with an empty w is taken as level.
        GvrControllerInput.SetOrientation(new Quaternion(0, 1, 0, 0));
        Frames();
        Assert.True(pan.transform.rotation == Quaternion.identity);
    }
}
