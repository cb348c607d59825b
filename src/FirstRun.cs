/*
 * Runs a first-play tutorial as a chain of one-step handlers: pick up and set down a postcard,
 * take the asada from a spawn point, chop it with the knife, cook it on the cooktop with the pan,
 * stage it, then pull the cord to start a session. Each handler switches instruction and VFX
 * objects on or off and subscribes the next handler to events on scene objects or on
 * GameInstance.Instance, often removing a handler before adding it so it is registered only once.
 * Start jumps straight to the final pull-cord step when the persisted "Tutorial"/"FirstRun"
 * achievement value is above zero. When a session starts, the tutorial grants starting items,
 * records the achievement and destroys its own GameObject, and OnDestroy then removes the
 * GameInstance subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirstRun : MonoBehaviour {

	[SerializeField]
	private GameObject _PickupObjectInstruction;
	[SerializeField]
	private GameObject _SetDownObjectInstruction;

	/// <summary>
	/// Found by name in Start and hidden there; only HandlePullCordSelected shows it again.
	/// </summary>
	private GameObject _MapCanvas;
	
	[Header("Postcard")]
	[SerializeField]
	private GameObject _PickupPostcardInstruction;
	[SerializeField]
	private GameObject _PickupPostcardVFX;
	[SerializeField]
	private DaydreamElements.ObjectManipulation.MoveablePhysicsObject _FirstPostCardToPickUp;
	[SerializeField]
	private GameObject _SetDownPostcardInstruction;

	/// <summary>
	/// Set on the first postcard pickup so the body of OnFirstPostcardPickedUp runs only once.
	/// </summary>
	private bool _HasSelectedPostcard;

	[Header("Asada")]
	[SerializeField]
	private GameObject _PickupAsadaInstruction;
	[SerializeField]
	private ItemSpawnPoint _TutorialAsada;
	[SerializeField]
	private GameObject _PickupAsadaVFX;

	[Header("Chopping")]
	[SerializeField]
	private GameObject _DropOnChoppingBlockInstruction;
	[SerializeField]
	private GameObject _PickupKnifeInstruction;
	[SerializeField]
	private GameObject _PickupKnifeVFX;
	[SerializeField]
	private GameObject _ChopAsadaInstruction;
	
	private ChoppingBlock _ChoppingBlock;

	private ToolSelector _KnifeSelector;

	[Header("Cooking")]
	[SerializeField]
	private GameObject _PickupChoppedMeatInstruction;
	[SerializeField]
	private GameObject _WaitForMeatToCookInstruction;
	[SerializeField]
	private GameObject _PickupCookedItemInstruction;
	[SerializeField]
	private GameObject _PickupPanInstruction;

	[Header("Finish Order")]
	[SerializeField]
	private GameObject _PlateAsada;
	[SerializeField]
	private GameObject _PullCordVFX;
	[SerializeField]
	private GameObject _PullCordInstruction;
	[SerializeField]
	private StagingTaco _StagingTaco;
	
	private OrderUpPulley _PullCord;

	[Header("Start Game")]
	[SerializeField]
	private GameObject _GetReadyToPlayInstruction;
	[SerializeField]
	private GameObject _StartGameVFX;

	private Cooktop _Cooktop;

	private Coroutine _Coroutine;
	private ItemInfo _SpawnedAsada;
	private ChoppableItem _ChoppableItem;

	/// <summary>
	/// True only on the skip path in Start; HandlePullCordSelected then leaves the get-ready
	/// instruction hidden.
	/// </summary>
	private bool _TutorialCompleted;

	void Start ()
	{
		// Looked up before the branch because both paths reach HandlePullCordSelected and
		// OnDestroy, which use _PullCord.
		_PullCord = GameObject.Find ("Bell_Chain").GetComponent<OrderUpPulley> ();
		_ChoppingBlock = FindObjectOfType<ChoppingBlock>();
		_MapCanvas = GameObject.Find("MapCanvas");
		_MapCanvas.SetActive(false);

		int firstRunValue = 0;
		// A missing value or a value of 0 runs the full tutorial; any positive value, such as the
		// 1 written by HandleGameSessionStarted, skips it.
		if (PersistentData.Instance.TryGetAchievementValue ("Tutorial", "FirstRun", out firstRunValue)
		    && firstRunValue > 0) {
			_PickupObjectInstruction.SetActive (false);
			_PickupPostcardInstruction.SetActive (false);
			_FirstPostCardToPickUp.gameObject.SetActive (false);

			_TutorialCompleted = true;
			// Goes directly to the end step, which shows the map canvas and start VFX and caps the
			// session at three customers.
			HandlePullCordSelected ();
		} else {
			_PickupObjectInstruction.SetActive (true);
			_PickupPostcardInstruction.SetActive (true);
			_FirstPostCardToPickUp.OnSelected += OnFirstPostcardPickedUp;

			var knifeSpawner = GameObject.Find ("RightHandedKnifeSpawner");
			// Kept so OnChoppableSet can enable the knife selector once the asada is on the
			// chopping block.
			_KnifeSelector = knifeSpawner.GetComponentInChildren<ToolSelector> ();

			var cooktop = GameObject.Find ("GrillEquipmentSpawner");
			_Cooktop = cooktop.GetComponentInChildren<Cooktop> ();
		}
	}

	private void OnFirstPostcardPickedUp ()
	{
		if(!_HasSelectedPostcard) {
			_FirstPostCardToPickUp.OnSelected -= OnFirstPostcardPickedUp;
			_FirstPostCardToPickUp.OnReleased += OnFirstPostcardReleased;
			_PickupPostcardInstruction.SetActive (false);
			_PickupObjectInstruction.SetActive (false);
			_SetDownObjectInstruction.SetActive (true);
			_PickupPostcardVFX.SetActive (false);
			// The handle is kept so that OnFirstPostcardReleased can stop the wait; a release
			// within 3 seconds means the set-down instruction never appears.
			_Coroutine = StartCoroutine (WaitToShowSetDownMessage ());

			_HasSelectedPostcard = true;
		}
	}

	private IEnumerator WaitToShowSetDownMessage ()
	{
		yield return new WaitForSeconds (3.0f);
		_SetDownPostcardInstruction.SetActive (true);
	}

	private void OnFirstPostcardReleased ()
	{
		StopCoroutine (_Coroutine);
		_FirstPostCardToPickUp.OnReleased -= OnFirstPostcardReleased;
		_SetDownPostcardInstruction.SetActive (false);

		// Removing before adding keeps a single subscription if this path runs more than once.
		_TutorialAsada.OnOccupiedStatusChanged -= OnAsadaSpawned;
		_TutorialAsada.OnOccupiedStatusChanged += OnAsadaSpawned;

		// The handler is subscribed before the spawn point is activated, so status changes raised
		// after activation reach OnAsadaSpawned.
		_TutorialAsada.gameObject.SetActive (true);
	}

	/// <summary>
	/// Runs on each occupied-status change of the spawn point and records the item it now holds;
	/// OnAsadaSelected and OnAsadaReleased compare against that item.
	/// </summary>
	private void OnAsadaSpawned (ItemSpawnPoint inSpawnPoint)
	{
		_PickupAsadaInstruction.SetActive (true);
		_SetDownObjectInstruction.SetActive (false);
		_PickupChoppedMeatInstruction.SetActive (false);
		_SpawnedAsada = inSpawnPoint.InstaniatedItem;

		GameInstance.Instance.HandleChoosableItemSelected -= OnAsadaSelected;
		GameInstance.Instance.HandleChoosableItemReleased -= OnAsadaReleased;
		GameInstance.Instance.HandleChoosableItemSelected += OnAsadaSelected;
		GameInstance.Instance.HandleChoosableItemReleased += OnAsadaReleased;
	}

	/// <summary>
	/// Registered on whichever form of the asada is current (choosable, cookable or staging item),
	/// so losing it at any stage respawns a fresh one and shows the pickup VFX again.
	/// </summary>
	private void HandleAsadaDestroyed()
	{
		_TutorialAsada.InstantiateItem ();
		_PickupAsadaVFX.SetActive (true);
	}

	private void OnAsadaSelected (ChoosableItem inChoosable)
	{
		// GameInstance raises this event for every choosable item, so only the tutorial asada
		// moves the step forward.
		if(inChoosable.BaseItemInfo == _SpawnedAsada) {
			_PickupObjectInstruction.SetActive (false);
			_SetDownObjectInstruction.SetActive (true);
			_PickupAsadaVFX.SetActive (false);

			_SpawnedAsada.GetComponentInChildren<ChoosableItem>().OnDestroyed -= HandleAsadaDestroyed;
			_SpawnedAsada.GetComponentInChildren<ChoosableItem>().OnDestroyed += HandleAsadaDestroyed;

			// Only selection is unsubscribed; OnAsadaReleased stays registered, so dropping the
			// asada before it reaches the block restores the pickup prompt.
			GameInstance.Instance.HandleChoosableItemSelected -= OnAsadaSelected;

			_PickupAsadaInstruction.SetActive (false);
			_DropOnChoppingBlockInstruction.SetActive (true);
			_ChoppingBlock.OnChoppableSet -= OnChoppableSet;
			_ChoppingBlock.OnChoppableSet += OnChoppableSet;
		}
	}

	private void OnAsadaReleased (ChoosableItem inChoosable)
	{
		if(inChoosable.BaseItemInfo == _SpawnedAsada) {
			_SetDownObjectInstruction.SetActive (false);
			_PickupAsadaInstruction.SetActive (true);
			_DropOnChoppingBlockInstruction.SetActive (false);
		}
	}

	private void OnChoppableSet (ChoppableItem inChoppableItem)
	{
		// The knife selector is enabled only now, after the asada has been set on the block.
		_KnifeSelector.enabled = true;

		_PickupKnifeVFX.SetActive(true);
		
		_PickupKnifeInstruction.SetActive (true);
		_PickupAsadaInstruction.SetActive (false);
		// Stored so that HandleChoppingComplete reacts only to this item being chopped.
		_ChoppableItem = inChoppableItem;
		GameInstance.Instance.HandleChoppingComplete -= HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.HandleChoppingComplete += HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
		// One-shot: later choppables set on the block are ignored.
		_ChoppingBlock.OnChoppableSet -= OnChoppableSet;
	}

	/// <summary>
	/// Knife and Pan each clear their own prompt; for any tool type the generic set-down prompt
	/// replaces the pick-up prompt.
	/// </summary>
	private void HandleToolPickedUp (ToolManager.ToolType inToolType)
	{
		if(inToolType == ToolManager.ToolType.Knife) {
			_PickupKnifeVFX.SetActive(false);
			_ChopAsadaInstruction.SetActive (true);
			_PickupKnifeInstruction.SetActive (false);
		} else if (inToolType == ToolManager.ToolType.Pan) {
			_PickupPanInstruction.SetActive (false);
		}
		_PickupObjectInstruction.SetActive (false);
		_SetDownObjectInstruction.SetActive (true);
	}

	private void HandleToolSetDown (ToolManager.ToolType inToolType)
	{
		_SetDownObjectInstruction.SetActive (false);
		if (inToolType == ToolManager.ToolType.Pan) {
			_WaitForMeatToCookInstruction.SetActive (true);
		}
	}

	private void HandleChoppingComplete (ChoppableItem inChoppable)
	{
		if(inChoppable == _ChoppableItem) {
			_ChopAsadaInstruction.SetActive (false);

			// After chopping, destruction tracking moves from the raw choosable to the cookable
			// under the same parent; passing true lets GetComponentInChildren also find inactive
			// children.
			inChoppable.transform.parent.GetComponentInChildren<ChoosableItem> (true).OnDestroyed -= HandleAsadaDestroyed;
			inChoppable.transform.parent.GetComponentInChildren<CookableItem> (true).OnDestroyed -= HandleAsadaDestroyed;
			inChoppable.transform.parent.GetComponentInChildren<CookableItem> (true).OnDestroyed += HandleAsadaDestroyed;

			// Unlike earlier steps, these are added without a prior removal; HandleCookingComplete
			// removes itself, while HandleItemSetOnCooktop stays registered until OnDestroy.
			GameInstance.Instance.HandleCookingComplete += HandleCookingComplete;
			GameInstance.Instance.HandleItemSetOnCooktop += HandleItemSetOnCooktop;
			
			_PickupChoppedMeatInstruction.SetActive (true);
		}
	}

	private void HandleItemSetOnCooktop (CookableItem inItem)
	{
		_WaitForMeatToCookInstruction.SetActive (true);
		_PickupChoppedMeatInstruction.SetActive (false);

		var panSelector = GameObject.Find ("PanToolSelector");
		// The pan tool selector is enabled only once meat is on the cooktop.
		panSelector.GetComponent<ToolSelector>().enabled = true;
		GameInstance.Instance.HandleReadyToFlip += HandleReadyToFlip;
	}

	private void HandleReadyToFlip (CookableItem inCookableItem)
	{
		// One-shot: the first ready-to-flip event swaps the wait prompt for the pick-up-pan
		// prompt.
		GameInstance.Instance.HandleReadyToFlip -= HandleReadyToFlip;
		_WaitForMeatToCookInstruction.SetActive (false);
		_PickupPanInstruction.SetActive (true);
	}

	private void HandleCookingComplete (CookableItem inItem)
	{
		_WaitForMeatToCookInstruction.SetActive (false);
		// The cooked item stops respawning the asada when destroyed; HandleStagingItemSelected
		// moves that tracking to the staging item.
		inItem.OnDestroyed -= HandleAsadaDestroyed;
		GameInstance.Instance.HandleCookingComplete -= HandleCookingComplete;
		_PickupCookedItemInstruction.SetActive (true);

		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
	}

	private void HandleStagingItemSelected (StagingItem inStagingItem)
	{
		_PickupCookedItemInstruction.SetActive (false);
		_PickupObjectInstruction.SetActive (false);
		_PlateAsada.SetActive (true);

		GameInstance.Instance.HandleItemStaged += HandleItemStaged;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		// Removing before adding keeps a single subscription on the staging item.
		inStagingItem.OnDestroyed -= HandleAsadaDestroyed;
		inStagingItem.OnDestroyed += HandleAsadaDestroyed;
	}

	private void HandleItemStaged (ItemInfo inItemInfo)
	{
		_PickupObjectInstruction.SetActive (false);
		_SetDownObjectInstruction.SetActive (false);
		_PlateAsada.SetActive (false);

		// Once the item is staged, destroying it no longer respawns the asada.
		inItemInfo.gameObject.GetComponentInChildren<StagingItem>(true).OnDestroyed -= HandleAsadaDestroyed;

		_PickupCookedItemInstruction.SetActive (false);
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;

		_PullCordVFX.SetActive (true);
		_PullCordInstruction.SetActive (true);
		_PullCord.OnSelected += HandlePullCordSelected;
		_PullCord.enabled = true;

		// Passing a component to Destroy removes only the ItemSpawnPoint component, not its
		// GameObject.
		Destroy(_TutorialAsada);
	}

	void OnDestroy ()
	{
		_PullCord.OnSelected -= HandlePullCordSelected;
		GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
		GameInstance.Instance.HandleChoppingComplete -= HandleChoppingComplete;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.HandleChoosableItemSelected -= OnAsadaSelected;
		GameInstance.Instance.HandleChoosableItemReleased -= OnAsadaReleased;
		GameInstance.Instance.HandleCookingComplete -= HandleCookingComplete; 
		GameInstance.Instance.HandleItemSetOnCooktop -= HandleItemSetOnCooktop; 
		GameInstance.Instance.HandleReadyToFlip -= HandleReadyToFlip;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
	}

	/// <summary>
	/// Shared end step, reached from the cord's OnSelected after staging or directly from Start on
	/// the skip path.
	/// </summary>
	private void HandlePullCordSelected ()
	{
		_PullCord.enabled = false;
		_PullCordVFX.SetActive (false);
		_PullCordInstruction.SetActive (false);

		// HandleGameSessionStarted is subscribed only here, so the tutorial finishes only after
		// this step.
		GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;

		if(!_TutorialCompleted) {
			_GetReadyToPlayInstruction.SetActive (true);
		}

		_MapCanvas.SetActive(true);

		_StartGameVFX.SetActive (true);

		// Destroys the StagingTaco component, not its GameObject.
		Destroy(_StagingTaco);
		var session = FindObjectOfType<GameSession>();
		// Caps the first session at three served customers.
		session._MaxCustomersServed = 3;
	}

	private void HandleGameSessionStarted (GameSession inSession)
	{
		// Grants three of each starting item and raises the purchase event for each, as if they
		// had been bought.
		PersistentData.Instance.SetItemAvailability ("Asada", "Asada00", 3);
		GameInstance.Instance.HandleItemPurchaseSuccessful.Invoke("Asada", "Asada00");
		PersistentData.Instance.SetItemAvailability ("Postcard00", "Postcard00", 3);
		GameInstance.Instance.HandleItemPurchaseSuccessful.Invoke("Postcard00", "Postcard00");

		// Writing 1 makes the next Start take the skip branch.
		PersistentData.Instance.UpdateAchievementValue ("Tutorial", "FirstRun", 1, true);
		PersistentData.Instance.UpdateAchievementValue ("Shop", "Asada00", 1, true);

		List<string> unlockedRecipes;
		RecipeManager.Instance.CheckRecipeUnlocks (out unlockedRecipes);

		// Destroying the GameObject triggers OnDestroy, which removes the remaining subscriptions.
		Destroy (gameObject);
	}
}
