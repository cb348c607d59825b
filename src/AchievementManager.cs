using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Rank achievements from the Data/Achievements table, one row per achievement: ID, counter
/// category, counter subcategory and goal. An achievement is reached once the saved counter
/// (PersistentData's achievement tracking) is at or above its goal. Its saved status is 0 not
/// reached, 1 new and 2 seen. Row order is ID order, RankAchievement000 first, since the tablet
/// builds the IDs from their index.
/// </summary>
public class AchievementManager
{
  private class AchievementGoal
  {
    public string ID;
    public string Category;
    public string SubCategory;
    public int Goal;
  }

  private static AchievementManager _Instance = null;
  private string _LoadedFileName = "Data/Achievements";
  private List<AchievementGoal> _Achievements = new List<AchievementGoal>();

  /// <summary>
  /// Only reads the table. PersistentData's own constructor calls UpdateSavedData through
  /// Instance, so nothing here may touch PersistentData.Instance.
  /// </summary>
  public AchievementManager()
  {
    LoadAchievements();
  }

  public static AchievementManager Instance
  {
    get
    {
      if(_Instance == null)
        _Instance = new AchievementManager();

      return _Instance;
    }
  }

  public int NumAchievements {get {return _Achievements.Count;}}

  /// <summary>
  /// The first line is a header. Blank lines are skipped, a repeated ID keeps its first row, and a
  /// row without four columns or with a goal that is not a number is logged and skipped.
  /// </summary>
  private void LoadAchievements()
  {
    _Achievements.Clear();

    TextAsset achievementTBL = Resources.Load(_LoadedFileName) as TextAsset;
    string[] achievementLines = achievementTBL.text.Split('\n');
    HashSet<string> loadedIDs = new HashSet<string>();

    for(int i = 1; i < achievementLines.Length; i++)
    {
      string line = achievementLines[i].TrimEnd('\r');
      if(line == string.Empty)
        continue;

      string[] segments = line.Split(',');
      int goal;
      if(segments.Length < 4 || segments[0] == string.Empty || !int.TryParse(segments[3], out goal))
      {
        Debug.LogError("AchievementManager: bad row " + i + " in " + _LoadedFileName + ": \"" + line + "\"");
        continue;
      }

      if(loadedIDs.Contains(segments[0]))
        continue;

      loadedIDs.Add(segments[0]);

      AchievementGoal achievement = new AchievementGoal();
      achievement.ID = segments[0];
      achievement.Category = segments[1];
      achievement.SubCategory = segments[2];
      achievement.Goal = goal;
      _Achievements.Add(achievement);
    }
  }

  /// <summary>
  /// Missing achievements are added as 0 (not reached) and existing values are kept. The same
  /// dictionary is modified and returned.
  /// </summary>
  public StringIntDictionary UpdateSavedData(StringIntDictionary dictionary)
  {
    for(int i = 0; i < _Achievements.Count; i++)
    {
      if(!dictionary.ContainsKey(_Achievements[i].ID))
        dictionary.Add(_Achievements[i].ID, 0);
    }

    return dictionary;
  }

  /// <summary>
  /// Marks every achievement still at 0 whose counter has reached its goal as new (1), then returns
  /// all achievements at 1 in table order. The list is new on every call, so callers may remove
  /// from it, and calling again before any is seen gives the same list.
  /// </summary>
  public List<string> ReturnNewAchievements()
  {
    // A slot loaded through SetSaveFile does not pass through UpdateSavedData, so entries missing
    // from it are added here before their status is read or written.
    StringIntDictionary status = UpdateSavedData(PersistentData.Instance.ReturnAchievementStatus());

    List<string> reachedAchievements = new List<string>();
    foreach(AchievementGoal achievement in _Achievements)
    {
      if(status[achievement.ID] > 0)
        continue;

      int value;
      if(PersistentData.Instance.TryGetAchievementValue(achievement.Category, achievement.SubCategory, out value)
        && value >= achievement.Goal)
      {
        reachedAchievements.Add(achievement.ID);
      }
    }

    if(reachedAchievements.Count > 0)
    {
      Debug.Log("ACHIEVEMENTS REACHED: " + String.Join(", ", reachedAchievements.ToArray()));
      PersistentData.Instance.UpdateAchievementStatusNew(reachedAchievements);
    }

    status = PersistentData.Instance.ReturnAchievementStatus();
    List<string> newAchievements = new List<string>();
    foreach(AchievementGoal achievement in _Achievements)
    {
      int value;
      if(status.TryGetValue(achievement.ID, out value) && value == 1)
        newAchievements.Add(achievement.ID);
    }

    return newAchievements;
  }
}
