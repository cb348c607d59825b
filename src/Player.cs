/*
 * Drives the player each frame: in game it casts the controller's ray to highlight the ISelectable
 * under it, forwards click, mouse or space presses to that item, and turns swipes or I/J/K/L keys
 * into gameplay zone changes reported to GameInstance. GameInstance events feed shared state back
 * in: holding a physics object blocks zone swipes until it is released, and a session end drops
 * the held object. Awake registers the player and Start subscribes and sets the InGame state, so
 * ray and swipe handling only run once Start has run.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class Player : MonoBehaviour
{
    public enum State
    {
        InMenu,
        InGame
    }

    /// <summary>
    /// Assigned from the serialized controller in Start; InGameUpdate asks it for a ray every
    /// frame.
    /// </summary>
    public IRayGiver RayGiver { get; private set; }
    public GameplayZone CurrentZone { get; private set; }
    public State CurrentState { get; private set; }
    public State PreviousState { get; private set; }

    /// <summary>
    /// When true the raycast and highlight updates are skipped, but the already highlighted item
    /// still receives select input.
    /// </summary>
    public bool BlockRayCast;
    /// <summary>
    /// The highlighted item; it is the only target of the OnSelected, OnUnSelected and
    /// WhileSelected calls.
    /// </summary>
    ISelectable _CurrentlySelectedItem;
    [SerializeField]
    LayerMask _RaycastMask;
    [SerializeField]
    GvrTrackedController _Controller;
    private Vector3[] rightBuffer = new Vector3[5];
    int bufferIx;
    bool _BlockSwipeHandling;
    [SerializeField]
    float _SwapCounterDelay = 1.35f;
    float _TimeSinceLastSwap;
    MoveablePhysicsObject _CurrentlyHeldObject;

    private void Awake()
    {
        // Done in Awake so GameInstance has the player before Start runs.
        GameInstance.Instance.CurrentPlayer = this;  
    }

    void Start ()
    {
        GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
		GameInstance.Instance.HandlePhysicsObjectSelected += HandlePhysicsObjectSelected;
		GameInstance.Instance.HandlePhysicsObjectReleased += HandlePhysicsObjectReleased;
		GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

		RayGiver = _Controller;

		CurrentState = State.InGame;
    }

    void HandleGameSessionEnded(GameSession inGameSession)
    {
		if (_CurrentlyHeldObject != null)
		{
			// The held object is forced out of its held state when the session ends, and the
			// reference is cleared so nothing later acts on it.
			_CurrentlyHeldObject.ForceDeselect();
			_CurrentlyHeldObject = null;
		}
    }

	void HandlePhysicsObjectReleased(MoveablePhysicsObject inObject)
	{
        // Release re-enables the zone swipes that HandlePhysicsObjectSelected blocked.
        _BlockSwipeHandling = false;
        _CurrentlyHeldObject = null;
	}

    private void HandlePhysicsObjectSelected(MoveablePhysicsObject inObject)
    {
        _CurrentlyHeldObject = inObject;
        _BlockSwipeHandling = true;
    }

    private void HandleControllerSwipe(SwipeType inSwipeType)
    {
        // Swipes are ignored while an object is held and during the cooldown after the last zone
        // change.
        if (_BlockSwipeHandling) return;
        if (_TimeSinceLastSwap < _SwapCounterDelay) return;

        if (CurrentState == State.InGame)
        {
            // The swipe's numeric value is used directly as a GameplayZone, so the two enums must
            // keep matching orders; a swipe whose value equals Staging becomes the current zone
            // and so changes nothing.
            int inputAsInt = (int)inSwipeType;

            GameplayZone newZone = (GameplayZone)inputAsInt;

            if (newZone == GameplayZone.Staging)
                newZone = CurrentZone;
            
            // Only a real change notifies GameInstance, old zone first, and restarts the cooldown;
            // repeating the current direction leaves the timer running.
            if (CurrentZone != newZone)
            {
                GameInstance.Instance.HandleGameplayZoneChanged(CurrentZone, newZone);
                CurrentZone = newZone;
                _TimeSinceLastSwap = 0f;
            }
        }
    }

    /// <summary>
    /// While the click button is held, a newly hit selectable does not take over, so a pressed item
    /// stays highlighted as the ray passes other items; a ray that hits nothing or a non-selectable
    /// still clears the highlight.
    /// </summary>
    void UpdateSelectableHandling(Ray inSelectionRay)
    {
        if (!BlockRayCast)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(inSelectionRay, out hitInfo, Mathf.Infinity, _RaycastMask))
            {
                if (hitInfo.collider && hitInfo.collider.gameObject)
                {
                    // Only the hit collider's own GameObject is searched, so a selectable on a
                    // parent object is not found.
                    ISelectable newSelectable = hitInfo.collider.gameObject.GetComponent(typeof(ISelectable)) as ISelectable;
                    if (newSelectable != null)
                    {
                        //Play initial Highlight animation on first selectable or when swapping item
                        if (_CurrentlySelectedItem == null)
                        {
                            _CurrentlySelectedItem = newSelectable;
                            _CurrentlySelectedItem.OnHighlighted();
                        }
                        //Handle running animation if item was already highlighted
                        else if (_CurrentlySelectedItem != null)
                        {
                            //Continue playing highight animation if remaining on item
                            if (newSelectable == _CurrentlySelectedItem && !GvrControllerInput.ClickButton)
                            {
                                _CurrentlySelectedItem.WhileHighlighted();
                            }
                                
                            //Swap highlighted item if no longer targeting the original
                            else if (newSelectable != _CurrentlySelectedItem && !GvrControllerInput.ClickButton)
                            {
                                _CurrentlySelectedItem.OnUnHighlighted();
                                _CurrentlySelectedItem = newSelectable;
                                _CurrentlySelectedItem.OnHighlighted();
                            }
                        }
             
                    }
                    else
                    {
                        if (_CurrentlySelectedItem != null)
                        {
                            _CurrentlySelectedItem.OnUnHighlighted();
                            _CurrentlySelectedItem = null;
                        }
                    }
                }
                else
                {
                    if (_CurrentlySelectedItem != null)
                    {
                        _CurrentlySelectedItem.OnUnHighlighted();
                        _CurrentlySelectedItem = null;
                    }
                }
            }
            else
            {
                //Stop playing animation on unhover
                if (_CurrentlySelectedItem != null)
                {
                    _CurrentlySelectedItem.OnUnHighlighted();
                    _CurrentlySelectedItem = null;
                }
            }
        }

		// Runs even when BlockRayCast is set. Down, up and held are checked separately, so on the
		// press frame an item gets both OnSelected and WhileSelected.
		if (_CurrentlySelectedItem != null)
		{
			if (GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
			{
				_CurrentlySelectedItem.OnSelected();
			}

			if (GvrControllerInput.ClickButtonUp || Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space))
			{
				_CurrentlySelectedItem.OnUnSelected();
			}

			if (GvrControllerInput.ClickButton || Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))
			{
				_CurrentlySelectedItem.WhileSelected();
			}
		}
    }

    void InGameUpdate()
    {
        // The cooldown clock only advances in the InGame state.
        _TimeSinceLastSwap += Time.deltaTime;

        // Selection runs before the keyboard swipes below, which pass through the same block and
        // cooldown checks as controller swipes.
        UpdateSelectableHandling(RayGiver.GetRay());

        //Handle Keyboard Inputs for zone changes
        if (Input.GetKeyDown(KeyCode.I))
            HandleControllerSwipe(SwipeType.Up);
        if (Input.GetKeyDown(KeyCode.K))
            HandleControllerSwipe(SwipeType.Down);
        if (Input.GetKeyDown(KeyCode.J))
            HandleControllerSwipe(SwipeType.Left);
        if (Input.GetKeyDown(KeyCode.L))
            HandleControllerSwipe(SwipeType.Right);
    }


    void InMenuUpdate()
    {

    }

    private void Update()
    {
        switch (CurrentState)
		{
			case State.InGame:
				{
					InGameUpdate();
				}
				break;
			case State.InMenu:
				{
					InMenuUpdate();
				}
				break;
			default:
				break;
		}

        // Escape quits from any state.
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }
}
