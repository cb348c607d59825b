/*
 * Runs a tutorial step that walks the player through buying the soda machine from the tablet shop.
 * It is skipped when the persistent "Tutorial"/"GoBuySodaMachine" achievement is already above
 * zero. Start hides the main UI canvas and subscribes to tool pick-up, tool set-down and tablet
 * page-switch events, and each page switch shows the instruction object for that page. Reaching
 * the listing page adds the purchase handler, and buying "SodaMachine00" records the achievement
 * and re-enables the tablet. Setting the tablet down ends the step and destroys this object, and
 * its OnDestroy removes whatever handlers remain.
 */
using UnityEngine;

public class GoBuySodaMachine : MonoBehaviour {

	#region Unity Inspector Variables

	[Header("Tablet Tutorial")]
	[SerializeField] private GameObject _PickUpTabletInstruct;
	[SerializeField] private GameObject _ContinueFromWrapupInstruct;
	[SerializeField] private GameObject _ClickShopInstruct;
	[SerializeField] private GameObject _ClickSodaMachineInstruct;
	[SerializeField] private GameObject _SodaMachineListingInstruct;
	[SerializeField] private GameObject _OnBoughtInstruct;

	#endregion //Unity Inspector Variables

	#region Unity Lifecycle

	private void Start()
	{
		int value = 0;
		// A completed step returns before any handler is added and leaves the canvas visible;
		// OnDestroy's later removals are then no-ops, since removing an absent C# delegate does
		// nothing.
		if(PersistentData.Instance.TryGetAchievementValue("Tutorial", "GoBuySodaMachine", out value) && value > 0){ return; }
		GameInstance.Instance.UICanvas.SetActive(false);

		// If the tablet is already held, no pick-up prompt appears, and the shop prompt waits for
		// a switch to the Home page.
		if(GameInstance.Instance.CurrentToolManager.CurrentTool != ToolManager.ToolType.UITablet)
		{
			_PickUpTabletInstruct.SetActive(true);
		}

		GameInstance.Instance.CurrentUITabletManager.OnPageSwitch += OnPageSwitch;
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
	}

	#endregion //Unity Lifecycle

	#region Non-Unity Lifecycle

	private void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
		if(inToolType == ToolManager.ToolType.UITablet)
		{
			// TabletEnabled stays false from pick-up (and again on each return Home) until
			// HandlePurchaseSuccessful sets it true.
			GameInstance.Instance.CurrentToolManager.TabletEnabled = false;
			_PickUpTabletInstruct.SetActive(false);
			_ClickShopInstruct.SetActive(true);
		}
	}

	private void HandleToolSetDown(ToolManager.ToolType inToolType)
	{
		// Setting the tablet down ends the step whether or not the purchase happened: every
		// instruction is hidden, the canvas returns, and the next tutorial prefab is loaded from
		// Resources before this object is destroyed.
		if(inToolType == ToolManager.ToolType.UITablet)
		{
			_ContinueFromWrapupInstruct.SetActive(false);
			_ClickShopInstruct.SetActive(false);
			_ClickSodaMachineInstruct.SetActive(false);
			_SodaMachineListingInstruct.SetActive(false);
			_OnBoughtInstruct.SetActive(false);
			GameInstance.Instance.UICanvas.SetActive(true);
			Instantiate(Resources.Load("Tutorial/FourthRun"));
			Destroy(this.gameObject);
		}
	}

	private void OnPageSwitch(UITabletManager.State inState)
	{
		if(inState == UITabletManager.State.ShopEquipment)
		{
			_ClickShopInstruct.SetActive(false);
			_ClickSodaMachineInstruct.SetActive(true);
			_SodaMachineListingInstruct.SetActive(false);
		}
		else if(inState == UITabletManager.State.Listing)
		{
			_ClickSodaMachineInstruct.SetActive(false);
			_SodaMachineListingInstruct.SetActive(true);
			// Removed first, so repeated visits to the listing page add the handler only once.
			GameInstance.Instance.HandleItemPurchaseSuccessful -= HandlePurchaseSuccessful;
			GameInstance.Instance.HandleItemPurchaseSuccessful += HandlePurchaseSuccessful;
		}
		else if(inState == UITabletManager.State.Home)
		{
			_ClickShopInstruct.SetActive(true);
			_ContinueFromWrapupInstruct.SetActive(false);
			_ClickSodaMachineInstruct.SetActive(false);
			GameInstance.Instance.CurrentToolManager.TabletEnabled = false;
		}
	}

	private void HandlePurchaseSuccessful(string parent, string id)
	{
		// Both the parent category and the item id must match, so buying any other item leaves the
		// listing prompt showing.
		if(parent == "SodaMachine" && id == "SodaMachine00")
		{
			_SodaMachineListingInstruct.SetActive(false);
			_OnBoughtInstruct.SetActive(true);
			// Storing 1 here is what makes Start return early on later loads.
			PersistentData.Instance.UpdateAchievementValue("Tutorial", "GoBuySodaMachine", 1, true);
			GameInstance.Instance.CurrentToolManager.TabletEnabled = true;
			GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
			GameInstance.Instance.HandleItemPurchaseSuccessful -= HandlePurchaseSuccessful;
		}
	}

	/// <summary>
	/// The page and purchase handlers are also removed on a successful purchase; they are removed
	/// here too, for a step that ends before the purchase.
	/// </summary>
	private void OnDestroy()
	{
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
		GameInstance.Instance.HandleItemPurchaseSuccessful -= HandlePurchaseSuccessful;
	}

	#endregion //Non-Unity Lifecycle
}
