/*
 * Base class for tablet buttons that are pressed by touch. A collider tagged SlothHand entering
 * the trigger selects the button and highlights it. While it is selected, a click, mouse press or
 * Space calls the overridable TriggerButton and plays the click sound. It then disables the
 * collider and shows the selected color. The button stays that way until ButtonReset turns the
 * collider back on. ButtonActivated and ButtonInactive set the same disabled state from outside,
 * and differ only in the color they show.
 */
using UnityEngine;

public class UITabletButton : MonoBehaviour 
{
	[SerializeField]
	protected Color _HighlightColor;

	[SerializeField]
	protected Color _NeutralColor;

	[SerializeField]
	protected Color _SelectedColor;

	[SerializeField]
	protected Color _InactiveColor;

	protected UnityEngine.UI.Image _ButtonBackground;
	[SerializeField] protected AudioSource _HoverSFX;
	[SerializeField] protected AudioSource _ClickSFX;
	
	protected bool _Selected;
	public virtual void Start()
	{
		// The Image is optional; every color change below checks it for null.
		_ButtonBackground = GetComponent<UnityEngine.UI.Image>();
		
		if(_ButtonBackground!= null)
		{
			// The starting color follows the collider's state, so a button placed with its
			// collider off starts in the inactive color.
			if(GetComponent<Collider>().enabled)
			{
				_ButtonBackground.color = _NeutralColor;
			}
			else
			{
				_ButtonBackground.color = _InactiveColor;
			}
		}
		
		//Generic buttons 
		if(_HoverSFX == null)
		{
			// The integer Range gives 0 to 3, so one of UI/HoverSFX0 to UI/HoverSFX3 is picked.
			int rEndSFX = Random.Range (0,4);
			
			_HoverSFX = GameObject.Find("UI/HoverSFX"+rEndSFX.ToString()).GetComponent<AudioSource>();
		}
		
		if(_ClickSFX == null)
		{
			_ClickSFX = GameObject.Find("UI/ClickSFX").GetComponent<AudioSource>();
		}
		
	}
	
	void Update()
	{
		if(_Selected)
		{
			if (GvrControllerInput.ClickButtonDown ||
			    Input.GetMouseButtonDown(0) ||
			    Input.GetKeyDown(KeyCode.Space))
			{
				TriggerButton();
				PlayClickSFX();
				// With the collider off, the button can't be selected again and can't fire twice
				// until ButtonReset is called.
				GetComponent<Collider>().enabled = false;
				_Selected = false;
				
				if(_ButtonBackground != null)
				{
					_ButtonBackground.color = _SelectedColor;
				}
			}
			
		}
	}
	
	public void PlayClickSFX()
	{
		if(_ClickSFX != null)
		{
			_ClickSFX.Play();
		}
	}
	
	void OnTriggerEnter(Collider obj)
	{
		if(_ButtonBackground == null)
		{
			_ButtonBackground = GetComponent<UnityEngine.UI.Image>();
		}
		
		// The hover sound plays for any collider that enters; only SlothHand selects the button.
		if(_HoverSFX != null)
		{
			_HoverSFX.Play();
		}
		
		if(obj.tag == "SlothHand")
		{
			if(_ButtonBackground != null)
			{
				_ButtonBackground.color = _HighlightColor;
			}
			
			_Selected = true;
		}
	}
	
	//Used for child functions
	public virtual void TriggerButton(){}
	
	void OnTriggerExit(Collider obj)
	{
		if(obj.tag == "SlothHand")
		{
			if(_ButtonBackground != null)
			{
				_ButtonBackground.color = _NeutralColor;
			}
			
			_Selected = false;
		}
	}
	
	public void ButtonActivated()
	{
		GetComponent<Collider>().enabled = false;
		_Selected = false;

		if(_ButtonBackground == null)
		{
			_ButtonBackground = GetComponent<UnityEngine.UI.Image>();
		}

		if(_ButtonBackground != null)
		{
			_ButtonBackground.color = _SelectedColor;
		}
	}
	
	public void ButtonInactive()
	{
		GetComponent<Collider>().enabled = false;
		_Selected = false;
		
		if(_ButtonBackground == null)
		{
			_ButtonBackground = GetComponent<UnityEngine.UI.Image>();
		}
		
		if(_ButtonBackground != null)
		{
			_ButtonBackground.color = _InactiveColor;
		}
	}
	
	public void ButtonReset()
	{
		GetComponent<Collider>().enabled = true;

		if(_ButtonBackground == null)
		{
			_ButtonBackground = GetComponent<UnityEngine.UI.Image>();
		}

		if(_ButtonBackground != null)
		{
			_ButtonBackground.color = _NeutralColor;
		}
		
		_Selected = false;
	}
}
