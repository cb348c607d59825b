/*
 * Flashes the tablet colors for two seconds whenever a session achievement arrives, then writes
 * its localized name to the marquee.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UISessionAchievementDisplay : MonoBehaviour
{
	[SerializeField] Text _MarqueeLabel;
	string nextAchievement;
	[SerializeField] UITabletFlashingColors _FlashingColors;
	
	void Start()
	{
		GameInstance.Instance.HandleNewSessionAchievement += HandleNewSessionAchievement;
	}

	void HandleNewSessionAchievement (string newAchievement)
	{
		nextAchievement = newAchievement;
		StartCoroutine(NextAchievement());
	}
	
	IEnumerator NextAchievement()
	{
		_FlashingColors.enabled = true;
		yield return new WaitForSeconds(2.0f);
		_FlashingColors.enabled = false;
		// nextAchievement is read after the wait, so if two achievements arrive within two
		// seconds, both show the later one.
		_MarqueeLabel.text = " ** " + "¡Current Session Achievement: " + LocalizationManager.Instance.Get(nextAchievement) + "! ** ";
	}
}
