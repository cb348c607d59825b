/*
 * Tests the save data singleton, the item catalogue and the shop unlocks that reached achievements
 * trigger. Values set on PersistentData.Instance are checked in memory and again after Restart,
 * which drops the singleton so that the next Instance access has to read the save back. The slot
 * test moves between slot 0 and slot 1 with SetSaveFile and resets each slot in turn, checking
 * that the other slot keeps its data.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>Save slots, and the item catalogue and shop unlocks.</summary>
public class SaveAndCatalogueTests : GameTest
{
    static PersistentData Restart()
    {
        // Sets the private static _Instance field to null by reflection, so the next
        // PersistentData.Instance builds a new object; the reload assertions show it reads the
        // current slot's stored data.
        typeof(PersistentData).GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return PersistentData.Instance;
    }

    [Fact]
    public void ChangeIsWrittenAndReadBackOnTheNextStart()
    {
        PersistentData.Instance.Cash = 75;
        PersistentData.Instance.SetItemAvailability("Pollo", "Pollo00", 3);
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 2);

        // Checks the disk before any reload: slot 0's file User0.ow must already contain the text
        // "Cash":75.
        Assert.Contains("\"Cash\":75", File.ReadAllText(Path.Combine(DataDir, "User0.ow")));
        PersistentData loaded = Restart();
        Assert.Equal(75, loaded.Cash);
        Assert.Equal(3, loaded.ReturnItemAvailability("Pollo", "Pollo00"));
        Assert.True(loaded.TryGetAchievementValue("Stats", "RoundsPlayed", out int rounds));
        Assert.Equal(2, rounds);
    }

    [Fact]
    public void SlotsAreKeptApartAndResetClearsTheSlot()
    {
        PersistentData.Instance.Cash = 10;
        // Slot 0 holds 10 when the switch happens, and FileExists(1) shows that the switch creates
        // slot 1's file; the 99 set next goes only to slot 1.
        PersistentData.Instance.SetSaveFile(1);
        Assert.True(PersistentData.Instance.FileExists(1));
        PersistentData.Instance.Cash = 99;

        PersistentData.Instance.SetSaveFile(0);
        Assert.Equal(10, PersistentData.Instance.Cash);
        PersistentData.Instance.SetSaveFile(1);
        Assert.Equal(99, PersistentData.Instance.Cash);

        PersistentData.Instance.SetSaveFile(0);
        PersistentData.Instance.ResetSaveData();
        Assert.Equal(0, PersistentData.Instance.Cash);
        // After Restart, slot 0 still reads 0, so the reset was stored and not only applied in
        // memory; slot 1's file is kept.
        Assert.Equal(0, Restart().Cash);
        Assert.True(PersistentData.Instance.FileExists(1));

        // A reset on the second slot blanks that slot, and the first keeps its data.
        PersistentData.Instance.Cash = 10;
        PersistentData.Instance.SetSaveFile(1);
        PersistentData.Instance.ResetSaveData();
        Assert.Equal(0, PersistentData.Instance.Cash);
        PersistentData.Instance.SetSaveFile(0);
        Assert.Equal(10, PersistentData.Instance.Cash);
    }

    [Fact]
    public void CatalogueGivesTheStartingItemsAsOwned()
    {
        Assert.NotEmpty(ItemData.Instance.Fillings);
        Assert.Contains("Asada", ItemData.Instance.GetUnlockedItemNames(ItemType.Filling));
        Assert.DoesNotContain("Pollo", ItemData.Instance.GetUnlockedItemNames(ItemType.Filling));
        // An item type cast from 99, outside the enum, gives null and not an empty list.
        Assert.Null(ItemData.Instance.GetUnlockedItemNames((ItemType)99));
    }

    [Fact]
    public void ReachedAchievementIsNewUntilSeenAndUnlocksItsShopItem()
    {
        Assert.DoesNotContain("RankAchievement002", AchievementManager.Instance.ReturnNewAchievements());
        Assert.Equal(0, PersistentData.Instance.ReturnItemAvailability("Plate", "Plate01"));

        // At the default count RankAchievement002 was not new; setting RoundsPlayed to 5 is enough
        // to reach it.
        PersistentData.Instance.UpdateAchievementValue("Stats", "RoundsPlayed", 5);
        List<string> earned = AchievementManager.Instance.ReturnNewAchievements();
        Assert.Contains("RankAchievement002", earned);
        // Asking twice gives the same list, so reading new achievements does not mark them seen;
        // only UpdateAchievementStatusSeen does.
        Assert.Equal(earned, AchievementManager.Instance.ReturnNewAchievements());
        ItemData.Instance.UpdateNewShopItems(earned);
        // Read after Restart, so the NEW mark from UpdateNewShopItems is shown to be in the save.
        Assert.Equal((int)ItemIndicator.NEW, Restart().ReturnItemAvailability("Plate", "Plate01"));

        PersistentData.Instance.UpdateAchievementStatusSeen("RankAchievement002");
        Assert.DoesNotContain("RankAchievement002", AchievementManager.Instance.ReturnNewAchievements());
    }
}
