/*
 * Tracks one serving round. Start subscribes to the global game events. A session start resets the
 * totals and sizes the round. Customers are then followed through the queue and vanish waypoints,
 * and order reactions add up money and tips. The customer entering the first queue point becomes
 * the ordering character; reaching its order spot generates an order on the display, and
 * completing the order records whether it matched. Each customer reaching the vanish point counts
 * as served, and at the round's limit EndSession writes stats, achievements and cash to persistent
 * data and raises the session-ended event.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameSession : MonoBehaviour
{
    [SerializeField]
    TipJar _TipJar;

    [SerializeField]
    OrderDisplay _OrderDisplay;

    public int _MaxCustomersServed = 1;

    /// <summary>
    /// Starts at one taco; a session start raises it from the plate upgrades the player owns, and
    /// with no owned upgrade the previous value stays.
    /// </summary>
    int _MaxTacosPerOrder = 1;

    [SerializeField]
    UIWrapupScreen _WrapupScreenScript;

    /// <summary>
    /// Order money, tips and the achievement bonus are kept in separate totals, exposed as floats
    /// by the properties below; EndSession sums all three into the player's cash.
    /// </summary>
    int _MoneyEarned;
    int _TipsEarned;
    int _AchievementBonusEarned;

    /// <summary>
    /// Set when a customer enters the first queue point and cleared when its order completes, so it
    /// is null between orders.
    /// </summary>
    Character _CurrentlyOrderingCharacter;

    CustomerNavigationData _CustomerNavigationData;
    
    bool _LastOrderSuccessful;
    Order _LastOrder;

    int _CustomerServed;

    float _TimeOfLastOrderStarted;

    public float TimeOfLastOrderStarted
    {
        get { return _TimeOfLastOrderStarted; }
    }

    public float MoneyEarned
    {
        get
        {
            return _MoneyEarned;
        }
    }

    public float TipsEarned
    {
        get
        {
            return _TipsEarned;
        }
    }

    public float AchievementBonusEarned
    {
        get
        {
            return _AchievementBonusEarned;
        }
    }

    public int MaxCustomersInSession
    {
        get
        {
            return _MaxCustomersServed;
        }
    }

    public int MaxTacosPerOrder
    {
        get
        {
            return _MaxTacosPerOrder;
        }
    }

    public OrderDisplay CurrentOrderDisplay
    {
        get
        {
            return _OrderDisplay;
        }
    }

    void Start()
    {
        GameInstance.Instance.HandleCharacterEnteredWaypoint += HandleCharacterEnteredWaypoint;
        GameInstance.Instance.HandleOrderReaction += HandleOrderReaction;
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
        GameInstance.Instance.HandleCustomerNavigationData += HandleCustomerNavigationData;
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
    }

    /// <summary>
    /// Zeroes the per-session counters only; the ordering character, last order, taco limit and
    /// round limit keep their values.
    /// </summary>
    void Reset()
    {
        _MoneyEarned = 0;
        _TipsEarned = 0;
        _AchievementBonusEarned = 0;
        _CustomerServed = 0;
    }

    void HandleGameSessionStarted(GameSession inSession)
    {
        Reset();

        BaseItem plate;

        ItemData.Instance.TryGetItem("Plate", out plate);

        // Each owned upgrade overwrites the limit with its index plus one, so the highest owned
        // index wins: owning upgrades 0 and 2 gives 3 tacos per order.
        for(int i = 0; i < plate.Upgrades.Length; i++)
        {
            if(PersistentData.Instance.ReturnItemAvailability(plate.ItemID, plate.Upgrades[i].ItemID) == (int)ItemIndicator.OWNED)
            {
                _MaxTacosPerOrder = i + 1;
            }
        }

        int roundsPlayed = 0;
        // After at least six recorded rounds the round size is random; Unity's integer
        // Random.Range excludes its upper bound, giving 4 to 8 customers. Otherwise the serialized
        // limit is kept.
        if(PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed) && roundsPlayed >= 6)
        {
            _MaxCustomersServed = UnityEngine.Random.Range(4, 9);
        }
        else
        {
            Debug.Log("Rounds Played = " + roundsPlayed);
        }    
    }

    void HandleOrderComplete(Order inOrder)
    {
        // The finished customer is handed to the reaction-spot handler, and the reference is
        // cleared so the next customer entering the first queue point can take the role.
        _CurrentlyOrderingCharacter.HandleReachedLocation += HandleCharacterReachedReactionLocation;
        _CurrentlyOrderingCharacter = null;

        _LastOrder = inOrder;
        // The match result and the submitted order are both kept in fields.
        _LastOrderSuccessful = _OrderDisplay.CurrentOrder.IsEqual(inOrder);
    }

    void HandleCharacterReachedReactionLocation(Character inCharacter, CharacterWaypoint inWaypoint)
    {
        inCharacter.HandleReachedReactionLocation();
    }

    void HandleCustomerNavigationData(CustomerNavigationData inNavigationData)
    {
        _CustomerNavigationData = inNavigationData;
    }

    /// <summary>
    /// Runs when the queued customer arrives at the counter: an order is generated for it, it
    /// starts ordering, and the handler removes itself so a later arrival of the same character
    /// does not generate another order.
    /// </summary>
    void HandleCharacterReachedOrderLocation(Character inCharacter, CharacterWaypoint inWaypoint)
    {
        _OrderDisplay.GenerateNewOrder(inCharacter);
        _CurrentlyOrderingCharacter.StartOrdering();

        _CurrentlyOrderingCharacter.HandleReachedLocation -= HandleCharacterReachedOrderLocation;
    }

    void HandleCharacterEnteredWaypoint(Character inCharacter, CharacterWaypoint inWaypoint)
    {
        // Only the first queue point makes a customer the one ordering; the navigation data must
        // already have arrived through HandleCustomerNavigationData before any waypoint event.
        if(inWaypoint == _CustomerNavigationData.QueuePoints[0].GetComponent<CharacterWaypoint>())
        {
            _CurrentlyOrderingCharacter = inCharacter;
            _CurrentlyOrderingCharacter.HandleReachedLocation += HandleCharacterReachedOrderLocation;
        }

        if(inWaypoint == _CustomerNavigationData.VanishPoint)
        {
            // The served count is checked with >=, so with a limit of 5 the fifth customer to
            // vanish ends the session.
            _CustomerServed++;

            if(_CustomerServed >= _MaxCustomersServed)
            {
                EndSession();
            }
        }
    }

    void HandleOrderReaction(bool isPositive, int inMoneyEarned, Character.OrderTimingSatisfaction inTimingSatisfaction)
    {
        int tipAmount = 0;

        // Negative reactions add nothing; positive ones add the order's money, plus a tip when the
        // customer's timing earned one.
        if (isPositive)
        {
            if(inTimingSatisfaction == Character.OrderTimingSatisfaction.Tip)
            {
                SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "TippingCustomers", 1);

                if (GameInstance.Instance.HandleTipsTutorial != null)
                {
                    GameInstance.Instance.HandleTipsTutorial();
                }

                // The tip is 15% of this order's money: an order worth 40 tips 6.
                _TipsEarned += (int)(inMoneyEarned * 0.15f);
                tipAmount += (int)(inMoneyEarned * 0.15f);
            }

            // The tip jar gets the old total, the new total and this tip, and the first argument
            // is read before the total is raised: with 20 earned so far and a tipped order worth
            // 40, it receives 20, 60 and 6. Tips stay out of _MoneyEarned.
            _TipJar.UpdateMoneyEarned(_MoneyEarned, _MoneyEarned + inMoneyEarned, tipAmount);
            _MoneyEarned += inMoneyEarned;
        }
    }

    /// <summary>
    /// Needs a customer to be ordering; between orders the reference is null.
    /// </summary>
    public string GetCurrentCharacter()
    {
        return _CurrentlyOrderingCharacter.UniqueName;
    }

    public void EndSession()
    {
        PersistentData.Instance.EndSessionUpdateAchievements();
        // Rounds played is incremented globally and for the current location before being read
        // back, so the check below counts this round and popups switch off from the sixth finished
        // round.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 1, true);
        PersistentData.Instance.UpdateAchievementValue(PersistentData.Instance.Location, "RoundsPlayed", 1, true);

        int roundsPlayed;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
        if (roundsPlayed > 5)
        {
            PersistentData.Instance.TutorialPopupsOn = false;
        }

        // Special achievements keyed to the current day of the week and the current day of the
        // year are bumped here.
        if(DateTime.Now.DayOfWeek == DayOfWeek.Tuesday)
        {
            PersistentData.Instance.UpdateAchievementValue("Special", "Tuesday", 1, true);
        }

        DateTime cincoMayo = new DateTime(DateTime.Now.Year, 5, 5);
        if (DateTime.Today == cincoMayo)
        {
            PersistentData.Instance.UpdateAchievementValue("Special", "CincoMayo", 1, true);
        }

        List<string> newAchievements = new List<string>();
        List<string> newRecipes = new List<string>();

        // Rank is updated before new achievements are collected; that achievement list then
        // decides which recipes and shop items are newly unlocked.
        PersistentData.Instance.UpdateRank();

        newAchievements = AchievementManager.Instance.ReturnNewAchievements();
        newRecipes = RecipeManager.Instance.ReturnNewRecipesAchievements(newAchievements);
        ItemData.Instance.UpdateNewShopItems(newAchievements);

        _AchievementBonusEarned = 0;

        // The bonus is zeroed just above, so the cash and the TotalEarned stat both receive order
        // money plus tips: 120 money and 18 tips add 138.
        PersistentData.Instance.Cash = PersistentData.Instance.Cash + _MoneyEarned + _TipsEarned + _AchievementBonusEarned;

        int totalMoneyEarned = _MoneyEarned + _TipsEarned + _AchievementBonusEarned;

        PersistentData.Instance.UpdateAchievementValue("Stats", "TotalEarned", totalMoneyEarned, true);

        // Raised last, after cash and stats are written, so listeners read this session's final
        // totals.
        GameInstance.Instance.HandleGameSessionEnded(this);
    }
}
