/*
 * Hides a tablet tutorial instruction once the tablet switches to any page other than the
 * configured one. It then records the named tutorial in the session achievements, unsubscribes,
 * and removes only this component, not its GameObject.
 */
using UnityEngine;

public class TabletTutorial : MonoBehaviour {

	#region Unity Inspector Variables

	[SerializeField] private GameObject _Instruction;
	[SerializeField] protected string _TutorialName;
	[SerializeField] private UITabletManager.State _WhichPage;

	#endregion //Unity Inspector Variables

	#region Unity Lifecycle

	private void Start()
	{
		GameInstance.Instance.CurrentUITabletManager.OnPageSwitch += OnPageSwitch;
	}
	
	#endregion //Unity Lifecycle

	#region Non-Unity Lifecycle

	private void OnPageSwitch(UITabletManager.State inState)
	{
		if(inState != _WhichPage)
		{
			_Instruction.SetActive(false);
			SessionAchievementManager.Instance.UpdateAchievementValue("Tutorial", _TutorialName, 1);
			GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
			Destroy(this);
		}
	}

	#endregion //Non-Unity Lifecycle
}
