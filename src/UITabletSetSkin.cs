/*
 * A tablet button that turns one truck decoration on or off. SetInfo parses an ID such as "Wall_2"
 * into the type "Wall" and the number 2, then compares it with the saved choice to decide whether
 * the button offers to set or remove it. Each press applies or clears the decoration and flips
 * that state. After 0.4 seconds it relabels and recolors the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITabletSetSkin : UITabletButton {

	[SerializeField] TruckDecoration _TruckDecoration;

	[SerializeField] UnityEngine.UI.Text _Label;
	[SerializeField] Color[] SetThisColors; //0 = normal, 1 = highlight
	[SerializeField] Color [] RemoveThisColors; // 0 = normal, 1 = highlight

	string _SkinType;
	int _SkinNum;

	bool _RemoveThis;




	public override void TriggerButton()
	{
		if(_RemoveThis)
		{
			// The remove case sends -1 in place of _SkinNum for this decoration type.
			_TruckDecoration.SetDecoration(_SkinType, -1);
			_RemoveThis = false;
		}
		else
		{
			_TruckDecoration.SetDecoration(_SkinType, _SkinNum);
			_RemoveThis = true;
		}

		StartCoroutine(DelayedButtonReset());
	}

	IEnumerator DelayedButtonReset()
	{
		yield return new WaitForSeconds(0.4f);

		RefreshButton();
		ButtonReset();
	}

	void RefreshButton()
	{
		if(_RemoveThis)
		{
			_Label.text = LocalizationManager.Instance.Get("RemoveSkin");
			_NeutralColor = RemoveThisColors[0];
			_HighlightColor = RemoveThisColors[1];
		}
		else
		{
			_Label.text = LocalizationManager.Instance.Get("SetSkin");
			_NeutralColor = SetThisColors[0];
			_HighlightColor = SetThisColors[1];
		}
	}

	public void SetInfo(string stringID)
	{
		// The last two characters are dropped for the type, and only the last one is parsed, so
		// the ID must end with one separator and one digit. A failed parse leaves _SkinNum at 0.
		_SkinType = stringID.Substring(0, stringID.Length - 2);
		int.TryParse(stringID.Substring(stringID.Length - 1), out _SkinNum);

		switch(_SkinType)
		{
			case "Wall":
				if(_SkinNum == PersistentData.Instance.TruckWall)
				{
					_RemoveThis = true;
				}
				else
				{
					_RemoveThis = false;
				}
				break;
			case "Lighting":
				if(_SkinNum == PersistentData.Instance.Lighting)
				{
					_RemoveThis = true;
				}
				else
				{
					_RemoveThis = false;
				}
				break;

			case "CounterSpecial":
				if(_SkinNum == PersistentData.Instance.CounterSpecial)
				{
					_RemoveThis = true;
				}
				else
				{
					_RemoveThis = false;
				}
				break;

			// Any other type always starts in the set state.
			default:
				_RemoveThis = false;
				break;
		}

		RefreshButton();
	}
}
