/*
 * Tracks one taco on the plate and what has been added to it. Fillings and toppings arrive through
 * the surface trigger, which is enabled only when an item CanDropItem accepts is released. On
 * entry, the matching "PlatedItems/...Plated" prefab is instantiated under the taco and recorded
 * in CurrentTaco, and the source item is destroyed. Salsa arrives through this object's own
 * trigger instead: first contact creates the plated salsa at zero scale, and keeping the same
 * salsa in contact grows it over _TimeToFillSalsa seconds. A different salsa or too long a pour
 * marks it "Mixed", plays an overflow stretch and raises OnSalsaFail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaydreamElements.ObjectManipulation;
using System.Linq;
using System;

public class StagingTaco : MonoBehaviour
{
	[SerializeField]
	private GameObject _ParticleSystem;
	[SerializeField]
	private GameObject _DestructionParticleSystem;
	[SerializeField]
	private GameObject _SalsaFullLabel;
	[SerializeField]
	private GameObject _SalsaOverfillLabel;
	[SerializeField]
	private GameObject _MixedSalsaSkullVFX;

	[SerializeField]
	private ObjectSurfaceTrigger _SurfaceCollider;

	public Taco CurrentTaco { get { return _CurrentTaco; } }

	private Taco _CurrentTaco;
	/// <summary>
	/// Looked up by scene path in Start, so that object must exist when this taco starts.
	/// </summary>
	private AudioSource _SalsaReadySFX;

	#region Tacofillingvariables

	/// <summary>
	/// Plated instances spawned for fillings and toppings, kept so trashing can destroy them.
	/// </summary>
	private List<GameObject> _StageableToppings = new List<GameObject>();

	private GameObject _Salsa;
	private float _SalsaTimeElapsed;
	/// <summary>
	/// Level time of the most recent pouring frame; Update hides the fill labels
	/// _TimeHelperTextShows seconds after it.
	/// </summary>
	private float _TimeOfLastFill;

	public Action OnSalsaFail;

	/// <summary>
	/// Seconds of pouring needed to fill, extra seconds allowed before an overfill, and seconds the
	/// fill labels stay up after pouring stops.
	/// </summary>
	float _TimeToFillSalsa = 1.5f;
	float _OverfillTimeAllowed = 1.0f;
	float _TimeHelperTextShows = 1.5f;

	#endregion

	private void Start()
	{
		_CurrentTaco = new Taco();

		_SalsaReadySFX = GameObject.Find("Audio/FoodProcessing2").GetComponent<AudioSource>();

		GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
		GameInstance.Instance.HandleOrderTrashed += HandleOrderTrashed;
		GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
		GameInstance.Instance.HandleStagingItemReleased += HandleStagingItemReleased;
		GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;

		_SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
		_SurfaceCollider.OnSurfaceExit += OnSurfaceExit;
	}

	private void OnDestroy()
	{
		GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;
		GameInstance.Instance.HandleOrderTrashed -= HandleOrderTrashed;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleStagingItemReleased -= HandleStagingItemReleased;
		GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }

    private void HandleGameSessionEnded(GameSession inSession)
    {
		Destroy(gameObject);
    }

    private void HandleOrderComplete(Order inOrder)
	{
		//Stop coroutine if completed order quickly before overflow has finished
		StopCoroutine("OverflowExpansion");
	}

	private void HandleOrderTrashed()
	{
		foreach (GameObject gob in _StageableToppings)
		{
			Destroy(gob);
		}

		//play taco destruction particle 
		_DestructionParticleSystem.SetActive(true);

		//Stop potentially still playing overflow coroutine
		StopCoroutine("OverflowExpansion");

		Destroy(_Salsa);
		_SalsaTimeElapsed = 0;
		_TimeOfLastFill = 0;

		// A new Taco empties every slot, so CanDropItem accepts a filling, a salsa and toppings
		// again.
		_CurrentTaco = new Taco();
	}

	private void Update()
    {
		// For example, if the last fill was at 10 seconds, the labels are hidden from 11.5 seconds
		// on. Before any pour they are hidden once the level is 1.5 seconds old.
		if(Time.timeSinceLevelLoad >= _TimeHelperTextShows + _TimeOfLastFill)
        {
			_SalsaFullLabel.SetActive(false);
			_SalsaOverfillLabel.SetActive(false);
		}
    }
    public bool CanDropItem(StagingItem inStagingItem)
    {
		if (inStagingItem != null)
		{
			// A taco takes one filling, one salsa, and each topping name once.
			if (inStagingItem.BaseItemType == ItemType.Filling && string.IsNullOrEmpty(_CurrentTaco.Filling))
				return true;

			if (inStagingItem.BaseItemType == ItemType.Salsa && string.IsNullOrEmpty(_CurrentTaco.Salsa))
				return true;

			if (inStagingItem.BaseItemType == ItemType.Topping && !_CurrentTaco.Toppings.Contains(inStagingItem.BaseItemName))
				return true;
		}


		return false;
	}

    private void OnSurfaceEntered(GameObject inObject)
    {
		StagingItem item = inObject.GetComponent<StagingItem>();

		if (item != null && CanDropItem(item))
        {
			DrinkCup drink = item.GetComponent<DrinkCup>();
			// Drink cups are left for the drink area.
			if (drink != null)
				return;

			string itemName = item.BaseItemName;

			BurntItem burntItem = item.transform.parent.GetComponent<BurntItem>();
			if (burntItem != null && burntItem.IsBurnt)
			{
				// A burnt filling is stored as "Burnt" and loads the burnt plated prefab. A burnt
				// topping is destroyed without being added to the taco.
				itemName = "Burnt";
				//For smoking item particles
				if (item.BaseItemType == ItemType.Topping)
				{
					item.gameObject.SetActive(false);
					Destroy(item.transform.parent.gameObject);
					_ParticleSystem.SetActive(false);
					return;
				}
			}

			// For example, an item named Beans loads "PlatedItems/BeansPlated" as a child of the
			// taco.
			UnityEngine.Object topping = Resources.Load("PlatedItems/" + itemName + "Plated");
			_StageableToppings.Add(Instantiate(topping, transform) as GameObject);

			_ParticleSystem.SetActive(false);

			//Broadcast Add Item
			if (GameInstance.Instance.HandleItemStaged != null)
				GameInstance.Instance.HandleItemStaged.Invoke(item.BaseItemInfo);

			// Salsa is not recorded here; the trigger callbacks below record it.
			if (item.BaseItemType == ItemType.Filling)
				_CurrentTaco.Filling = itemName;
			else if (item.BaseItemType == ItemType.Topping)
				_CurrentTaco.Toppings.Add(itemName);

			item.gameObject.SetActive(false);

			// Destroys the item's parent root, which removes the hidden item with it.
			Destroy(item.transform.parent.gameObject);
		}
	}

	private void OnSurfaceExit(GameObject inObject)
    {
    }

    private void OnTriggerEnter(Collider inStagingItemCollider)
	{
		// GetComponent can return null for non-item colliders; CanDropItem returns false for null.
		if(CanDropItem(inStagingItemCollider.GetComponent<StagingItem>()))
        {
			_ParticleSystem.SetActive(true);
		}

		ItemInfo stagingItem = inStagingItemCollider.GetComponent<ItemInfo>();

		// The first contact frame creates the salsa here; OnTriggerStay has the same branch for
		// contacts that begin while the salsa is empty.
		if (stagingItem != null && stagingItem.TypeOfItem == ItemType.Salsa && string.IsNullOrEmpty(_CurrentTaco.Salsa))
		{

			_CurrentTaco.Salsa = stagingItem.UniqueName;

			UnityEngine.Object obj = Resources.Load("PlatedItems/" + stagingItem.UniqueName + "Plated");
			_Salsa = Instantiate(obj, transform) as GameObject;
			// Starts at zero scale and grows with pour time in OnTriggerStay.
			_Salsa.transform.localScale = Vector3.zero;

			//Broadcast Add Item
			if (GameInstance.Instance.HandleItemStaged != null)
				GameInstance.Instance.HandleItemStaged.Invoke(stagingItem);
		}
	}


	private void OnTriggerStay(Collider inOther)
	{
		// Once the salsa is "Mixed", further pouring has no effect.
		if (_CurrentTaco != null && _CurrentTaco.Salsa != "Mixed")
		{
			ItemInfo stagingItem = inOther.GetComponent<ItemInfo>();

			if (stagingItem != null && stagingItem.TypeOfItem == ItemType.Salsa)
			{
				if (string.IsNullOrEmpty(_CurrentTaco.Salsa))
				{
					_CurrentTaco.Salsa = stagingItem.UniqueName;

					UnityEngine.Object obj = Resources.Load("PlatedItems/" + stagingItem.UniqueName + "Plated");
					_Salsa = Instantiate(obj, transform) as GameObject;
					_Salsa.transform.localScale = Vector3.zero;
				}
				else
				{
					// Pouring a second kind of salsa onto the first counts as a mix failure.
					if (stagingItem.UniqueName != _CurrentTaco.Salsa)
					{
						HandleSalsaFail(true);

					} else {

						_SalsaTimeElapsed += Time.deltaTime;
						_TimeOfLastFill = Time.timeSinceLevelLoad;
						// Time adds up across separate pours. For example, 0.75 seconds gives
						// scale 0.5, and 1.5 seconds gives full size.
						float newSalsaSize = Mathf.Lerp(0, 1, _SalsaTimeElapsed / _TimeToFillSalsa);

						_Salsa.transform.localScale = Vector3.one * newSalsaSize;

						// From 1.5 to 2.5 seconds the salsa counts as filled; at 2.5 seconds or
						// more it is an overfill.
						if (_SalsaTimeElapsed >= _TimeToFillSalsa)
						{
							//Salsa Completed but only allow for time to overfill
							if (_SalsaTimeElapsed < _TimeToFillSalsa + _OverfillTimeAllowed)
							{
								_CurrentTaco.IsSalsaFilled = true;
								// Checking the label means the ready sound plays once each time
								// the label is shown, not every frame.
								if(_SalsaFullLabel.activeSelf == false)
                                {
									_SalsaFullLabel.SetActive(true);
									_SalsaReadySFX.Play();
								}
								
							}
							//Handle if we've overfilled Salsa
							else
							{
								_SalsaFullLabel.SetActive(false);
								_SalsaOverfillLabel.SetActive(true);
								// Records an overfill with the session achievement manager before
								// failing the salsa.
								SessionAchievementManager.Instance.UpdateAchievementValue("Beverage", "Overfilled", 1);
								HandleSalsaFail(false);
							}
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the salsa to full size, marks it "Mixed" and not filled, and starts the overflow
	/// stretch. Only a mix failure adds the skull effect and the brown material.
	/// </summary>
	private void HandleSalsaFail(bool inFailFromMix)
	{
		//Cap Salsa Size to 100%
		_Salsa.transform.localScale = Vector3.one;

		_CurrentTaco.Salsa = "Mixed";

		if(inFailFromMix)
        {
			_MixedSalsaSkullVFX.SetActive(true);
			_Salsa.GetComponentInChildren<Renderer>().material = Resources.Load("PlatedItems/Taco_Toppings_BrownSalsa_Mat") as Material;

        }
		StartCoroutine("OverflowExpansion", 1.1f);
		_CurrentTaco.IsSalsaFilled = false;

		if (OnSalsaFail != null)
			OnSalsaFail();
	}

	IEnumerator OverflowExpansion(float inTimeOfOverflow)
	{
		float timeElapsed = 0;
		while (timeElapsed < inTimeOfOverflow)
		{
			float lerpVal = timeElapsed / inTimeOfOverflow;
			// Widens x to 1.35 and z to 1.15 while y stays at 1. For example, halfway through the
			// 1.1 second run gives x 1.175 and z 1.075.
			_Salsa.transform.localScale = new Vector3(Mathf.Lerp(1, 1.35f, lerpVal), 1, Mathf.Lerp(1, 1.15f, lerpVal));
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		// Sets the final size exactly, since the loop can end short of a lerp value of 1.
		_Salsa.transform.localScale = new Vector3(1.35f, 1, 1.15f);
	}

	private void OnTriggerExit(Collider other)
	{
		// Any collider leaving hides the drop particles and both salsa labels.
		_ParticleSystem.SetActive(false);
		_SalsaFullLabel.SetActive(false);
		_SalsaOverfillLabel.SetActive(false);
	}

	private void HandleStagingItemSelected(StagingItem inStagingItem)
    {
		// Any selection closes the drop surface; release reopens it only for an item this taco can
		// still take.
		_SurfaceCollider.gameObject.SetActive(false);
	}

	private void HandleStagingItemReleased(StagingItem inStagingItem)
    {
		if (CanDropItem(inStagingItem))
		{
			_SurfaceCollider.gameObject.SetActive(true);
		}
	}
}
/// <summary>
/// Plain data for one taco as staged or ordered; Toppings starts empty, so Contains and Add can be
/// used right away.
/// </summary>
public class Taco
{
	public string TacoName;
	public string Filling;
	public string Salsa;
	public string SinCon;
	public List<string> Toppings = new List<string>();
	public bool IsSalsaFilled;
}
