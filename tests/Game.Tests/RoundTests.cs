/*
 * These tests play rounds end to end through the truck's buttons and the customers' orders, and
 * they also call the rules behind a round directly: order matching, session sizing, rank,
 * waypoints and salsa hints. StartRound builds the truck, subscribes the two lists to the game's
 * order and reaction events, picks a city, presses start and waits for the session to be in play.
 * NextOrder waits for the order list to reach a count, and Serve stages the first ordered taco
 * before pulling the cord. The lists fill in event order, so index 0 is always the first customer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Hand;

/// <summary>Start a round, customers, build tacos, serve, trash, end a round.</summary>
public class RoundTests : GameTest
{
    /// <summary>
    /// Filled by the HandleNewOrder subscription made in StartRound, so it stays empty in tests
    /// that never call StartRound.
    /// </summary>
    readonly List<Order> _Orders = new List<Order>();
    /// <summary>
    /// Only the happy flag and the money are kept; the timing passed with each reaction is dropped
    /// by the lambda.
    /// </summary>
    readonly List<(bool happy, int money)> _Reactions = new List<(bool, int)>();

    /// <summary>
    /// Each call adds another pair of handlers to the lists, so a test that called it twice would
    /// record every event twice. With no names given, a single "Armadillo" customer is used.
    /// </summary>
    Truck StartRound(int customers, string city = "Baja", params string[] names)
    {
        // The first tutorial unlocks the recipes of the owned ingredients before any round.
        RecipeManager.Instance.CheckRecipeUnlocks(out _);
        Truck truck = Truck.Build(customers, names.Length > 0 ? names : new[] { "Armadillo" });
        GameInstance.Instance.HandleNewOrder += _Orders.Add;
        GameInstance.Instance.HandleOrderReaction += (happy, money, timing) => _Reactions.Add((happy, money));
        Step(2);
        Press(truck.Cities[city].gameObject);
        Press(truck.StartButton.gameObject);
        // The city press comes before the start press; the 2 steps before them let the freshly
        // built truck's scripts wake first.
        RunUntil(() => GameInstance.Instance.GameSessionInPlay, 3);
        return truck;
    }

    /// <summary>
    /// count is the total number of orders expected so far, not an index: the second customer's
    /// plate is NextOrder(truck, 2). The Equal check fails if more orders arrived than expected,
    /// and 3 more steps pass before the plate is read from the spawner.
    /// </summary>
    Plate NextOrder(Truck truck, int count = 1)
    {
        RunUntil(() => _Orders.Count >= count, 30);
        Assert.Equal(count, _Orders.Count);
        Step(3);
        return truck.PlateSpawn.SpawnedEquipment.GetComponent<Plate>();
    }

    /// <summary>
    /// Only the first taco of the order is staged, so an order of two tacos would be served half
    /// built.
    /// </summary>
    static void Serve(Truck truck, Plate plate, Order order, bool right = true)
    {
        // A wrong order here is an empty taco.
        Taco taco = order.Tacos[0];
        if (right) Stage(plate, taco.Filling, taco.Toppings, taco.Salsa);
        Press(truck.Pulley.gameObject);
    }

    [Fact]
    public void StartButtonLoadsTheCityOpensTheShutterAndRaisesTheOwnedStation()
    {
        // Set before the round starts, so that the station spawner raises the mole station once
        // the shutter opens.
        PersistentData.Instance.SetItemAvailability("MoleStation", "MoleStation00", 3);
        Truck truck = StartRound(1, "Oaxaca");

        Assert.True(GameInstance.Instance.GameSessionInPlay);
        Assert.Equal("Oaxaca", GameInstance.Instance.CurrentEnvironment);
        Assert.Equal("Oaxaca", PersistentData.Instance.Location);
        Animation shutter = truck.Shutter.GetComponent<Animation>();
        Assert.True(shutter.isPlaying);
        Assert.Equal("Shutter_Open", shutter.clip.name);
        Assert.NotNull(Object.FindObjectOfType<CustomerNavigationData>());
        // The station spawns a second after the start; a station with no entry set here has no
        // spawner object at all.
        Seconds(1f);
        Assert.NotNull(GameObject.Find("Truck/Stations/MoleStationSpawner").GetComponent<EquipmentSpawnPoint>().SpawnedEquipment);
        Assert.Null(GameObject.Find("Truck/Stations/DeepFryerSpawner"));
    }

    /// <summary>
    /// Starts through a UIStartGameButton wired to the truck's loader instead of the map; with no
    /// city pressed, the environment loaded is "Baja_Artist".
    /// </summary>
    [Fact]
    public void TruckStartButtonLoadsItsLevelAndStartsTheRound()
    {
        RecipeManager.Instance.CheckRecipeUnlocks(out _);
        Truck truck = Truck.Build(1, "Armadillo");
        UIStartGameButton button = MakeInactive<UIStartGameButton>("TruckStart");
        TextMesh label = Make<TextMesh>("StartText");
        GameObject ui = new GameObject("StartUI");
        Set(button, "_TruckShutterObject", truck.Shutter.gameObject);
        Set(button, "_HighlightObject", new GameObject("Highlight"));
        Set(button, "_Collider", button.gameObject.AddComponent<BoxCollider>());
        Set(button, "_UIObject", ui);
        Set(button, "_StartGameText", label);
        Set(button, "_LevelLoader", truck.Loader);
        button.gameObject.SetActive(true);
        Step(2);

        Press(button.gameObject);
        RunUntil(() => GameInstance.Instance.GameSessionInPlay, 3);
        Assert.Equal("Baja_Artist", GameInstance.Instance.CurrentEnvironment);
        // Once the round is in play the button's collider is off and cannot start it again; its
        // label and UI hide about a second later.
        Assert.False(button.GetComponent<Collider>().enabled);
        Seconds(1.2f);
        Assert.False(label.gameObject.activeSelf);
        Assert.False(ui.activeSelf);
    }

    [Fact]
    public void FrontCustomerOrdersInTheBubbleWhileTheNextOneQueues()
    {
        // With two customers, only the front one orders; after 8 seconds the second stands on the
        // first queue spot and still no second order has come in.
        Truck truck = StartRound(2, "Baja", "Armadillo");
        NextOrder(truck);

        Taco taco = Assert.Single(_Orders[0].Tacos);
        Assert.Equal("Asada", taco.Filling);
        Assert.Equal(truck.OrderDisplay.CurrentOrder, _Orders[0]);
        Assert.Contains(LocalizationManager.Instance.Get(taco.TacoName), GameObject.Find("Truck/OrderBubble/Label").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("Armadillo", GameInstance.Instance.CurrentGameSession.GetCurrentCharacter());

        Seconds(8f);
        Assert.NotNull(GameObject.Find("Street/Queue1").GetComponent<CharacterWaypoint>().CharacterOnWaypoint);
        Assert.Single(_Orders);
    }

    [Fact]
    public void DroppedIngredientsAndPouredSalsaAreStagedOnTheOrderTaco()
    {
        Truck truck = StartRound(1);
        Plate plate = NextOrder(truck);
        // The plate holds one staging slot per taco in the order, before anything is staged.
        Assert.Equal(_Orders[0].Tacos.Count, plate.CurrentTacos.Count);

        Stage(plate, "Asada", new List<string> { "Onion" }, "Verde");
        Taco staged = plate.CurrentTacos[0].CurrentTaco;
        Assert.Equal("Asada", staged.Filling);
        Assert.Equal(new List<string> { "Onion" }, staged.Toppings);
        Assert.Equal("Verde", staged.Salsa);
        Assert.True(staged.IsSalsaFilled);
    }

    [Fact]
    public void PullingTheCordServesTheOrderAndTheCustomerPaysOrNot()
    {
        Truck truck = StartRound(2, "Baja", "Armadillo");
        Serve(truck, NextOrder(truck), _Orders[0]);
        // The money of a happy reaction is exactly what the session has earned, cast to int.
        RunUntil(() => _Reactions.Count == 1, 10);
        Assert.True(_Reactions[0].happy);
        Assert.True(_Reactions[0].money > 0);
        Assert.Equal(_Reactions[0].money, (int)truck.Session.MoneyEarned);
        // Another customer's reaction does not make this one let go of its tray.
        GameInstance.Instance.HandleOrderReactionAnimationEntered(new GameObject("OtherCustomer").AddComponent<Animator>());
        Seconds(0.3f);
        Assert.NotNull(Object.FindObjectOfType<ServingTray>().transform.parent);
        Seconds(2.2f);
        // The tip jar shows the money in the current culture's currency format, checked after the
        // jar has had time to update.
        Assert.Equal(_Reactions[0].money.ToString("C"), GameObject.Find("Truck/TipJar/Amount").GetComponent<UnityEngine.UI.Text>().text);

        // With right set to false nothing is staged, so the second customer gets an empty taco: it
        // is unhappy, earnings stay at the first customer's money, and the session's Unhappy stat
        // reads 1.
        Serve(truck, NextOrder(truck, 2), _Orders[1], right: false);
        RunUntil(() => _Reactions.Count == 2, 10);
        Assert.False(_Reactions[1].happy);
        Assert.Equal(_Reactions[0].money, (int)truck.Session.MoneyEarned);
        Assert.Equal(1, SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "Unhappy"));

        // A customer served in time tips 15% of its own order.
        float tips = truck.Session.TipsEarned;
        // Worked number: 15% of an order worth 20 is 3, so TipsEarned rises by exactly 3.
        GameInstance.Instance.HandleOrderReaction(true, 20, Character.OrderTimingSatisfaction.Tip);
        Assert.Equal(tips + 3, truck.Session.TipsEarned);
    }

    [Fact]
    public void TrashButtonClearsTheStagedOrderFromTheThirdRoundOn()
    {
        // With one round played the trash press leaves the staged filling in place. A second
        // increment makes two rounds played, so the round in play counts as the third.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 1);
        Truck truck = StartRound(1);
        Plate plate = NextOrder(truck);
        Stage(plate, "Asada", new List<string>(), null);
        Press(truck.Trash.gameObject);
        Seconds(1f);
        Assert.Equal("Asada", plate.CurrentTacos[0].CurrentTaco.Filling);

        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 1);
        // Raising the session start again on the same session makes the round count be read anew
        // without building a new truck.
        GameInstance.Instance.HandleGameSessionStarted(truck.Session);
        Press(truck.Trash.gameObject);
        Seconds(1f);
        Assert.Null(plate.CurrentTacos[0].CurrentTaco.Filling);
        PersistentData.Instance.TryGetAchievementValue("Special", "Trash", out int trashed);
        Assert.Equal(1, trashed);
    }

    [Fact]
    public void LastCustomerServedEndsTheRoundSavesItAndClosesTheTruck()
    {
        // Four rounds played before this one gives five in total afterwards, and one of them in
        // Baja.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 4);
        // By then the second round's verde salsa is owned, and a later order may add it.
        PersistentData.Instance.SetItemAvailability("Verde", "Verde00", 3);
        Truck truck = StartRound(1);
        Serve(truck, NextOrder(truck), _Orders[0]);
        RunUntil(() => !GameInstance.Instance.GameSessionInPlay, 40);

        Assert.False(GameInstance.Instance.GameSessionInPlay);
        PersistentData saved = PersistentData.Instance;
        saved.TryGetAchievementValue("Stats", "RoundsPlayed", out int rounds);
        saved.TryGetAchievementValue("Baja", "RoundsPlayed", out int bajaRounds);
        Assert.Equal((5, 1), (rounds, bajaRounds));
        // The saved cash is earnings plus tips, truncated to int.
        Assert.Equal((int)(truck.Session.MoneyEarned + truck.Session.TipsEarned), saved.Cash);
        Assert.InRange(saved.Rank, 250, 499);
        Assert.Equal((int)ItemIndicator.NEW, saved.ReturnItemAvailability("Plate", "Plate01"));
        Assert.Contains("RankAchievement002", AchievementManager.Instance.ReturnNewAchievements());
        Assert.Equal("Shutter_Close", truck.Shutter.GetComponent<Animation>().clip.name);

        // About 7 seconds after the round ends, the tablet shows the wrap-up page, and the city,
        // its navigation data and every customer are gone.
        Seconds(7f);
        Assert.Equal(UITabletManager.State.Wrapup, truck.Tablet.Manager.CurrentState);
        Assert.Equal(saved.Cash.ToString("C"), Get<UnityEngine.UI.Text>(truck.Tablet.Wrapup, "_TotalEarnings").text);
        Assert.Equal("1", Get<UnityEngine.UI.Text>(truck.Tablet.Wrapup, "_CustomersServed").text);
        Assert.Equal("", GameInstance.Instance.CurrentEnvironment);
        Assert.Null(Object.FindObjectOfType<CustomerNavigationData>());
        Assert.Null(Object.FindObjectOfType<Character>());
        // The map is back, so a second round can be started.
        Assert.True(truck.StartButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ImpatientCustomerBehindTheFrontLeavesTheLine()
    {
        // Seven rounds in, with the salsa the third round's tutorial gives.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 7);
        PersistentData.Instance.SetItemAvailability("Verde", "Verde00", 3);
        StartRound(4, "Baja", "Armadillo");
        Character left = null;
        GameInstance.Instance.HandleCharacterLeftLine += c => left = c;
        // Waits up to 300 for any customer to leave the line; with four customers the impatient
        // one is behind the front.
        RunUntil(() => left != null, 300);

        Assert.NotNull(left);
        Assert.Equal(Character.State.LeavingPlay, left.CurrentState);
        Assert.Equal(1, SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "CustomersLeftLine"));
        // The Unity equality operator reports a destroyed object as null, so this waits until the
        // customer that left has been destroyed.
        RunUntil(() => left == null, 10);
        Assert.True(left == null);
    }

    /// <summary>
    /// Matching runs from the ordered order to the served one: extra toppings are allowed, but a
    /// missing topping, another filling or another salsa is not. An ordered empty drink still
    /// rejects a served "Cola", and an empty salsa or drink matches a null one.
    /// </summary>
    [Fact]
    public void OrdersMatchOnFillingSalsaRequiredToppingsAndDrink()
    {
        Order ordered = new Order { Tacos = { new Taco { Filling = "Asada", Salsa = "Verde", Toppings = { "Onion" } } } };
        Order Served(string filling, string salsa, string drink, params string[] toppings) =>
            new Order { Drink = drink, Tacos = { new Taco { Filling = filling, Salsa = salsa, Toppings = new List<string>(toppings) } } };

        Assert.True(ordered.IsEqual(Served("Asada", "Verde", "", "Onion", "Cilantro")));
        Assert.False(ordered.IsEqual(Served("Pollo", "Verde", "", "Onion")));
        Assert.False(ordered.IsEqual(Served("Asada", "Verde", "")));
        Assert.False(ordered.IsEqual(Served("Asada", "Mixed", "", "Onion")));
        Assert.False(ordered.IsEqual(Served("Asada", "Verde", "Cola", "Onion")));
        ordered.Drink = "Cola";
        Assert.True(ordered.IsEqual(Served("Asada", "Verde", "Cola", "Onion")));
        Assert.False(ordered.IsEqual(Served("Asada", "Verde", "Orange", "Onion")));
        Assert.True(new Order { Tacos = { new Taco { Filling = "Asada", Salsa = "" } } }.IsEqual(Served("Asada", null, null)));

        // A taco more or less than ordered is a wrong order.
        Order two = Served("Asada", "Verde", "Cola", "Onion");
        // The same taco object is added twice, making a served order of two tacos against an order
        // of one.
        two.Tacos.Add(two.Tacos[0]);
        Assert.False(ordered.IsEqual(two));
        Assert.False(two.IsEqual(Served("Asada", "Verde", "Cola", "Onion")));
    }

    [Fact]
    public void SixRoundsPlayedSetFourToEightCustomersAndAnOwnedPlateUpgradeMoreTacos()
    {
        // One frame lets the session wake. Each HandleGameSessionStarted on it computes the limits
        // anew, first (2, 1) from the field set here, then from the round count and the plate
        // upgrade.
        GameSession session = Make<GameSession>("GameSession");
        Set(session, "_MaxCustomersServed", 2);
        Frames(1);
        GameInstance.Instance.HandleGameSessionStarted(session);
        Assert.Equal((2, 1), (session.MaxCustomersInSession, session.MaxTacosPerOrder));

        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 6);
        PersistentData.Instance.SetItemAvailability("Plate", "Plate01", 3);
        GameInstance.Instance.HandleGameSessionStarted(session);
        Assert.InRange(session.MaxCustomersInSession, 4, 8);
        Assert.Equal(2, session.MaxTacosPerOrder);
    }

    [Fact]
    public void RankTiersFollowTheCityUnlockedAndAPerfectBajaRankUnlocksOaxaca()
    {
        PersistentData data = PersistentData.Instance;
        // A fresh save ranks 500.
        data.UpdateRank();
        Assert.Equal(500, data.Rank);

        Make<TutorialScriptLoader>("TutorialScriptLoader");
        // Registers a prefab under that asset path; the check below finds its clone by name once
        // Oaxaca unlocks.
        EngineHost.AddAsset("Tutorial/UnlockOaxacaTutorial", EngineHost.NewPrefab("UnlockOaxacaTutorial"));
        data.SetItemAvailability("TruckEngine", "TruckEngine", 3);
        data.UpdateAchievementValue("Baja", "Happy", 100);
        data.UpdateAchievementValue("Baja", "RoundsPlayed", 50);
        data.UpdateAchievementValue("Snapper", "Served", 35);
        data.UpdateRank();
        Assert.Equal(100, data.Rank);
        data.TryGetAchievementValue("Special", "UnlockOaxaca", out int unlocked);
        Assert.Equal(1, unlocked);
        Assert.NotNull(GameObject.Find("UnlockOaxacaTutorial(Clone)"));

        // Nothing changes between the two calls, yet the rank moves from 100 to 120, so state left
        // by the previous call feeds the next one.
        data.UpdateRank();
        Assert.Equal(120, data.Rank);
    }

    [Fact]
    public void WaypointKeepsTheCharacterStillOnItWhenAnotherLeaves()
    {
        // The session and the spawner listen to the waypoints.
        GameInstance.Instance.HandleCharacterEnteredWaypoint += (c, w) => { };
        GameInstance.Instance.HandleCharacterExitWaypoint += (c, w) => { };
        CharacterWaypoint waypoint = Make<CharacterWaypoint>("Waypoint");
        Collider first = Make<BoxCollider>("First"), second = Make<BoxCollider>("Second");
        // The Character components are disabled so that only the trigger messages below act on the
        // waypoint.
        first.gameObject.AddComponent<Character>().enabled = false;
        second.gameObject.AddComponent<Character>().enabled = false;
        // SendMessage calls the trigger handlers directly with the colliders, with no physics
        // step. The waypoint keeps the character that is still inside after the first one exits.
        waypoint.SendMessage("OnTriggerEnter", first);
        waypoint.SendMessage("OnTriggerEnter", second);
        waypoint.SendMessage("OnTriggerExit", first);
        Assert.Equal(second.GetComponent<Character>(), waypoint.CharacterOnWaypoint);
        waypoint.SendMessage("OnTriggerExit", second);
        Assert.Null(waypoint.CharacterOnWaypoint);
    }

    [Fact]
    public void HeldSalsaHintsTheTacosThatHaveNoSalsaYet()
    {
        Truck truck = StartRound(1);
        Plate plate = NextOrder(truck);
        Stage(plate, "Asada", new List<string>(), null);
        // The salsa is selected after 2 steps have let it wake; the plate's first hint particle
        // system then shows, because the staged taco has no salsa.
        DaydreamElements.ObjectManipulation.ISelectable salsa = Truck.Ingredient(ItemType.Salsa, "Verde", Vector3.zero);
        Step(2);
        salsa.OnSelected();
        Assert.True(Get<List<GameObject>>(plate, "_ParticleSystems")[0].activeSelf);
    }
}
