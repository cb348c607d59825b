/*
 * Shows an instruction popup that the player dismisses by pointing at its button and clicking.
 * Pointer enter and exit recolour the button background and play a hover sound. While the pointer
 * is over the button, a controller click, left mouse click or Space press dismisses it. Dismissal
 * plays the click sound, hides the instruction and button, records the named tutorial in the
 * session achievements, and destroys the parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopUpTutorial : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	#region Unity Inspector Variables

	[SerializeField] private GameObject _Instruction;
	[SerializeField] private Image _ButtonBackground;
	[SerializeField] private AudioSource _HoverSFX;
	[SerializeField] private AudioSource _ClickSFX;
	[SerializeField] protected Color _HighlightColor;
	[SerializeField] protected Color _NeutralColor;
	[SerializeField] protected Color _SelectedColor;
	[SerializeField] protected Color _InactiveColor;
	[SerializeField] protected string _TutorialName;

	#endregion //Unity Inspector Variables

	#region Private Member Variables

	private bool _Highlighted = false;

	#endregion //Private Member Variables

	#region Unity Lifecycle

	private void Start()
	{
		// The serialized click sound is replaced by the AudioSource on the scene object at
		// "SFX/ButtonClick", so that object must exist when Start runs.
		_ClickSFX = GameObject.Find("SFX/ButtonClick").GetComponent<AudioSource>();	
	}

	private void Update()
	{
		if(_Highlighted)
		{
			// Input is polled every frame but only counts while _Highlighted is true, which
			// OnPointerEnter sets and OnPointerExit clears.
			if(GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
			{
				DismissPopup();
			}
		}
	}

	#endregion //Unity Lifecycle

	#region Non-Unity Lifecycle

	private void DismissPopup()
	{
		_ClickSFX.Play();
		_Instruction.SetActive(false);
		_ButtonBackground.gameObject.SetActive(false);
		SessionAchievementManager.Instance.UpdateAchievementValue("Tutorial", _TutorialName, 1);
		Destroy(this.transform.parent.gameObject);
	}

	#endregion //Non-Unity Lifecycle

	#region IPointerEnterHandler / IPointerExitHandler

	public void OnPointerEnter(PointerEventData inEventData)
	{
		_Highlighted = true;
		_ButtonBackground.color = _HighlightColor;
		_HoverSFX.Play();
	}

	public void OnPointerExit(PointerEventData inEventData)
	{
		_Highlighted = false;
		_ButtonBackground.color = _NeutralColor;
	}

	#endregion //IPointerEnterHandler / IPointerExitHandler
}
