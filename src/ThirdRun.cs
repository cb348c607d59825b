/*
 * Drives the salsa tutorial run. It spawns a salsa dispenser, guides the player through picking it
 * up and pouring onto the staging taco, and handles a failed pour by showing the destroy-order
 * button until the order is trashed and a new dispenser spawns. Update polls the taco each frame
 * and enables the pull cord once it is salsa-filled. Pulling the cord restores the UI and waits
 * for the game session to start, which grants the Verde item, records the ThirdRun achievement and
 * destroys this object. With the achievement already set, Start skips straight to the cord stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class ThirdRun : MonoBehaviour {

	#region unity insepctor variables

	[SerializeField] private StagingTaco _StagingTaco;
	[Header("Salsa")]
	[SerializeField] private GameObject _SalsaExplanation;
	[SerializeField] private GameObject _PickupSalsaInstruction;
	[SerializeField] private GameObject _PickupSalsaVFX;

	[SerializeField] private SalsaDispenser _SalsaPrefabToSpawn;
	[SerializeField] private SalsaSpawnPoint _SalsaSpawnPoint;
	[SerializeField] private GameObject _HowToPourSalsaInstruction;

	[SerializeField] private GameObject _SalsaOverfillWarning;
	[SerializeField] private GameObject _DropSalsaInstruction;
	private SalsaDispenser _InstantiatedSalsa;

	[Header("Destroy Order")]
	[SerializeField] private GameObject _SalsaTacoMistakeInstruction;
	[SerializeField] private GameObject _PushDestroyVFX;
	private GameObject _DestroyOrderObject;
	[Header("Finish Order")]
	[SerializeField] private GameObject _PullCordVFX;
	[SerializeField] private GameObject _PullCordInstruction;
	private OrderUpPulley _PullCord;

	[Header("Start Game")]
	[SerializeField] private GameObject _GetReadyToPlayInstruction;
	[SerializeField] private GameObject _StartGameVFX;

	private bool _ShouldShowPickupSalsa = true;

	#endregion //unity insepctor variables

	#region unity lifecycle

	/// <summary>
	/// As a coroutine, Start can wait for the end of the first frame before finding "DestroyOrder",
	/// enabling its TrashButton and hiding it. OnSalsaFail shows that object again and relies on
	/// this assignment.
	/// </summary>
	private IEnumerator Start()
	{
		_PullCord = GameObject.Find("Bell_Chain").GetComponent<OrderUpPulley>();
		int tutorialAchievementValue = 0;
		if(PersistentData.Instance.TryGetAchievementValue("Tutorial", "ThirdRun", out tutorialAchievementValue) && tutorialAchievementValue > 0)
		{
			HandlePullCordSelected();
		}
		else
		{
			GameInstance.Instance.UICanvas.SetActive(false);
			_SalsaSpawnPoint.OnOccupiedStatusChanged += OnSalsaSpawnPointStatusChanged;
			_SalsaSpawnPoint.SetAndSpawn(_SalsaPrefabToSpawn);
			_StagingTaco.OnSalsaFail += OnSalsaFail;
			
			yield return new WaitForEndOfFrame();
			GameObject order = GameObject.Find("DestroyOrder");
			order.GetComponentInChildren<TrashButton>().enabled = true;
			_DestroyOrderObject = order;
			_DestroyOrderObject.SetActive(false);
		}
	}

	private void OnSalsaSpawnPointStatusChanged(SalsaSpawnPoint inSpawnPoint)
	{
		// Only an occupied spawn point counts. Each new dispenser gets its select and destroy
		// hooks and becomes the tracked instance.
		if(inSpawnPoint.IsOccupied)
		{
			_SalsaExplanation.SetActive(true);
			_PickupSalsaInstruction.SetActive(true);
			_PickupSalsaVFX.SetActive(true);
			_SalsaSpawnPoint.InstaniatedItem.GetComponent<MoveablePhysicsObject>().OnSelected += OnSalsaSelected;
			_SalsaSpawnPoint.InstaniatedItem.OnDestroyed += OnSalsaDestroyed;
			_InstantiatedSalsa = _SalsaSpawnPoint.InstaniatedItem;
		}
	}

	private void OnSalsaSelected()
	{
		// The select and release hooks swap each other, so only one is attached at a time and
		// repeated grabs don't stack handlers.
		_InstantiatedSalsa.GetComponent<MoveablePhysicsObject>().OnSelected -= OnSalsaSelected;
		_InstantiatedSalsa.GetComponent<MoveablePhysicsObject>().OnReleased += OnSalsaReleased;
		_PickupSalsaInstruction.SetActive(false);
		_HowToPourSalsaInstruction.SetActive(true);
	}

	private void OnSalsaReleased()
	{
		_InstantiatedSalsa.GetComponent<MoveablePhysicsObject>().OnReleased -= OnSalsaReleased;
		_InstantiatedSalsa.GetComponent<MoveablePhysicsObject>().OnSelected += OnSalsaSelected;
		_HowToPourSalsaInstruction.SetActive(false);
		_DropSalsaInstruction.SetActive(false);
		// A filled taco means the dispenser is finished, so destroying it no longer respawns one.
		// Otherwise the pick-up prompt returns unless the mistake prompt is showing.
		if(_StagingTaco.CurrentTaco.IsSalsaFilled)
		{
			_SalsaSpawnPoint.InstaniatedItem.OnDestroyed -= OnSalsaDestroyed;
		}
		else if(!_SalsaTacoMistakeInstruction.activeSelf)
		{
			_PickupSalsaInstruction.SetActive(true);
		}
	}

	private void OnSalsaDestroyed()
	{
		_SalsaSpawnPoint.InstantiateItem();
		_PickupSalsaVFX.SetActive(true);
	}

	private void OnSalsaFail()
	{
		// A failed pour blocks finishing the order: the cord is disabled and unhooked, the trash
		// button is shown, and the dispenser's respawn hook is removed until the order is trashed.
		_HowToPourSalsaInstruction.SetActive(false);
		_SalsaTacoMistakeInstruction.SetActive(true);
		_DestroyOrderObject.SetActive(true);
		_PushDestroyVFX.SetActive(true);
		_ShouldShowPickupSalsa = false;
		GameInstance.Instance.HandleOrderTrashed -= HandleOrderTrashed;
		GameInstance.Instance.HandleOrderTrashed += HandleOrderTrashed;
		_SalsaSpawnPoint.InstaniatedItem.OnDestroyed -= OnSalsaDestroyed;
		_PullCordVFX.SetActive(false);
		_PullCordInstruction.SetActive(false);
		_PullCord.enabled = false;
		_PullCord.OnSelected -= HandlePullCordSelected;
	}

	private void HandleOrderTrashed()
	{
		_SalsaTacoMistakeInstruction.SetActive(false);
		_PushDestroyVFX.SetActive(false);
		_DropSalsaInstruction.SetActive(false);
		_PickupSalsaInstruction.SetActive(true);
		// Called directly to spawn a fresh dispenser, because OnSalsaFail removed the destroy hook
		// that would otherwise do it.
		OnSalsaDestroyed();
	}

	private void HandleGameSessionStarted(GameSession inSession)
	{
		PersistentData.Instance.SetItemAvailability("Verde", "Verde00", (int)ItemIndicator.OWNED);
		GameInstance.Instance.HandleItemPurchaseSuccessful(  "Verde", "Verde00");
		PersistentData.Instance.UpdateAchievementValue("Tutorial", "ThirdRun", 1, true);
		PersistentData.Instance.UpdateAchievementValue("Shop", "Verde00", 1, true);
		List<string> addedRecipes;
		RecipeManager.Instance.CheckRecipeUnlocks(out addedRecipes);
		Destroy(this.gameObject);
	}
	
	private void HandlePullCordSelected()
	{
		_PickupSalsaInstruction.SetActive(false);
		_SalsaExplanation.SetActive(false);
		_PullCord.OnSelected -= HandlePullCordSelected;
		_PullCord.enabled = false;
		_PullCordVFX.SetActive(false);
		_PullCordInstruction.SetActive(false);
		GameInstance.Instance.UICanvas.SetActive(true);
		GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
		_GetReadyToPlayInstruction.SetActive(true);
		_StartGameVFX.SetActive(true);
		Destroy(_StagingTaco);
		// Nulling the field stops Update's check. On the completed path this also happens before
		// any salsa setup runs.
		_StagingTaco = null;
		GameSession session = FindObjectOfType<GameSession>();
		session._MaxCustomersServed = 4;
	}

	private void OnDestroy()
	{
		// The spawn point may hold no dispenser, hence the null check before unhooking.
		if(_SalsaSpawnPoint.InstaniatedItem != null)
		{
			_SalsaSpawnPoint.InstaniatedItem.OnDestroyed -= OnSalsaDestroyed;
		}
		GameInstance.Instance.HandleOrderTrashed -= HandleOrderTrashed;
		GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
	}

	private void Update()
	{
		// The two instruction checks keep this from re-subscribing every frame. The cord stage
		// starts only while the cord prompt is hidden and the get-ready prompt has not been shown.
		if(_StagingTaco != null && _StagingTaco.CurrentTaco.IsSalsaFilled && !_PullCordInstruction.activeSelf && !_GetReadyToPlayInstruction.activeSelf)
		{
			_SalsaExplanation.SetActive(false);
			_PullCord.OnSelected += HandlePullCordSelected;
			_PullCordVFX.SetActive(true);
			_PullCordInstruction.SetActive(true);
			_PullCord.enabled = true;
		}
	}

	#endregion //unity lifecycle
}
