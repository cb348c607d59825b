/*
 * Runs a drink-machine tutorial: grab the handle, pull it to fill the cup without overflowing,
 * grab the cup, stage it, then pull the cord to start a session capped at five customers. Start is
 * a coroutine that either jumps to the pull-cord step when the "Tutorial"/"FourthRun" achievement
 * is above zero, or hides the UI canvas, lets the handle be used outside a session and subscribes
 * to handle, machine and GameInstance events. Update shows or hides the don't-overflow warning
 * each frame from the handle state and the cup's fill. When the session starts, it records the
 * achievement and destroys itself, and OnDestroy removes its subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FourthRun : MonoBehaviour
{
	[Header("Drink Machine")]
	[SerializeField]
	private GameObject _DrinkOrderInstruction;
	[SerializeField]
	private DrinkMachine _DrinkMachine;
	[SerializeField]
	private DaydreamElements.ObjectManipulation.BaseInteractiveObject _DrinkHandleInteractiveObject;
	[SerializeField]
	private GameObject _DrinkMachineHandleVFX;
	[SerializeField]
	private GameObject _DrinkMachineGrabHandleInstruction;
	[SerializeField]
	private GameObject _DrinkMachineHandlePullInstruction;
	[SerializeField]
	private GameObject _DrinkMachineDontOverflowInstruction;
	[SerializeField]
	private GameObject _DrinkMachineOverflowedInstruction;
	[SerializeField]
	private GameObject _GrabTheDrinkInstruction;
	[SerializeField]
	private GameObject _PlateTheDrinkInstruction;
	[SerializeField]
	private GameObject _ThrowAwayTheDrinkInstruction;

	/// <summary>
	/// True between the handle's OnSelected and OnReleased events; Update reads it.
	/// </summary>
	private bool _HandleSelected;

	[Header("Finish Order")]
	[SerializeField]
	private GameObject _WellDoneInstruction;
	[SerializeField]
	private GameObject _PullCordVFX;
	[SerializeField]
	private GameObject _PullCordInstruction;

	private StagingDrinkArea _StagingDrinkArea;
	private OrderUpPulley _PullCord;

	[Header("Start Game")]
	[SerializeField]
	private GameObject _GetReadyToPlayInstruction;
	[SerializeField]
	private GameObject _StartGameVFX;

	private GameObject _ActualDrinkMachine;
	private DrinkMachineHandle _DrinkMachineHandle;

	/// <summary>
	/// Declared as IEnumerator, so Unity runs Start as a coroutine, which allows the wait before
	/// the cup is touched.
	/// </summary>
	private IEnumerator Start ()
	{
		_PullCord = GameObject.Find ("Bell_Chain").GetComponent<OrderUpPulley> ();
		_StagingDrinkArea = FindObjectOfType<StagingDrinkArea>();
		// These scene lookups replace whatever was assigned to the serialized _DrinkMachine and
		// _DrinkHandleInteractiveObject fields.
		_DrinkMachine = FindObjectOfType<DrinkMachine>();
		_DrinkMachineHandle = _DrinkMachine.GetComponentInChildren<DrinkMachineHandle>();
		_DrinkHandleInteractiveObject = _DrinkMachineHandle.GetComponent<DaydreamElements.ObjectManipulation.BaseInteractiveObject>();

		int tutorialAchievementValue = 0;

		if(PersistentData.Instance.TryGetAchievementValue("Tutorial", "FourthRun", out tutorialAchievementValue) 
			&& tutorialAchievementValue > 0) {
			HandlePullCordSelected();
		} else {
			GameInstance.Instance.UICanvas.SetActive(false);

			// Lets the handle be used before a session starts; HandlePullCordSelected turns this
			// off again.
			_DrinkMachineHandle.SetCanBeSelectedOutOfGameSession(true);
			_DrinkMachineHandle.enabled = true;
			_DrinkHandleInteractiveObject.enabled = true;

			_DrinkOrderInstruction.SetActive (true);
			_DrinkMachineGrabHandleInstruction.SetActive (true);
			
			_DrinkHandleInteractiveObject.OnSelected += OnHandleSelected;
			_DrinkHandleInteractiveObject.OnReleased += OnHandleReleased;

			GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;

			_DrinkMachineHandleVFX.SetActive(true);

			_DrinkMachine.OnDrinkOccupiedStatusChanged += OnDrinkOccupiedStatusChanged;

			// Staging stays off until a correctly filled cup is released from the handle.
			_StagingDrinkArea.enabled = false;
			GameInstance.Instance.HandleItemStaged += HandleItemStaged;

			// Cup setup is deferred to the end of the frame, after the subscriptions above are in
			// place.
			yield return new WaitForEndOfFrame();

			_DrinkMachine.DrinkCup.GetComponent<StagingItem>().OnDestroyed += OnDrinkCupDestroyed;
			_DrinkMachine.DrinkCup.SetCupActivation(true);
		}
	}

	/// <summary>
	/// Losing the cup returns the tutorial to the grab-handle step and disables staging again.
	/// </summary>
	private void OnDrinkCupDestroyed()
	{
		_DrinkOrderInstruction.SetActive (true);
		_DrinkMachineGrabHandleInstruction.SetActive (true);
		_DrinkMachineHandleVFX.SetActive(true);
		_GrabTheDrinkInstruction.SetActive(false);
		_StagingDrinkArea.enabled = false;
	}

	/// <summary>
	/// When a cup is present after the machine's status changes, it is activated and its
	/// destruction is watched.
	/// </summary>
	private void OnDrinkOccupiedStatusChanged ()
	{
		if(_DrinkMachine.DrinkCup != null) {
			_DrinkMachine.DrinkCup.GetComponent<StagingItem>().OnDestroyed += OnDrinkCupDestroyed;
			_DrinkMachine.DrinkCup.SetCupActivation(true);
		}
	}

	private void OnHandleSelected ()
	{
		// Grabbing the handle while the cup is overfilled hides both handle prompts; otherwise the
		// grab prompt is swapped for the pull prompt.
		if(_DrinkMachine.DrinkCup != null && _DrinkMachine.DrinkCup.IsOverfilled) {
			_DrinkMachineHandlePullInstruction.SetActive (false);
			_DrinkMachineGrabHandleInstruction.SetActive (false);
		} else {
			_DrinkMachineGrabHandleInstruction.SetActive (false);
			_DrinkMachineHandlePullInstruction.SetActive (true);
			_DrinkMachineHandleVFX.SetActive(true);
		}

		_HandleSelected = true;
	}

	/// <summary>
	/// On release, a correct fill advances to the grab-drink step and enables staging; an
	/// overfilled cup shows the overflow message but still watches for selection so it can be
	/// thrown away; with no cup, the grab prompt returns.
	/// </summary>
	private void OnHandleReleased ()
	{
		if(_DrinkMachine.DrinkCup != null) {
			if(_DrinkMachine.DrinkCup.IsCorrectFill) {
				_GrabTheDrinkInstruction.SetActive(true);
				_DrinkMachineGrabHandleInstruction.SetActive (false);
				_DrinkMachineDontOverflowInstruction.SetActive (false);
				_DrinkMachineHandlePullInstruction.SetActive (false);

				GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
				GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
				_StagingDrinkArea.enabled = true;
			} else if (_DrinkMachine.DrinkCup.IsOverfilled) {
				_DrinkMachineOverflowedInstruction.SetActive(true);
				_DrinkMachineDontOverflowInstruction.SetActive(false);
				_DrinkMachineHandlePullInstruction.SetActive (false);
				_DrinkMachineGrabHandleInstruction.SetActive (false);

				GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
				GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
			}
		} else {
			_DrinkMachineGrabHandleInstruction.SetActive (true);
			_DrinkMachineHandlePullInstruction.SetActive (false);
			_DrinkMachineHandleVFX.SetActive(false);
		}

		_HandleSelected = false;
	}

	private void HandleStagingItemSelected (StagingItem inStagingItem)
	{
		_GrabTheDrinkInstruction.SetActive(false);

		// A correctly filled cup is prompted toward the plate; any other fill is prompted toward
		// the trash.
		if(inStagingItem.GetComponent<DrinkCup>().IsCorrectFill) {
			_PlateTheDrinkInstruction.SetActive(true);
		} else {
			_ThrowAwayTheDrinkInstruction.SetActive(true);
		}

		GameInstance.Instance.HandleStagingItemReleased -= HandleStagingItemReleased;
		GameInstance.Instance.HandleStagingItemReleased += HandleStagingItemReleased;
	}

	private void HandleStagingItemReleased (StagingItem inStagingItem)
	{
		// The released cup stops restarting the tutorial when destroyed, and the prompts go back
		// to grab-the-drink with selection re-armed.
		inStagingItem.OnDestroyed -= OnDrinkCupDestroyed;
		_ThrowAwayTheDrinkInstruction.SetActive(false);
		_PlateTheDrinkInstruction.SetActive(false);
		_GrabTheDrinkInstruction.SetActive(true);
		_DrinkOrderInstruction.SetActive (false);

		GameInstance.Instance.HandleStagingItemReleased -= HandleStagingItemReleased;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
	}

	void Update ()
	{
		// For example, while the handle is held, a fill of 0.96 that is not overfilled shows the
		// warning; at exactly 0.95, or once overfilled, it is hidden.
		if(_HandleSelected && _DrinkMachine != null && _DrinkMachine.DrinkCup != null 
			&& _DrinkMachine.DrinkCup.FillPercentage > 0.95f 
			&& !_DrinkMachine.DrinkCup.IsOverfilled) {
			_DrinkMachineDontOverflowInstruction.SetActive (true);
		} else {
			_DrinkMachineDontOverflowInstruction.SetActive (false);
		}
	}

	private void HandleItemStaged (ItemInfo inItemInfo)
	{
		// One-shot: the handle is disabled until HandleGameSessionStarted turns it back on.
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
		_DrinkHandleInteractiveObject.enabled = false;
		_WellDoneInstruction.SetActive (true);

		_PullCordVFX.SetActive (true);
		_PullCordInstruction.SetActive (true);
		_PullCord.OnSelected += HandlePullCordSelected;
		_PullCord.enabled = true;
		_GrabTheDrinkInstruction.SetActive (false);
	}

	private void HandlePullCordSelected ()
	{
		if(_DrinkMachine.DrinkCup != null) {
			_DrinkMachine.DrinkCup.GetComponent<StagingItem>().OnDestroyed -= OnDrinkCupDestroyed;
		}
		_DrinkMachineGrabHandleInstruction.SetActive (false);
		_DrinkOrderInstruction.SetActive (false);
		_PullCord.enabled = false;
		_PullCord.OnSelected -= HandlePullCordSelected;
		_PullCordVFX.SetActive (false);
		_PullCordInstruction.SetActive (false);
		_WellDoneInstruction.SetActive (false);
		GameInstance.Instance.UICanvas.SetActive(true);
		GameInstance.Instance.HandleOrderTrashed();

		_GetReadyToPlayInstruction.SetActive (true);
		GameInstance.Instance.UICanvas.SetActive(true);
		_StartGameVFX.SetActive (true);

		var session = FindObjectOfType<GameSession>();
		// Caps the session at five served customers.
		session._MaxCustomersServed = 5;

		// Ends out-of-session use of the handle that Start turned on.
		_DrinkMachineHandle.SetCanBeSelectedOutOfGameSession(false);
	}

	private void HandleGameSessionStarted (GameSession inSession)
	{
		PersistentData.Instance.UpdateAchievementValue ("Tutorial", "FourthRun", 1, true);
		// Turns the handle and staging back on for the real session.
		_DrinkHandleInteractiveObject.enabled = true;
		_GetReadyToPlayInstruction.SetActive (false);
		_StagingDrinkArea.enabled = true;

		// Triggers OnDestroy, which removes the remaining subscriptions.
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleStagingItemReleased -= HandleStagingItemReleased;
		GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
		_DrinkHandleInteractiveObject.OnSelected -= OnHandleSelected;
		_DrinkHandleInteractiveObject.OnReleased -= OnHandleReleased;
		_DrinkMachine.OnDrinkOccupiedStatusChanged -= OnDrinkOccupiedStatusChanged;
	}
}
