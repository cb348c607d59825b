/*
 * Map button for choosing a city. Hovering highlights it, and clicking while hovered makes it the
 * single selected city and passes its environment string to the start button. Start marks the
 * button selected when the saved location equals this GameObject's name. SetCurrentCity sets the
 * selected or neutral look, and hover and exit leave that look alone on the selected city.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMapCityButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	protected Color _HighlightColor;

	[SerializeField]
	protected Color _NeutralColor;

    [SerializeField]
    protected Color _SelectedColor;

    [SerializeField]
    protected Color _InactiveColor;

    [SerializeField]
	private UIMapCityButton[] _CityButtons;

	[SerializeField]
	private UIMapStartButton _StartButton;

	[SerializeField]
	private Image _ButtonBackground;

	[SerializeField]
	private GameObject _TextLabel;

    [SerializeField]
    private GameObject _TruckIcon;

    [SerializeField]
	private bool CurrentCity;

	[SerializeField]
	private string LoadThisString;

    [SerializeField]
    private AudioSource _ClickSFX;

    [SerializeField]
    private AudioSource _HoverSFX;


    private bool _Highlighted;
    
	void Start()
    {
        if (PersistentData.Instance.Location == this.name)
        { 
            SetCurrentCity(true);
        }
        else
        {
            SetCurrentCity(false);
        }
    }

    private void Update()
    {
        if(_Highlighted)
        {
            // Pointer events only set _Highlighted. The click itself is polled here from the Gvr
            // controller, the left mouse button or the space key.
            if (GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                // Deselects every listed button first, then selects this one, so it ends up
                // selected even if the list includes it.
                for (int i = 0; i < _CityButtons.Length; i++)
                {
                    _CityButtons[i].SetCurrentCity(false);
                }
                SetCurrentCity(true);
                _ClickSFX.Play();
                _StartButton.SetLoadEnviron(LoadThisString);
            }
        }
    }

    public void SetCurrentCity(bool set)
	{
		CurrentCity = set;
		if (!set)
		{
			_ButtonBackground.color = _NeutralColor;
            _TruckIcon.SetActive(false);
            _TextLabel.SetActive(false);
		}
		else
		{
			_ButtonBackground.color = _SelectedColor;
            _TruckIcon.SetActive(true);
            _TextLabel.SetActive(true);
        }
	}

    public void OnPointerEnter(PointerEventData inEventData)
    {
        _Highlighted = true;
        _HoverSFX.Play();
        // The selected city keeps its colour and label while hovered.
        if (!CurrentCity)
		{
			_ButtonBackground.color = _HighlightColor;
            _TextLabel.SetActive(true);

        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        _Highlighted = false;
        if (!CurrentCity)
		{
			_ButtonBackground.color = _NeutralColor;
            _TextLabel.SetActive(false);

        }
    }
}
