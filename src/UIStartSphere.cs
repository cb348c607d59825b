/*
 * Keeps the tablet disabled and loops the label animation until the first click, mouse press or
 * Space. That press sets a flag that stops both the input check and the loop, and starts FadeOut.
 * FadeOut plays the sphere animation, waits for it to end, hides this object and enables the
 * tablet. Unless the testing flag is set, it then activates the tutorial loader.
 */
using UnityEngine;
using System.Collections;

public class UIStartSphere : MonoBehaviour 
{
	[SerializeField] private ToolManager _Manager ; 
	[SerializeField] private Animation _Sphere ; 
	[SerializeField] private Animation _TextLabel ; 
	[SerializeField] private TutorialScriptLoader _TutorialScriptLoader ; 

	
	[Header("TESTING")]
	[SerializeField] private bool _SkipTutorial ; 

	private bool triggered ; 

	// Use this for initialization
	void Start () 
	{
		// The tablet stays off until FadeOut turns it back on, so it can't be used while the
		// sphere is showing.
		_Manager.TabletEnabled = false ; 
	}
	
	// Update is called once per frame
	void Update () 
	{

		if(! triggered)
		{
			if (GvrControllerInput.ClickButtonDown ||
			    Input.GetMouseButtonDown (0) ||
			    Input.GetKeyDown (KeyCode.Space))
			{
				// Set before the coroutine starts, so later frames neither start a second FadeOut
				// nor restart the label.
				triggered = true ; 
				StartCoroutine(FadeOut()) ; 
			}
		}

		if(!_TextLabel.isPlaying && !triggered )
		{
			_TextLabel.Rewind() ; 
			_TextLabel.Play() ;
		}

	}

	IEnumerator FadeOut()
	{
		_Sphere.Play() ; 
		// The extra 0.2 s lets the clip finish before the object is hidden: a 1.5 s clip waits 1.7
		// s.
		yield return new WaitForSeconds( _Sphere.clip.length + 0.2f ) ;
		gameObject.SetActive(false) ; 

		_Manager.TabletEnabled = true ; 

		if(!_SkipTutorial)
		{
			_TutorialScriptLoader.gameObject.SetActive(true) ; 
		}
	}
}
