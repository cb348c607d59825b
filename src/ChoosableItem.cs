/*
 * Makes a pickable item react to pointer hover and to selection through its interactive object:
 * hovering swaps its renderers to a highlight material, selecting turns off its collider and
 * starts a countdown, and releasing restores collision and loose-piece physics. After a selection,
 * each frame spent not held adds to a timer, and when it reaches _TimeToDestroy the item plays
 * detached particles and destroys itself or its parent. Selection and release are forwarded to
 * GameInstance so other components, such as drop zones, can react. Unless
 * _CanBeSelectedOutOfGameSession is set, the component and its interactive object are enabled only
 * while a session is in play.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DaydreamElements.ObjectManipulation;

public class ChoosableItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private ChoppableItem _ChoppableItem;

    [SerializeField]
    private bool _CustomArmSettings;

    [SerializeField]
    private float _NewElbowHeight;

    [SerializeField]
    private float _NewTiltAngle;

    [Header("Interactivity")]
    [SerializeField]
    private BaseInteractiveObject _InteractiveObject;

    [SerializeField]
    private Collider _Collider;

    [SerializeField]
    private bool _CanBeSelectedOutOfGameSession;

    [Header("Visuals")]
    [SerializeField]
    private Material _DefaultMaterial;

    [SerializeField]
    private Material _HighlightMaterial;

    [SerializeField]
    private Renderer[] _Renderer;

    [SerializeField]
    private GameObject _TutorialText;

    [SerializeField]
    private GameObject _SlothHighlightHand;

    [SerializeField]
    private GameObject _SlothPickUpHand;

    [SerializeField]
    private Mesh _AltMainMesh;

    [SerializeField]
    private Collider _AltCollider;

    [SerializeField]
    private float _TimeToDestroy = 5;

    [SerializeField]
    private bool _DestroyParent = true;

    [Header("Destruction")]
    [SerializeField]
    private GameObject[] _IndividualPieces;

    [SerializeField]
    private ParticleSystem[] _IndividualPieceParticles;

    [SerializeField]
    private ParticleSystem _DestructionParticle;

    /// <summary>
    /// Seconds spent not held since the last selection; OnSelected resets it to zero and Update
    /// adds to it.
    /// </summary>
    float _DestructionTimer;
    /// <summary>
    /// Set on the first selection and never cleared, so once picked up the item counts toward
    /// destruction whenever it is out of hand.
    /// </summary>
    bool _HasBeenSelected;
    public Action OnHighlighted;
    public Action OnUnHighlighted;
    public Action OnDestroyed;
    public bool IsHighlighted { get; private set; }

    ItemInfo _ItemInfo;
    public ChoppableItem GetChoppableItem() { return _ChoppableItem;  }
    private void Awake()
    {
        // Cached once here; BaseItemInfo and BaseItemName read this value rather than searching
        // the parents again.
        _ItemInfo = GetComponentInParent<ItemInfo>();
    }
    // Use this for initialization
    void Start ()
	{
        // With no renderers assigned in the inspector, falls back to this object's own Renderer so
        // highlighting still has a target.
        if (_Renderer == null || _Renderer.Length <= 0)
        {
            _Renderer = new Renderer[]{ GetComponent<Renderer>() };
        }

        _InteractiveObject.OnSelected += OnSelected;
        _InteractiveObject.OnReleased += OnReleased;

	    GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
	    GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

	    // Covers items whose Start runs after a session has already begun, when the start event
	    // has already fired and would not reach them.
	    if (_CanBeSelectedOutOfGameSession == false)
	    {
	        enabled = GameInstance.Instance.GameSessionInPlay;
	        _InteractiveObject.enabled = GameInstance.Instance.GameSessionInPlay;
	    }
	}

	private void OnDestroy()
	{
	    // Unsubscribes from the singleton's session events so it keeps no handlers on this
	    // destroyed object, then notifies OnDestroyed listeners.
	    GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
	    GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;

	    if(OnDestroyed != null)
	    {
	        OnDestroyed();
	    }
	}

	void HandleGameSessionStarted(GameSession inGameSession)
    {
        _InteractiveObject.enabled = true;
        enabled = true;
    }

    /// <summary>
    /// When this turns the component from enabled to disabled, Unity also runs OnDisable, which
    /// clears the highlight and hides the sloth hand.
    /// </summary>
    void HandleGameSessionEnded(GameSession inGameSession)
    {
        _InteractiveObject.enabled = _CanBeSelectedOutOfGameSession;
        enabled = _CanBeSelectedOutOfGameSession;
    }

    private void OnDisable()
    {
        if (_Renderer != null)
        {
            // A burnt item overwrites _DefaultMaterial with its burnt material, and the change
            // persists, so every later un-highlight also shows it burnt.
            if (GetComponentInParent<BurntItem>() != null)
            {
                if (GetComponentInParent<BurntItem>().IsBurnt)
                {
                    _DefaultMaterial = GetComponentInParent<BurntItem>()._BurntMat;
                }
            }
            for (int i = 0; i < _Renderer.Length; i++)
            {
                _Renderer[i].material = _DefaultMaterial;
            }
        }

        IsHighlighted = false;

        if (_SlothHighlightHand != null)
        {
            _SlothHighlightHand.SetActive(false);
        }

        // Subtitles are switched off along with the highlight.
        ShowSpanishSub subtitleShower = GetComponent<ShowSpanishSub>();
        if (subtitleShower != null)
        {
            subtitleShower.enabled = false;
        }
    }

    void Update()
    {
        // The timer only runs while the item is not in the Selected state, e.g. with
        // _TimeToDestroy at 5 and the item let go, it is destroyed about 5 seconds later; picking
        // it up again pauses the count and the next OnSelected restarts it at zero.
        if (_HasBeenSelected && _InteractiveObject.State != BaseInteractiveObject.ObjectState.Selected)
        {
            _DestructionTimer += Time.deltaTime;

            if (_DestructionTimer >= (_TimeToDestroy))
            {
                DestroyItem();
            }
        }
    }

    void DestroyItem()
    {
        // Per-piece particle systems, when present, are used instead of the single destruction
        // particle; each is detached from the item so it survives the destroy below, then is
        // destroyed itself 0.1 seconds after its main duration, and the single particle is played
        // and detached the same way otherwise.
        if(_IndividualPieceParticles.Length > 0)
        {
            // Partials!
            for(int particle = 0; particle < _IndividualPieceParticles.Length; ++particle)
            {
                _IndividualPieceParticles[particle].gameObject.SetActive(true);
                _IndividualPieceParticles[particle].gameObject.transform.parent = null;
                Destroy(_IndividualPieceParticles[particle].gameObject, (_IndividualPieceParticles[particle].main.duration + 0.1f));
            }
        }
        else
        {
            _DestructionParticle.gameObject.SetActive(true);
            _DestructionParticle.Play();
            _DestructionParticle.gameObject.transform.parent = null;
            Destroy(_DestructionParticle.gameObject, (_DestructionParticle.main.duration + 0.1f));
        }


        // _DestroyParent removes the whole parent hierarchy rather than only this object, so the
        // item needs a parent when it is set.
        if (_DestroyParent)
        {
            Destroy(transform.parent.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnSelected()
    {
        // The selector arm takes this item's elbow height and tilt while held; OnReleased resets
        // it under the same flag.
        if (_CustomArmSettings)
        {
            GameInstance.Instance.CurrentToolManager.SetSelectorArm(_NewElbowHeight, _NewTiltAngle);
        }

        if (GameInstance.Instance.HandleChoosableItemSelected != null)
        {
            GameInstance.Instance.HandleChoosableItemSelected(this);
        }

        if(_TutorialText != null && PersistentData.Instance.TutorialPopupsOn)
        {
            _TutorialText.SetActive(true);
        }

        if (_SlothHighlightHand != null)
        {
            _SlothHighlightHand.SetActive(false);
        }

        if (_SlothPickUpHand != null)
        {
            _SlothPickUpHand.SetActive(true);
        }

        // The pickup collider stays off while held; OnReleased turns on either this one or
        // _AltCollider depending on whether the item was swapped to its alternate form.
        _Collider.enabled = false;

        // An alternate mesh swaps the item to its split form on pickup and activates the
        // individual pieces, which OnReleased later turns into free physics bodies.
        if(_AltMainMesh != null)
        {
            GetComponent<MeshFilter>().mesh = _AltMainMesh;
            for(int i = 0; i < _IndividualPieces.Length; i++)
            {
                _IndividualPieces[i].SetActive(true);
            }
        }

        _HasBeenSelected = true;
        _DestructionTimer = 0;

        // Something has been picked up, no need for subtitles
        ShowSpanishSub subtitleShower = GetComponent<ShowSpanishSub>();
        if (subtitleShower != null)
        {
            subtitleShower.enabled = false;
        }
        else
        {
            Debug.LogWarning("Choosable Item " + gameObject.name + " is missing a spansish subtitle... Should it have one?");
        }
    }

    void OnReleased()
    {
        if (_CustomArmSettings)
        {
            GameInstance.Instance.CurrentToolManager.ResetSelectorArm();
        }

        if (GameInstance.Instance.HandleChoosableItemReleased != null)
        {
            GameInstance.Instance.HandleChoosableItemReleased(this);
        }

        if(_TutorialText != null)
        {
            _TutorialText.SetActive(false);
        }

        // With more than one piece, every piece gets gravity and stops being kinematic so it falls
        // loose and _AltCollider takes over; with fewer pieces but an alternate mesh only
        // _AltCollider is enabled; otherwise the original collider comes back.
        if(_IndividualPieces.Length > 1)
        {
            for (int i = 0; i < _IndividualPieces.Length; i++)
            {
                _IndividualPieces[i].GetComponent<Rigidbody>().useGravity = true;
                _IndividualPieces[i].GetComponent<Rigidbody>().isKinematic = false;
            }

            _AltCollider.enabled = true;
        }
        else if (_AltMainMesh != null)
        {
            _AltCollider.enabled = true;
        }
        else
        {
            _Collider.enabled = true;
        }

        if (_SlothPickUpHand != null)
        {
            _SlothPickUpHand.SetActive(false);
        }

        // Subtitles back on since we haven't picked it up
        ShowSpanishSub subtitleShower = GetComponent<ShowSpanishSub>();
        if (subtitleShower != null)
        {
            subtitleShower.enabled = true;
        }
        else
        {
            Debug.LogWarning("Choosable Item " + gameObject.name + " is missing a spansish subtitle... Should it have one?");
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover is ignored while GameInstance reports an object already selected, so passing the
        // pointer over items while holding one does not highlight them.
        if (GameInstance.Instance.HasObjectSelected == false)
        {
            if (_Renderer != null)
            {
                // A burnt item swaps in its burnt highlight material, and that swap persists for
                // later hovers.
                if(GetComponentInParent<BurntItem>() != null)
                {
                    if(GetComponentInParent<BurntItem>().IsBurnt)
                    {
                        _HighlightMaterial = GetComponentInParent<BurntItem>()._BurntHighlightMat;
                    }
                }
                for (int i = 0; i < _Renderer.Length; i++)
                {
                    _Renderer[i].material = _HighlightMaterial;
                }
            }

            IsHighlighted = true;

            if (OnHighlighted != null)
            {
                OnHighlighted();
            }

            // Show subtitles
            ShowSpanishSub subtitleShower = GetComponent<ShowSpanishSub>();
            if (subtitleShower != null)
            {
                subtitleShower.enabled = true;
            }
        }
    }

    /// <summary>
    /// Unlike OnPointerEnter, un-highlighting is not gated on a selection, so the default material
    /// is restored even while something is held; subtitles are left as they are.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_Renderer != null)
        {
            if (GetComponentInParent<BurntItem>() != null)
            {
                if (GetComponentInParent<BurntItem>().IsBurnt)
                {
                    _DefaultMaterial = GetComponentInParent<BurntItem>()._BurntMat;
                }
            }
            for (int i = 0; i < _Renderer.Length; i++)
            {
                _Renderer[i].material = _DefaultMaterial;
            }
        }

        IsHighlighted = false;

        if (OnUnHighlighted != null)
        {
            OnUnHighlighted();
        }
    }
    public ItemInfo BaseItemInfo
    {
        get { return _ItemInfo; }
    }
    public string BaseItemName
    {
        get { return _ItemInfo.UniqueName; }
    }
}
