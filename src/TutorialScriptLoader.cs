/*
 * Decides which tutorial prefab to spawn from Resources/Tutorial, and spawns one-off tutorials the
 * first time certain game events happen. Start runs CheckForTutorialToLoad and re-runs it at each
 * session end while the tablet is hidden. It subscribes to the left-line, burnt-food, sin-order
 * and tips events only while the matching saved stat is missing or below 1. Each of those handlers
 * spawns its prefab only when the session's counter equals exactly 1, then unsubscribes, so it
 * acts at most once per loader. The achievements and rankings page methods spawn their prefab and
 * record a saved Tutorial value.
 */
using System;
using UnityEngine;

public class TutorialScriptLoader : MonoBehaviour
{ 
    /// <summary>
    /// Set only by CheckForTutorialToLoad to the prefab it spawned, or to null when it spawned
    /// none. One-off tutorials leave it unchanged.
    /// </summary>
    private string _CurrentTutorialName;

    public GameObject _ToolTipNoTablet;

    public GameObject _ToolTipFull;

    [Header("One off tutorials")]

    public string TutorialForCharacterLeavingLine = string.Empty;

    public string TutorialForBurningFood = string.Empty;

    public string TutorialForSinOrder = string.Empty;

    public string TutorialForTips = string.Empty;

    public string AchievementsPage = string.Empty;

    public string RankingsPage = string.Empty;

    [Header("vvv FOR TESTING ONLY vvv")]
    public string TutorialToLoadOverride = string.Empty;
    
    private void Start()
    {
        CheckForTutorialToLoad();
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        int achieveProgress;
        if (!PersistentData.Instance.TryGetAchievementValue("Stats", "CustomersLeftLine", out achieveProgress)
            || achieveProgress < 1)
        {
            // Subscribed only until the saved stat reaches 1, so a player who has already seen
            // this case never gets the tutorial again.
            GameInstance.Instance.HandleCharacterLeftLine += HandleCharacterLeftLine;
        }

        if (!PersistentData.Instance.TryGetAchievementValue("Filling", "Burned", out achieveProgress)
            || achieveProgress < 1)
        {
            GameInstance.Instance.HandleObjectBurnt += HandleObjectBurnt;
        }

        if(!PersistentData.Instance.TryGetAchievementValue("Stats", "SinOrder", out achieveProgress) || achieveProgress < 1)
        {
            GameInstance.Instance.HandleSinOrder += HandleSinOrder;
        }
        if (!PersistentData.Instance.TryGetAchievementValue("Stats", "TippingCustomers", out achieveProgress)
            || achieveProgress < 1)
        {
            GameInstance.Instance.HandleTipsTutorial += HandleTipsTutorial;
        }
    }

    public string CurrentTutorial()
    {
        return _CurrentTutorialName;
    }

    public void CheckForTutorialToLoad()
    {
        ProgressionInfo lastProgressionItem;
        int runNum = -1;
        BaseItem sodaMachine;

        // The result of this lookup is not checked, so the soda branch below reads
        // sodaMachine.Upgrades[0] and needs a SodaMachine item with at least one upgrade.
        ItemData.Instance.TryGetItem("SodaMachine", out sodaMachine);
        // Compared against ItemIndicator.OWNED below to tell whether the soda machine is owned.
        int sodaMachineLevel = PersistentData.Instance.ReturnItemAvailability("SodaMachine", "SodaMachine00");

        // Cleared first so that a check which spawns nothing reports no current tutorial.
        _CurrentTutorialName = null;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out runNum);

        // The tablet's parent stays hidden for the first three rounds: RoundsPlayed 2 hides it and
        // 3 shows it. HandleGameSessionEnded relies on this to re-check only during those rounds.
        if (runNum < 3)
        {
            GameInstance.Instance.CurrentUITabletManager.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            GameInstance.Instance.CurrentUITabletManager.transform.parent.gameObject.SetActive(true);
        }

        // Priority goes to the testing override, then the current progression step, then the soda
        // machine prompt, then the FourthRun tutorial. At most one prefab spawns per call.
        if (!string.IsNullOrEmpty(TutorialToLoadOverride))
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + TutorialToLoadOverride);
            _CurrentTutorialName = TutorialToLoadOverride;
            Instantiate(prefabToLoad);
        }
        else if (TutorialProgression.Instance.TryGetCurrentProgressionInfo(out lastProgressionItem))
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + lastProgressionItem.PrefabToActivate);
            _CurrentTutorialName = lastProgressionItem.PrefabToActivate;
            Instantiate(prefabToLoad);
        }
        else if (sodaMachineLevel != (int)ItemIndicator.OWNED && PersistentData.Instance.Cash >= sodaMachine.Upgrades[0].Price)
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/GoBuySodaMachine");
            _CurrentTutorialName = "GoBuySodaMachine";
            Instantiate(prefabToLoad);
        }
        else if (sodaMachineLevel == (int)ItemIndicator.OWNED)
        {
            // runNum is reused to read the saved FourthRun value. The prefab spawns on every check
            // until that value is at least 1.
            if (!PersistentData.Instance.TryGetAchievementValue("Tutorial", "FourthRun", out runNum) || runNum < 1)
            {
                UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/FourthRun");
                _CurrentTutorialName = "FourthRun";
                Instantiate(prefabToLoad);
            }
        }
    }

    private void HandleGameSessionEnded(GameSession inSession)
    {
        // A finished session triggers a new check only while the tablet is still hidden.
        if (!GameInstance.Instance.CurrentUITabletManager.transform.parent.gameObject.activeSelf)
        {
            CheckForTutorialToLoad();
        }
    }

    private void HandleCharacterLeftLine(Character inCharacter)
    {
        // The session counter must equal exactly 1. A first occurrence spawns the tutorial, and a
        // higher value only unsubscribes.
        if(SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "CustomersLeftLine") == 1)
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + TutorialForCharacterLeavingLine);
            Instantiate(prefabToLoad);
        }
        // Unsubscribed after one call whether or not it spawned, so later occurrences are ignored
        // for the rest of this loader's life.
        GameInstance.Instance.HandleCharacterLeftLine -= HandleCharacterLeftLine;
    }

    private void HandleObjectBurnt()
    {
        if(SessionAchievementManager.Instance.TryGetAchievementValue("Filling", "Burned") == 1)
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + TutorialForBurningFood);
            Instantiate(prefabToLoad);
        }
        GameInstance.Instance.HandleObjectBurnt -= HandleObjectBurnt;
    }

    private void HandleSinOrder()
    {
        if (SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "SinOrder") == 1)
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + TutorialForSinOrder);
            Instantiate(prefabToLoad);
        }
        GameInstance.Instance.HandleSinOrder -= HandleSinOrder;
    }

    private void HandleTipsTutorial()
    {
        if (SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "TippingCustomers") == 1)
        {
            UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + TutorialForTips);
            Instantiate(prefabToLoad);
        }
        GameInstance.Instance.HandleTipsTutorial -= HandleTipsTutorial;
    }

    public void HandleAchievementsPageTutorial()
    {
        UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + AchievementsPage);
        Instantiate(prefabToLoad);
        // Records that the page tutorial was shown. The rankings page method does the same under
        // its own key.
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "AchievementsPage", 1, true);
    }

    public void HandleRankingsPageTutorial()
    {
        UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + RankingsPage);
        Instantiate(prefabToLoad);
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "RankingsPage", 1, true);
    }

    //used for tutorials that only need to fire once anywhere in the game
    public void LoadOneOffTutorial(string tutorialName)
    {
        // Writes no saved record, so each call spawns another copy.
        UnityEngine.Object prefabToLoad = Resources.Load("Tutorial/" + tutorialName);
        Instantiate(prefabToLoad);
    }
}
