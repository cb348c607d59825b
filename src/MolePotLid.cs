 /*
  * Drives a clickable pot lid. A pointer press switches it between Open and Closed by playing one
  * close animation either forward or in reverse, plays a lid sound and raises OnLidOpen or
  * OnLidClosed. PlayLidRattleAnim starts a looping rattle with steam, and the next press stops it.
  * When a game session starts, the lid is enabled and put in its open pose; when a session ends,
  * it is disabled and snapped to the closed pose. A press sets a selected flag, and Update clears
  * that flag once the animation stops, hiding the hand and restoring the material.
  */
 using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MolePotLid : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public enum Status
    {
        Open,
        Closed
    }
    public Status CurrentStatus
    {
        get
        {
            return _CurrentStatus;
        }
    }

    public System.Action OnLidOpen;
    public System.Action OnLidClosed;

    [SerializeField]
    private Animation _OpenAnimation;
    [SerializeField]
    private Transform _LidOpenTransform;
    [SerializeField]
    private Transform _LidClosedTransform;
    [SerializeField]
    private GameObject _SlothHand;
    [SerializeField]
    private Material _HighlightMaterial;
    [SerializeField]
    private AudioSource _AudioSource;
    [SerializeField]
    private AudioClip _LidRattleSFX;
    [SerializeField]
    private AudioClip _LidSFX;
    [SerializeField]
    private GameObject _RattleSteamVFX;

    private Material _DefaultMaterial;
    private Renderer _Renderer;

    /// <summary>
    /// Set by a press and cleared in Update when the lid animation has finished. While it is set,
    /// OnPointerExit leaves the material unchanged.
    /// </summary>
    private bool _IsSelected;
    /// <summary>
    /// True while the pointer hovers the lid and nothing else is selected. In that case Update
    /// keeps the hand visible after the animation ends.
    /// </summary>
    private bool _IsHighlighted;
    private Status _CurrentStatus;

    private void Start()
    {
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        _Renderer = GetComponent<Renderer>();

        // Renderer.material returns the renderer's own material instance, which is kept here so
        // the highlight can be undone.
        _DefaultMaterial = _Renderer.material;

        // The lid starts in its open pose, which matches the default Open status.
        transform.localPosition = _LidOpenTransform.localPosition;
    }

    private void OnDestroy()
    {
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        enabled = true;

        transform.localPosition = _LidOpenTransform.localPosition;
        _CurrentStatus = Status.Open;
    }
    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        enabled = false;

        // Only the pose changes here. _CurrentStatus keeps its last value until the next session
        // start sets it to Open.
        transform.localPosition = _LidClosedTransform.localPosition;
    }

    private void Update()
    {
        if (_IsSelected)
        {     
            if(_OpenAnimation.isPlaying == false)
            {
                if (_IsHighlighted == false)
                {
                    _SlothHand.SetActive(false);
                }
                _IsSelected = false;

                _Renderer.material = _DefaultMaterial;
            }

        }
    }

    public void PlayLidRattleAnim()
    {
        // Setting speed 1 and time 0 replays the rattle clip from its start on every call, even if
        // it is already running.
        _OpenAnimation["Mole_Potlid_Rattle"].speed = 1;
        _OpenAnimation["Mole_Potlid_Rattle"].time = 0;
        _OpenAnimation.Play("Mole_Potlid_Rattle");
        _AudioSource.clip = _LidRattleSFX;
        // Looping keeps the rattle going until OnPointerDown swaps in the one-shot lid clip.
        _AudioSource.loop = true;
        _AudioSource.Play();
        _RattleSteamVFX.SetActive(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    { 
        //Is closed
        if(_CurrentStatus == Status.Closed)
        {
            // Opening reuses the close clip: a speed of -1 starting at the clip's end plays it
            // backwards to the open pose.
            _OpenAnimation["Mole_PotLid_Close"].speed = -1f;
            _OpenAnimation["Mole_PotLid_Close"].time = _OpenAnimation["Mole_PotLid_Close"].length;
            _OpenAnimation.Play("Mole_PotLid_Close");
            _CurrentStatus = Status.Open;

            if(OnLidOpen != null)
            {
                OnLidOpen();
            }
        }
        else
        {
            _OpenAnimation["Mole_PotLid_Close"].speed = 1f;
            _OpenAnimation["Mole_PotLid_Close"].time = 0;
            _OpenAnimation.Play("Mole_PotLid_Close");
            _CurrentStatus = Status.Closed;

            if(OnLidClosed != null)
            {
                OnLidClosed();
            }
        }
                  
        // Any press ends a rattle. The steam is hidden and the looping clip is replaced by the lid
        // sound, played once.
        _RattleSteamVFX.SetActive(false);
        _AudioSource.clip = _LidSFX;
        _AudioSource.loop = false;
        _AudioSource.Play();
        
        _IsSelected = true;
        _Renderer.material = _DefaultMaterial;
        _SlothHand.SetActive(true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // No highlight is shown while GameInstance reports that another object is selected.
        if(GameInstance.Instance.HasObjectSelected == false)
        {
            _IsHighlighted = true;
            _Renderer.material = _HighlightMaterial;
        }
       
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_IsSelected == false)
        {
            _Renderer.material = _DefaultMaterial;
        }
        _IsHighlighted = false;
    }
    
}
