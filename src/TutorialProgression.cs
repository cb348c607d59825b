/*
 * Lazily builds one shared instance that fills its Progression list from a JSON text resource,
 * then picks the tutorial step whose RoundsPlayed matches the player's stored rounds-played stat.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class TutorialProgression {
    private static TutorialProgression _Instance = null;

    public List<ProgressionInfo> Progression = new List<ProgressionInfo>();

    public TutorialProgression() {
        LoadFile();
    }

    public static TutorialProgression Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new TutorialProgression();
            }

            return _Instance;
        }
    }

    private void LoadFile()
    {
        string configPath = "Data/TutorialProgression";
        TextAsset json = Resources.Load<TextAsset>(configPath);

        // PopulateObject writes JSON values onto this existing instance, so keys must match public
        // members such as Progression.
        JsonConvert.PopulateObject(json.text, this);
    }

    public bool TryGetCurrentProgressionInfo(out ProgressionInfo outProgressInfo)
    {
        int roundsPlayed = 0;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);

        foreach (ProgressionInfo info in Progression)
        {
            // Only an exact match counts and the first one wins; with entries for 0 and 3 rounds
            // and 2 rounds played, false is returned.
            if (info.RoundsPlayed == roundsPlayed)
            {
                outProgressInfo = info;
                return true;
            }
        }

        outProgressInfo = null;
        return false;
    }
}
