/*
 * Drives one cookable item through a cooking state machine run from Update. The item waits before
 * cooking and cooks one side while its renderers are tinted. It then waits for the pan to be
 * tossed until every chunk has enough surface hits, cooks its second side once the pan is set
 * down, and finally swaps itself for a staging item. Stage changes go through CurrentStage, which
 * raises OnStageChange, and the tool pick-up and set-down handlers are added to GameInstance when
 * a stage needs them. Burning is driven through a BurntItem found with GetComponentInParent, and
 * an item dropped before cooking or left out of the pan destroys its parent object on a timer.
 */
using System.Collections;
using System.Collections.Generic;
using DaydreamElements.ObjectManipulation;
using UnityEngine;
using UnityEngine.EventSystems;

public class CookableItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// PreCooking is the first member, so a new item starts in it without Start assigning a stage.
    /// </summary>
    public enum Stage
    {
        PreCooking,
        FirstStageCooking,
        ReadyToFlip,
        AttachedToSpatula,
        WaitingForPanRelease,
        SecondStageCooking,
        Finished,
        Burnt,
        OutOfThePan,
    }

    [SerializeField]
    private StagingItem _StagingItem = null;
    [SerializeField]
    private Rigidbody _RigidBody = null;
    [SerializeField]
    private Collider _CookCollider = null;
    [SerializeField]
    private float _CookingTime = 1f;

    [SerializeField]
    private List<CookableChunk> _CookingPieces = new List<CookableChunk>();
    /// <summary>
    /// Filled in Start in the same order as _CookingPieces, so index i here matches piece i there;
    /// a piece that falls out is removed from both.
    /// </summary>
    List<Vector3> _OriginalPiecePositions = new List<Vector3>();

    /// <summary>
    /// Clamped to 1 so the colour lerps stop at their end colour; _CookTime is reset between sides,
    /// so the same value serves both cooking stages.
    /// </summary>
    public float CookingProgress
    {
        get
        {
            return Mathf.Min(1f, _CookTime / _CookingTime);
        }
    }
    public List<CookableChunk> CookingPieces { get {  return _CookingPieces; } }
    [SerializeField]
    private int _NumberOfSauteeActionsPerPiece = 5;

    [Header("Visuals")]
    [SerializeField]
    private Color _StartColor = Color.white;
    [SerializeField]
    private Color _FlipColor = Color.white;
    [SerializeField]
    private Color _FinishedColor = Color.white;
    [SerializeField]
    private Color _BurntColor = Color.white;
    [SerializeField]
    private Renderer[] _Renderer = null;
    [SerializeField]
    private Material _DefaultMaterial = null;
    [SerializeField]
    private Material _HighlightMaterial = null;
    [SerializeField]
    private ParticleSystem _ParticleSystem = null;
    [SerializeField]
    private GameObject _TutorialText = null;
    [SerializeField]
    private GameObject _FlipText = null;
    [SerializeField]
    private GameObject _OnHighlightSlothHand = null;
    [SerializeField]
    private GameObject _OnSelectedSlothHand = null;

    Stage _Stage;
    /// <summary>
    /// The setter raises OnStageChange on every assignment, even one that repeats the current
    /// stage.
    /// </summary>
    public Stage CurrentStage
    {
        get
        {
            return _Stage;
        }
        private set
        {
            _Stage = value;
            if (OnStageChange != null)
            {
                OnStageChange(_Stage);
            }
        }
    }

    [Header("Interactivity")]
    [SerializeField]
    private BaseInteractiveObject _InteractiveObject = null;
    [SerializeField]
    private Collider _ColliderToToggleOnSelection = null;
    [SerializeField]
    private ParticleSystem _DestructionParticle = null;

    [Header("Destruction")]
    [SerializeField]
    private float _TimeToDestroy = 5f;

    /// <summary>
    /// Shared by the PreCooking countdown and the two-second OutOfThePan countdown; OnSelected and
    /// HandleLeftThePan reset it.
    /// </summary>
    private float _DestructionTimer = 0f;

    //Used to check if the item was selected once before coming off the cooktop
    private bool _HasBeenSelected = false;

    private float _FlipCheck = 0.8f;
    private bool _IsOnCookTop = false;
    /// <summary>
    /// Seconds handed to the BurntItem when the first side finishes.
    /// </summary>
    private float _TimeUntilBurnt = 6f;
    
    private float _CookTime = 0f;
    /// <summary>
    /// Counts seconds spent in ReadyToFlip and is cleared when the pan has been tossed.
    /// </summary>
    private float _OverTime = 0f;

    private Transform _InitialParent;
    /// <summary>
    /// Set when the pan is picked up after the first side; together with a hidden flip text it
    /// moves the item to WaitingForPanRelease.
    /// </summary>
    private bool _HasGrabbedPan = false;

    private Cooktop _Cooktop = null;

    private BurntItem _BurntManager;

    /// <summary>
    /// Hooks selection events and records each chunk's local position before cooking moves them, so
    /// HandleToolSetDown can put them back.
    /// </summary>
    private void Start()
    {
        _CookCollider.enabled = true;
        _InteractiveObject.OnSelected += OnSelected;
        _InteractiveObject.OnReleased += OnReleased;
        _ParticleSystem.gameObject.SetActive(true);

       
        for( int i = 0; i < _CookingPieces.Count; ++i)
        {
            _OriginalPiecePositions.Add(_CookingPieces[i].transform.localPosition);
        }

        // With no renderers assigned, the item's own Renderer is used, so the colour loops in
        // Update have at least one entry.
        if (_Renderer == null || _Renderer.Length <= 0)
        {
            _Renderer = new Renderer[] { GetComponent<Renderer>() };
        }

        // Looked up from this object upward; Update dereferences it in FirstStageCooking and
        // ReadyToFlip, so one must exist there.
        _BurntManager = GetComponentInParent<BurntItem>();
    }

    public void SetCooktop(Cooktop cooktop)
    {
        _Cooktop = cooktop;
    }

    /// <summary>
    /// Needs SetCooktop to have been called first; removes every chunk and then the item itself
    /// from the cooktop.
    /// </summary>
    void RemoveAllFromPan()
    {
        for (int i = 0; i < _CookingPieces.Count; ++i)
        {
            _Cooktop.RemoveObjectFromCooktop(_CookingPieces[i].gameObject);
        }

        _Cooktop.RemoveObjectFromCooktop(gameObject);
    }

    /// <summary>
    /// Makes the chunks non-kinematic so physics moves them when the pan is tossed;
    /// HandleToolSetDown makes them kinematic again.
    /// </summary>
    public void HandlePanPickedUp()
    {
        foreach (CookableChunk chunk in _CookingPieces)
        {
            chunk.RigidBody.isKinematic = false;
        }
    }

    /// <summary>
    /// The highlight appears only while nothing else is held, but OnPointerExit restores the
    /// default material in every case.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!GameInstance.Instance.HasObjectSelected)
        {
            if (_Renderer != null) {
                for( int i = 0; i < _Renderer.Length; ++i)
                {
                    _Renderer[i].material = _HighlightMaterial;
                }
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_Renderer != null)
        {
            for (int i = 0; i < _Renderer.Length; ++i)
            {
                _Renderer[i].material = _DefaultMaterial;
            }
        }
    }

    /// <summary>
    /// The particle is unparented first so it outlives the parent being destroyed, then removed 0.1
    /// seconds after its duration; destroying transform.parent takes this item and its whole parent
    /// hierarchy with it.
    /// </summary>
    void DestroyItem()
    {
        _DestructionParticle.gameObject.SetActive(true);
        _DestructionParticle.Play();

        _DestructionParticle.gameObject.transform.parent = null;

        Destroy(_DestructionParticle.gameObject, _DestructionParticle.main.duration + 0.1f);

        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Picking up a finished item reveals the staging item and clears the pan. Resetting
    /// _DestructionTimer here means the PreCooking countdown restarts from zero every time the item
    /// is let go.
    /// </summary>
    void OnSelected()
    {
        // The tutorial opens only before cooking and with popups enabled; OnReleased hides it
        // without checking the popup setting.
        if(CurrentStage == Stage.PreCooking && _TutorialText != null && PersistentData.Instance.TutorialPopupsOn)
        {
            _TutorialText.SetActive(true);
        }

        if (CurrentStage == Stage.Finished)
        {
            _StagingItem.gameObject.SetActive(true);

            RemoveAllFromPan();
        }

        // Stays off while the item is held; OnReleased turns it back on.
        _ColliderToToggleOnSelection.enabled = false;

        _OnSelectedSlothHand.SetActive(true);
        _OnHighlightSlothHand.SetActive(false);

        _ParticleSystem.gameObject.SetActive(false);

        if( GameInstance.Instance.HandleCookableItemSelected != null)
        {
            GameInstance.Instance.HandleCookableItemSelected.Invoke(this);
        }

        _HasBeenSelected = true;
        _DestructionTimer = 0;

        // Find spanish subtitle component...
        ShowSpanishSub spanishSub = GetComponent<ShowSpanishSub>();
        if( spanishSub != null)
        {
            spanishSub.enabled = false;
        } else
        {
            Debug.LogWarning("Choosable Item " + gameObject.name + " is missing a spansish subtitle... Should it have one?");
        }
    }

    /// <summary>
    /// Notifies GameInstance first, then undoes OnSelected's collider, hand and subtitle changes;
    /// the particle system stays off.
    /// </summary>
    void OnReleased()
    {

        if (GameInstance.Instance.HandleCookableItemReleased != null)
        {
            GameInstance.Instance.HandleCookableItemReleased.Invoke(this);
        }

        if (CurrentStage == Stage.PreCooking && _TutorialText != null)
        {
            _TutorialText.SetActive(false);
        }

        _OnSelectedSlothHand.SetActive(false);

        _ColliderToToggleOnSelection.enabled = true;

        ShowSpanishSub spanishSub = GetComponent<ShowSpanishSub>();
        if (spanishSub != null)
        {
            spanishSub.enabled = true;
        }
        else
        {
            Debug.LogWarning("Choosable Item " + gameObject.name + " is missing a spansish subtitle... Should it have one?");
        }
    }

    /// <summary>
    /// Takes the item out of physics and interaction and enables the chunks for the first side. It
    /// reads _TutorialText and ShowSpanishSub without null checks, so both must be present.
    /// </summary>
    public void StartCooking()
    {
        gameObject.layer = LayerMask.NameToLayer("Cookable");
        _CookTime = 0f;
        CurrentStage = Stage.FirstStageCooking;
        _RigidBody.isKinematic = true;
        _RigidBody.detectCollisions = false;
        _CookCollider.enabled = false;
        _InteractiveObject.enabled = false;
        _TutorialText.SetActive(false);
        GetComponent<ShowSpanishSub>().enabled = false;

        foreach (CookableChunk chunk in _CookingPieces)
        {
            chunk.enabled = true;
        }
    }

    void OnFellOutOfPan(CookableChunk inChunk)
    {
        // The piece's original position goes with it, so _OriginalPiecePositions keeps lining up
        // with _CookingPieces.
        int index = _CookingPieces.IndexOf(inChunk);
        if (index >= 0)
        {
            _OriginalPiecePositions.RemoveAt(index);
        }
        _CookingPieces.Remove(inChunk);        
    }

    void OnCollisionEnter(Collision inCollision)
    {
        // Contact is matched by object name and only while the item is ready to flip.
        if (CurrentStage == Stage.ReadyToFlip)
        {
            if(inCollision.gameObject.name == "CooktopCollider"
                || inCollision.gameObject.name == "Pan")
            {
                _IsOnCookTop = true;
            }
        }
    }

    public System.Action<Stage> OnStageChange;
    public System.Action OnDestroyed;

    /// <summary>
    /// Removing handlers that were never added is harmless for C# delegates, so both are removed
    /// whatever stage the item reached.
    /// </summary>
    void OnDestroy()
    {
        if(OnDestroyed != null)
        {
            OnDestroyed();
        }

        GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
        GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
    }

    void HandleToolPickedUp(ToolManager.ToolType inToolType)
    {
        // Only the pan counts; picking it up starts polling the chunks' surface hits.
        if (inToolType == ToolManager.ToolType.Pan)
        {
            _ParticleSystem.gameObject.SetActive(false);
            _HasGrabbedPan = true;
            StartCoroutine(CheckCookablePieces());
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until each chunk has at least the required hits, then hides the flip
    /// text. With 5 required and chunks at 3 and 5 hits, polling goes on; with no chunks left, the
    /// first check passes and the text hides after one wait.
    /// </summary>
    IEnumerator CheckCookablePieces()
    {
        bool hasSauteedAllPieces = false;
        while(!hasSauteedAllPieces)
        {
            hasSauteedAllPieces = true;
            foreach(CookableChunk piece in _CookingPieces)
            {
                if(piece.SurfaceCollisions < _NumberOfSauteeActionsPerPiece)
                {
                    hasSauteedAllPieces = false;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
        _FlipText.SetActive(false);
    }

    /// <summary>
    /// Acts only while waiting for the pan release, then freezes the chunks and drops both tool
    /// handlers, so later tool moves leave this item alone.
    /// </summary>
    void HandleToolSetDown(ToolManager.ToolType inToolType)
    {
        if (CurrentStage == Stage.WaitingForPanRelease && inToolType == ToolManager.ToolType.Pan)
        {
            _FlipText.SetActive(false);
            CurrentStage = Stage.SecondStageCooking;
            for (int i = 0; i < _CookingPieces.Count; ++i)
            {
                _CookingPieces[i].RigidBody.isKinematic = true;
                // Snaps pieces back to their Start positions; the indices still match, as a lost
                // piece takes its position with it.
                _CookingPieces[i].transform.localPosition = _OriginalPiecePositions[i];
            }

            GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
            GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
        }
    }

    /// <summary>
    /// Starts the two-second OutOfThePan countdown that ends in DestroyItem.
    /// </summary>
    public void HandleLeftThePan()
    {
        CurrentStage = Stage.OutOfThePan;
        _DestructionTimer = 0f;
    }

    /// <summary>
    /// Both look up ItemInfo on each access; BaseItemName needs one to exist.
    /// </summary>
    public ItemInfo BaseItemInfo { get { return GetComponentInParent<ItemInfo>(); } }
    public string BaseItemName { get { return GetComponentInParent<ItemInfo>().UniqueName; } }

    /// <summary>
    /// One branch per stage; Burnt and Finished do nothing.
    /// </summary>
    void Update()
    {
        switch (CurrentStage)
        {
            case Stage.OutOfThePan:
                _DestructionTimer += Time.deltaTime;
                if(_DestructionTimer >= 2f)
                {
                    DestroyItem();
                }
                break;
            case Stage.PreCooking:
                // Counts only after the item has been picked up once and while it is not held;
                // with _TimeToDestroy at 5, the item is destroyed five seconds after release.
                if (_HasBeenSelected && _InteractiveObject.State != BaseInteractiveObject.ObjectState.Selected)
                {
                    _DestructionTimer += Time.deltaTime;
                    if (_DestructionTimer >= _TimeToDestroy)
                    {
                        DestroyItem();
                    }
                }
                break;
            case Stage.FirstStageCooking:
                _CookTime += Time.deltaTime;
                for (int i = 0; i < _Renderer.Length; ++i)
                {
                    // At progress 0.5 the colour sits halfway between the start and flip colours.
                    _Renderer[i].material.SetColor("_BaseColor", Color.Lerp(_StartColor, _FlipColor, CookingProgress));
                }
               
                if (CookingProgress >= 1f)
                {
                    CurrentStage = Stage.ReadyToFlip;
                    if(GameInstance.Instance.HandleReadyToFlip != null)
                    {
                        GameInstance.Instance.HandleReadyToFlip(this);
                    }
                    _ParticleSystem.gameObject.SetActive(true);

                    GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;

                    _FlipText.SetActive(true);

                    // The burn time is handed over now; ReadyToFlip then switches burning on.
                    _BurntManager.SetBurningTime(_TimeUntilBurnt);
                }
                break;
            case Stage.ReadyToFlip:
                if (_CookingPieces.Count == 0)
                {
                    HandleLeftThePan();
                    break;
                }

                _OverTime += Time.deltaTime;

                // Burning is switched on once per entry to this stage and not again after the item
                // is burnt.
                if (!_BurntManager.IsBurning() && !_BurntManager._IsBurnt) 
                {
                    _BurntManager.SetIsBurning(true);
                }

                // Finishes like the second side does, but marks the staging item burned and drops
                // the pick-up handler.
                if (_BurntManager._IsBurnt)
                {
                    _StagingItem.IsBurned = true;

                    CurrentStage = Stage.Finished;
                    GameInstance.Instance.HandleCookingComplete( this);
                    _RigidBody.isKinematic = true;

                    _StagingItem.transform.SetPositionAndRotation(transform.position, transform.rotation);
                    _StagingItem.gameObject.SetActive(true);

                    RemoveAllFromPan();

                    gameObject.SetActive(false);
                    GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;

                    _StagingItem.GetComponent<BaseInteractiveObject>().OnSelected += StagingItemSelected;
                }

                // A hidden flip text means CheckCookablePieces found every chunk tossed enough.
                if (_HasGrabbedPan && !_FlipText.activeSelf)
                {
                    CurrentStage = Stage.WaitingForPanRelease;
                    // Records the colour renderer 0 shows now, so the second-side lerp starts from
                    // it.
                    _FlipColor = _Renderer[0].material.GetColor("_BaseColor");
                    GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;

                    _ParticleSystem.gameObject.SetActive(false);

                    _HasGrabbedPan = false;
                    _OverTime = 0f;
                    _CookTime = 0f;

                    // Burning stays off through the wait and the second side; finishing the second
                    // side switches it back on.
                    _BurntManager.SetIsBurning(false);
                }




                break;
            case Stage.WaitingForPanRelease:
                if (_CookingPieces.Count == 0)
                {
                    HandleLeftThePan();
                }
                break;
            case Stage.SecondStageCooking:
                _CookTime += Time.deltaTime;
                for (int i = 0; i < _Renderer.Length; ++i)
                {
                    _Renderer[i].material.SetColor("_BaseColor", Color.Lerp(_FlipColor, _FinishedColor, CookingProgress));
                }

                // CookingProgress is clamped at 1 here, so the staging item below gets exactly
                // _FinishedColor.
                if (CookingProgress >= 1f)
                {
                    CurrentStage = Stage.Finished;
                    GameInstance.Instance.HandleCookingComplete(this);
                    _RigidBody.isKinematic = true;

                    _StagingItem.transform.SetPositionAndRotation( transform.position, transform.rotation);
                    _StagingItem.gameObject.SetActive(true);

                    RemoveAllFromPan();

                    gameObject.SetActive(false);


                    if (GetComponentInParent<BurntItem>() != null)
                    {
                        GetComponentInParent<BurntItem>().SetIsBurning(true);
                    }

                    _StagingItem.SetMaterialColor(Color.Lerp(_FlipColor, _FinishedColor, CookingProgress));

                    _StagingItem.GetComponent<BaseInteractiveObject>().OnSelected += StagingItemSelected;

                    // Counted only during a game session: once under "Fillings" and once under
                    // this item's own name.
                    if (GameInstance.Instance.GameSessionInPlay)
                    {
                        SessionAchievementManager.Instance.UpdateAchievementValue("Fillings", "Cooked", 1);
                        SessionAchievementManager.Instance.UpdateAchievementValue(BaseItemName, "Cooked", 1);
                    }
                }
                else if (_CookingPieces.Count == 0)
                {
                    HandleLeftThePan();
                }
                break;
            case Stage.Burnt:
                break;
            case Stage.Finished:
                break;
        }
    }

    /// <summary>
    /// One-shot handler: it removes itself on the staging item's first selection.
    /// </summary>
    void StagingItemSelected()
    {
        _StagingItem.GetComponent<BaseInteractiveObject>().OnSelected -= StagingItemSelected;
        gameObject.SetActive(false);
    }
}
