/*
 * Turns an object into a pickup spot for one tool. While the pointer is over it and nothing is
 * held, it highlights, and a controller click hands its tool type to ToolManager. The spot then
 * hides itself (the tablet spot stays visible) and reappears on the next tool set-down event.
 * Spots for tools other than the tablet are enabled only during a game session.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DaydreamElements.ObjectManipulation;

public class ToolSelector: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public System.Action OnSelected;

    [SerializeField]
    private ToolManager.ToolType _ToolType = ToolManager.ToolType.Knife;

    [SerializeField]
    private GameObject _OnHighlightSlothHand;
    [SerializeField]
    private Material _OnHighlightMat;
    [SerializeField]
    private Renderer _Renderer;

    /// <summary>
    /// _IsHighlighted gates the click in Update. _BlockSelection is true while a physics object is
    /// held.
    /// </summary>
    private bool _IsHighlighted;
    private bool _BlockSelection;
    private Material _DefaultMat;

	// Use this for initialization
	void Start () {
        GameInstance.Instance.HandlePhysicsObjectReleased += HandlePhysicsObjectReleased;
        GameInstance.Instance.HandlePhysicsObjectSelected += HandlePhysicsObjectSelected;

        if (_ToolType != ToolManager.ToolType.UITablet) {
            GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
            GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        }
        if (_Renderer == null) {
            _Renderer = GetComponent<Renderer>();
        }
        // Saved here so that pointer exit and set-down can restore it.
        _DefaultMat = _Renderer.material;

        _OnHighlightSlothHand.SetActive(false);
	}

    private void HandleGameSessionStarted(GameSession inGameSession) {
        enabled = true;
    }

    private void HandleGameSessionEnded(GameSession inGameSession) {
        enabled = false;
    }

    /// <summary>
    /// Reacts to any tool type and unsubscribes itself, so it runs once for each pick-up.
    /// </summary>
    private void HandleToolSetDown(ToolManager.ToolType inToolType) {
        GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
        gameObject.SetActive(true);
        _OnHighlightSlothHand.SetActive(false);
        _Renderer.material = _DefaultMat;
    }
        
    private void HandlePhysicsObjectSelected(MoveablePhysicsObject inObject) {
        _BlockSelection = true;
    }

    private void HandlePhysicsObjectReleased(MoveablePhysicsObject inObject) {
        _BlockSelection = false;
    }
	
	void Update () {
        if (_IsHighlighted) {
            if (GvrControllerInput.ClickButtonDown) {
                GameInstance.Instance.CurrentToolManager.HandleToolSelected(_ToolType);
                // Subscribed only after a click, so a spot hears set-down events only after its
                // own tool was picked.
                GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
                if (_ToolType != ToolManager.ToolType.UITablet) {
                    gameObject.SetActive(false);
                }
                _IsHighlighted = false;
                if (OnSelected != null) {
                    OnSelected();
                }
            }

        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // No highlight while an object is held. If no highlight material is set, the renderer
        // keeps its material but the click still works.
        if (!_BlockSelection && !GameInstance.Instance.HasObjectSelected) {
            if(_OnHighlightMat != null) {
                _Renderer.material = _OnHighlightMat;
            }
            _IsHighlighted = true;

        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        _Renderer.material = _DefaultMat;
        _IsHighlighted = false;
    }
}
