using System;

/// <summary>
/// One step of Data/TutorialProgression: the tutorial prefab (under Resources/Tutorial) to spawn
/// when the player has played exactly RoundsPlayed rounds.
/// </summary>
[Serializable]
public class ProgressionInfo
{
    public int RoundsPlayed;
    public string PrefabToActivate;
}
