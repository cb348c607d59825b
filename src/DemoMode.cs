/*
 * Seeds saved progress for a demo build: adjusts the rounds-played stat, marks the soda machine
 * step as done, grants three items, rechecks recipe unlocks and turns tutorial popups off.
 */
using System.Collections.Generic;
using UnityEngine;


public class DemoMode : MonoBehaviour
{

    void Awake()
    {
        int roundsPlayed;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
        print("PLAYED THIS MANY ROUNDS: " + roundsPlayed);
        // Passes 10 minus the stored count; with 3 rounds played, 7 is passed.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 10 - roundsPlayed);

    }

    void Start()
    {   
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "GoBuySodaMachine", 1);

        PersistentData.Instance.SetItemAvailability("Asada", "Asada00", (int)ItemIndicator.OWNED);

        PersistentData.Instance.SetItemAvailability("Onion", "Onion00", (int)ItemIndicator.OWNED);

        PersistentData.Instance.SetItemAvailability("Verde", "Verde00", (int)ItemIndicator.OWNED);

        List<string> unlockedRecipes;
        RecipeManager.Instance.CheckRecipeUnlocks(out unlockedRecipes);

        PersistentData.Instance.TutorialPopupsOn = false;

    }
}
