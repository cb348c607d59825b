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
  /// The first line is a header; blank lines are skipped.
  /// </summary>
  private void LoadAchievements()
  {
    TextAsset achievementTBL = Resources.Load(_LoadedFileName) as TextAsset;
    string[] achievementLines = achievementTBL.text.Split('\n');

    for(int i = 1; i < achievementLines.Length; i++)
    {
      if(achievementLines[i] == string.Empty)
        continue;

      string[] segments = achievementLines[i].Split(',');
      AchievementGoal achievement = new AchievementGoal();
      achievement.ID = segments[0];
      achievement.Category = segments[1];
      achievement.SubCategory = segments[2];
      achievement.Goal = int.Parse(segments[3]);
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
    StringIntDictionary status = PersistentData.Instance.ReturnAchievementStatus();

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

    List<string> newAchievements = new List<string>();
    foreach(AchievementGoal achievement in _Achievements)
    {
      if(status[achievement.ID] == 1)
        newAchievements.Add(achievement.ID);
    }

    return newAchievements;
  }
}
