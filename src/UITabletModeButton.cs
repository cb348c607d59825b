/*
 * Tablet button that switches the tablet manager to a fixed page when triggered, and may open a
 * first-visit tutorial for the blog and achievements pages. It starts inactive until enough rounds
 * have been played, and listens for session ends to unlock itself. As a store tab it also waits
 * for the GoBuySodaMachine tutorial value. A product ID set in the inspector hides the button once
 * that item is owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabletModeButton : UITabletButton
{
	[SerializeField]
	private UITabletManager.State _ButtonFunction;

    public bool IsShopListingButton = false;

    [Header("VVVVVV FOR UNLOCK FULL GAME ONLY VVVVVVV")]
    [SerializeField]
    private string _IAPProductIDToCheck;
    [SerializeField]
    private bool _StoreTab;

    /// <summary>
    /// A value of zero or less turns the round lock off.
    /// </summary>
    [SerializeField]
    private int _NumberOfRoundsForActivation = 5;

    void Start()
    {
        int roundsPlayed = 0;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);

        // When locked by rounds, the button stays inactive and rechecks after each session.
        // Otherwise a store tab stays locked until the GoBuySodaMachine value is above 0.
        if (_NumberOfRoundsForActivation > 0 && roundsPlayed < _NumberOfRoundsForActivation)
        {
            ButtonInactive();
            GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        }
        else
            if (_StoreTab)
            {
                int hasBought;
                if (!PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out hasBought) || hasBought <= 0)
                {
                    ButtonInactive();
                }
            }
    }

    public void HandleGameSessionEnded(GameSession inSession)
    {
        int roundsPlayed = 0;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);

        // Unsubscribes after unlocking, so the reset happens only once.
        if (roundsPlayed >= _NumberOfRoundsForActivation)
        {
            ButtonReset();
            GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
        }
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_IAPProductIDToCheck))
        {
            BaseItem current;
            if (!ItemData.Instance.TryGetItemFromIAPProductID(_IAPProductIDToCheck, out current))
            {
                Debug.LogError("Could not find item in item data for IAPProductID: " + _IAPProductIDToCheck);
            }
            else
            {

                // Stays active only while the item's stored availability is below OWNED, which
                // hides it once bought.
                gameObject.SetActive((PersistentData.Instance.ReturnItemAvailability(current.ItemID, current.ItemID) < (int)ItemIndicator.OWNED));
            }
        }

        if (_StoreTab)
        {
            int hasBought;
            int roundsPlayed = 0;
            PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
            // The round lock from Start still holds until enough rounds are played.
            if (PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out hasBought) && hasBought > 0
                && (_NumberOfRoundsForActivation <= 0 || roundsPlayed >= _NumberOfRoundsForActivation))
            {
                ButtonReset();
            }
        }
    }

    /// <summary>
    /// Passes itself so the manager can reset it on the next switch. A tutorial opens only when its
    /// Tutorial value has never been stored, whatever that value would be.
    /// </summary>
    public override void TriggerButton()
    {
        StartCoroutine(GameInstance.Instance.CurrentUITabletManager.SwitchPage(_ButtonFunction, this));
        int number;
        if (_ButtonFunction == UITabletManager.State.Blog 
            && !PersistentData.Instance.TryGetAchievementValue("Tutorial", "RankingsPage", out number))
        {
            GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>().HandleRankingsPageTutorial();
        }
        else if (_ButtonFunction == UITabletManager.State.Achievements 
            && !PersistentData.Instance.TryGetAchievementValue("Tutorial", "AchievementsPage", out number))
        {
            GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>().HandleAchievementsPageTutorial();
        }
    }

    /// <summary>
    /// Retargets the page this button opens.
    /// </summary>
    public void SetBackButtonDest(UITabletManager.State newState)
    {
        _ButtonFunction = newState;
    }
}
