/*
 * Loads the Data/SessionAchievements table into a map from achievement key to its fields, and
 * counts achievement progress for the current session in SessionTracking. NewSession clears those
 * counters and picks a random achievement from the loaded keys.
 * PersistentData.EndSessionUpdateAchievements later adds SessionTracking into the saved totals, so
 * these counters hold only what happened during this session.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SessionAchievementManager
{
  private static SessionAchievementManager _Instance = null;

  public SessionAchievementManager()
  {
    LoadAchievements();
  }
  private int _CurrentAchievementTracking;
  private List<string> _CurrentAchievement;
  private int _SessionAchievementsCompleted;
  private int _NumAchievements;

  public int NumAchievements {get {return _NumAchievements;}}

  public static SessionAchievementManager Instance
  {
    get
    {
      if(_Instance == null)
        _Instance = new SessionAchievementManager();

      return _Instance;
    }
  }

  private Dictionary<string, List<string>>  _Achievements = new Dictionary<string, List<string>>();
  /// <summary>
  /// Counters are stored by category and then subcategory. They are added to the saved data at the
  /// end of the session.
  /// </summary>
  public AchievementDictionary SessionTracking = new AchievementDictionary();
  private List<string> _SearchIndex = new List<string>();

  private void LoadAchievements()
  {
     _Achievements.Clear();
     LoadStrings();
  }

  public void NewSession()
  {
    SessionTracking.Clear();
    NewSessionAchievement();
  }

  private void NewSessionAchievement()
  {
    // _SearchIndex holds only the keys that were accepted at load, so the chosen key is always
    // present in _Achievements.
    string key = _SearchIndex[UnityEngine.Random.Range(0, _SearchIndex.Count)];
    _CurrentAchievement = Get(key);
    // The handler is called only when one is attached.
    if(GameInstance.Instance.HandleNewSessionAchievement != null)
      GameInstance.Instance.HandleNewSessionAchievement(key);
  }

  public int SessionAchievementsCompleted {get{ return _SessionAchievementsCompleted;}}

  public List<string> Get(string inKey)
  {
    if(inKey == string.Empty)
    {
      Debug.LogWarning("SessionAchievementManager: Empty Achievement Key! " + StackTraceUtility.ExtractStackTrace());
      return null;
    }

    List<string> loadedAchievements= new List<string>();
    _Achievements.TryGetValue(inKey, out loadedAchievements);

    if(loadedAchievements == null)
    {
      Debug.LogError("SessionAchievementManager: String with key \"" + inKey + "\" is missing from Achievements");
      return null;
    }

    return loadedAchievements;
  }

  /// <summary>
  /// Returns 0 when either the category or the subcategory has not been recorded this session.
  /// </summary>
  public int TryGetAchievementValue(string inCategory, string inSubCategory)
  {
    StringIntDictionary category = null;
    if(!SessionTracking.TryGetValue(inCategory, out category))
    {
      return 0;
    }
    else
    {
      int value;
      if(!category.TryGetValue(inSubCategory, out value))
      {
        return 0;
      }
      return value;
    }
  }

  /// <summary>
  /// Adds to the stored count and creates the category or subcategory when it is missing: two calls
  /// with ("Baja", "Happy", 2) leave the count at 4.
  /// </summary>
  public void UpdateAchievementValue(string inCategory, string inSubCategory, int inUpdateValue)
  {
    StringIntDictionary category = null;
    if(!SessionTracking.TryGetValue(inCategory, out category))
    {
        category = new StringIntDictionary();
        category[inSubCategory] = inUpdateValue;
        SessionTracking.Add(inCategory, category);
    }
    else
    {
      if(category.ContainsKey(inSubCategory))
        SessionTracking[inCategory][inSubCategory] += inUpdateValue;
      else
        category.Add(inSubCategory, inUpdateValue);
    }
  }


  private void LoadStrings()
  {
        string[] achievementLines;
        string[] segments;

        TextAsset achievementTBL = Resources.Load("Data/SessionAchievements") as TextAsset;
        achievementLines = achievementTBL.text.Split('\n');


        // Starts at 1, so the first line of the table is never loaded. Unlike the recipe loader,
        // trailing "\r" fields are kept.
        for(int i = 1; i <  achievementLines.Length; i++)
        {
            segments = achievementLines[i].Split(',');
            if(_Achievements.ContainsKey(segments[0]) || segments[0] == String.Empty)
            {
                continue;
            }

            _Achievements[segments[0]] = new List<string>();

            for(int x = 1; x < segments.Length; x++)
                _Achievements[segments[0]].Add(segments[x]);

            _SearchIndex.Add(segments[0]);
        }

        _NumAchievements = _Achievements.Count;
  }
}
