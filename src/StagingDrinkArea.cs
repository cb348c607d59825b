/*
 * Manages the counter's single drink slot. While a drink is held and the slot is empty, highlight
 * particles show. When the drink is released, the surface trigger is switched on. When a drink
 * enters that trigger, the cup is frozen at the placement transform, its item ID is recorded in
 * CurrentDrink, and HandleItemStaged is raised. The trigger is then switched off, so no other
 * drink is accepted until order completion or trashing replaces CurrentDrink with a new Drink.
 * Trashing also destroys the staged cup and shows destruction particles.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class StagingDrinkArea : MonoBehaviour
{
	[SerializeField]
	private Transform _DrinkPlacementTransform;

	[SerializeField]
	private GameObject _ParticleSystem;

	[SerializeField]
	private GameObject _DestructionParticleSystem;

	[SerializeField]
	private ObjectSurfaceTrigger _SurfaceCollider;

	/// <summary>
	/// An empty ItemID means the slot is free, which is the test CanDropItem uses.
	/// </summary>
	private Drink _CurrentDrink;
	public GameObject CurrentDrinkItem { get { return _DrinkItem; } }

	private GameObject _DrinkItem;
    public Drink CurrentDrink { get { return _CurrentDrink; } }

    private void Start()
	{
		_CurrentDrink = new Drink();

		GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
		GameInstance.Instance.HandleStagingItemReleased += HandleStagingItemReleased;

		GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
		GameInstance.Instance.HandleOrderTrashed += HandleOrderTrashed;

		_SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
		_SurfaceCollider.OnSurfaceExit += OnSurfaceExit;
	}

    private void Update()
    {
		
    }

    private void OnSurfaceExit(GameObject inObject)
    {
       
    }

    private void OnSurfaceEntered(GameObject inObject)
    {
		StagingItem item = inObject.GetComponent<StagingItem>();

		if (item != null && CanDropItem(item))
		{
			//Save Drink data
			_CurrentDrink.ItemID = item.BaseItemName;

			// Disabling the staging and movement components and making the body kinematic keeps
			// the cup from being grabbed again or falling after it is snapped into place.
			item.enabled = false;
			item.GetComponent<MoveablePhysicsObject>().enabled = false;
			item.GetComponent<Rigidbody>().isKinematic = true;

			item.transform.SetPositionAndRotation(_DrinkPlacementTransform.position, _DrinkPlacementTransform.rotation);

			// Turning the trigger off stops later contacts from staging a second cup over this
			// one.
			_SurfaceCollider.gameObject.SetActive(false);

			//change avatar item layer so the slothhand can't interact with it in the middle of its animation
			inObject.layer = (LayerMask.NameToLayer("Default"));

			_DrinkItem = item.transform.gameObject;
			_DrinkItem.GetComponent<DrinkCup>().SetIsStaged();

			//Broadcast Add Item
			if (GameInstance.Instance.HandleItemStaged != null)
				GameInstance.Instance.HandleItemStaged.Invoke(item.BaseItemInfo);
		}
    }

    public bool CanDropItem(StagingItem inStagingItem)
    {
		// For example, a held drink while ItemID is empty returns true. After a cup is staged,
		// ItemID is set and every item returns false, including other drinks.
		if (inStagingItem.BaseItemType == ItemType.Drink && string.IsNullOrEmpty(_CurrentDrink.ItemID))
			return true;

		return false;
	}

    private void HandleOrderComplete(Order inOrder)
    {
		_CurrentDrink = new Drink();
    }

    private void HandleOrderTrashed()
    {
		if (_DrinkItem != null)
        {
			_DestructionParticleSystem.SetActive(true);

			Destroy(_DrinkItem);

			_CurrentDrink = new Drink();
		}
    }

	private void HandleStagingItemReleased(StagingItem inStagingItem)
	{
		// The particles are hidden on any release, whether or not the item was droppable.
		_ParticleSystem.SetActive(false);

		if (CanDropItem(inStagingItem))
        {
			_SurfaceCollider.gameObject.SetActive(true);

			if (inStagingItem.GetComponent<ShowSpanishSub>() != null)
				inStagingItem.GetComponent<ShowSpanishSub>().enabled = false;
		}
	}

	private void HandleStagingItemSelected(StagingItem inStagingItem)
	{
		if (CanDropItem(inStagingItem))
		{
			// While a drink is held the trigger stays off; it is switched on only in
			// HandleStagingItemReleased, so staging happens after the player lets go.
			_SurfaceCollider.gameObject.SetActive(false);
			_ParticleSystem.SetActive(true);
			var main = _ParticleSystem.GetComponent<ParticleSystem>().main;
			// Resets the highlight particles' start colour to white each time they are shown.
			main.startColor = Color.white;
		}
	}
}
