/*
 * Ties an interactive object's use to game sessions and shows a hand model while the object is
 * held. Start subscribes to the object's release and to the session events, and unless the
 * out-of-session flag is set it disables both this component and the interactive object until a
 * session starts. Update shows the hand whenever the object reports Selected, and release hides
 * it. Hovering swaps in a highlight material unless something else is held, and leaving restores
 * the material captured in Start.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;
using UnityEngine.EventSystems;

public class DrinkMachineHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField] private BaseInteractiveObject _InteractiveObject = null;
    [SerializeField] private GameObject _SlothHand = null;
    [SerializeField] private bool _CanBeSelectedOutOfGameSession = false;

    [SerializeField] private Material _HighlightMat = null;
    private Material _DefaultMat = null;

    private Renderer _Renderer = null;

    // Use this for initialization
    void Start()
    {
        _InteractiveObject.OnReleased += OnReleased;

        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        // This flag is read only here and at session end, so calling SetCanBeSelectedOutOfGameSession
        // afterwards does not re-enable the handle outside a session.
        if (!_CanBeSelectedOutOfGameSession)
        {
            enabled = false;
            _InteractiveObject.enabled = false;
        }

        _Renderer = GetComponent<Renderer>();
        // Captured once here, so OnPointerExit always restores the renderer's starting material.
        _DefaultMat = _Renderer.material;
    }
    public void SetCanBeSelectedOutOfGameSession(bool setThis)
    {
        _CanBeSelectedOutOfGameSession = setThis;
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        enabled = true;
        // Both components turn on at every session start, whatever the flag says.
        _InteractiveObject.enabled = true;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        // Handles allowed outside sessions stay usable after a session ends; the others are
        // switched off again.
        if (!_CanBeSelectedOutOfGameSession)
        {
            enabled = false;
            _InteractiveObject.enabled = false;
        }
    }

    void OnReleased()
    {
        _SlothHand.SetActive(false);
    }

    float _RotationsBackPerSecond = 40;
    void Update()
    {
        // The hand stays shown as long as the state is Selected; only OnReleased hides it.
        if (_InteractiveObject.State == BaseInteractiveObject.ObjectState.Selected)
        {
            _SlothHand.SetActive(true);
        }else if (transform.localRotation.x > 0)
        {
        }
    }

    public void OnPointerEnter(PointerEventData inEventData)
    {
        // The highlight is skipped while another object is held.
        if (!GameInstance.Instance.HasObjectSelected)
        {
            _Renderer.material = _HighlightMat;
        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        _Renderer.material = _DefaultMat;
    }
}
