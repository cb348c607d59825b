/*
 * Runs the fryer's cooking sequence as a state machine in Update, driven by FryBasket events,
 * GameInstance tool events and the fried fish. A fish landing in the basket moves Empty to
 * FishInBasket. Setting the basket tool down while it is lowered starts Frying, and the timer
 * reaching _TimeToFry gives FinishedCooking. Setting it down while raised gives
 * WaitingToBePulledFromOil, and taking the fried piece returns to Empty. Start spawns the first
 * fish at a spawn point found by name, and another fish appears there two seconds after it
 * empties. The tool-selection and selection-prevention colliders are switched with the stages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishFryer : MonoBehaviour
{
	public enum Stage
	{
		Empty,
		FishInBasket,
		Frying,
		FinishedCooking,
		WaitingToBePulledFromOil
	}

	[SerializeField]
	private GameObject _TimerDial = null;
	[SerializeField]
	private BasicTrigger _FishInBasketAreaTrigger;
    [SerializeField]
    private Material _HighlightMat = null;

    [Header("Fry Basket")]
	[SerializeField]
	private FryBasket _FryBasket = null;
	[SerializeField]
	private Collider _FryBasketToolSelectorCollider = null;
	[SerializeField]
	private Collider _SelectionPreventionCollider = null;

	[Header("Fish Spawn")]
	private ItemSpawnPoint _FishSpawnPoint = null;
	[SerializeField]
	private GameObject _FishPrefab = null;

    [Header("Frying")]
    [SerializeField]
    private float _TimeToFry = 7;
    [SerializeField]
    private float _TimeToBurn = 2.5f;
    private Stage _CurrentStage = Stage.Empty;
    private float _TimeFrying = 0;
    private bool _FishChangedToStick = false;

    [Header("SFX")]
	[SerializeField]
	private AudioSource _TimerBellSFX = null;

	[Header("VFX")]
	[SerializeField]
	private Renderer _LightRenderer = null;
	[SerializeField]
	private Material _LightOnMat = null;
	[SerializeField]
	private Material _LightOffMat = null;

	void OnSpawnPointStatusChanged(ItemSpawnPoint inSpawnPoint)
	{
		if (!inSpawnPoint.IsOccupied)
		{
			StartCoroutine(DelaySpawnItem(inSpawnPoint));
		}
	}

	private IEnumerator DelaySpawnItem(ItemSpawnPoint inSpawnPoint)
	{
		// Waits two seconds after the point empties, then places a fresh fish there.
		yield return new WaitForSeconds(2);
		var newItem = Instantiate(_FishPrefab, inSpawnPoint.transform);
		var choosable = newItem.GetComponentInChildren<ChoosableItem>();
		inSpawnPoint.HandleSpawned(choosable.BaseItemInfo);
	}

	void Start()
	{
		_FishSpawnPoint = GameObject.Find("IceBoxSpawnPoint").GetComponent<ItemSpawnPoint>();
		_FishSpawnPoint.OnOccupiedStatusChanged += OnSpawnPointStatusChanged;
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
		_FryBasket.OnFishDroppedIn += OnFishDroppedIn;


		var newItem = Instantiate(_FishPrefab, _FishSpawnPoint.transform);
		var choosable = newItem.GetComponentInChildren<ChoosableItem>();
        if (choosable == null)
        {
            Debug.LogError("Created a topping that is missing a choosable item! (" + newItem.name + ")");
        }
		// The spawn point records the new fish, so removing it later raises
		// OnOccupiedStatusChanged and starts the respawn.
		_FishSpawnPoint.HandleSpawned(choosable.BaseItemInfo);


        _FishReadySFX = GameObject.Find("Audio/FoodProcessing1").GetComponent<AudioSource>();

		_FryBasketHandle = _FryBasket.GetComponent<Renderer>();
        _DefaultMat = _FryBasketHandle.material;

		// The basket can't be taken as a tool until a fish is dropped in and OnFishDroppedIn turns
		// this collider on.
		_FryBasketToolSelectorCollider.enabled = false;
	}

	void OnDestroy()
	{
		_FishSpawnPoint.OnOccupiedStatusChanged -= OnSpawnPointStatusChanged;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
	}

	void OnFishDroppedIn()
	{
		// A drop during any other stage is ignored.
		if (_CurrentStage == Stage.Empty)
		{
			_CurrentStage = Stage.FishInBasket;
			_TimeFrying = 0;
			_LightRenderer.material = _LightOnMat;
			_FryBasketToolSelectorCollider.enabled = true;
		}
	}

	void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
	}

	void HandleToolSetDown(ToolManager.ToolType inToolType)
	{
		// A set-down while the basket is still Moving matches neither branch, so the stage stays
		// as it is.
		if (_FryBasket.CurrentState == FryBasket.State.Down && _CurrentStage == Stage.FishInBasket)
		{
			_CurrentStage = Stage.Frying;
			_FryBasketToolSelectorCollider.enabled = false;
			// While frying, the basket can't be taken: its tool collider is off and the prevention
			// collider is on until the timer finishes.
			_SelectionPreventionCollider.enabled = true;
        }
        else if (_FryBasket.CurrentState == FryBasket.State.Up && _CurrentStage == Stage.FinishedCooking)
        {
            _CurrentStage = Stage.WaitingToBePulledFromOil;
            _FryBasketToolSelectorCollider.enabled = false;
            _SelectionPreventionCollider.enabled = false;
        }
    }

    void OnSelectedFriedPieceSelected()
    {
        // Fried fish moved from the basket
        if (_CurrentStage == Stage.WaitingToBePulledFromOil)
        {
            // Reached when the fried piece is picked up; selections in earlier stages leave the
            // stage as it is.
            _CurrentStage = Stage.Empty;
        }
        
    }

	private float _BlinkTime = 0.3f;
	float _BlinkTimer = 0;
	private Renderer _FryBasketHandle;
	private Material _DefaultMat;
	private AudioSource _FishReadySFX;
    // Update is called once per frame
    void Update ()
	{
		switch (_CurrentStage)
		{
			case Stage.FishInBasket:

				_BlinkTimer += Time.deltaTime;

				// Flips between the default and highlight material each time more than _BlinkTime
				// (0.3 s) has built up, so the handle blinks while it waits to be lowered.
				if (_BlinkTimer > _BlinkTime)
				{
					_BlinkTimer = 0;

					if (_FryBasketHandle.material == _DefaultMat)
					{
						_FryBasketHandle.material = _HighlightMat;
					}
					else
					{
						_FryBasketHandle.material = _DefaultMat;
					}
				}
				
				break;
			case Stage.Frying:
				
				_TimeFrying += Time.deltaTime;

				// With the default 7 seconds, after 3.5 s the fraction is 0.5 and the dial stands
				// at 180 degrees; the fraction is clamped at 1, so the dial stops at a full turn.
				float completePercentage = Mathf.Min(1, _TimeFrying / _TimeToFry);
				float rotation = Mathf.Lerp(0, 360, completePercentage);
				_TimerDial.transform.localRotation = Quaternion.Euler(0, rotation, 0);

				// Halfway through, the whole fish is swapped for its fried piece; the flag makes
				// this happen once per fry and is reset when frying ends.
				if (completePercentage >= 0.5f && !_FishChangedToStick)
                {
                    _FishChangedToStick = true;
                    var fish = _FryBasket.CurrentFish.HandleFishFryed();
                    // Selecting the fried piece later returns the fryer to Empty. Its collider
                    // stays off until the basket is raised and FryBasket turns it back on.
                    fish.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected += OnSelectedFriedPieceSelected;
					fish.GetComponent<Collider>().enabled = false;
                }

				if (completePercentage >= 1)
                {
					_CurrentStage = Stage.FinishedCooking;
					_FishChangedToStick = false;

					_FishReadySFX.Play();

					// Lets the basket be taken again so it can be lifted out.
					_FryBasketToolSelectorCollider.enabled = true;

					_TimerBellSFX.Play();
				}
				break;

			case Stage.FinishedCooking:

				// Time keeps building after cooking, so a basket left lowered goes on to burn.
				_TimeFrying += Time.deltaTime;

				if (_FryBasket.CurrentState == FryBasket.State.Down)
				{
					_BlinkTimer += Time.deltaTime;

					if (_BlinkTimer > _BlinkTime)
					{
						_BlinkTimer = 0;

						if (_FryBasketHandle.material == _DefaultMat)
						{
							_FryBasketHandle.material = _HighlightMat;
						}
						else
						{
							_FryBasketHandle.material = _DefaultMat;
						}
					}

					// With the defaults, burning starts once total time reaches 9.5 seconds (7 +
					// 2.5), and the IsBurning check starts it only once.
					if (!_FryBasket.CurrentFish.BurntItem.IsBurning() && _FryBasket.CurrentState == FryBasket.State.Down && _TimeFrying >= (_TimeToFry + _TimeToBurn))
					{
						_FryBasket.CurrentFish.HandleFishBurned();
					}
				}
				else if (_FryBasket.CurrentState == FryBasket.State.Up)
                {
                    // Raising the basket stops the burning and turns the light off until the next
                    // fish drops in.
                    _FryBasket.CurrentFish.BurntItem.SetIsBurning(false);
                    _LightRenderer.material = _LightOffMat;
                }
				break;
		}
	}
}
