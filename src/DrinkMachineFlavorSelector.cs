/*
 * Lets the user pick one drink flavour on the DrinkMachine found in its parents. Each selector
 * subscribes to the machine's OnFlavorSelected event, and a pointer press sends this selector's
 * name through HandleFlavorSelected. The machine's broadcast then gives the matching selector the
 * selected material and every other subscribed selector the default one. Hovering shows the
 * highlight material, and leaving restores whichever of the two the last broadcast chose. The
 * component stays disabled outside game sessions through the GameInstance session events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrinkMachineFlavorSelector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [SerializeField] private string _DrinkName = string.Empty;
    [SerializeField] private Material _DefaultMaterial = null;
    [SerializeField] private Material _HighlightMaterial = null;
    [SerializeField] private Material _SelectedMaterial = null;
    [SerializeField] private bool _IsDefault = false;

    private DrinkMachine _DrinkMachine = null;
    private Renderer _Renderer = null;
    private bool _IsSelected = false;
    
    // Use this for initialization
    void Start ()
    {
        _DrinkMachine = GetComponentInParent<DrinkMachine>();
        if (_DrinkMachine == null)
        {
            Debug.LogError("Missing Drink Machine");
        }
        
        _DrinkMachine.OnFlavorSelected += OnFlavorSelected;

        _Renderer = GetComponent<Renderer>();
        if (_Renderer == null)
        {
            Debug.LogError("Missing Renderer");
        }

	    // A default selector announces itself during Start, so it shows as selected before any
	    // click, and so do siblings whose Start already ran.
	    if (_IsDefault)
	    {
	        _DrinkMachine.HandleFlavorSelected(_DrinkName);
	    }
        
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        // Starts disabled; HandleGameSessionStarted switches it on when a session begins.
        enabled = false;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        enabled = true;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        enabled = false;
    }

    void OnFlavorSelected(string inFlavorSelected, Color drinkColor)
    {
        // Ordinal comparison, so a broadcast for any other name clears this selector's selected
        // state.
        if (string.Equals(inFlavorSelected, _DrinkName))
        {
            _Renderer.material = _SelectedMaterial;
            _IsSelected = true;
        }
        else
        {
            _Renderer.material = _DefaultMaterial;
            _IsSelected = false;
        }
    }

    public void OnPointerEnter(PointerEventData inEventData)
    {
        // The hover highlight is skipped while another object is held.
        if (!GameInstance.Instance.HasObjectSelected)
        {
            _Renderer.material = _HighlightMaterial;
        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        // Restores the state from the last broadcast rather than always the default, so hovering
        // never loses a selection.
        if (_IsSelected)
        {
            _Renderer.material = _SelectedMaterial;
        }
        else
        {
            _Renderer.material = _DefaultMaterial;
        }
    }

    public void OnPointerDown(PointerEventData inEventData)
    {
        _DrinkMachine.HandleFlavorSelected(_DrinkName);
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }
}
