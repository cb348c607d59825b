/*
 * Shows one object, hides another and resets a linked tablet button so it can be pressed again.
 */
using UnityEngine;

public class UITabletBlogButton : UITabletButton 
{
	[SerializeField] GameObject _TurnOn;
	[SerializeField] GameObject _TurnOff;
	[SerializeField] UITabletButton _ResetThis;

	//Execute when button pressed
	public override void TriggerButton()
	{
		_TurnOn.SetActive(true);
		_TurnOff.SetActive(false);
		_ResetThis.ButtonReset();
	}
}
