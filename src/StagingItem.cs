/*
 * Wraps a grabbable ingredient or cup. It listens to MoveablePhysicsObject selection and release
 * and relays both to GameInstance's staging events. It swaps between default and highlight
 * materials on pointer hover and toggles the hand indicator objects. The first pickup swaps the
 * pre-pickup collider for the post-pickup one and starts a countdown that runs whenever the object
 * is not held. An item left unheld for _TimeToDestroy seconds is destroyed with its parent,
 * leaving a detached particle effect. Item type, name and info come from the ItemInfo on this
 * object or a parent, and burnt material variants come from a parent BurntItem.
 */
using DaydreamElements.ObjectManipulation;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class StagingItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private ParticleSystem _ParticleSystem;

	[SerializeField]
	private MoveablePhysicsObject _MoveablePhysicsObject;
	[SerializeField]
	private Collider _PrePickupCollider;
	[SerializeField]
	private Collider _PostPickupCollider;
	[SerializeField]
	private Collider _ColliderToToggleOnPickup;

	[Header("Visuals")]
	[SerializeField]
	private Material _DefaultMaterial;
	[SerializeField]
	private Material _HighlightMaterial;
	[SerializeField]
	private Color _MaterialColor = Color.white;
	[SerializeField]
	private List<Renderer> _Renderers = new List<Renderer>();

	[SerializeField]
	private GameObject _TutorialText;

	[SerializeField]
	private GameObject _HighlightSlothHand;
	[SerializeField]
	private GameObject _SelectedSlothHand;

	[Header("Destruction")]
	[SerializeField]
	private float _TimeToDestroy = 5f;
	[SerializeField]
	private ParticleSystem _DestructionParticle;
	[SerializeField]
	private GameObject _ObjectToDestroyImmediatley;
	

	/// <summary>
	/// Counts seconds spent not held since the last pickup. With the default 5, an item dropped and
	/// left alone is destroyed 5 seconds later.
	/// </summary>
	private float _DestructionTimer;

	public bool IsBurned { get; set; }

	private bool _IsHighlighted;
	private bool _IsSelected;

	/// <summary>
	/// Stays true once set, so the collider swap happens only on the first pickup and the
	/// destruction countdown keeps running for the rest of the item's life.
	/// </summary>
	private bool _HasBeenSelected;

	public Action OnDestroyed;
   
    private void Start()
	{
		_MoveablePhysicsObject.OnSelected += OnSelected;
		_MoveablePhysicsObject.OnReleased += OnReleased;

		if (_ParticleSystem != null)
			_ParticleSystem.gameObject.SetActive(true);
	}

    private void OnDestroy()
    {
		if (OnDestroyed != null)
			OnDestroyed();
    }

    /// <summary>
    /// Puts back the default material and colour so a disabled item does not stay highlighted.
    /// </summary>
    private void OnDisable()
    {
		foreach (Renderer renderer in _Renderers)
        {
			// Once the parent reports burnt, _DefaultMaterial is replaced by the burnt material
			// and keeps it from then on.
			if (GetComponentInParent<BurntItem>() != null && GetComponentInParent<BurntItem>().IsBurnt)
				_DefaultMaterial = GetComponentInParent<BurntItem>()._BurntMat;

			renderer.material = _DefaultMaterial;
			renderer.material.SetColor("_Color", _MaterialColor);
		}
	}

    private void DestroyItem()
	{

		//Play Item destruction particle
		_DestructionParticle.gameObject.SetActive(true);
		_DestructionParticle.Play();
		// Detaching the particle lets it outlive the parent destroyed below. It is removed 0.1
		// seconds after its main duration.
		_DestructionParticle.gameObject.transform.parent = null;
		Destroy(_DestructionParticle.gameObject, _DestructionParticle.main.duration + 0.1f);

		//Destroy itemgeo and item
		if (transform.parent != null)
			Destroy(transform.parent.gameObject);

		if (_ObjectToDestroyImmediatley != null)
			Destroy(_ObjectToDestroyImmediatley);
	}

	public void SetMaterialColor(Color inColor)
    {
		_MaterialColor = inColor;

		foreach (Renderer renderer in _Renderers)
		{
			renderer.material.SetColor("_Color", _MaterialColor);
		}
	}

	private void OnSelected()
	{
        if (GameInstance.Instance.HandleStagingItemSelected != null)
			GameInstance.Instance.HandleStagingItemSelected.Invoke(this);

		_IsSelected = true;
		_IsHighlighted = false;

		if (_ColliderToToggleOnPickup != null)
			_ColliderToToggleOnPickup.enabled = false;

		if (_ParticleSystem != null)
			_ParticleSystem.gameObject.SetActive(false);

		// The pre-pickup collider is disabled and the post-pickup one enabled only the first time
		// the item is picked up.
		if (!_HasBeenSelected)
        {
			if (_PrePickupCollider != null)
				_PrePickupCollider.enabled = false;

			if (_PostPickupCollider != null)
				_PostPickupCollider.enabled = true;
		}
		_HasBeenSelected = true;

		if (_TutorialText != null && PersistentData.Instance.TutorialPopupsOn)
			_TutorialText.SetActive(true);


		// Every pickup restarts the countdown, so the item is destroyed only after a continuous
		// unheld stretch.
		_DestructionTimer = 0;
		_HighlightSlothHand.SetActive(false);
		_SelectedSlothHand.SetActive(true);

		foreach (Renderer renderer in _Renderers)
		{
			if (GetComponentInParent<BurntItem>() != null && GetComponentInParent<BurntItem>().IsBurnt)
				_DefaultMaterial = GetComponentInParent<BurntItem>()._BurntMat;

			renderer.material = _DefaultMaterial;
			renderer.material.SetColor("_Color", _MaterialColor);
		}

		ShowSpanishSub spanishSub = GetComponent<ShowSpanishSub>();
		if (spanishSub != null)
			spanishSub.enabled = false;

		// Picking up a filling stops it burning. This expects every filling to have a BurntItem in
		// its parents.
		if (BaseItemType == ItemType.Filling)
			GetComponentInParent<BurntItem>().SetIsBurning(false);
	}

	private void OnReleased()
	{
		if (GameInstance.Instance.HandleStagingItemReleased != null)
			GameInstance.Instance.HandleStagingItemReleased.Invoke(this);

		if (_TutorialText != null)
			_TutorialText.SetActive(false);

		if (_ColliderToToggleOnPickup != null)
			_ColliderToToggleOnPickup.enabled = true;

		_SelectedSlothHand.SetActive(false);
		_IsSelected = false;

		ShowSpanishSub spanishSub = GetComponent<ShowSpanishSub>();
		if (spanishSub != null)
			spanishSub.enabled = true;
	}

	private void Update()
	{
		if (_HasBeenSelected)
        {
			// Time accumulates only while the object is not in the Selected state.
			if (_MoveablePhysicsObject.State != BaseInteractiveObject.ObjectState.Selected)
            {
				_DestructionTimer += Time.deltaTime;

				if (_DestructionTimer >= _TimeToDestroy)
				{
					DestroyItem();
				}
			}
		}

	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		// Hover highlighting is skipped while this item or any other object is selected.
		if (!_IsSelected && !GameInstance.Instance.HasObjectSelected)
		{
			foreach (Renderer renderer in _Renderers)
			{
				if (GetComponentInParent<BurntItem>() != null && GetComponentInParent<BurntItem>().IsBurnt)
					_HighlightMaterial = GetComponentInParent<BurntItem>()._BurntHighlightMat;

				renderer.material = _HighlightMaterial;
				renderer.material.SetColor("_Color", _MaterialColor);
			}
			_IsHighlighted = true;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Leaving restores the default look even when another object is selected elsewhere.
		if (!_IsSelected)
		{
			foreach (Renderer renderer in _Renderers)
			{
				if (GetComponentInParent<BurntItem>() != null && GetComponentInParent<BurntItem>().IsBurnt)
					_DefaultMaterial = GetComponentInParent<BurntItem>()._BurntMat;

				renderer.material = _DefaultMaterial;
				renderer.material.SetColor("_Color", _MaterialColor);
			}
			_IsHighlighted = false;
		}
	}

	/// <summary>
	/// Each access searches this object and its parents again, so the nearest ItemInfo wins.
	/// </summary>
	public ItemInfo BaseItemInfo
	{
		get { return GetComponentInParent<ItemInfo>(); }
	}

	public ItemType BaseItemType
	{
		get { return GetComponentInParent<ItemInfo>().TypeOfItem; }
	}

	public string BaseItemName
	{
		get { return GetComponentInParent<ItemInfo>().UniqueName; }
	}
}
