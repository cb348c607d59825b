/*
 * Drives the kitchen stations through scenes that are built in code, then checks their rules. The
 * helpers create objects with kinematic bodies, box colliders and components; fill serialized
 * fields by reflection, adding placeholders for empty art slots; register prefabs as resources;
 * and move the Daydream controller through GvrControllerInput. Each test builds a station while
 * its objects are inactive, then activates them, waits a frame and starts a session through
 * GameInstance. It then plays the player's moves (select, carry, release, click, tilt), advancing
 * frames or seconds so the timers run, and checks item states, session counters and the
 * StagingTaco's contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DaydreamElements.ObjectManipulation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The kitchen stations, each driven as a player would to a staged result; then their rules.
public class StationTests : GameTest
{
    public StationTests()
    {
        // xUnit creates a new instance for each test, so this resets the static controller input
        // to released and level before every test.
        GvrControllerInput.SetClickButton(false);
        GvrControllerInput.SetOrientation(Quaternion.identity);
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        // With worldPositionStays false, x and y are local to the parent; with a null parent they
        // are world coordinates.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Places the component at x on the world axis. Callers fill it with Set before calling
    /// Activate, so its fields are in place when it is enabled.
    /// </summary>
    static T Inactive<T>(string name, float x) where T : Component
    {
        T component = MakeInactive<T>(name);
        component.transform.position = new Vector3(x, 0, 0);
        return component;
    }

    static BoxCollider Box(GameObject go, bool trigger, float size = 0.1f)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = trigger;
        // The size scales the unit cube, so the default gives a 0.1-unit box.
        box.size = Vector3.one * size;
        return box;
    }

    static Rigidbody Body(GameObject go)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        // Kinematic, so the body follows the position changes the test makes instead of being
        // moved by simulated forces.
        body.isKinematic = true;
        return body;
    }

    static ObjectSurfaceTrigger Surface(Component owner, float size)
    {
        ObjectSurfaceTrigger surface = Obj("Surface", owner.transform).AddComponent<ObjectSurfaceTrigger>();
        Box(surface.gameObject, true, size);
        return surface;
    }

    /// <summary>
    /// A one-second mono clip: 44100 samples at 44100 Hz.
    /// </summary>
    static AudioClip Sound(string name = "Clip") => AudioClip.Create(name, 44100, 1, 44100, false);

    // Sets the named fields, then gives each serialized art slot still empty (object, transform, effect,
    // sound, renderer, label, clips, material) a blank placeholder, as the scene's art fills them.
    static T Set<T>(T component, params (string field, object value)[] fields) where T : Component
    {
        // The named values are set first, so the loop below sees them as non-null and leaves them
        // alone.
        foreach (var (field, value) in fields) Set(component, field, value);
        // Walks from the concrete type up through its base classes and stops at MonoBehaviour;
        // with DeclaredOnly, each level gives only its own fields, including private ones from
        // base classes.
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Skips fields that already hold a value, and non-public fields without
                // [SerializeField], which the inspector would not fill. Since && binds tighter
                // than ||, public fields always pass the second check.
                if (f.GetValue(component) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                // A Renderer field is given a MeshRenderer, because that concrete type can be
                // added as a component.
                Type type = f.FieldType == typeof(Renderer) ? typeof(MeshRenderer) : f.FieldType;
                // Each object placeholder is a new child named after the field. Clip arrays get
                // four clips named field0 to field3. Any other field type (numbers, lists,
                // strings) gets null and stays as it was.
                object value = type == typeof(GameObject) ? Obj(f.Name, component.transform)
                    : type == typeof(Transform) ? Obj(f.Name, component.transform).transform
                    : new[] { typeof(ParticleSystem), typeof(AudioSource), typeof(MeshRenderer), typeof(Text) }.Contains(type) ? Obj(f.Name, component.transform).AddComponent(type)
                    : type == typeof(AudioClip) ? Sound(f.Name)
                    : type == typeof(AudioClip[]) ? Enumerable.Range(0, 4).Select(i => Sound(f.Name + i)).ToArray()
                    : type == typeof(Material) ? new Material((Shader)null) { name = f.Name } : null;
                // A new AudioSource has no clip, so each one gets a clip it can play; tests then
                // read isPlaying on it.
                if (value is AudioSource source) source.clip = Sound(f.Name);
                if (value != null) f.SetValue(component, value);
            }
        return component;
    }

    static T Activate<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>
    /// Gives the object an ItemInfo with the item type and unique name the stations and the taco
    /// read.
    /// </summary>
    static ItemInfo Info(GameObject go, ItemType type, string name) => Set(go.AddComponent<ItemInfo>(), ("_ItemType", type), ("_UniqueName", name));

    static void Subtitle(GameObject go) => Set(go.AddComponent<ShowSpanishSub>(), ("_2DObj", true));

    // An ingredient ready to stage: a StagingItem held through its physics object.
    static StagingItem Staging(GameObject go)
    {
        // The body and the solid box let the staging item be carried and set down on surfaces,
        // like the shelf items.
        MoveablePhysicsObject held = go.AddComponent<MoveablePhysicsObject>();
        Body(go);
        Box(go, false);
        return Set(go.AddComponent<StagingItem>(), ("_MoveablePhysicsObject", held), ("_Renderers", new List<Renderer> { go.AddComponent<MeshRenderer>() }));
    }

    // A shelf item: held through its physics object, with a solid collider and a grab trigger.
    static ChoosableItem Choosable(GameObject go, ChoppableItem choppable = null, bool grabTrigger = true)
    {
        go.AddComponent<MeshRenderer>();
        MoveablePhysicsObject held = go.AddComponent<MoveablePhysicsObject>();
        Body(go);
        BoxCollider solid = Box(go, false);
        // With grabTrigger, a second box of the same size is added as a trigger beside the solid
        // one; prefabs built with false have only the solid box.
        if (grabTrigger) Box(go, true);
        // Empty piece and piece-particle arrays, so the item has no separate pieces to show.
        return Set(go.AddComponent<ChoosableItem>(), ("_ChoppableItem", choppable), ("_InteractiveObject", held), ("_Collider", solid),
            ("_IndividualPieces", new GameObject[0]), ("_IndividualPieceParticles", new ParticleSystem[0]));
    }

    static BurntItem Burnable(GameObject go, Renderer renderer)
    {
        BurntItem burnt = Set(go.AddComponent<BurntItem>(), ("_Renderer", new[] { renderer }), ("_SmokingParticles", new GameObject[0]));
        // One material serves as both the burnt look and the burnt highlight; these are public
        // fields, so they are set directly.
        burnt._BurntMat = burnt._BurntHighlightMat = new Material((Shader)null) { name = "Burnt" };
        return burnt;
    }

    static GameObject Prefab(string path, string name)
    {
        GameObject prefab = EngineHost.NewPrefab(name);
        // With a null path the prefab is not registered. Filling and WholePrefab use this and
        // reach their prefabs by instantiating them or through another component's field.
        if (path != null) EngineHost.AddAsset(path, prefab);
        return prefab;
    }

    static void Plated(params string[] names)
    {
        // Registers PlatedItems/<name>Plated for each name, each with a child mesh. Tests later
        // find a staged copy under the taco as "<name>Plated(Clone)", the name Unity gives an
        // instantiated object.
        foreach (string name in names) Obj("Mesh", Prefab("PlatedItems/" + name + "Plated", name + "Plated").transform).AddComponent<MeshRenderer>();
    }

    // The truck's ready sounds, which the stations look up by path.
    static void AudioObjects()
    {
        GameObject audio = new GameObject("Audio");
        // Makes Audio/FoodProcessing0 to 2, each with a clip, for Ready to check.
        for (int i = 0; i < 3; i++) Obj("FoodProcessing" + i, audio.transform).AddComponent<AudioSource>().clip = Sound();
    }

    /// <summary>
    /// GameObject.Find with a path finds only active objects, so AudioObjects must run first or
    /// this call has nothing to return.
    /// </summary>
    static bool Ready(int sound) => GameObject.Find("Audio/FoodProcessing" + sound).GetComponent<AudioSource>().isPlaying;

    static StagingTaco Taco(float x)
    {
        StagingTaco taco = Inactive<StagingTaco>("Taco", x);
        // A 0.6 trigger around the taco; the surface trigger inside it is 0.4.
        Box(taco.gameObject, true, 0.6f);
        // The skull effect starts inactive, so the mixed-salsa test can see it switch on.
        return Activate(Set(taco, ("_MixedSalsaSkullVFX", Obj("Skull", taco.transform, active: false)), ("_SurfaceCollider", Surface(taco, 0.4f))));
    }

    // The player's tools: arm models, attach points, the knife and spoon they show.
    static ToolManager Tools(GameObject knife = null, GameObject spoon = null)
    {
        ToolManager tools = MakeInactive<ToolManager>("Tools");
        // Both attach points sit one unit above the tool manager; Lift moves the fryer point to
        // raise or lower the basket.
        Activate(Set(tools, ("_PanAttachPoint", Obj("PanAttach", tools.transform, y: 1).transform), ("_FryerAttachPoint", Obj("FryerAttach", tools.transform, y: 1).transform),
            ("_Knives", new List<GameObject> { knife ?? Obj("Knife", null, active: false) }), ("_Spoon", spoon ?? Obj("Spoon", null, active: false))));
        tools.TabletEnabled = false; // this scene has no tablet
        return tools;
    }

    static ToolSelector ToolSelector(GameObject go, ToolManager.ToolType type)
    {
        go.AddComponent<MeshRenderer>();
        return Set(go.AddComponent<ToolSelector>(), ("_ToolType", type));
    }

    // Points at a tool, if given, and clicks to take it; a click with a tool in hand sets it down.
    static void ClickController(ToolSelector tool = null)
    {
        // Pointing comes first so the click lands on the selector. The press is held for one frame
        // and released for the next, so the click is read as a down and then an up across two
        // updates.
        if (tool != null) PointerEnter(tool.gameObject);
        GvrControllerInput.SetClickButton(true);
        Frames(1);
        GvrControllerInput.SetClickButton(false);
        Frames(1);
    }

    /// <summary>
    /// Goes through the item's BaseInteractiveObject as ISelectable, the same select entry point
    /// the pointer uses, without moving the pointer.
    /// </summary>
    static void Select(Component item) => ((ISelectable)item.GetComponent<BaseInteractiveObject>()).OnSelected();
    static void Release(Component item) => ((ISelectable)item.GetComponent<BaseInteractiveObject>()).OnUnSelected();
    static void MoveTo(Component item, float x, float y) => item.transform.position = new Vector3(x, y, 0);

    // Picks an item up, carries it to a spot and lets go there.
    static void PutDown(Component item, float x, float y = 0.1f)
    {
        // A frame after each step lets the selection, the move and the release each be handled in
        // its own update. The default y of 0.1 puts the item just above a surface.
        Select(item);
        Frames(1);
        MoveTo(item, x, y);
        Frames(1);
        Release(item);
        Frames(1);
    }

    static GameSession StartSession()
    {
        // The session object is made inactive and only announced through HandleGameSessionStarted;
        // one frame lets the stations react. It is returned so tests can end the same session.
        GameSession session = MakeInactive<GameSession>("Session");
        GameInstance.Instance.HandleGameSessionStarted(session);
        Frames(1);
        return session;
    }

    /// <summary>
    /// Reads this session's counter for a category and a name, such as ("Toppings", "Chop").
    /// </summary>
    static int Count(string category, string what) => SessionAchievementManager.Instance.TryGetAchievementValue(category, what);

    // Toppings/<id>: a shelf item that becomes, on the block, a choppable of two pieces hiding the topping.
    static void ToppingPrefab(string id)
    {
        // Registered under Toppings/<id>, the path the shelf loads, with the ItemInfo the
        // ownership check uses.
        GameObject root = Prefab("Toppings/" + id, id);
        Info(root, ItemType.Topping, id);
        GameObject choppableObject = Obj("Choppable", root.transform, active: false);
        ChoppableItem choppable = choppableObject.AddComponent<ChoppableItem>();
        choppableObject.AddComponent<AudioSource>();
        Body(choppableObject);
        // Two pieces at local x -0.15 and 0.15 (i * 0.3 - 0.15 for i = 0 and 1), each a trigger
        // the knife touches.
        List<ChoppablePiece> pieces = Enumerable.Range(0, 2).Select(i => Obj("Piece" + i, choppableObject.transform, i * 0.3f - 0.15f)).Select(piece =>
        {
            Box(piece, true);
            return Set(piece.AddComponent<ChoppablePiece>(), ("_ChoppableParent", choppable));
        }).ToList();
        // The chopped staging item starts inactive. After chopping, the test finds it with
        // GetComponentInChildren, which skips inactive objects, so completing the chop must bring
        // it into view.
        GameObject chopped = Obj("Chopped", choppableObject.transform, active: false);
        Staging(chopped);
        Set(choppable, ("_ChoppingPieces", pieces), ("_FinalPiece", chopped));
        // The choosable child is linked to the choppable. It is what the shelf spawns and what the
        // player carries to the block.
        Choosable(Obj("Choosable", root.transform), choppable);
    }

    // The block at the origin: its surface, a drop zone above, a spot for each item it takes.
    static ChoppingBlock Block(int slots)
    {
        ChoppingBlock block = MakeInactive<ChoppingBlock>("Block");
        // Slots are spaced 0.8 apart around the centre at y 0.1: for two slots, x = -0.4 and 0.4.
        Set(block, ("_SurfaceCollider", Surface(block, 1)), ("_NumberOfItemsAllowed", slots),
            ("_ItemSpawnTransforms", Enumerable.Range(0, slots).Select(i => Obj("Slot" + i, block.transform, i * 0.8f - 0.4f, 0.1f).transform).ToList()));
        // The drop zone sits 0.8 above the block with a 1-unit trigger; tests release items at (0,
        // 0.8) to drop them into it.
        GameObject zone = Obj("DropZone", block.transform, y: 0.8f);
        Set(zone.AddComponent<ChoosableItemDropZone>(), ("_ChoppingBlock", block), ("_ChoosableTrigger", Box(zone, true, 1)));
        return Activate(block);
    }

    static GameObject KnifeObject()
    {
        // Starts inactive at y 5, away from the pieces, until the tool manager shows it.
        GameObject knife = Obj("Knife", null, y: 5, active: false);
        knife.AddComponent<Knife>();
        Body(knife);
        Box(knife, true);
        return knife;
    }

    static void Chop(GameObject knife, ChoppablePiece piece)
    {
        // One frame on the piece lets its trigger register the touch. Moving back up means the
        // next Chop is a new entry.
        knife.transform.position = piece.transform.position;
        Frames(1);
        knife.transform.position = Vector3.up * 5;
        Frames(1);
    }

    [Fact]
    public void ChopTwoToppingsAndStageThemOnATaco()
    {
        foreach (string id in new[] { "Onion", "Cilantro" })
        {
            // Each topping is owned in the save and registered as a prefab before the shelf is
            // built, so the shelf has both to spawn.
            PersistentData.Instance.SetItemAvailability(id, id + "00", (int)ItemIndicator.OWNED);
            ToppingPrefab(id);
        }
        Plated("Onion", "Cilantro");
        AudioObjects();
        GameObject knife = KnifeObject();
        Tools(knife);
        ToolSelector knifeSelector = ToolSelector(Obj("KnifeSelector", null, x: 5), ToolManager.ToolType.Knife);
        ToppingsContainer shelf = MakeInactive<ToppingsContainer>("Shelf");
        // Four spots at x -10 to -7 and y 2. Only two toppings are owned, so the third spot stays
        // empty.
        List<ItemSpawnPoint> spots = Enumerable.Range(0, 4).Select(i => Obj("Spot" + i, shelf.transform, -10 + i, 2).AddComponent<ItemSpawnPoint>()).ToList();
        Activate(Set(shelf, ("_ToppingSpawnPoints", spots)));
        ChoppingBlock block = Block(2);
        StagingTaco taco = Taco(20);
        Frames(1);
        StartSession();

        ChoosableItem onion = spots[0].GetComponentInChildren<ChoosableItem>(), cilantro = spots[1].GetComponentInChildren<ChoosableItem>();
        Assert.Null(spots[2].SpawnItem);
        // The onion is let go in the drop zone; the cilantro beside the block, and rolls onto it.
        PutDown(onion, 0, 0.8f);
        // Released 3 units to the side, outside the zone.
        PutDown(cilantro, 3, 0.8f);
        MoveTo(cilantro, 0, 0.1f);
        Frames(1);
        // The block lists its choppables in the order they arrived.
        Assert.Equal(new[] { onion.GetChoppableItem(), cilantro.GetChoppableItem() }, block.CurrentChoppableItems);

        // The first click takes the knife, which the tool manager then shows.
        ClickController(knifeSelector);
        Assert.True(knife.activeSelf);
        foreach (ChoppablePiece piece in block.GetComponentsInChildren<ChoppablePiece>())
        {
            Chop(knife, piece);
            // Waits 0.2 s between cuts, the pause that the next test shows is needed before
            // another piece can be cut.
            Seconds(0.2f);
        }
        // A click with the knife in hand sets it down.
        ClickController();
        Assert.All(block.CurrentChoppableItems, item => Assert.Equal(ChoppableItem.State.Completed, item.CurrentState));
        // Two chops in total under Toppings, and one under the cilantro's own category.
        Assert.Equal(2, Count("Toppings", "Chop"));
        Assert.Equal(1, Count("Cilantro", "Chop"));
        Seconds(0.4f);

        // Each chopped topping's staging item is carried to the taco at x 20; staging it also
        // clears it from the block.
        foreach (ChoosableItem topping in new[] { onion, cilantro })
            PutDown(topping.GetChoppableItem().GetComponentInChildren<StagingItem>(), 20);
        Assert.Empty(block.CurrentChoppableItems);
        Assert.Equal(new[] { "Onion", "Cilantro" }, taco.CurrentTaco.Toppings);
        // The plated copy is parented under the taco.
        Assert.NotNull(taco.transform.Find("OnionPlated(Clone)"));
        // Two seconds after each pick-up, the shelf restocks the spot.
        Seconds(0.5f);
        Assert.True(spots[0].IsOccupied);
        // The spot holds a new instance and not the onion that was taken.
        Assert.NotEqual(onion, spots[0].GetComponentInChildren<ChoosableItem>());
    }

    [Fact]
    public void AFullBlockRefusesAnItemAndAPieceCutTooSoonStaysWhole()
    {
        ChoosableItem[] items = new[] { "Onion", "Cilantro" }.Select(id =>
        {
            ToppingPrefab(id);
            // Instantiated straight from the registered prefab at (3, 1), so no shelf or ownership
            // is involved.
            return Object.Instantiate(Resources.Load<GameObject>("Toppings/" + id), new Vector3(3, 1, 0), Quaternion.identity).GetComponentInChildren<ChoosableItem>();
        }).ToArray();
        ChoosableItem onion = items[0], cilantro = items[1];
        GameObject knife = KnifeObject();
        knife.SetActive(true);
        // A block with one slot, so the onion fills it.
        ChoppingBlock block = Block(1);
        Frames(1);
        StartSession();
        PutDown(onion, 0, 0.8f);
        ChoppableItem choppable = onion.GetChoppableItem();
        Assert.False(block.HasSpaceForNewChoppable);
        // Its pieces, whose body is the choppable's, keep it above the block.
        MoveTo(choppable, -0.4f, -0.5f);
        Frames(1);
        // Lowered to y -0.5, the choppable ends at y 0.02 (to three decimals).
        Assert.Equal(0.02f, choppable.transform.position.y, 3);

        // Full: the zone glows red; neither a drop in it nor a roll onto the block places the item.
        Select(cilantro);
        Assert.Equal(Color.red, block.GetComponentInChildren<ChoosableItemDropZone>().GetComponentInChildren<ParticleSystem>().main.startColor.color);
        Release(cilantro);
        PutDown(cilantro, 0, 0.8f);
        MoveTo(cilantro, 0, 0.1f);
        Frames(1);
        // The cilantro is still an active shelf item, so it was not swapped into a choppable.
        Assert.True(cilantro.gameObject.activeSelf);
        Assert.Equal(new[] { choppable }, block.CurrentChoppableItems);

        // A second piece touched within 0.2 s of a chop is not cut; after the pause it is.
        ChoppablePiece[] pieces = choppable.GetComponentsInChildren<ChoppablePiece>();
        // Both chops happen in consecutive frames, inside the 0.2 s pause.
        Chop(knife, pieces[0]);
        Chop(knife, pieces[1]);
        Assert.True(pieces[0].HasBeenChopped);
        Assert.False(pieces[1].HasBeenChopped);
        // One piece cut and one whole leaves the item in Chopping.
        Assert.Equal(ChoppableItem.State.Chopping, choppable.CurrentState);
        Seconds(0.2f);
        Chop(knife, pieces[1]);
        Assert.Equal(ChoppableItem.State.Completed, choppable.CurrentState);
    }

    [Fact]
    public void ShelfSpotsRefillAfterAPickUp()
    {
        // A spot respawns its start item itself; a fillings shelf restocks its spot.
        GameObject prefab = Prefab("Fillings/Asada", "Asada");
        // The prefab has no grab trigger, so its only box is the solid one.
        Choosable(prefab, grabTrigger: false);
        ItemSpawnPoint spot = MakeInactive<ItemSpawnPoint>("Spot");
        GameObject particle = Obj("Particle", spot.transform, active: false);
        // A one-second respawn timer, plus the particle object the spot shows when it respawns.
        Activate(Set(spot, ("_ItemToSpawnOnStart", Info(prefab, ItemType.Filling, "Asada")), ("_RespawnTimer", 1f), ("_RespawnParticlePrefab", particle)));
        FillingsContainer shelf = MakeInactive<FillingsContainer>("Fillings");
        ItemSpawnPoint shelfSpot = Obj("Spot", shelf.transform, 3).AddComponent<ItemSpawnPoint>();
        Activate(Set(shelf, ("_FillingSpawnPoints", new List<ItemSpawnPoint> { shelfSpot })));
        Frames(1);
        StartSession();
        ItemInfo first = spot.InstaniatedItem;

        // Selecting counts as taking the item, so both spots become empty without the items being
        // moved.
        Select(first);
        Select(shelfSpot.GetComponentInChildren<ChoosableItem>());
        Assert.False(spot.IsOccupied || shelfSpot.IsOccupied);
        // 1.1 s is past the one-second timer.
        Seconds(1.1f);
        Assert.True(spot.IsOccupied);
        Assert.True(particle.activeSelf);
        Assert.NotEqual(first, spot.InstaniatedItem);
        // After 2.6 s in total, the shelf's two-second restock has passed.
        Seconds(1.5f);
        Assert.False(particle.activeSelf);
        Assert.True(shelfSpot.IsOccupied);
        // The selected item was never carried off, so it is still under the spot, next to the
        // restocked one.
        Assert.Equal(2, shelfSpot.GetComponentsInChildren<ChoosableItem>().Length);
    }

    /// <summary>
    /// The cookable's colours for raw, ready to flip and finished; tests compare them with the
    /// renderer's _BaseColor.
    /// </summary>
    static readonly Color Raw = new Color(1, 0.5f, 0.5f), Flipped = new Color(0.8f, 0.4f, 0.2f), Done = new Color(0.5f, 0.25f, 0.1f);

    // A filling for the pan, as the block gives it: a cookable of two chunks, its cooked staging item beside it.
    static CookableItem Filling(string id, float x)
    {
        GameObject root = Prefab(null, id);
        Info(root, ItemType.Filling, id);
        GameObject cookable = Obj("Cookable", root.transform);
        Renderer renderer = cookable.AddComponent<MeshRenderer>();
        MoveablePhysicsObject held = cookable.AddComponent<MoveablePhysicsObject>();
        Rigidbody body = Body(cookable);
        BoxCollider collider = Box(cookable, false);
        Subtitle(cookable);
        List<CookableChunk> chunks = Enumerable.Range(0, 2).Select(i =>
        {
            // Two chunks at local x -0.05 and 0.05, each with a 0.04 box and its own body.
            GameObject chunk = Obj("Chunk" + i, cookable.transform, i * 0.1f - 0.05f);
            Box(chunk, false, 0.04f);
            CookableChunk cookableChunk = chunk.AddComponent<CookableChunk>();
            cookableChunk._RigidBody = Body(chunk);
            cookableChunk.enabled = false;
            return cookableChunk;
        }).ToList();
        GameObject cooked = Obj("Cooked", root.transform, active: false);
        // A cooking time of 2 s per side; tests wait 2.1 s to pass each side.
        Set(cookable.AddComponent<CookableItem>(), ("_StagingItem", Staging(cooked)), ("_RigidBody", body), ("_CookCollider", collider), ("_CookingTime", 2f),
            ("_CookingPieces", chunks), ("_StartColor", Raw), ("_FlipColor", Flipped), ("_FinishedColor", Done), ("_Renderer", new[] { renderer }),
            ("_InteractiveObject", held), ("_ColliderToToggleOnSelection", collider));
        Burnable(root, renderer);
        // Returns the copy placed at (x, 0.5); the unregistered prefab stays where it is as the
        // template.
        return Object.Instantiate(root, new Vector3(x, 0.5f, 0), Quaternion.identity).GetComponentInChildren<CookableItem>();
    }

    // The cooktop at x = 10, its pan, and the handle that selects the pan tool.
    static Cooktop CooktopObject()
    {
        // The cooktop at x 10. Its pan component starts disabled.
        Cooktop cooktop = Inactive<Cooktop>("Cooktop", 10);
        GameObject panObject = Obj("Pan", cooktop.transform, y: 0.05f);
        Pan pan = panObject.AddComponent<Pan>();
        pan.enabled = false;
        Set(pan, ("_RigidBody", Body(panObject)), ("_ContainCookableCollider", Box(panObject, true, 0.3f)));
        // The handle, 0.4 to the side, selects the pan tool; its solid box is the collider the
        // cooktop toggles.
        GameObject handle = ToolSelector(Obj("PanHandle", cooktop.transform, x: 0.4f), ToolManager.ToolType.Pan).gameObject;
        return Activate(Set(cooktop, ("_ItemSpawnTransform", Obj("Spawn", cooktop.transform, y: 0.1f).transform), ("_Pan", pan), ("_PanHandleCollider", Box(handle, false)),
            ("_SurfaceCollider", Surface(cooktop, 0.4f)), ("_SetDownPanMessage", Obj("SetDownPan", cooktop.transform, active: false))));
    }

    // Tosses each chunk out of the pan and back onto the cooktop's surface.
    static void Saute(CookableItem cookable, int times)
    {
        // One round lifts each chunk 0.5 for a frame and puts it back. The test shows four rounds
        // leave the filling ready to flip and a fifth flips it.
        for (int i = 0; i < times; i++)
            foreach (CookableChunk chunk in cookable.CookingPieces)
            {
                chunk.transform.position += Vector3.up * 0.5f;
                Frames(1);
                chunk.transform.position -= Vector3.up * 0.5f;
                Frames(1);
            }
    }

    /// <summary>
    /// The cooked staging item is the "Cooked" sibling under the filling's instantiated root.
    /// </summary>
    static StagingItem Cooked(CookableItem cookable) => cookable.transform.parent.Find("Cooked").GetComponent<StagingItem>();

    [Fact]
    public void CookTwoFillingsFlipOneWithThePanAndStageIt()
    {
        Plated("Asada");
        AudioObjects();
        Tools();
        Cooktop cooktop = CooktopObject();
        StagingTaco taco = Taco(20);
        CookableItem first = Filling("Asada", 12), second = Filling("Pollo", 13);
        Frames(1);
        StartSession();
        // The pad's colour is recorded before cooking, so the test can check it returns after the
        // session ends.
        Color cold = Get<Renderer>(cooktop, "_GrillPadRenderer").material.GetColor("_BaseColor");
        Collider handle = Get<Collider>(cooktop, "_PanHandleCollider");

        PutDown(first, 10);
        Assert.Equal(CookableItem.Stage.FirstStageCooking, first.CurrentStage);
        Seconds(1f);
        // One second into the 2 s side, the timer's y angle lies between 150 and 210 degrees,
        // about half a turn.
        Assert.InRange(Get<GameObject>(cooktop, "_Timer").transform.localEulerAngles.y, 150f, 210f);
        Seconds(1.1f);
        Assert.Equal(CookableItem.Stage.ReadyToFlip, first.CurrentStage);
        Assert.Equal(Flipped, first.GetComponent<Renderer>().material.GetColor("_BaseColor"));

        // Take the pan; tossing every chunk five times flips the filling.
        Assert.True(handle.enabled);
        // Clicking the handle takes the pan tool.
        ClickController(handle.GetComponent<ToolSelector>());
        Seconds(0.3f);
        Saute(first, 4);
        Seconds(0.2f);
        Assert.Equal(CookableItem.Stage.ReadyToFlip, first.CurrentStage);
        Saute(first, 1);
        // Waits up to 1 s for the flip to reach WaitingForPanRelease.
        Hand.RunUntil(() => first.CurrentStage == CookableItem.Stage.WaitingForPanRelease, 1f);
        Assert.Equal(CookableItem.Stage.WaitingForPanRelease, first.CurrentStage);
        // Setting the pan down starts the second side.
        ClickController();
        Assert.Equal(CookableItem.Stage.SecondStageCooking, first.CurrentStage);
        // 2.1 s is past the second 2 s side.
        Seconds(2.1f);

        Assert.Equal(CookableItem.Stage.Finished, first.CurrentStage);
        // The cooked item takes the finished colour on _Color, not on _BaseColor.
        Assert.Equal(Done, Cooked(first).GetComponent<Renderer>().material.GetColor("_Color"));
        Assert.Equal(1, Count("Fillings", "Cooked"));
        PutDown(Cooked(first), 20);
        Assert.Equal("Asada", taco.CurrentTaco.Filling);

        // The cooktop is free for the next filling.
        PutDown(second, 10);
        Assert.Equal(CookableItem.Stage.FirstStageCooking, second.CurrentStage);

        // The session ends while it cooks: the ticking stops, the light and the pad go back.
        Seconds(0.5f);
        // Ends the session halfway through the second filling's first side.
        GameInstance.Instance.HandleGameSessionEnded(null);
        Seconds(2.5f);
        Assert.False(Get<AudioSource>(cooktop, "_TimerBellSFX").isPlaying);
        Assert.Same(Get<Material>(cooktop, "_DefaultMaterial"), Get<Renderer>(cooktop, "_GrillLightRenderer").material);
        Assert.Equal(cold, Get<Renderer>(cooktop, "_GrillPadRenderer").material.GetColor("_BaseColor"));
    }

    [Fact]
    public void AFillingLeftUnflippedBurnsAndIsStagedAsBurnt()
    {
        Plated("Burnt");
        AudioObjects();
        Tools();
        CooktopObject();
        StagingTaco taco = Taco(20);
        CookableItem filling = Filling("Asada", 12);
        BurntItem burnt = filling.GetComponentInParent<BurntItem>();
        Frames(1);
        StartSession();
        // Counts HandleObjectBurnt events, to check the event fires once.
        int burntEvents = 0;
        GameInstance.Instance.HandleObjectBurnt += () => burntEvents++;

        PutDown(filling, 10);
        // After 2.1 s the first side is done, and burning starts while the filling waits to be
        // flipped.
        Seconds(2.1f);
        Assert.Equal(CookableItem.Stage.ReadyToFlip, filling.CurrentStage);
        Assert.True(burnt.IsBurning());
        // Four seconds' grace, then six of darkening.
        Seconds(7f);
        Assert.Equal(CookableItem.Stage.ReadyToFlip, filling.CurrentStage);
        Assert.NotEqual(Flipped, filling.GetComponent<Renderer>().material.GetColor("_BaseColor"));
        // Counted from ReadyToFlip, the 4 s of grace and 6 s of darkening end about 10 s later.
        // The 7 s wait leaves it short; the 3.2 s more (10.2 s in total) passes it.
        Seconds(3.2f);
        Assert.True(burnt.IsBurnt);
        Assert.Equal(1, burntEvents);
        Assert.Equal(1, Count("Asada", "Burned"));
        Assert.True(Cooked(filling).IsBurned);
        PutDown(Cooked(filling), 20);
        // A burnt filling is staged as "Burnt", which is why BurntPlated is registered at the
        // start.
        Assert.Equal("Burnt", taco.CurrentTaco.Filling);
    }

    // A fish or chicken: the choosable in a container, its cooked staging item inside it.
    static GameObject WholePrefab(string name, string id, out GameObject item, out GameObject cooked)
    {
        GameObject root = Prefab(null, name);
        item = Obj(name, root.transform);
        Info(item, ItemType.Filling, id);
        // The shelf item sits under a container root. Burnable then uses the MeshRenderer that
        // Choosable added.
        Choosable(item, grabTrigger: false);
        Subtitle(item);
        // The cooked staging item starts inactive inside the item.
        cooked = Obj("Cooked", item.transform, active: false);
        Staging(cooked);
        Burnable(item, item.GetComponent<Renderer>());
        return root;
    }

    // Takes the basket, moves the controller up (or down) by that much, sets the basket down.
    static void Lift(ToolSelector basket, float by)
    {
        // Takes the basket, moves the fryer attach point by that amount for a frame, and sets the
        // basket down: a negative value lowers it, a positive one raises it.
        ClickController(basket);
        GameInstance.Instance.CurrentToolManager.FryerAttachPoint.position += Vector3.up * by;
        Frames(1);
        ClickController();
    }

    /// <summary>
    /// An animator state behaviour that counts how many times its state is entered.
    /// </summary>
    class Entered : StateMachineBehaviour
    {
        public int Count;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Count++;
    }

    [Fact]
    public void FryTwoFishStageTheFirstAndBurnTheSecond()
    {
        // The fryer must be owned for the ice box lid to open.
        PersistentData.Instance.SetItemAvailability("DeepFryer", "DeepFryer00", (int)ItemIndicator.OWNED);
        Plated("Snapper");
        AudioObjects();
        Tools();
        // A player with a tracked controller.
        Set(Make<Player>("Player"), ("_Controller", Make<GvrTrackedController>("Controller")));
        GameObject fishPrefab = WholePrefab("Fish", "Snapper", out GameObject fishObject, out GameObject fried);
        Set(fishObject.AddComponent<FryableFish>(), ("_FriedFish", fried), ("_FriedFishAnimator", fried.AddComponent<Animator>()), ("_BurntItem", fishObject.GetComponent<BurntItem>()));
        ItemSpawnPoint iceBox = Obj("IceBoxSpawnPoint", null, 28, 1).AddComponent<ItemSpawnPoint>();
        IceBoxLid lid = MakeInactive<IceBoxLid>("Lid");
        lid.gameObject.AddComponent<MeshRenderer>();
        Activate(Set(lid, ("_InteractiveObject", lid.gameObject.AddComponent<BaseInteractiveObject>())));
        FishFryer fryer = Inactive<FishFryer>("Fryer", 30);
        FryBasket basket = Obj("Basket", fryer.transform).AddComponent<FryBasket>();
        basket.gameObject.AddComponent<MeshRenderer>();
        Set(basket, ("_SurfaceCollider", Surface(basket, 0.4f)));
        ToolSelector handle = ToolSelector(Obj("Handle", fryer.transform, x: 1), ToolManager.ToolType.FryBasket);
        Activate(Set(fryer, ("_FryBasket", basket), ("_FryBasketToolSelectorCollider", Box(handle.gameObject, false)), ("_SelectionPreventionCollider", Box(fryer.gameObject, false)), ("_FishPrefab", fishPrefab)));
        StagingTaco taco = Taco(20);
        Frames(1);
        // Loads Baja before the session starts, the environment the lid opens in.
        GameInstance.Instance.HandleEnvironmentLoaded("Baja");
        StartSession();

        // The ice box lid opens in Baja once the fryer is owned.
        Select(lid);
        Release(lid);
        Assert.True(Get<AudioSource>(lid, "_DoorSFX").isPlaying);
        FryableFish fish = iceBox.GetComponentInChildren<FryableFish>();
        PutDown(fish, 30);
        Assert.Equal(fish, basket.CurrentFish);
        // Lowering by 0.4 puts the basket into the oil.
        Lift(handle, -0.4f);
        Assert.Equal(FryBasket.State.Down, basket.CurrentState);
        // At 3.6 s the fried fish is shown, with its collider still off.
        Seconds(3.6f);
        Assert.True(fish.FriedFish.activeSelf && !fish.FriedFish.GetComponent<Collider>().enabled);
        Seconds(3.5f);
        // By 7.1 s, ready sound 1 is playing.
        Assert.True(Ready(1));
        Lift(handle, 0.4f);
        Assert.Equal(FryBasket.State.Up, basket.CurrentState);
        PutDown(fish.FriedFish.GetComponent<StagingItem>(), 20);
        Assert.Equal("Snapper", taco.CurrentTaco.Filling);

        // The ice box has a fresh fish; left in the oil, it burns.
        FryableFish second = iceBox.GetComponentInChildren<FryableFish>();
        Assert.NotEqual(fish, second);
        PutDown(second, 30);
        Lift(handle, -0.4f);
        // The fish is not burnt at 15 s and is burnt at 16 s.
        Seconds(15f);
        Assert.False(second.BurntItem.IsBurnt);
        Seconds(1f);
        Assert.True(second.BurntItem.IsBurnt);

        // Lifted and held a moment, the basket rises once: the fish's lift plays once.
        Entered lifted = new Entered();
        // Frying moves to Lifted on the BasketLifted trigger; Lifted plays a 0.1 s clip and exits
        // back to Frying. The counter records each entry into Lifted.
        RuntimeAnimatorController lift = new RuntimeAnimatorController();
        lift.AddState("Frying", null);
        lift.AddState("Lifted", Clip("Lifted", 0.1f), lifted);
        lift.AddTransition("Frying", "Lifted", "BasketLifted");
        lift.AddExitTransition("Lifted", "Frying");
        second.FriedFish.GetComponent<Animator>().runtimeAnimatorController = lift;
        ClickController(handle);
        GameInstance.Instance.CurrentToolManager.FryerAttachPoint.position += Vector3.up * 0.4f;
        // The attach point is held raised for two frames before the basket is set down.
        Frames(2);
        ClickController();
        Seconds(0.5f);
        Assert.Equal(FryBasket.State.Up, basket.CurrentState);
        // One entry, so holding the basket up did not set off the lift again.
        Assert.Equal(1, lifted.Count);
    }

    [Fact]
    public void CookMoleFromChickenAndTwoSpicesAndStageIt()
    {
        Plated("Mole");
        GameObject spoon = Obj("Spoon", null, 40, 2, active: false);
        Body(spoon);
        Box(spoon, true);
        Tools(spoon: spoon);
        ItemSpawnPoint iceBox = Obj("IceBoxSpawnPoint", null, 38, 1).AddComponent<ItemSpawnPoint>();
        GameObject chickenPrefab = WholePrefab("Chicken", "Mole", out GameObject chickenObject, out GameObject finished);
        Set(chickenObject.AddComponent<MoleChicken>(), ("_FinishedChicken", finished), ("_BurntItem", chickenObject.GetComponent<BurntItem>()));
        // The spoon's spice entries are a private nested type, so the entries and a List of that
        // exact generic type are built by reflection before being assigned to _SpiceMeshes.
        Type infoType = typeof(MoleSpoon).GetNestedType("SpiceInfo", BindingFlags.NonPublic);
        IList spoonSpices = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(infoType));
        // Two bowls, chile at x 42 and chocolate at x 43, each linked to its spice prefab and to a
        // spoon mesh for that spice.
        MoleSpiceBowl[] bowls = new[] { MoleSpice.SpiceType.ChilePowder, MoleSpice.SpiceType.Chocolate }.Select((type, i) =>
        {
            GameObject spice = Prefab(null, type.ToString());
            Choosable(spice, grabTrigger: false);
            object info = Activator.CreateInstance(infoType);
            EngineHost.SetField(info, "_SpiceMesh", Obj("Mesh", spoon.transform));
            EngineHost.SetField(info, "_MoleSpice", Set(spice.AddComponent<MoleSpice>(), ("_Spice", type)));
            spoonSpices.Add(info);
            MoleSpiceBowl bowl = Inactive<MoleSpiceBowl>("Bowl", 42 + i);
            Box(bowl.gameObject, false, 0.3f);
            bowl.gameObject.AddComponent<MeshRenderer>();
            return Activate(Set(bowl, ("_SpiceType", type), ("_SpiceChoosablePrefab", spice.GetComponent<MoleSpice>())));
        }).ToArray();
        Set(spoon.AddComponent<MoleSpoon>(), ("_SpiceMeshes", spoonSpices), ("_SpiceSpawnPoint", Obj("Tip", spoon.transform, y: 0.4f).transform));
        MoleCookPot pot = Inactive<MoleCookPot>("Pot", 40);
        MolePotLid lid = MakeInactive<MolePotLid>("Lid");
        lid.gameObject.AddComponent<MeshRenderer>();
        Activate(Set(lid, ("_OpenAnimation", Anim(lid.gameObject, "Mole_PotLid_Close", "Mole_Potlid_Rattle"))));
        GameObject sauce = Obj("Sauce", pot.transform), splash = Obj("Splash", pot.transform);
        sauce.AddComponent<MeshRenderer>();
        splash.AddComponent<ParticleSystem>();
        ToolSelector spoonSelector = ToolSelector(Obj("SpoonSelector", pot.transform, x: 1), ToolManager.ToolType.Spoon);
        SpinTimer timer = Set(Obj("Timer", pot.transform).AddComponent<SpinTimer>());
        int rings = 0;
        timer.OnTimerFinished += () => rings++;
        // Four sauce levels at local y 0, 0.01, 0.02 and 0.03, so the fourth level is 0.03.
        Activate(Set(pot, ("_SurfaceCollider", Surface(pot, 0.4f)), ("_ChickenPrefab", chickenPrefab), ("_ChickenSplashParticle", splash), ("_MolePotLid", lid), ("_LidSelector", Box(lid.gameObject, false)),
            ("_MoleSpoon", spoonSelector), ("_SauceSurface", sauce), ("_SaucePositions", Enumerable.Range(0, 4).Select(i => Obj("Level", pot.transform, y: i * 0.01f).transform).ToArray()), ("_Timer", timer)));
        StagingTaco taco = Taco(20);
        AudioObjects();
        Frames(1);
        GameSession session = StartSession();

        MoleChicken chicken = iceBox.GetComponentInChildren<MoleChicken>();
        PutDown(chicken, 40);
        // A spoonful of chile from its bowl, tipped over the pot; the chocolate by hand.
        ClickController(spoonSelector);
        // Dips the spoon in the chile bowl at x 42, moves it over the pot at x 40, then rolls it
        // 180 degrees for one frame to tip it.
        MoveTo(spoon.transform, 42, 0);
        Frames(1);
        MoveTo(spoon.transform, 40, 0.5f);
        GvrControllerInput.SetOrientation(Quaternion.Euler(180, 0, 0));
        Frames(1);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        Frames(2);
        // Emptied away from the pot and dipped again, the spoon shows a full scoop.
        Set(spoon.GetComponent<MoleSpoon>(), "_TimeUntilSpiceEmpty", 0.5f);
        MoveTo(spoon.transform, 45, 0.5f);
        GvrControllerInput.SetOrientation(Quaternion.Euler(180, 0, 0));
        Seconds(0.5f);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        MoveTo(spoon.transform, 42, 0);
        Frames(1);
        // The chile mesh is back at full scale: a full scoop.
        Assert.Equal(Vector3.one, spoon.transform.Find("Mesh").localScale);
        ClickController();
        // The chicken and chile are in, but the chocolate is still missing.
        Assert.False(pot.HasAllIngredientForCooking);
        PutDown(bowls[1].GetComponentInChildren<MoleSpice>(), 40);
        Assert.True(pot.HasAllIngredientForCooking);
        // With every ingredient in, the sauce stands at the top level, 0.03.
        Assert.Equal(0.03f, sauce.transform.position.y, 3);
        // A spare spice keeps the sauce at its top level.
        Seconds(2f);
        PutDown(bowls[1].GetComponentInChildren<MoleSpice>(), 40);
        Assert.Equal(0.03f, sauce.transform.position.y, 3);

        // Once the ingredients are all in, the lid can be selected.
        Assert.True(Get<Collider>(pot, "_LidSelector").enabled);
        // Clicking closes the lid and starts cooking.
        Click(lid.gameObject);
        Assert.Equal(MolePotLid.Status.Closed, lid.CurrentStatus);
        Seconds(5f);
        Assert.Equal(SpinTimer.Status.Started, timer.CurrentStatus);
        Seconds(5.1f);
        // By 10.1 s the chicken is finished and the timer has rung once.
        Assert.True(chicken.FinishedChicken.activeInHierarchy);
        Assert.Equal(1, rings);
        // With 8 s before it burns, the mole opened at once and taken out at 7 s is unburnt.
        Set(pot, "_TimeToBurn", 8f);
        // Clicking again opens the lid.
        Click(lid.gameObject);
        Seconds(7f);
        Assert.False(chicken.GetComponent<BurntItem>().IsBurnt);
        PutDown(chicken.FinishedChicken.GetComponent<StagingItem>(), 20);
        Assert.Equal("Mole", taco.CurrentTaco.Filling);
        // The ice box has a new chicken.
        Assert.NotNull(iceBox.GetComponentInChildren<MoleChicken>());

        // A second batch shut in as the round ends: each bowl's waiting spice goes, a spice just
        // taken is not replaced until the next round, and that round opens with the lid open.
        PutDown(iceBox.GetComponentInChildren<MoleChicken>(), 40);
        foreach (MoleSpiceBowl bowl in bowls) PutDown(bowl.GetComponentInChildren<MoleSpice>(), 40);
        Click(lid.gameObject);
        GameInstance.Instance.HandleGameSessionEnded(session);
        Frames(1);
        // Passing true also searches inactive children, so nothing at all is left in the first
        // bowl.
        Assert.Null(bowls[0].GetComponentInChildren<ChoosableItem>(true));
        Seconds(2.5f);
        StartSession();
        // The second bowl holds one spice, including inactive objects.
        Assert.Single(bowls[1].GetComponentsInChildren<MoleSpice>(true));
        Assert.Equal(MolePotLid.Status.Open, lid.CurrentStatus);
    }

    // The drink machine at x = 50: Cola (default) and Orange, a handle, a button; the drink area at x = 55.
    static DrinkMachine Machine(out StagingDrinkArea area)
    {
        AudioObjects();
        GameObject cup = Prefab(null, "Cup");
        Subtitle(cup);
        // The unregistered cup prefab, with its ItemInfo, staging item and physics object, is what
        // the cup spot spawns.
        Set(cup.AddComponent<DrinkCup>(), ("_ItemInfo", Info(cup, ItemType.Drink, "")), ("_StagingItem", Staging(cup)), ("_MoveablePhysicsObject", cup.GetComponent<MoveablePhysicsObject>()));
        DrinkMachine machine = Inactive<DrinkMachine>("Machine", 50);
        GameObject handle = Obj("Handle", machine.transform), button = Obj("Button", machine.transform);
        // Cola is the default flavour; each selector is clickable through its renderer.
        foreach (string drink in new[] { "Cola", "Orange" })
            Set(Obj(drink, machine.transform).AddComponent<DrinkMachineFlavorSelector>(), ("_DrinkName", drink), ("_IsDefault", drink == "Cola")).gameObject.AddComponent<MeshRenderer>();
        handle.AddComponent<MeshRenderer>();
        button.AddComponent<MeshRenderer>();
        Box(button, false);
        Set(handle.AddComponent<DrinkMachineHandle>(), ("_InteractiveObject", handle.AddComponent<BaseInteractiveObject>()));
        // The cup spot holds the cup prefab, and the button plays a Press animation.
        Activate(Set(machine, ("_DrinkCupSpawnPoint", Set(Obj("CupSpot", machine.transform).AddComponent<EquipmentSpawnPoint>(), ("_EquipmentPrefab", cup))),
            ("_DrinkHandle", handle), ("_DrinkButton", Set(button.AddComponent<DrinkMachineButton>(), ("_ButtonAnim", Anim(button, "Press"))))));
        // The drink area at x 55, with a glow particle and a surface trigger.
        area = Inactive<StagingDrinkArea>("DrinkArea", 55);
        GameObject glow = Obj("Glow", area.transform);
        glow.AddComponent<ParticleSystem>();
        Activate(Set(area, ("_ParticleSystem", glow), ("_SurfaceCollider", Surface(area, 0.4f))));
        return machine;
    }

    // Pulls the handle past its threshold for that long, then lets it go.
    static void Pull(DrinkMachine machine, float seconds)
    {
        Transform handle = machine.transform.Find("Handle");
        Select(handle);
        // The handle is held at 45 degrees for the given time, then returned to zero and released.
        handle.localEulerAngles = new Vector3(45, 0, 0);
        Seconds(seconds);
        handle.localEulerAngles = Vector3.zero;
        Release(handle);
        Frames(1);
    }

    /// <summary>
    /// The cup's current drink name, read from its ItemInfo.
    /// </summary>
    static string Name(Component item) => item.GetComponent<ItemInfo>().UniqueName;
    /// <summary>
    /// The fill colour, read from the cup's _DrinkFillRenderer on _Color.
    /// </summary>
    static Color Fill(DrinkCup cup) => Get<Renderer>(cup, "_DrinkFillRenderer").material.GetColor("_Color");

    [Fact]
    public void PourTwoDrinksWithTheHandleAndTheButtonAndStageOne()
    {
        DrinkMachine machine = Machine(out StagingDrinkArea area);
        Frames(1);
        GameSession session = StartSession();
        DrinkCup first = machine.DrinkCup;
        Click(machine.transform.Find("Orange").gameObject);
        // A 4.2 s pull of the handle makes a correct fill.
        Pull(machine, 4.2f);
        Assert.True(first.IsCorrectFill);
        Assert.Equal("Orange", Name(first));
        // The fill colour matches the catalogue's Orange drink.
        Assert.Equal(ItemData.Instance.Drinks.Find(d => d.ItemID == "Orange").UnityColor, Fill(first));
        PutDown(first, 55);
        Assert.Equal("Orange", area.CurrentDrink.ItemID);

        // A fresh cup two seconds on; the button pours one cup's worth into it.
        Seconds(2f);
        DrinkCup second = machine.DrinkCup;
        PointerEnter(machine.transform.Find("Button").gameObject);
        // Pointing at the button and clicking it pours one cup on its own; 5 s lets the pour
        // finish.
        ClickController();
        Seconds(5f);
        Assert.True(second.IsCorrectFill);
        Assert.Equal("Orange", Name(second));

        // A cup the spot spawns on its own goes cleanly; a handle free outside rounds stays free at the end.
        EquipmentSpawnPoint spot = machine.GetComponentInChildren<EquipmentSpawnPoint>();
        spot.SpawnItem();
        Frames(1);
        spot.DestroyOldEquipment();
        Frames(1);
        Transform handle = machine.transform.Find("Handle");
        // The handle is allowed to be selected outside sessions, so after the session ends it
        // still reaches Selected.
        handle.GetComponent<DrinkMachineHandle>().SetCanBeSelectedOutOfGameSession(true);
        GameInstance.Instance.HandleGameSessionEnded(session);
        Select(handle);
        Assert.Equal(BaseInteractiveObject.ObjectState.Selected, handle.GetComponent<BaseInteractiveObject>().State);
    }

    [Fact]
    public void AnOverfilledCupOrOneOfTwoFlavoursIsMixedAndBlack()
    {
        DrinkMachine machine = Machine(out _);
        Frames(1);
        StartSession();
        DrinkCup overfilled = machine.DrinkCup;
        // A 6 s pull overfills the cup.
        Pull(machine, 6f);
        Assert.True(overfilled.IsOverfilled);
        Assert.Equal("Mixed", Name(overfilled));
        Assert.Equal(Color.black, Fill(overfilled));

        Select(overfilled);
        Seconds(2.1f);
        DrinkCup mixed = machine.DrinkCup;
        // 2 s of Cola, then 2.2 s of Orange: 4.2 s in total is a correct fill, but two flavours
        // make it Mixed.
        Pull(machine, 2f);
        Assert.Equal("Cola", Name(mixed));
        Click(machine.transform.Find("Orange").gameObject);
        Pull(machine, 2.2f);
        Assert.True(mixed.IsCorrectFill);
        Assert.Equal("Mixed", Name(mixed));
        Assert.Equal(Color.black, Fill(mixed));
        Click(machine.transform.Find("Cola").gameObject);
        // Picking a flavour afterwards does not change a mixed cup.
        Assert.Equal(Color.black, Fill(mixed));
    }

    // The salsa shelf at x = 60, Verde and Roja owned: bottles that pour, tipped, from a trigger named for the salsa.
    static List<SalsaSpawnPoint> SalsaShelf()
    {
        foreach (string id in new[] { "Verde", "Roja" })
        {
            PersistentData.Instance.SetItemAvailability(id, id + "00", (int)ItemIndicator.OWNED);
            GameObject bottle = Prefab("Salsas/" + id, id);
            bottle.AddComponent<MeshRenderer>();
            MoveablePhysicsObject held = bottle.AddComponent<MoveablePhysicsObject>();
            Body(bottle);
            GameObject spout = Obj("Spout", bottle.transform);
            Info(spout, ItemType.Salsa, id);
            // The spout's trigger is the bottle's pour collider for both sides, and it starts off.
            BoxCollider pour = Box(spout, true);
            pour.enabled = false;
            Set(bottle.AddComponent<SalsaDispenser>(), ("_PhysicsObject", held), ("_StagingCollider", pour), ("_StagingColliderLeft", pour), ("_RigidBodyCollider", Box(bottle, false)));
            Plated(id);
        }
        SalsasContainer shelf = MakeInactive<SalsasContainer>("Salsas");
        // Three spots at x 60 to 62 for two owned salsas.
        List<SalsaSpawnPoint> spots = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject spot = Obj("Spot" + i, shelf.transform, 60 + i, 1);
            Obj("Particle", spot.transform);
            return spot.AddComponent<SalsaSpawnPoint>();
        }).ToList();
        Activate(Set(shelf, ("_SalsasSpawnPoints", spots)));
        AudioObjects();
        return spots;
    }

    // Takes a bottle, tips it over the taco at x for that long, takes it away.
    static void PourSalsa(SalsaDispenser bottle, float x, float seconds)
    {
        Select(bottle);
        // A 90 degree pitch tips the bottle, held 0.2 above the taco at x.
        GvrControllerInput.SetOrientation(Quaternion.Euler(90, 0, 0));
        MoveTo(bottle, x, 0.2f);
        Seconds(seconds);
        // Raised to y 3 before being levelled, so it stops pouring away from the taco.
        MoveTo(bottle, x, 3);
        Frames(1);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        Release(bottle);
    }

    [Fact]
    public void PourTwoSalsasFullOntoTwoTacos()
    {
        List<SalsaSpawnPoint> spots = SalsaShelf();
        StagingTaco verdeTaco = Taco(20), rojaTaco = Taco(22);
        Frames(1);
        StartSession();
        SalsaDispenser verde = spots[0].InstaniatedItem, roja = spots[1].InstaniatedItem;

        // 0.8 s gives a partial pour; the plated salsa's x scale is between 0.4 and 0.6.
        PourSalsa(verde, 20, 0.8f);
        Assert.Equal("Verde", verdeTaco.CurrentTaco.Salsa);
        Assert.False(verdeTaco.CurrentTaco.IsSalsaFilled);
        Assert.InRange(verdeTaco.transform.Find("VerdePlated(Clone)").localScale.x, 0.4f, 0.6f);
        // Another 0.9 s (1.7 s in total) fills it, and ready sound 2 plays.
        PourSalsa(verde, 20, 0.9f);
        Assert.True(verdeTaco.CurrentTaco.IsSalsaFilled);
        Assert.True(Ready(2));
        // A single 1.7 s pour fills the Roja taco too.
        PourSalsa(roja, 22, 1.7f);
        Assert.Equal("Roja", rojaTaco.CurrentTaco.Salsa);
        Assert.True(rojaTaco.CurrentTaco.IsSalsaFilled);
        // Verde's spot holds a new bottle.
        Assert.NotEqual(verde, spots[0].InstaniatedItem);

        // A bottle let go while tipped pours no more where it lands.
        Select(roja);
        GvrControllerInput.SetOrientation(Quaternion.Euler(90, 0, 0));
        Frames(1);
        Release(roja);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        MoveTo(roja, 20, 0.2f);
        Frames(5);
        Assert.Equal("Verde", verdeTaco.CurrentTaco.Salsa);

        // A shaker tipped a little upward stays level.
        GameObject shaker = new GameObject("Shaker");
        Set(shaker.AddComponent<Shaker>(), ("_RigidBody", Body(shaker)));
        // A -10 degree pitch, tilted a little upward.
        GvrControllerInput.SetOrientation(Quaternion.Euler(-10, 0, 0));
        Frames(1);
        Assert.Equal(0f, shaker.transform.localEulerAngles.x, 1);
    }

    [Fact]
    public void ASecondSalsaOrTooMuchOfOneMixesTheTaco()
    {
        List<SalsaSpawnPoint> spots = SalsaShelf();
        Material brown = new Material((Shader)null);
        // The brown material is registered at the path the taco loads it from when a salsa mixes.
        EngineHost.AddAsset("PlatedItems/Taco_Toppings_BrownSalsa_Mat", brown);
        StagingTaco mixed = Taco(20), overfilled = Taco(22);
        // A holder whose bottle comes from the registered Roja prefab.
        SalsaHolder holder = Activate(Set(MakeInactive<SalsaHolder>("Holder"), ("_SalsaPrefab", Resources.Load<SalsaDispenser>("Salsas/Roja"))));
        Frames(1);
        StartSession();
        int fails = 0;
        mixed.OnSalsaFail += () => fails++;
        SalsaDispenser verde = spots[0].InstaniatedItem, roja = holder.GetComponentInChildren<SalsaDispenser>();

        // 1.7 s of Verde fills the taco; then 0.2 s of Roja mixes it.
        PourSalsa(verde, 20, 1.7f);
        PourSalsa(roja, 20, 0.2f);
        Assert.Equal("Mixed", mixed.CurrentTaco.Salsa);
        Assert.False(mixed.CurrentTaco.IsSalsaFilled);
        Assert.True(Get<GameObject>(mixed, "_MixedSalsaSkullVFX").activeSelf);
        // The existing Verde plated copy turns brown.
        Assert.Equal(brown, mixed.transform.Find("VerdePlated(Clone)").GetComponentInChildren<Renderer>().material);
        Assert.Equal(1, fails);

        // 2.7 s of Verde on the second taco is an overfill, which makes it Mixed.
        PourSalsa(verde, 22, 2.7f);
        Assert.Equal("Mixed", overfilled.CurrentTaco.Salsa);
        // The overfill is counted under Beverage/Overfilled.
        Assert.Equal(1, Count("Beverage", "Overfilled"));
    }
}
