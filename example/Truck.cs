/*
 * Builds every object a round touches and returns the pieces the host drives. Build creates them
 * in dependency order, because each Add receives components that are already built as field
 * values. The level loader comes before the shutter and start button, the start button before the
 * city buttons, the tip jar and order display before the game session, and the counter parts
 * before the staging counter. It also makes the prefabs the game spawns: the plate, the staging
 * taco and one customer per name. It subscribes to SceneManager.sceneLoaded so that each loaded
 * scene gets customer waypoints. Ingredient and SalsaStream are called during play to make the
 * items Hand moves onto tacos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DaydreamElements.ObjectManipulation;
using static Scene;

/// <summary>
/// The truck's scene as the editor would build it, the prefabs the game loads, and the objects of
/// an environment's scene, placed when the engine loads it.
/// </summary>
public class Truck
{
    public GameSession Session;
    public OrderDisplay OrderDisplay;
    public TipJar TipJar;
    public UIMapStartButton StartButton;
    /// <summary>
    /// Keyed by city name, and the same name is each button's LoadThisString.
    /// </summary>
    public Dictionary<string, UIMapCityButton> Cities = new Dictionary<string, UIMapCityButton>();
    public OrderUpPulley Pulley;
    public TrashButton Trash;
    public StagingCounter Counter;
    public EquipmentSpawnPoint PlateSpawn;
    public StagingDrinkArea DrinkArea;
    public TruckShutter Shutter;
    public AdditiveAsyncLevelLoader Loader;
    public CharacterSpawner Spawner;
    public TruckCounterManager Stations;
    /// <summary>
    /// A single controller that every customer prefab shares.
    /// </summary>
    public RuntimeAnimatorController CustomerAnimator;
    public Tablet Tablet;

    /// <summary>Builds the truck; customers use the given animal names.</summary>
    public static Truck Build(int customersPerRound, params string[] customerNames)
    {
        Truck truck = new Truck();
        GameObject root = Obj("Truck");

        GameObject audio = Obj("Audio", root);
        for (int i = 0; i < 3; i++) Audio(Obj("FoodProcessing" + i, audio));

        // Made first because the shutter and the start button both take it.
        truck.Loader = Add<AdditiveAsyncLevelLoader>(Obj("LevelLoader", root), "_LoadingPercent", Add<Text>(Obj("LoadingPercent", root)));

        GameObject shutter = Obj("TruckShutter", root);
        // Both shutter clips last one second.
        Animation shutterAnim = Anim(shutter, 1f, "Shutter_Open", "Shutter_Close");
        // The clips are read back from the Animation by state name, so these names must match
        // those given to Anim.
        truck.Shutter = Add<TruckShutter>(shutter, "_Animation", shutterAnim, "_OpenClip", shutterAnim["Shutter_Open"].clip,
            "_CloseClip", shutterAnim["Shutter_Close"].clip, "_LevelLoader", truck.Loader);

        // The map on the wall, with a button for each city and the start button.
        GameObject mapCanvas = Obj("MapCanvas", root);
        Add<MapCanvas>(mapCanvas);
        GameObject map = Obj("Map", mapCanvas);
        GameObject start = Obj("StartButton", map, 0, 1, 0);
        // The skybox array lists one material per city, in the same order as the city buttons
        // below.
        truck.StartButton = Add<UIMapStartButton>(start, "_TruckShutterObject", shutter, "_Collider", Box(start, 0.2f, true),
            "_MapObj", mapCanvas, "_LevelLoader", truck.Loader, "_HighlightColor", Color.yellow, "_NeutralColor", Color.white,
            "_SelectedColor", Color.green, "_ButtonBackground", Add<Image>(Obj("Background", start)),
            "_ClickSFX", Audio(Obj("Click", start)), "_HoverSFX", Audio(Obj("Hover", start)),
            "_Skyboxes", new[] { Mat("BajaSky"), Mat("OaxacaSky"), Mat("MexicoCitySky") }, "_SetSkybox", Add<Skybox>(Obj("Sky", root)));
        foreach (string city in new[] { "Baja", "Oaxaca", "MexicoCity" })
        {
            GameObject button = Obj(city, map);
            truck.Cities[city] = Add<UIMapCityButton>(button, "_StartButton", truck.StartButton, "LoadThisString", city,
                "_HighlightColor", Color.yellow, "_NeutralColor", Color.white, "_SelectedColor", Color.green,
                "_ButtonBackground", Add<Image>(Obj("Background", button)), "_TextLabel", Off("Label", button),
                "_TruckIcon", Off("TruckIcon", button), "_ClickSFX", Audio(Obj("Click", button)), "_HoverSFX", Audio(Obj("Hover", button)));
        }
        // Runs after the loop, so each button's array holds all three buttons, itself included.
        foreach (UIMapCityButton button in truck.Cities.Values)
            Set(button, "_CityButtons", new List<UIMapCityButton>(truck.Cities.Values).ToArray());

        // The order window: the speech bubble, the tip jar and the round itself.
        GameObject bubble = Obj("OrderBubble", root, 0, 2, 1);
        // The Label text is the field Program reads for the customer's words. The success, failure
        // and visual children start hidden.
        truck.OrderDisplay = Add<OrderDisplay>(bubble, "_SuccessfulOrder", Off("Successful", bubble), "_FailedOrder", Off("Failed", bubble),
            "_VisualParent", Off("Visual", bubble), "_OrderLabel", Add<Text>(Obj("Label", bubble)), "_NewOrderSFX", Audio(Obj("NewOrder", bubble)),
            "_SpeechAnim", Anim(Obj("Speech", bubble), "UI_OrderBubbleTalking"), "_SpeechSFX", Audio(Obj("SpeechSFX", bubble)),
            "_SpeechClips", new[] { Sound("Speech0"), Sound("Speech1"), Sound("Speech2") });

        GameObject jar = Obj("TipJar", root);
        GameObject tipGroup = Off("TipLabelGroup", jar);
        Anim(tipGroup, "UI_TipLabel");
        // The tip label group starts hidden and has its own label clip. The jar gets two sounds
        // and an AudioSource on the jar itself.
        truck.TipJar = Add<TipJar>(jar, "_Text", Add<Text>(Obj("Amount", jar)), "_TipSFX", new[] { Sound("Pesos"), Sound("Tip") },
            "_AudioSource", Audio(jar), "_PesosParticles", Particles(Obj("Pesos", jar)), "_TipParticles", Off("TipParticles", jar),
            "_TipLabel", Add<Text>(Obj("TipLabel", tipGroup)), "_TipLabelGroup", tipGroup);

        // The round's customer cap comes from Build's argument, and Program passes 3.
        truck.Session = Add<GameSession>(Obj("GameSession", root), "_TipJar", truck.TipJar, "_OrderDisplay", truck.OrderDisplay,
            "_MaxCustomersServed", customersPerRound);

        // The staging counter: the plate, the drink area, the order-up cord and the trash button.
        GameObject plateSpawn = Obj("PlateSpawner", root, 0, 1, 0);
        // Kept inactive while its prefab field is set, then switched on.
        plateSpawn.SetActive(false);
        truck.PlateSpawn = Add<EquipmentSpawnPoint>(plateSpawn, "_EquipmentPrefab", PlatePrefab());
        plateSpawn.SetActive(true);

        GameObject drinkArea = Obj("StagingDrinkArea", root, 1, 1, 0);
        GameObject drinkSurface = Obj("Surface", drinkArea);
        Box(drinkSurface, 0.3f, true);
        GameObject drinkParticles = Off("Particles", drinkArea);
        Particles(drinkParticles);
        truck.DrinkArea = Add<StagingDrinkArea>(drinkArea, "_DrinkPlacementTransform", Obj("Placement", drinkArea).transform,
            "_ParticleSystem", drinkParticles, "_DestructionParticleSystem", Off("Destruction", drinkArea),
            "_SurfaceCollider", Add<ObjectSurfaceTrigger>(drinkSurface));

        // The cord gets a MeshRenderer so the pulley's renderer list has an entry, plus a 0.1
        // trigger box.
        GameObject cord = Obj("Bell_Chain", root, -1, 1.5f, 0);
        Add<MeshRenderer>(cord);
        Box(cord, 0.1f, true);
        truck.Pulley = Add<OrderUpPulley>(cord, "_OnHighlightMaterial", Mat("CordHighlight"), "_OnHighlightSlothHand", Off("Hand", cord),
            "_Animation", Anim(Obj("Pull", cord), "Bell_Pull"), "_OrderDoorAnim", Anim(Obj("OrderDoor", cord), "OrderDoor_Open"),
            "_BellSFX", new[] { Sound("Bell0"), Sound("Bell1") }, "_BellSource", Audio(Obj("Bell", cord)),
            "_Renderers", new List<Renderer> { cord.GetComponent<Renderer>() });
        Add<TrayDoors>(Obj("TrayDoors", root), "_DoorOpenAnimation", Anim(Obj("Doors", root), 1f, "TrayDoors_Open"));

        GameObject trash = Obj("TrashButton", root, -1, 1, 0);
        Add<MeshRenderer>(trash);
        truck.Trash = Add<TrashButton>(trash, "_PressedAnimation", Anim(Obj("Press", trash), "Trash_Press"), "_SlothHand", Off("Hand", trash),
            "_LeftSlothHand", Off("LeftHand", trash), "_HighlightMaterial", Mat("TrashHighlight"), "_BtnSFX", Audio(Obj("Click", trash)));

        // Added after the pulley, display, drink area and plate spawn, which it references, along
        // with the staging taco prefab from TacoPrefab.
        truck.Counter = Add<StagingCounter>(Obj("StagingCounter", root), "_OrderUpPulley", truck.Pulley, "_OrderDisplay", truck.OrderDisplay,
            "_StagingTaco", TacoPrefab(), "_StagingDrinkArea", truck.DrinkArea, "_PlateSpawnPoint", truck.PlateSpawn);

        // The specialty stations under the counter, raised for the city played when owned.
        GameObject stations = Obj("Stations", root);
        List<EquipmentSpawnPoint> stationSpawns = new List<EquipmentSpawnPoint>();
        // Each station's spawn point starts inactive and holds that station's blank prefab.
        foreach (string station in new[] { "DeepFryer", "Trompo", "MoleStation" })
        {
            GameObject spawn = Off(station + "Spawner", stations);
            stationSpawns.Add(Add<EquipmentSpawnPoint>(spawn, "_EquipmentPrefab", Prefab(station)));
        }
        GameObject lid = Obj("BoxLid", stations);
        // Three lid meshes and a one-second raise clip complete the station box.
        truck.Stations = Add<TruckCounterManager>(stations, "_SpecialtyCookingStations", stationSpawns.ToArray(), "_BoxLid", Add<MeshFilter>(lid),
            "_BoxLidVFX", Particles(Off("LidVFX", lid)), "_SpecialtyBoxLids", new[] { new Mesh(), new Mesh(), new Mesh() },
            "_PlayStationAnimation", Anim(Obj("StationLift", stations), 1f, "Station_Raise"));

        // The player stands a held item's reach (the library's 1 m) in front of the plate's middle taco.
        GameObject player = Obj("Player", root, 0, 1.07f, -1);
        // The controller's raycast mask is the Cookable layer, the same layer Ingredient puts its
        // pick-up part on, so the ray can reach ingredients.
        Add<Player>(player, "_Controller", Add<GvrTrackedController>(Obj("Controller", player)), "_RaycastMask", (LayerMask)LayerMask.GetMask("Cookable"));

        // The tablet and hands are built under the same root.
        truck.Tablet = Tablet.Build(root);

        // The rank update looks the tutorial loader up by name; the start sphere switches it on.
        Add<TutorialScriptLoader>(Off("TutorialScriptLoader", root));

        // Every customer prefab shares one animator controller. The spawner holds the prefabs and
        // waits 7 seconds between spawns.
        truck.CustomerAnimator = CustomerController();
        List<Character> customers = new List<Character>();
        foreach (string name in customerNames) customers.Add(CustomerPrefab(name, truck.CustomerAnimator));
        truck.Spawner = Add<CharacterSpawner>(Obj("CharacterSpawner", root), "_CharacterPrefabs", customers, "_TimeBetweenSpawns", 7f);

        // What an environment's scene holds for the customers: where they appear, walk, queue,
        // react and leave.
        SceneManager.sceneLoaded += (scene, mode) => PlaceEnvironment();
        return truck;
    }

    /// <summary>
    /// Makes a named trigger waypoint: a 0.6 box at (x, 0, z) under the parent, whose waypoint name
    /// matches its object name.
    /// </summary>
    static CharacterWaypoint Waypoint(string name, GameObject parent, float x, float z)
    {
        GameObject go = Obj(name, parent, x, 0, z);
        Box(go, 0.6f, true);
        return Add<CharacterWaypoint>(go, "_WaypointName", name);
    }

    /// <summary>
    /// Runs on every scene load and creates a new Street each time. Customers start at (-10, 0, 6)
    /// and walk via two points. They queue at three points along x = 0 from z = 2 to 5, react at
    /// (4, 0, 2) and vanish at (10, 0, 6).
    /// </summary>
    static void PlaceEnvironment()
    {
        GameObject street = Obj("Street");
        Add<CustomerNavigationData>(street, "_SpawnPoint", Obj("Spawn", street, -10, 0, 6).transform,
            "_WalkPoints", new List<CharacterWaypoint> { Waypoint("Walk0", street, -6, 6), Waypoint("Walk1", street, -3, 4) },
            "_QueuePoints", new List<CharacterWaypoint> { Waypoint("Queue0", street, 0, 2), Waypoint("Queue1", street, 0, 3.5f), Waypoint("Queue2", street, 0, 5) },
            "_ReactionPoint", Waypoint("Reaction", street, 4, 2), "_VanishPoint", Waypoint("Vanish", street, 10, 6));
    }

    /// <summary>
    /// The three taco slots sit at x = i * 0.3 - 0.3, so -0.3, 0 and 0.3, and 0.02 up. The slot,
    /// hint and depth-zone lists are filled in the same pass, so index i matches across them.
    /// </summary>
    static GameObject PlatePrefab()
    {
        GameObject plate = Prefab("Plate");
        List<Transform> slots = new List<Transform>();
        List<GameObject> hints = new List<GameObject>();
        List<GameObject> zones = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            slots.Add(Obj("Taco" + i, plate, i * 0.3f - 0.3f, 0.02f, 0).transform);
            hints.Add(Off("Hint" + i, plate));
            zones.Add(Off("DepthZone" + i, plate));
        }
        // The plate's body is kinematic with gravity off, as Body makes it.
        Add<Plate>(plate, "_RigidBody", Body(plate), "_TacoTransforms", slots, "_ParticleSystems", hints, "_DepthZones", zones);
        return plate;
    }

    static StagingTaco TacoPrefab()
    {
        GameObject taco = Prefab("StagingTaco");
        Box(taco, 0.25f, true);
        GameObject surface = Obj("Surface", taco);
        Box(surface, 0.25f, true);
        // Each plated look is registered as a blank asset at a Resources path.
        // "PlatedItems/AsadaPlated" gives a prefab named AsadaPlated, the text after the last
        // slash.
        foreach (string plated in new[] { "Asada", "Pollo", "Lengua", "Snapper", "Mole", "AlPastor", "Burnt", "Onion", "Cilantro", "Cabbage", "Pineapple", "Verde", "Roja", "Chipotle" })
            Add<MeshRenderer>(Blank("PlatedItems/" + plated + "Plated"));
        // The taco's labels and effects start hidden, and the Surface child gets the
        // ObjectSurfaceTrigger on its 0.25 trigger box.
        return Add<StagingTaco>(taco, "_ParticleSystem", Off("Hint", taco), "_DestructionParticleSystem", Off("Destruction", taco),
            "_SalsaFullLabel", Off("SalsaFull", taco), "_SalsaOverfillLabel", Off("SalsaOverfill", taco),
            "_MixedSalsaSkullVFX", Off("MixedSkull", taco), "_SurfaceCollider", Add<ObjectSurfaceTrigger>(surface));
    }

    /// <summary>The customers' animator controller: what the character's triggers and bools lead to.</summary>
    static RuntimeAnimatorController CustomerController()
    {
        // Seven states: IdleBehavior is attached to Idle and OrderReactionBehavior to Reaction.
        RuntimeAnimatorController c = new RuntimeAnimatorController { name = "Customer" };
        c.AddState("Idle", new AnimationClip("idle", 1f), new IdleBehavior());
        c.AddState("Walk", new AnimationClip("walk", 1f));
        c.AddState("Ordering", new AnimationClip("ordering", 1f));
        c.AddState("Fidget", new AnimationClip("fidget", 1.5f));
        c.AddState("TrayIdle", new AnimationClip("tray_idle", 1f));
        c.AddState("Eating", new AnimationClip("eating", 1f));
        c.AddState("Reaction", new AnimationClip("reaction", 1.5f), new OrderReactionBehavior());
        // IsWalking set true takes Idle, TrayIdle or Fidget to Walk, and set false takes Walk back
        // to Idle.
        c.AddTransition("Idle", "Walk", "IsWalking");
        c.AddTransition("TrayIdle", "Walk", "IsWalking");
        c.AddTransition("Walk", "Idle", "IsWalking", false);
        c.AddTransition("Idle", "Ordering", "StartOrdering");
        c.AddTransition("Ordering", "Idle", "FinishOrdering");
        // Any of four triggers leads from Idle to the single Fidget state, which exits back to
        // Idle.
        foreach (string fidget in new[] { "HatFidget", "BowtieFidget", "GlassesFidget", "AlternativeIdle" })
            c.AddTransition("Idle", "Fidget", fidget);
        c.AddTransition("Fidget", "Walk", "IsWalking");
        c.AddExitTransition("Fidget", "Idle");
        // The serving cycle: HasTray, then StartEating, then either reaction trigger into the same
        // Reaction state, which exits to Walk.
        c.AddTransition("Idle", "TrayIdle", "HasTray");
        c.AddTransition("TrayIdle", "Eating", "StartEating");
        c.AddTransition("Eating", "Reaction", "HappyReaction");
        c.AddTransition("Eating", "Reaction", "UnhappyReaction");
        c.AddExitTransition("Reaction", "Walk");
        return c;
    }

    static Character CustomerPrefab(string name, RuntimeAnimatorController controller)
    {
        // The customer gets a solid 0.5 box, a kinematic body and an Animator that uses the shared
        // controller.
        GameObject customer = Prefab("Customer_" + name);
        Box(customer, 0.5f);
        Body(customer);
        Animator animator = Add<Animator>(customer);
        animator.runtimeAnimatorController = controller;

        // The tray is its own prefab, passed to the Character as a ServingTray.
        GameObject tray = Prefab("ServingTray");
        Body(tray);
        Add<ServingTray>(tray, "_PlateTransform", Obj("Plate", tray).transform, "_DrinkTransform", Obj("Drink", tray).transform,
            "_EatingParticle", Off("Eating", tray));

        GameObject emote = Prefab("EmoteBubble");
        List<GameObject> faces = new List<GameObject>();
        // One inactive face child for each name of UIEmoteBubble.Emotion, plus a single hourglass
        // phase.
        foreach (string face in System.Enum.GetNames(typeof(UIEmoteBubble.Emotion))) faces.Add(Off(face, emote));
        Add<UIEmoteBubble>(emote, "_EmoticonImages", faces.ToArray(), "_HourglassPhases", new[] { Off("Hourglass0", emote) });

        SkinnedMeshRenderer skin = Add<SkinnedMeshRenderer>(Obj("Body", customer));
        // There are three skin materials per name, so Fox gets FoxSpecial, FoxA and FoxB. Each
        // bone is an empty child transform.
        return Add<Character>(customer, "_Animator", animator, "_UniqueName", name,
            "_HatBone", Obj("Hat", customer).transform, "_GlassesBone", Obj("Glasses", customer).transform,
            "_NecktieBone", Obj("Necktie", customer).transform, "_LeftFootBone", Obj("LeftFoot", customer).transform,
            "_RightFootBone", Obj("RightFoot", customer).transform, "_BeltBone", Obj("Belt", customer).transform,
            "_WatchBone", Obj("Watch", customer).transform, "_DrinkBone", Obj("DrinkHand", customer).transform,
            "_PlateBone", Obj("PlateHand", customer).transform, "_ServingTrayPrefab", tray.GetComponent<ServingTray>(),
            "_EmotePos", Obj("EmotePos", customer).transform, "_EmoteBubblePrefab", emote,
            "_SkinnedMeshRenderer", skin, "_SkinMaterials", new List<Material> { Mat(name + "Special"), Mat(name + "A"), Mat(name + "B") },
            "_AudioSource", Audio(customer), "_HappyClip", Sound("Happy"), "_FailClip", Sound("Fail"));
    }

    /// <summary>
    /// A ready ingredient on the counter, as a station leaves it: the item with its info and the
    /// part the player picks up and drops on a taco.
    /// </summary>
    public static MoveablePhysicsObject Ingredient(ItemType type, string id, Vector3 position)
    {
        // The root holds the ItemInfo and sits at the given position. Only fillings also get a
        // Meat renderer and a BurntItem.
        GameObject item = Obj(id);
        item.transform.position = position;
        Add<ItemInfo>(item, "_ItemType", type, "_UniqueName", id);
        if (type == ItemType.Filling)
        {
            MeshRenderer meat = Add<MeshRenderer>(Obj("Meat", item));
            Add<BurntItem>(item, "_Renderer", new Renderer[] { meat }, "_SmokingParticles", new GameObject[0]);
        }
        // The pick-up part is a child on the Cookable layer with a solid 0.1 box and a kinematic
        // body. Its MoveablePhysicsObject is returned, and Drop aims at that child's position.
        GameObject pick = Obj("Staging", item);
        pick.layer = LayerMask.NameToLayer("Cookable");
        Box(pick, 0.1f);
        Body(pick);
        MoveablePhysicsObject handle = Add<MoveablePhysicsObject>(pick);
        Add<StagingItem>(pick, "_MoveablePhysicsObject", handle, "_HighlightSlothHand", Off("Hand", pick),
            "_SelectedSlothHand", Off("HeldHand", pick), "_DestructionParticle", Particles(Off("Poof", pick)));
        return handle;
    }

    /// <summary>A salsa bottle's pouring stream: what touches the taco while the bottle is tilted.</summary>
    public static GameObject SalsaStream(string id, Vector3 position)
    {
        // Builds a 0.1 trigger box with a kinematic body and a Salsa ItemInfo. Stage destroys it
        // after about 1.7 seconds of frames.
        GameObject stream = Obj(id + "Stream");
        stream.transform.position = position;
        Box(stream, 0.1f, true);
        Body(stream);
        Add<ItemInfo>(stream, "_ItemType", ItemType.Salsa, "_UniqueName", id);
        return stream;
    }
}
