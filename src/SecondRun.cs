/*
 * Drives the cebolla-chopping tutorial run as a chain of event handlers, where each stage hides
 * the previous instruction, shows the next, and subscribes the handler for the following stage.
 * The player picks up the spawned cebolla, drops it on the chopping block, picks up the knife,
 * chops, picks up the chopped item, stages it, and pulls the cord to finish the order. If the
 * cebolla is destroyed before it is staged, HandleCebollaDestroyed asks the spawn point for a new
 * one. When the persistent SecondRun achievement is already set, Start jumps straight to the cord
 * stage. Starting the game session grants the Onion item and records the achievement.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecondRun : MonoBehaviour {

	#region Unity Inspector Variables

	[SerializeField] private GameObject _PickupObjectInstruction;
	[SerializeField] private GameObject _SetDownObjectInstruction;

	[Header("Explanation")]
	[SerializeField] private GameObject _ConExplanation;

	[Header("Cebolla")]
	[SerializeField] private GameObject _PickupCebollaInstruction;
	[SerializeField] private ItemSpawnPoint _TutorialCebolla;
	[SerializeField] private GameObject _PickupCebollaVFX;

	[Header("Chopping")]
	[SerializeField] private GameObject _DropOnChoppingBlockInstruction;
	[SerializeField] private GameObject _PickupKnifeInstruction;
	[SerializeField] private GameObject _PickupKnifeVFX;
	[SerializeField] private GameObject _ChopCebollaInstruction;
	[SerializeField] private GameObject _PickupChoppedCebollaInstruction;
	/// <summary>
	/// Found in Start only on the tutorial path, which is why OnDestroy checks the block for null.
	/// </summary>
	private ChoppingBlock _ChoppingBlock;
	private ToolSelector _KnifeSelector;

	[Header("Finish Order")]
	[SerializeField] private GameObject _PullCordVFX;
	[SerializeField] private GameObject _PullCordInstruction;
	[SerializeField] private StagingTaco _StagingTaco;
	private OrderUpPulley _PullCord;

	[Header("Start Game")]
	[SerializeField] private GameObject _GetReadyToPlayInstruction;
	[SerializeField] private GameObject _StartGameVFX;

	#endregion //Unity Inspector Variables

	#region Private Member Variables

	private ItemInfo _SpawnedCebolla;
	private ChoppableItem _ChoppableItem;
	/// <summary>
	/// Set when the achievement was already recorded; HandlePullCordSelected reads it to skip the
	/// get-ready instruction.
	/// </summary>
	private bool _TutorialCompleted = false;

	#endregion //Private Member Variables

	#region Unity Lifecycle

	private void Start()
	{
		// The cord is looked up on both paths because HandlePullCordSelected and OnDestroy use it
		// unconditionally.
		_PullCord = GameObject.Find("Bell_Chain").GetComponent<OrderUpPulley>();
		int value = 0;
		if(PersistentData.Instance.TryGetAchievementValue("Tutorial", "SecondRun", out value) && value > 0)
		{
			_TutorialCompleted = true;
			HandlePullCordSelected();
		}
		else
		{
			_ChoppingBlock = FindObjectOfType<ChoppingBlock>();
			GameInstance.Instance.UICanvas.SetActive(false);
			GameObject knifeSpawner = GameObject.Find("RightHandedKnifeSpawner");
			_KnifeSelector = knifeSpawner.GetComponentInChildren<ToolSelector>();
			_TutorialCebolla.OnOccupiedStatusChanged -= OnCebollaSpawned;
			_TutorialCebolla.OnOccupiedStatusChanged += OnCebollaSpawned;
			_TutorialCebolla.gameObject.SetActive(true);
		}
	}

	private void HandleCebollaDestroyed()
	{
		_TutorialCebolla.InstantiateItem();
		_PickupCebollaVFX.SetActive(true);
	}

	private void OnCebollaSpawned(ItemSpawnPoint inSpawnPoint)
	{
		_PickupCebollaInstruction.SetActive(true);
		_PickupChoppedCebollaInstruction.SetActive(false);
		_SpawnedCebolla = inSpawnPoint.InstaniatedItem;
		// Each new cebolla re-runs this method, so the handlers are removed before being added to
		// keep exactly one subscription.
		GameInstance.Instance.HandleChoosableItemSelected -= OnCebollaSelected;
		GameInstance.Instance.HandleChoosableItemReleased -= OnCebollaReleased;
		GameInstance.Instance.HandleChoosableItemSelected += OnCebollaSelected;
		GameInstance.Instance.HandleChoosableItemReleased += OnCebollaReleased;
	}

	private void OnCebollaSelected(ChoosableItem inChoosable)
	{
		// Matching on BaseItemInfo against the most recently spawned cebolla means any other
		// picked-up item is ignored.
		if(inChoosable.BaseItemInfo == _SpawnedCebolla)
		{
			_ConExplanation.SetActive(false);
			_PickupCebollaVFX.SetActive(false);
			// Destroying the held cebolla now triggers a respawn. The selected handler
			// unsubscribes so later pick-ups don't re-run this stage, while the released handler
			// stays attached.
			_SpawnedCebolla.GetComponentInChildren<ChoosableItem>().OnDestroyed -= HandleCebollaDestroyed;
			_SpawnedCebolla.GetComponentInChildren<ChoosableItem>().OnDestroyed += HandleCebollaDestroyed;
			GameInstance.Instance.HandleChoosableItemSelected -= OnCebollaSelected;
			_PickupCebollaInstruction.SetActive(false);
			_DropOnChoppingBlockInstruction.SetActive(true);
			_ChoppingBlock.OnChoppableSet -= OnChoppableSet;
			_ChoppingBlock.OnChoppableSet += OnChoppableSet;
		}
	}

	private void OnCebollaReleased(ChoosableItem inChoosable)
	{
		// Still subscribed after selection, so each release of the current cebolla brings back the
		// pick-up prompt.
		if(inChoosable.BaseItemInfo == _SpawnedCebolla)
		{
			_PickupCebollaInstruction.SetActive(true);
			_DropOnChoppingBlockInstruction.SetActive(false);
		}
	}

	private void OnChoppableSet(ChoppableItem inChoppableItem)
	{
		// The knife selector is enabled only once something is on the block. This handler removes
		// itself at the end, so later placements don't repeat the stage.
		_KnifeSelector.enabled = true;
		_PickupKnifeVFX.SetActive(true);
		_PickupKnifeInstruction.SetActive(true);
		_PickupCebollaInstruction.SetActive(false);
		_ChoppableItem = inChoppableItem;
		GameInstance.Instance.HandleChoppingComplete -= HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.HandleChoppingComplete += HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
		_ChoppingBlock.OnChoppableSet -= OnChoppableSet;
	}

	private void HandleChoppingComplete(ChoppableItem inChoppable)
	{
		// Only the chop of the item recorded in OnChoppableSet advances the tutorial.
		if(inChoppable == _ChoppableItem)
		{
			_ChopCebollaInstruction.SetActive(false);
			// After chopping, the respawn hook moves from the ChoosableItem to the StagingItem.
			// Both are found under the choppable's parent even when inactive, so losing the
			// chopped cebolla also respawns one.
			inChoppable.transform.parent.GetComponentInChildren<ChoosableItem>(true).OnDestroyed -= HandleCebollaDestroyed;
			inChoppable.transform.parent.GetComponentInChildren<StagingItem>(true).OnDestroyed -= HandleCebollaDestroyed;
			inChoppable.transform.parent.GetComponentInChildren<StagingItem>(true).OnDestroyed += HandleCebollaDestroyed;
			GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
			GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
			_PickupChoppedCebollaInstruction.SetActive(true);
		}
	}

	private void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
		if(inToolType == ToolManager.ToolType.Knife)
		{
			_PickupKnifeVFX.SetActive(false);
			_ChopCebollaInstruction.SetActive(true);
			_PickupKnifeInstruction.SetActive(false);
		}
	}

	private void HandleToolSetDown(ToolManager.ToolType inToolType)
	{

	}

	private void HandleStagingItemSelected(StagingItem inStagingItem)
	{
		_PickupChoppedCebollaInstruction.SetActive(false);
		// Picking up any staging item advances the stage and attaches the respawn hook to that
		// item.
		GameInstance.Instance.HandleItemStaged += HandleItemStaged;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		inStagingItem.OnDestroyed -= HandleCebollaDestroyed;
		inStagingItem.OnDestroyed += HandleCebollaDestroyed;
	}

	private void HandleItemStaged(ItemInfo inItemInfo)
	{
		// Once the cebolla is staged it no longer triggers a respawn. The cord is then enabled so
		// pulling it calls HandlePullCordSelected.
		inItemInfo.gameObject.GetComponentInChildren<StagingItem>(true).OnDestroyed -= HandleCebollaDestroyed;
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		_ConExplanation.SetActive(false);
		_PullCordVFX.SetActive(true);
		_PullCordInstruction.SetActive(true);
		_PullCord.OnSelected += HandlePullCordSelected;
		_PullCord.enabled = true;
		// This destroys only the ItemSpawnPoint component, not its GameObject.
		Destroy(_TutorialCebolla);
	}

	private void HandlePullCordSelected()
	{
		_ConExplanation.SetActive(false);
		_PullCord.enabled = false;
		_PullCordVFX.SetActive(false);
		_PullCordInstruction.SetActive(false);
		// On both paths this restores the canvas, waits for the session to start, destroys the
		// StagingTaco component and caps the session at 4 customers served.
		GameInstance.Instance.UICanvas.SetActive(true);
		GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
		if(!_TutorialCompleted)
		{
			_GetReadyToPlayInstruction.SetActive(true);
		}
		_StartGameVFX.SetActive(true);
		Destroy(_StagingTaco);
		GameSession session = FindObjectOfType<GameSession>();
		session._MaxCustomersServed = 4;
	}

	private void HandleGameSessionStarted(GameSession inSession)
	{
		// Grants Onion00, invokes the purchase-success delegate directly as if it had been bought,
		// and rechecks recipe unlocks. The SecondRun value stored here makes later Starts take the
		// completed path.
		PersistentData.Instance.SetItemAvailability("Onion", "Onion00", (int)ItemIndicator.OWNED);
		GameInstance.Instance.HandleItemPurchaseSuccessful(  "Onion", "Onion00");
		List<string> addedRecipes;
		RecipeManager.Instance.CheckRecipeUnlocks(out addedRecipes);
		PersistentData.Instance.UpdateAchievementValue("Tutorial", "SecondRun", 1, true);
		PersistentData.Instance.UpdateAchievementValue("Shop", "Onion00", 1, true);
		Destroy(this.gameObject);
	}

	private void OnDestroy()
	{
		// Removes every handler this class can add; any that were never added are removed
		// harmlessly.
		_PullCord.OnSelected -= HandlePullCordSelected;
		GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
		GameInstance.Instance.HandleChoppingComplete -= HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.HandleChoosableItemSelected -= OnCebollaSelected;
		GameInstance.Instance.HandleChoosableItemReleased -= OnCebollaReleased;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
		if(_ChoppingBlock != null)
		{
			_ChoppingBlock.OnChoppableSet -= OnChoppableSet;
		}
	}

	#endregion //Unity Lifecycle
}
