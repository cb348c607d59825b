using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

// This is where you'll store the information that you want to persist (i.e. keep saved)

public class PersistentData
{

  [Serializable]
  private class DataBlob
  {
    public int Cash = 0 ;
    public int TruckWall = 0 ;
    public int Lighting = 0 ;
    public string Location = "Baja";
    public int CounterSpecial = -1;
    public int Rank = 500;
    public bool TutorialPopupsOn = true;
    public AchievementDictionary UnlockedShopItems = new AchievementDictionary();
    public AchievementDictionary AchievementTracking = new AchievementDictionary();
    public StringIntDictionary AchievementStatus = new StringIntDictionary();
    public StringIntDictionary RecipeStatus = new StringIntDictionary();
  }

  private DataBlob _Data = new DataBlob();

  /// <summary>
  /// Slot index defaults to 0, so construction loads User0.ow unless another slot is given. A
  /// missing file gives a blank blob without writing, but UpdateSavedData below writes it out, so
  /// the slot exists on disk after construction.
  /// </summary>
  public PersistentData(int inIndex = 0)
  {
    _LoadedFileIndex = inIndex;
    LoadFile(false);
    UpdateSavedData();
  }

  private string _LastWaypointName = null;
  
  private int _LoadedFileIndex;
  public static PersistentData Instance 
  {
    get 
    {
      if (_Instance == null)
        _Instance = new PersistentData();
      
      return _Instance;
    }
  }

  private static PersistentData _Instance = null;

  // Reference everyone uses to get the "last" save file loaded
  // Do note that, if the game was just started, this last save file doesn't actually
  //  exist - but a default one is initialized for when the save is saved.
  private string[] _FileNames = new string[]
  {
    "User0.ow",
    "User1.ow",
    "User2.ow"
  };

  public void SetSaveFile(int inIndex)
  {
    if(inIndex < 0 || inIndex >= _FileNames.Length)
    {
      Debug.LogError("Out of index save file request, ignoring");
      return;
    }

    _LoadedFileIndex = inIndex;
    // Loads with create on. If the chosen slot has no file, the data currently held is written
    // into it rather than a blank blob.
    LoadFile(true);
  }

  public bool FileExists(int inIndex)
  {
    string fullpath = Path.Combine(Application.persistentDataPath, _FileNames[inIndex]);
    return File.Exists(fullpath);
  }

  // This should be the only public entry point for resetting the save data.
  // Consumers should *not* save afterwards.
  public void ResetSaveData()
  {
    ClearFile();
    // The new instance keeps the chosen slot and writes it during construction. This object
    // keeps blank data and is no longer the one Instance returns.
    _Instance = new PersistentData(_LoadedFileIndex);
  }

  public void ClearFile()
  {
    ClearFile(_LoadedFileIndex);
  }

  public void ClearFile(int inIndex)
  {
    string fullpath = Path.Combine(Application.persistentDataPath, _FileNames[inIndex]);
    File.Delete(fullpath);
    
    _Data = new DataBlob();
  }

  private void LoadFile(bool inShouldCreate)
  {
    string fullpath = Path.Combine(Application.persistentDataPath, _FileNames[_LoadedFileIndex]);

    // If we don't have the last used file, we should make one
    //  either from nothing or what we had in our data blob
    if(!File.Exists(fullpath))
    {
      if(inShouldCreate)
        WriteFile();
      else
        _Data = new DataBlob();

      return;
    }

    // If we do, pull it from json into our DataBlob
    // DataBlob is a garbage allocation since it refers to classes
    // - not structs, but it is isolated to loading - I don't think it's any different
    // - if I allocated it in their, open to suggestions
    string json_imported = File.ReadAllText(fullpath);
    DataBlob imported_data = JsonUtility.FromJson<DataBlob>(json_imported);

    _Data = imported_data;
  }

  // Write to the last save file
  private void WriteFile()
  {
    // For some reason, WriteAllBytes is/was causing lags spikes...
    string fullpath = Path.Combine(Application.persistentDataPath, _FileNames[_LoadedFileIndex]);
    // Every setter and update ends here, so each change rewrites the whole slot file.
    string json_string = JsonUtility.ToJson(_Data);
    File.WriteAllText(fullpath, json_string);
  }

  public void TestSerialization()
  {
    WriteFile();
  }
  public void EndSessionUpdateAchievements()
  {
    foreach( var outerentry in SessionAchievementManager.Instance.SessionTracking)
    {
      foreach(var innerentry in outerentry.Value)
      {
        // Passes write=false so the whole session is folded in with a single write at the end.
        UpdateAchievementValue(outerentry.Key, innerentry.Key, innerentry.Value, false);
      }
    }
    
    WriteFile();
  }

  /// <summary>
  /// Adds to the stored counter rather than replacing it. A new subcategory starts at the given
  /// value.
  /// </summary>
  public void UpdateAchievementValue(string inCategory, string inSubCategory, int inUpdateValue, bool write = true)
  {
    StringIntDictionary category = null;
    if(!_Data.AchievementTracking.TryGetValue(inCategory, out category))
    {
        category = new StringIntDictionary();
        category[inSubCategory] = inUpdateValue;
        _Data.AchievementTracking.Add(inCategory, category);
    }
    else
    {
      if(category.ContainsKey(inSubCategory))
        _Data.AchievementTracking[inCategory][inSubCategory] += inUpdateValue;
      else
        category.Add(inSubCategory, inUpdateValue);
    }
    
    if(write)
      WriteFile();
  }

  /// <summary>
  /// Both misses leave the out value at 0. UpdateRank ignores the return value and relies on that
  /// 0.
  /// </summary>
  public bool TryGetAchievementValue(string inCategory, string inSubCategory, out int outAchievementValue)
  {
    StringIntDictionary category = null;
    if(!_Data.AchievementTracking.TryGetValue(inCategory, out category))
    {
      outAchievementValue = 0;
      return false;
    }
    else
    {
      if(!category.TryGetValue(inSubCategory, out outAchievementValue))
      {
        return false;
      }
    }

    return true;
  }

  public int CounterSpecial
  {
    get {return _Data.CounterSpecial;}
    set {_Data.CounterSpecial = value; WriteFile();}
  }

  public int Cash
  {
    get{return _Data.Cash;}
    set{_Data.Cash = value; WriteFile();}
  }

  // Grabs a new instance of item data - Attention programmers!
  //    DO NOT use this to update the current itemdata... for the love of god
  //    PLEASE use SetItemAvailability below instead
  // In case you're wondering why? BECAUSE Putting it in end round means we have to run this EVERYTIME
  //    WE GET A NEW ITEM BEING BOUGHT OR START A NEW ROUND
  // We only need to this OnLoad
  public void UpdateSavedData()
  {
    // Each manager adds entries missing from the loaded dictionaries, so older saves gain new
    // items, achievements and recipes. The write then stores the merged result.
    ItemData.Instance.BuildItemsDictionary(_Data.UnlockedShopItems);
    AchievementManager.Instance.UpdateSavedData(_Data.AchievementStatus);
    RecipeManager.Instance.UpdateSavedData(_Data.RecipeStatus);
    WriteFile();
  }

  public void SetItemAvailability(string ItemParent, string StringID, int value)
  {
    StringIntDictionary categoryDictionary = new StringIntDictionary();
    
    // Updates the category dictionary in place, so ItemParent must already be a category in
    // UnlockedShopItems.
    _Data.UnlockedShopItems.TryGetValue(ItemParent, out categoryDictionary);

    if(categoryDictionary.ContainsKey(StringID))
    {
      _Data.UnlockedShopItems[ItemParent][StringID] = value;
    }
    else
    {
      categoryDictionary.Add(StringID, value);
    }
    WriteFile();
  }

  public bool CheckCategoryNew(string ItemParent)
  {
    StringIntDictionary categoryDictionary = new StringIntDictionary();
    
    _Data.UnlockedShopItems.TryGetValue(ItemParent, out categoryDictionary);

    BaseItem result;
    ItemData.Instance.TryGetItem(ItemParent, out result);

    if(result.Upgrades != null && result.Upgrades.Length > 0)
    {
      for(int i = 0; i < result.Upgrades.Length; i++)
      {
        // A category counts as new if any of its upgrades is NEW. Items without upgrades store
        // their own status under their own ID.
        if(ReturnItemAvailability(ItemParent, result.Upgrades[i].ItemID) == (int)ItemIndicator.NEW)
        {
          return true;
        }
      }
      
    }
    else
    {
      if(ReturnItemAvailability(ItemParent, ItemParent) == (int)ItemIndicator.NEW)
        return true;
    }

    return false;
  }

  public int ReturnItemAvailability(string ItemParent, string StringID)
  {
    StringIntDictionary categoryDictionary = new StringIntDictionary();
    
    _Data.UnlockedShopItems.TryGetValue(ItemParent, out categoryDictionary);
    // Both ItemParent and StringID must already exist.
    return categoryDictionary[StringID];
  }

  public StringIntDictionary ReturnAchievementStatus()
  {
    return _Data.AchievementStatus;
  }

  public void UpdateAchievementStatusNew(List<string> completedAchievements)
  {
    for(int i = 0; i < completedAchievements.Count; i++)
    {
      

      // Achievement IDs that are not in the status table are skipped. Status 1 marks
      // completed-but-unseen, and 2 marks seen.
      if(_Data.AchievementStatus.ContainsKey(completedAchievements[i]))
      {
        
        _Data.AchievementStatus[completedAchievements[i]] =  1;
      }
    }

    WriteFile();
  }

  public void UpdateAchievementStatusSeen(string achievement)
  {
    _Data.AchievementStatus[achievement] = 2;

    WriteFile();
  }

  public bool CheckAchievementRecieved(string achievement)
  {
    if(_Data.AchievementStatus[achievement] == 2)
    {
      return true;
    }

    return false;
  }

  public void UpdateRecipeAvailability(string inRecipeID, int inValue)
  {
    _Data.RecipeStatus[inRecipeID] = inValue;
    WriteFile();
  }

  public bool TryGetRecipeAvailability(string inRecipeID, out int outValue)
  {
    return _Data.RecipeStatus.TryGetValue(inRecipeID, out outValue);
  }

  public string Location
  {
    get{return _Data.Location;}
    set{_Data.Location = value; WriteFile();}
  }
  public int TruckWall
  {
    get { return _Data.TruckWall; }
    set { _Data.TruckWall = value; WriteFile(); }
  }
  public int Lighting
  {
    get {return _Data.Lighting;}
    set {_Data.Lighting = value; WriteFile();}
  }
  public int Rank
  {
    get {return _Data.Rank;}
    set {_Data.Rank = value; WriteFile();}
  }
  public bool TutorialPopupsOn
  {
    get { return _Data.TutorialPopupsOn;}
    set {_Data.TutorialPopupsOn = value; WriteFile();}
  }

  /// <summary>
  /// Weights are 0.4 net happy customers, 0.1 rounds and 0.5 specials. Each ratio is capped at 1
  /// and net happy is floored at 0, so the result is 0..1. Example: happy 30, unhappy 10, max 50
  /// gives 0.16; 25 of 50 rounds gives 0.05; 5 of 10 specials gives 0.25; total 0.46.
  /// </summary>
  public float GetRankLerp(int happyCustomers, int unhappyCustomers, int maxCustomers, int roundsPlayed, int maxPlayed, int specialsServed, int maxSpecials)
  {
    float lerp = (
      ( Mathf.Min((Mathf.Max(happyCustomers - unhappyCustomers, 0) / (float)maxCustomers), 1) * 0.4f ) +
      ( Mathf.Min(roundsPlayed / (float)maxPlayed, 1) * 0.1f ) +
      ( Mathf.Min(specialsServed / (float)maxSpecials, 1) * 0.5f ));

    return lerp;
  }

  public void UpdateRank()
  {
    // Check if we unlocked mexico city yet
    int unlock;
    int happy;
    int unhappy;
    int played;
    int specialsServed;
    // Tiers are checked from highest to lowest. Lower rank numbers are better, and every read and
    // write goes through Instance, not this object.
    if(Instance.TryGetAchievementValue("Special", "UnlockMexicoCity", out unlock)
    && unlock > 0) // Mexico City
    {
      Instance.TryGetAchievementValue("AlPastor", "Served", out specialsServed);
      Instance.TryGetAchievementValue("MexicoCity", "RoundsPlayed", out played);
      Instance.TryGetAchievementValue("MexicoCity", "Happy", out happy);
      Instance.TryGetAchievementValue("MexicoCity", "Unhappy", out unhappy);

      //rank 60 - 1
      Instance.Rank = (int)Mathf.Lerp(60, 1, GetRankLerp(happy, unhappy, 300, played, 500, specialsServed, 200));
    }
    else if(Instance.TryGetAchievementValue("Special", "UnlockOaxaca", out unlock)
    && unlock > 0)// Oaxaca
    {
      Instance.TryGetAchievementValue("Mole", "Served", out specialsServed);
      Instance.TryGetAchievementValue("Oaxaca", "RoundsPlayed", out played);
      Instance.TryGetAchievementValue("Oaxaca", "Happy", out happy);
      Instance.TryGetAchievementValue("Oaxaca", "Unhappy", out unhappy);

      //rank 120 - 60
      Instance.Rank = (int)Mathf.Lerp(120, 60, GetRankLerp(happy, unhappy, 200, played, 200, specialsServed, 100));
    }
    else
    {
      Instance.TryGetAchievementValue("Snapper", "Served", out specialsServed);
      Instance.TryGetAchievementValue("Baja", "RoundsPlayed", out played);
      Instance.TryGetAchievementValue("Baja", "Happy", out happy);
      Instance.TryGetAchievementValue("Baja", "Unhappy", out unhappy);

      // Baja is split by engine level: 500 to 250 below level 3, then 250 to 100. With the 0.46
      // example, the first gives (int)385.0 = 385.
      if(Instance.ReturnItemAvailability("TruckEngine", "TruckEngine") < 3)
      {
        Instance.Rank = (int)Mathf.Lerp(500, 250, GetRankLerp(happy, unhappy, 50, played, 50, specialsServed, 10));
      }
      else
      {
        Instance.Rank = (int)Mathf.Lerp(250, 100, GetRankLerp(happy, unhappy, 100, played, 50, specialsServed, 35));
      }
    }

    string achievementToShow = null;
    // Matches exact values only. The cast truncates, so Oaxaca reaches 60 only when 120 - 60t <
    // 61, i.e. t > 59/60. Baja reaches 100 when t > 149/150.
    switch(Instance.Rank)
    {
      case 1:
          Instance.UpdateAchievementValue("Special", "RankOne", 1);
          break;
      case 3:
        Instance.UpdateAchievementValue("Special", "RankThree", 1);
        break;
      case 10:
        Instance.UpdateAchievementValue("Special", "RankTen", 1);
        break;
      case 50:
        Instance.UpdateAchievementValue("Special", "RankFifty", 1);
        break;
      case 60:
        // Runs again on every update that lands on this rank. The counter keeps growing, and the
        // tier checks only need it above zero.
        Instance.UpdateAchievementValue("Special", "UnlockMexicoCity", 1);
        achievementToShow = "UnlockMexicoCityTutorial";
        break;
      case 100:
        Instance.UpdateAchievementValue("Special", "UnlockOaxaca", 1);
        achievementToShow = "UnlockOaxacaTutorial";
        break;
    }

    if(achievementToShow != null)
      GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>().LoadOneOffTutorial(achievementToShow);
  }
}
