/*
 * Moves the fry basket between its up and down positions by tracking the controller's vertical
 * motion while the basket is held as a tool, and catches a fish dropped into it. Picking the
 * basket up shows the hand for the user's handedness. At the end of that frame it records the tool
 * attach point's height. Update then keeps a running extreme of that height and flips the state
 * once the controller travels _ControllerMovementForAction past it. A surface trigger, switched on
 * when a held item is released, takes the first fish that lands, parents it under the fry point
 * and freezes it. FishFryer reads OnFishDroppedIn and CurrentState to move cooking forward.
 */
using System.Collections;
using System.Collections.Generic;
using DaydreamElements.ObjectManipulation;
using UnityEngine;

public class FryBasket : MonoBehaviour
{
	public enum State
	{
		Up,
		Moving,
		Down
	}

    [SerializeField]
    private Transform _BasketDownPosition = null;
    [SerializeField]
    private Transform _BasketUpPosition = null;
    [SerializeField]
    private GameObject _DropIntoBasketParticle = null;
    [SerializeField]
    private Transform _FryableFishTransform = null;
    [SerializeField]
    private ObjectSurfaceTrigger _SurfaceCollider = null;
    [SerializeField]
    private GameObject _FishSelectionBlocker = null;
	[SerializeField]
	private GameObject _SlothHand = null;
	[SerializeField]
	private GameObject _LeftSlothHand = null;
    [SerializeField]
    private float _ControllerMovementForAction = 0.35f;

    [Header("VFX")]
	[SerializeField]
	private GameObject _FryingVFX = null;
	[SerializeField]
	private GameObject _FishDropVFX = null;

	[Header("SFX")]
	[SerializeField]
	private AudioSource _SizzleSFX = null;

	public bool IsValidFishInBasket
	{
		get; private set;
	}
    
    /// <summary>
    /// Running extreme of the attach point height: the highest point while waiting to lower, and
    /// the lowest while waiting to raise.
    /// </summary>
    private float _VerticalTrackingPoint = 0;

    public System.Action OnFishDroppedIn;
    
	public State CurrentState
	{
		get; private set;
	}
    
    private bool _IsSelected = false;
    /// <summary>
    /// The position the basket last settled in, which decides the direction of the next gesture.
    /// </summary>
    private State _PreviousState = State.Up;

    private FryableFish _CurrentFish = null;

    public FryableFish CurrentFish
    {
        get { return _CurrentFish; }
    }
    
    void OnSurfaceEntered(GameObject inObject)
    {
        var fish = inObject.GetComponent<FryableFish>();
        // Only one fish at a time; another fish landing while _CurrentFish is set is ignored.
        if (fish != null && _CurrentFish == null)
        {
            // Raised before _CurrentFish is assigned, so subscribers run while CurrentFish is
            // still null.
            if (OnFishDroppedIn != null)
            {
                OnFishDroppedIn();
            }

            _CurrentFish = fish;

            // The fish's parent is moved under the fry point, then both it and the fish are zeroed
            // locally, so the fish sits exactly on the fry point.
            _CurrentFish.transform.parent.parent = _FryableFishTransform.transform;
            _CurrentFish.transform.parent.localPosition = Vector3.zero;
            _CurrentFish.transform.localPosition = Vector3.zero;
            _CurrentFish.transform.rotation = _FryableFishTransform.transform.rotation;
			_CurrentFish.GetComponent<Rigidbody>().isKinematic = true;
            _CurrentFish.GetComponent<MoveablePhysicsObject>().enabled = false;
            _CurrentFish.GetComponent<ChoosableItem>().enabled = false;
            _CurrentFish.GetComponent<Collider>().enabled = false;
			_CurrentFish.GetComponent<ShowSpanishSub>().enabled = false;
			_CurrentFish.GetComponent<ShowSpanishSub>().TurnOff();
            _DropIntoBasketParticle.SetActive(false);
            // The trigger stays off until the next held item is released.
            _SurfaceCollider.gameObject.SetActive(false);
        }
        else
        {
            
        }
    }

    void OnSurfaceExit(GameObject inObject)
    {
        
    }
    
	void Start()
    {
		GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableSelected;
		GameInstance.Instance.HandleChoosableItemReleased += HandleChoosableReleased;
		GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
        _SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
        _SurfaceCollider.OnSurfaceExit += OnSurfaceExit;
    }

	void OnDestroy()
	{
		GameInstance.Instance.HandleChoosableItemSelected -= HandleChoosableSelected;
		GameInstance.Instance.HandleChoosableItemReleased -= HandleChoosableReleased;
		GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
	}

	void HandleToolSetDown(ToolManager.ToolType inToolType)
	{
		if (inToolType == ToolManager.ToolType.FryBasket)
		{
			_IsSelected = false;
			_SlothHand.SetActive(false);
			_LeftSlothHand.SetActive(false);
		}
	}

	void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
		if (inToolType == ToolManager.ToolType.FryBasket)
		{
			_IsSelected = true;
			// Records the settled position at pickup. Any value other than Up, including Moving
			// when the basket is taken again before a gesture finished, takes the raising branch
			// in Update.
			_PreviousState = CurrentState;
			if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
			{
				_LeftSlothHand.SetActive(true);
			}
			else
			{
				_SlothHand.SetActive(true);
			}

			// CurrentState stays at its old value until the coroutine sets Moving at the end of
			// this frame and reads the starting height.
			StartCoroutine(WaitFrameForTracking());
		}
	}

	IEnumerator WaitFrameForTracking()
	{
		yield return new WaitForEndOfFrame();

		// While Moving, FishFryer's set-down checks match neither Up nor Down.
		CurrentState = State.Moving;
		_VerticalTrackingPoint = GameInstance.Instance.CurrentToolManager.FryerAttachPoint.position.y;
	}

#region Fish Pickup
	void HandleChoosableReleased(ChoosableItem inItem)
	{
		// Any release turns the surface trigger back on, so a fish is caught when it falls in
		// after being let go.
		_SurfaceCollider.gameObject.SetActive(true);
        _DropIntoBasketParticle.SetActive(false);
    }

	void HandleStagingItemSelected(StagingItem inItem)
	{
		// Taking the fried piece frees the basket for the next fish.
		if (_CurrentFish != null && _CurrentFish.FriedFish.GetComponent<StagingItem>() == inItem)
		{
			_CurrentFish = null;
		}
	}

	void HandleChoosableSelected(ChoosableItem inItem)
	{
        var fish = inItem.GetComponent<FryableFish>();
        if (fish != null && _CurrentFish == null)
        {
            // While a fish is held over an empty basket, the trigger is off and the drop particle
            // marks the target.
            _SurfaceCollider.gameObject.SetActive(false);
            _DropIntoBasketParticle.SetActive(true);
        }
    }
    #endregion

    void Update ()
	{
        Vector3 GvrPointerDirection = GvrControllerInput.Orientation * Vector3.forward;
        Debug.DrawRay(GameInstance.Instance.CurrentPlayer.transform.position, GvrPointerDirection * 2, Color.red);

        float verticalPos = GameInstance.Instance.CurrentToolManager.FryerAttachPoint.position.y;
        
        if (_IsSelected)
        {
            if (_PreviousState == State.Up)
            {
                // With the default 0.35, if the highest point reached is 1.2, the basket lowers
                // once the attach point drops below 0.85.
                if(verticalPos > _VerticalTrackingPoint)
                {
                    _VerticalTrackingPoint = verticalPos;
                }
                else if(verticalPos < (_VerticalTrackingPoint - _ControllerMovementForAction))
                {
                    _PreviousState = State.Down;
                    CurrentState = State.Down;
                    _FishSelectionBlocker.SetActive(true);
                    // Snaps straight to the down position; there is no movement in between.
                    transform.position = _BasketDownPosition.transform.position;

                    _FishDropVFX.SetActive(true);
                    _FryingVFX.SetActive(true);
                    _SizzleSFX.Play();
					_SizzleSFX.volume = 0.7f;
                }
            }
            else
            {
                // Mirror case: from a low point of 0.6, the basket rises once the attach point
                // goes above 0.95.
                if (verticalPos < _VerticalTrackingPoint)
                {
                    _VerticalTrackingPoint = verticalPos;
                }
                else if (verticalPos > (_VerticalTrackingPoint + _ControllerMovementForAction))
                {
                    _PreviousState = State.Up;
                    CurrentState = State.Up;
                    _FishSelectionBlocker.SetActive(false);
                    if (_CurrentFish != null)
                    {
                        // Makes the fried piece selectable again, since FishFryer turned its
                        // collider off when it was swapped in.
                        _CurrentFish.FriedFish.GetComponent<Collider>().enabled = true;
                        _CurrentFish.HandleBasketUp();
                    }
                    transform.position = _BasketUpPosition.transform.position;

                    _FishDropVFX.SetActive(false);
                    _FryingVFX.SetActive(false);

                    _SizzleSFX.Stop();
                }
            }
        }
    }
}
