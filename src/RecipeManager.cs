/*
 * Loads the Data/Recipes table once, on first use, into a map from recipe ID to its
 * comma-separated fields. It combines that map with the recipe status saved by PersistentData to
 * unlock recipes and to list or pick unlocked ones. In each field list, index 0 is an achievement
 * key (empty means the recipe unlocks through item ownership), index 1 is a location, index 2 is
 * printed in the unlock log, and items start at index 3.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RecipeManager
{
  private static RecipeManager _Instance = null;
  private string _LoadedFileName = string.Empty;
  public const int RecipeLocationIndex = 1;

  private Dictionary<string, List<string>>  _Recipes = new Dictionary<string, List<string>>();
  private List<string> _SearchIndex = new List<string>();

  public RecipeManager()
  {
    LoadRecipes();
  }

  public static RecipeManager Instance
  {
    get
    {
      if(_Instance == null)
        _Instance = new RecipeManager();

      return _Instance;
    }
  }

  private void LoadRecipes()
  {
     _Recipes.Clear();
     LoadStrings();
  }

  public List<string> Get(string inKey)
  {
    // A null key does not match this check; it goes on to the dictionary lookup.
    if(inKey == string.Empty)
    {
      Debug.LogWarning("Empty Recipe Key! " + StackTraceUtility.ExtractStackTrace());
      return null;
    }

    List<string> tempseg = new List<string>();
    _Recipes.TryGetValue(inKey, out tempseg);

    if( tempseg == null)
    {
      Debug.LogError("String with key \"" + inKey + "\" is missing from " + _LoadedFileName);
      return null;
    }

    return tempseg;
  }

  public List<string> RandomRecipe()
  {
    List<string> results = new List<string>();
    // The index is drawn from 0 to the recipe count minus one and used on _SearchIndex. A
    // generated name that is not a recipe key gives null.
    _Recipes.TryGetValue(_SearchIndex[UnityEngine.Random.Range(0, _Recipes.Count)], out results);
    return results;
  }

  private void LoadStrings()
  {
        string[] recipeLines;
        string[] segments;

        TextAsset recipesTBL = Resources.Load("Data/Recipes") as TextAsset;
        recipeLines = recipesTBL.text.Split('\n');

        for(int i = 0; i <  recipeLines.Length; i++)
        {
            if(i<10)
                _SearchIndex.Add("Recipe0" + i);
            else
                _SearchIndex.Add("Recipe" + i);
            segments = recipeLines[i].Split(',');

            // The first line with a given key wins, and lines with an empty first field are
            // dropped.
            if(_Recipes.ContainsKey(segments[0]) || segments[0] == String.Empty)
            {
                continue;
            }

            _Recipes[segments[0]] = new List<string>();

            // A line "A,b,\r" gives the fields "A", "b" and "\r", and the lone "\r" is dropped. A
            // field such as "b\r" is kept as it is.
            for(int x = 1; x < segments.Length; x++)
              if(segments[x] != "\r" && segments[x] != "\n" && segments[x] != "\t")  // Our end is sometimes \r so we want to check before we add anything
                _Recipes[segments[0]].Add(segments[x]);
        }
  }

  /// <summary>
  /// Adds each loaded recipe ID that is missing with status 0 and leaves existing values as they
  /// are. It changes the dictionary passed in and returns that same dictionary.
  /// </summary>
  public StringIntDictionary UpdateSavedData(StringIntDictionary dictionary)
  {
    List<string> recipeIDs = new List<string>();

    foreach(var entry in _Recipes)
    {
      recipeIDs.Add(entry.Key);
    }

    for(int i = 0; i < recipeIDs.Count; i++)
    {
      if(!dictionary.ContainsKey(recipeIDs[i]))
        dictionary.Add(recipeIDs[i], 0);
    }

    return dictionary;
  }

  public void CheckRecipeUnlocks(out List<string> newrecipes)
  {
    newrecipes = new List<string>();

    foreach(var entry in _Recipes)
    {
      // Check if we even have a locked achievement
      if(String.IsNullOrEmpty(entry.Value[0]))
      {
        bool allOwned = true;

        // Empty item fields are ignored, so a recipe that lists no items counts as fully owned.
        for(int i = 3; i < entry.Value.Count; i++)
        {
          var itemID = entry.Value[i];
          if(!String.IsNullOrEmpty(itemID))
          {
            // Ownership is read with the item ID as the category and that ID plus "00" as the key,
            // so "Grill" is read as "Grill00".
            if(PersistentData.Instance.ReturnItemAvailability(itemID, itemID + "00") < (int)ItemIndicator.OWNED)
            {
              allOwned = false;
              break;
            }
          }
        }

        int outValue;
        PersistentData.Instance.TryGetRecipeAvailability(entry.Key, out outValue);
        if(allOwned && outValue < 1)
        {
          Debug.Log("Unlocking " + entry.Key);
          // Each unlock writes the save file and adds 1 to UnlockAllRecipes.
          PersistentData.Instance.UpdateRecipeAvailability(entry.Key, 1);
          PersistentData.Instance.UpdateAchievementValue("Special", "UnlockAllRecipes", 1);
          newrecipes.Add(entry.Key);
        }
      }
    }
  }

  public List<string> ReturnNewRecipesAchievements(List<string> achievements)
  {
    List<string> newRecipes = new List<string>();

    for(int i = 0; i < achievements.Count; i++)
    {
      foreach(var entry in _Recipes)
      {
        // Any recipe whose achievement field matches is set to 1, whether or not it was already
        // unlocked. A name that appears twice in the list adds the recipe twice.
        if(entry.Value[0] == achievements[i])
        {
          PersistentData.Instance.UpdateRecipeAvailability(entry.Key, 1);
          Debug.Log("RECIPE UNLOCKED: " + entry.Value[2] + " " + entry.Key);
          newRecipes.Add(entry.Key);
        }
      }
    }

    return newRecipes;
  }

  public bool TryGetRecipeDetails(string inRecipeKey, out List<string> outRecipeDetails)
  {
    return _Recipes.TryGetValue(inRecipeKey, out outRecipeDetails);
  }

  public string GetRandomUnlockedRecipeID()
  {
    int value = 0;
    List<string> loadedRecipeIDs = new List<string>();
    foreach(var entry in _Recipes)
    {
      if(PersistentData.Instance.TryGetRecipeAvailability(entry.Key, out value))
      {
        if(value > 0)
        {
          string recipeLocationID = entry.Value[RecipeLocationIndex];
          // A recipe with an empty location is allowed in every environment.
          if(String.IsNullOrEmpty(recipeLocationID) || recipeLocationID == GameInstance.Instance.CurrentEnvironment)
          {
            loadedRecipeIDs.Add(entry.Key);
          }
        }
      }
    }

    // If we found any recipes - return a random one
    if(loadedRecipeIDs.Count > 0)
    {
      // Returns null when no unlocked recipe fits the current environment.
      return loadedRecipeIDs[UnityEngine.Random.Range(0, loadedRecipeIDs.Count)];
    }

    return null;
  }

  public StringIntDictionary ReturnViableRecipes()
  {
    int Value;
    StringIntDictionary results = new StringIntDictionary();
    foreach(var entry in _Recipes)
    {
      if(PersistentData.Instance.TryGetRecipeAvailability(entry.Key, out Value))
      {
        if(Value > 0)
        {
          // Only recipes with a positive status are copied, together with their stored values.
          results.Add(entry.Key, Value);
        }
      }
    }

    return results;
  }
}
