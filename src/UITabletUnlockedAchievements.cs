using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITabletUnlockedAchievements : MonoBehaviour {

	[SerializeField] Text _NumNewAchievements;
	[SerializeField] GameObject _ContinueButton;
	[SerializeField] UITabletModeButton _SetNextPage;
	[SerializeField] GameObject _ExclamationPoint;
	[SerializeField] GameObject _ParticleEffect;

	int achievementCount;
	List<string> achievements;


	/// <summary>
	/// Already received achievements are removed from the caller's own list before counting.
	/// newType sets where the next page's back button goes.
	/// </summary>
	public void SetNewAchievements(List<string> newachievements, UITabletManager.State newType)
	{
		newachievements.RemoveAll(s => PersistentData.Instance.CheckAchievementRecieved(s));

		_ExclamationPoint.SetActive(true);

		achievementCount = newachievements.Count;

		achievements = newachievements;

		_NumNewAchievements.text = achievementCount.ToString();

		_SetNextPage.SetBackButtonDest(newType);

		_ParticleEffect.SetActive(true);
	}

	public int GetAchievementCount()
	{
		return achievementCount;
	}

	/// <summary>
	/// Gives out achievements from the end of the list and marks each one seen. With 2 entries, the
	/// first call drops the count to 1, marks index 1 and returns it. At zero, the continue button
	/// shows; with none left it returns null.
	/// </summary>
	public string GetCurrentAchievement()
	{
		achievementCount -= 1;
		if(achievementCount >= 0)
		{
			_NumNewAchievements.text = achievementCount.ToString();
		}

		if(achievementCount <= 0)
		{
			_ExclamationPoint.SetActive(false);
			_ContinueButton.SetActive(true);
			_ParticleEffect.SetActive(false);
		}

		if(achievementCount < 0)
		{
			return null;
		}

		//Hack for Achievement Manager
		PersistentData.Instance.UpdateAchievementStatusSeen(achievements[achievementCount]);
		return achievements[achievementCount];
	}	


}
