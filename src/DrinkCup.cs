/*
 * Tracks how full a drink cup is and which drink it holds, while DrinkMachine pours into it
 * through UpdateFill and HandleFillStopped. Fill adds up frame by frame: 1 is full, up to 1.4
 * still counts as a correct fill, and 1.4 or more is overfilled. The flavour name lives in
 * _ItemInfo.UniqueName, which becomes "Mixed" when two drinks meet or the cup overflows. On its
 * first pickup the cup raises OnCupPickedUp, which DrinkMachine uses to free its slot. Session
 * start and end turn the cup's dragging and staging on and off.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class DrinkCup : MonoBehaviour
{
    [SerializeField] private GameObject _DrinkFullObject;
    [SerializeField] private MoveablePhysicsObject _MoveablePhysicsObject;
    [SerializeField] private StagingItem _StagingItem;

    [SerializeField] private ParticleSystem _PouringFX;
    [SerializeField] private ParticleSystem _OverfilledFX;
    [SerializeField] private ParticleSystem _ReadyFX;
    [SerializeField] private ParticleSystem _SpillFX;
    [SerializeField] private ItemInfo _ItemInfo;

    [SerializeField] private Renderer _DrinkFillRenderer;
    [SerializeField] private GameObject _DrinkFullText;
    [SerializeField] private GameObject _DrinkOverfullText;

    private DrinkMachine _DrinkMachine;

    private AudioSource _DrinkReadySFX;

    private float _FillPercentage;
    /// <summary>
    /// Fill tolerated above 1 before overflow; 0.4 puts the limit at 1.4.
    /// </summary>
    private float _OverfillPercentageAllowed = .4f;
    /// <summary>
    /// Set on the first selection, so OnCupPickedUp fires only once per cup.
    /// </summary>
    private bool _HasBeenPickedUp;
    public System.Action OnCupPickedUp;
    private bool _IsStaged;
    public float FillPercentage
    {
        get { return _FillPercentage; }
    }

    public bool IsCorrectFill
    {
        get
        {
            if (_FillPercentage >= 1f && _FillPercentage <= 1f + _OverfillPercentageAllowed)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool IsOverfilled
    {
        get
        {
            if (_FillPercentage >= 1f + _OverfillPercentageAllowed)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Setting a machine subscribes the cup to its flavour choice; OnDestroy unsubscribes only from
    /// the machine set last.
    /// </summary>
    public DrinkMachine CurrentDrinkMachine
    {
        get { return _DrinkMachine; }

        set
        {
            _DrinkMachine = value;
            if (_DrinkMachine != null)
            {
                _DrinkMachine.OnFlavorSelected += OnFlavorSelected;
            }
        }
    }

    private void Start()
    {
        _DrinkFullObject.SetActive(false);
        _MoveablePhysicsObject.OnSelected += OnSelected;
        _MoveablePhysicsObject.OnReleased += OnReleased;
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        _PouringFX.Stop(true);
        _ReadyFX.Stop(true);
        _OverfilledFX.Stop(true);
        _SpillFX.Stop(true);
        // The ready sound is found by scene path once, so that object must exist when the cup
        // starts.
        _DrinkReadySFX = GameObject.Find("Audio/FoodProcessing0").GetComponent<AudioSource>();
    }

    private void OnDestroy()
    {
        if (_DrinkMachine != null)
        {
            _DrinkMachine.OnFlavorSelected -= OnFlavorSelected;
        }
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
        GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;
        
    }

    /// <summary>
    /// Turns dragging, staging and this component on or off together.
    /// </summary>
    public void SetCupActivation(bool inActive)
    {
        _MoveablePhysicsObject.enabled = inActive;
        _StagingItem.enabled = inActive;
        this.enabled = inActive;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        SetCupActivation(true);
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        SetCupActivation(false);
    }

    private void OnFlavorSelected(string inName, Color inDrinkColor)
    {
        // Only an empty cup shows the chosen colour; a poured or "Mixed" drink keeps its own.
        if (string.IsNullOrEmpty(_ItemInfo.UniqueName))
        {
            _DrinkFillRenderer.material.SetColor("_Color", inDrinkColor);
        }
    }

    private void OnSelected()
    {
        // Only the first pickup raises the event and subscribes to order completion, and it
        // subscribes only when something listens to OnCupPickedUp.
        if (!_HasBeenPickedUp)
        {
            if (OnCupPickedUp != null)
            {
                OnCupPickedUp();

                GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
            }
        }

        _HasBeenPickedUp = true;

        GetComponent<ShowSpanishSub>().enabled = false;

        // Holding the cup stops the pour, ready and overflow effects and hides both messages.
        _PouringFX.Stop(true);
        _ReadyFX.Stop(true);
        _OverfilledFX.Stop(true);
        _DrinkOverfullText.SetActive(false);
        _DrinkFullText.SetActive(false);
    }

    /// <summary>
    /// When an order finishes, a cup that has been picked up gets physics and loses its collider.
    /// </summary>
    private void HandleOrderComplete(Order inOrder)
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = false;
        if (GetComponent<MoveablePhysicsObject>().enabled == true)
        {
            GetComponent<ShowSpanishSub>().enabled = false;
        }
    }

    public void SetIsStaged()
    {
        _IsStaged = true;
        GetComponent<ShowSpanishSub>().enabled = false;
    }

    private void OnReleased()
    {
        // Subtitles come back on release only while the cup is still movable and has not been
        // staged.
        if (GetComponent<MoveablePhysicsObject>().enabled == true && !_IsStaged)
        {
            GetComponent<ShowSpanishSub>().enabled = true;
        }
    }

    public void HandleFillStopped()
    {
        _DrinkFullText.SetActive(false);
        _DrinkOverfullText.SetActive(false);
        _PouringFX.Stop(true);
        _OverfilledFX.Stop(true);
    }

    public void UpdateFill(float inPercentage, string inName, Color inDrinkColor, DrinkMachineButton button = null)
    {
        // Starting the pour effect only when it is not playing keeps it from restarting every
        // frame.
        if (!_PouringFX.isPlaying)
        {
            _PouringFX.Play(true);
        }       

        // The first pour names and colours the cup. A different drink later turns it into a black
        // "Mixed" drink, and the same drink leaves both unchanged.
        if(string.IsNullOrEmpty(_ItemInfo.UniqueName))
        {
            _ItemInfo.UniqueName = inName;
            _DrinkFillRenderer.material.SetColor("_Color", inDrinkColor);
        }
        else if (_ItemInfo.UniqueName != inName)
        {
            _ItemInfo.UniqueName = "Mixed";
            _DrinkFillRenderer.material.SetColor("_Color", Color.black);
        }       

        // DrinkMachine passes fill per second times frame time: 0.25 at 60 fps adds about 0.004 a
        // frame, so the cup is full after four seconds.
        _FillPercentage += inPercentage;

        if (_FillPercentage >= 1f)
        {
            _DrinkFullObject.SetActive(true);
            _DrinkFullText.SetActive(true);
            // The ready effect and sound start when the fill passes 1, but not again while the
            // effect is still playing.
            if (!_ReadyFX.isPlaying)
            {
                _ReadyFX.Play(true);
                _DrinkReadySFX.Play();
            }
        }

        // Past 1.4 the overflow effect takes the drink's colour, the overfull message replaces the
        // full one, and the drink is marked as a black "Mixed" drink whatever was poured.
        if (_FillPercentage >= 1f + _OverfillPercentageAllowed)
        {
            if (!_OverfilledFX.isPlaying)
            {
                _OverfilledFX.Play(true);
                var mainModule = _OverfilledFX.main;
                mainModule.startColor = inDrinkColor;
            }

            _DrinkFullText.SetActive(false);
            _DrinkOverfullText.SetActive(true);

            _ItemInfo.UniqueName = "Mixed";
            _DrinkFillRenderer.material.SetColor("_Color", Color.black);
        }
    }
}
