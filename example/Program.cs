/*
 * Runs one scripted round from start to finish. Main builds the truck, registers event handlers,
 * then clicks a city and the start button. It steps frames while orders arrive. The HandleNewOrder
 * handler only prints and queues each order. The main loop dequeues it, builds the tacos on the
 * spawned plate with Hand, and pulls the order-up cord. The loop stops on the session-ended event,
 * on a quit request, or at 900 seconds of game time. After that it prints the wrap-up text, the
 * session figures and the saved stats, and the exit code reports whether the round ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using DaydreamElements.ObjectManipulation;
using static Scene;
using static Hand;

/// <summary>
/// The host example: plays the engine's part for one round. It builds the truck, points and clicks
/// as a player would, drops the ordered ingredients on the taco, pulls the order-up cord, and
/// prints what the game produced.
/// </summary>
public static class Program
{
    /// <summary>
    /// Filled by the new-order handler and drained here one order per pass, so staging, which steps
    /// frames itself, never runs inside the event callback.
    /// </summary>
    static readonly Queue<Order> _NewOrders = new Queue<Order>();
    /// <summary>
    /// Set by the session-ended handler. It stops the loop and makes Main return 0, while a timeout
    /// or a quit request returns 1.
    /// </summary>
    static bool _Ended;
    static UnityEngine.UI.Text _Bubble;

    public static int Main()
    {
        Say("Save folder: " + Application.persistentDataPath);
        Say("Cash " + PersistentData.Instance.Cash + ", rounds played " + Rounds() + ", rank " + PersistentData.Instance.Rank);

        Truck truck = Truck.Build(3, "Armadillo", "Rabbit", "Fox");
        // The demo scene's settings: rounds, first ingredients and recipes, no tutorials.
        Add<DemoMode>(Obj("DemoMode"));
        // Read before Listen runs, because the order handler quotes this label's text.
        _Bubble = EngineHost.GetField<UnityEngine.UI.Text>(truck.OrderDisplay, "_OrderLabel");
        Listen();
        Step(5);

        // The map: pick the city, then the start button.
        Press(truck.Cities["Baja"].gameObject);
        Press(truck.StartButton.gameObject);
        // Steps frames of 1/30 s until the session reports play, and gives up after 5 seconds of
        // game time.
        RunUntil(() => GameInstance.Instance.GameSessionInPlay, 5);
        Say("Round started in " + GameInstance.Instance.CurrentEnvironment + "; customers this round: " + truck.Session.MaxCustomersInSession);

        int served = 0;
        while (!_Ended && !EngineHost.QuitRequested && Time.time < 900)
        {
            Step(1);
            if (_NewOrders.Count == 0) continue;
            Order order = _NewOrders.Dequeue();
            Step(3);
            Plate plate = truck.PlateSpawn.SpawnedEquipment.GetComponent<Plate>();
            // served counts the orders already handled. Order 0 goes out as ordered. Order 1 first
            // gets a filling with the wrong salsa, which is trashed. Order 2 goes out with each
            // taco's salsa swapped.
            if (served == 1)
            {
                // A wrong filling, thrown away with the trash button, then the right order.
                Stage(plate, order.Tacos[0].Filling, new List<string>(), WrongSalsa(order.Tacos[0].Salsa));
                Say("Staged a wrong taco, trashing the order: taco now " + Describe(plate.CurrentTacos[0].CurrentTaco));
                Press(truck.Trash.gameObject);
                Step(30);
                Say("After the trash button: taco " + Describe(plate.CurrentTacos[0].CurrentTaco));
            }
            bool wrong = served == 2;
            foreach (Taco taco in order.Tacos)
            {
                // The taco's position in the order is the plate slot that Stage works on.
                int index = order.Tacos.IndexOf(taco);
                Stage(plate, taco.Filling, taco.Toppings, wrong ? WrongSalsa(taco.Salsa) : taco.Salsa, index);
            }
            Say("Served: " + string.Join(" + ", plate.CurrentTacos.Select(t => Describe(t.CurrentTaco))) + (wrong ? "  (wrong on purpose)" : ""));
            Press(truck.Pulley.gameObject);
            served++;
        }

        // No condition ends this early, so it steps 12 seconds of frames, 360 at 1/30 s, while the
        // end of the round plays out.
        RunUntil(() => false, 12);
        Say("");
        UIWrapupScreen wrapup = truck.Tablet.Wrapup;
        Say("Wrap-up on the tablet: pesos " + Line(wrapup, "_PesosEarned") + ", tips " + Line(wrapup, "_Tips") + ", total " + Line(wrapup, "_TotalEarnings")
            + "; customers " + Line(wrapup, "_CustomersServed") + " (happy " + Line(wrapup, "_HappyCustomersServed") + ", unhappy "
            + Line(wrapup, "_UnhappyCustomersServed") + ", neither " + Line(wrapup, "_NormalCustomersServed") + ")");
        Say("Round over. Money " + truck.Session.MoneyEarned + ", tips " + truck.Session.TipsEarned
            + ", customers " + SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "NumCustomers")
            + " (happy " + SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "Happy")
            + ", unhappy " + SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "Unhappy") + ")");
        Say("Cash " + PersistentData.Instance.Cash + ", rounds played " + Rounds() + ", rank " + PersistentData.Instance.Rank);
        Say("Environment after the shutter closed: " + (GameInstance.Instance.CurrentEnvironment == "" ? "unloaded" : GameInstance.Instance.CurrentEnvironment));
        Say("Save file: " + Path.Combine(Application.persistentDataPath, "User0.ow"));
        return _Ended ? 0 : 1;
    }

    /// <summary>
    /// Reads a private Text field of the wrap-up screen by name and returns what it shows.
    /// </summary>
    static string Line(UIWrapupScreen wrapup, string field) => EngineHost.GetField<UnityEngine.UI.Text>(wrapup, field).text;

    static int Rounds()
    {
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out int rounds);
        return rounds;
    }

    static void Listen()
    {
        GameInstance.Instance.HandleNewOrder += order =>
        {
            Say("");
            // The regex removes every angle-bracket tag, so a label such as "<b>Two</b> tacos"
            // prints as "Two tacos".
            Say(GameInstance.Instance.CurrentGameSession.GetCurrentCharacter() + " says: " + Regex.Replace(_Bubble.text, "<[^>]*>", ""));
            Say("Order: " + string.Join(" + ", order.Tacos.Select(Describe)) + (order.Drink != null ? " and a " + order.Drink : ""));
            _NewOrders.Enqueue(order);
        };
        GameInstance.Instance.HandleOrderReaction += (happy, money, timing) =>
            Say("Customer reacts " + (happy ? "happy" : "unhappy") + ", order worth " + money + ", timing " + timing);
        GameInstance.Instance.HandleGameSessionEnded += session => _Ended = true;
    }

    /// <summary>
    /// Example: filling Asada, toppings Onion and Cilantro, salsa Verde gives "Asada with Onion,
    /// Cilantro, salsa Verde". A null filling prints as nothing, and an empty salsa adds nothing.
    /// </summary>
    static string Describe(Taco taco) =>
        (taco.Filling ?? "nothing") + (taco.Toppings.Count > 0 ? " with " + string.Join(", ", taco.Toppings) : "")
        + (string.IsNullOrEmpty(taco.Salsa) ? "" : ", salsa " + taco.Salsa);

    // The salsa left off when one was ordered, else one that was not ordered.
    static string WrongSalsa(string salsa) => string.IsNullOrEmpty(salsa) ? "Verde" : null;
}
