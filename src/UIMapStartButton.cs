using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMapStartButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	//-------------------------------------------
	//SerializeField
	//-------------------------------------------
	
	// Open/close animation
	[SerializeField] GameObject _TruckShutterObject;
	// Trigger box hit
	[SerializeField] Collider _Collider;
	// DROP GRABBABLE Object here
	[SerializeField] GameObject _MapObj ;
	//Level loader reference onbject
	[SerializeField] AdditiveAsyncLevelLoader _LevelLoader ; 
	// Button Colors
	[SerializeField]
	protected Color _HighlightColor;
	[SerializeField]
	protected Color _NeutralColor;
	[SerializeField]
	protected Color _SelectedColor;
	[SerializeField]
	protected Color _InactiveColor;
	// Button background image
	[SerializeField]
	UnityEngine.UI.Image _ButtonBackground ;
	// SFX audio sources
	[SerializeField]
	AudioSource _ClickSFX ; 
	[SerializeField]
	AudioSource _HoverSFX ;
	//List of skyboxes
	[SerializeField] Material[] _Skyboxes ;
	//Set skybox info to
	[SerializeField] Skybox   _SetSkybox ;
	//-------------------------------------------

	bool _Highlighted = false ;

	private string _EnvironmentToLoad = "Baja";
	
	// Use this for initialization
	void Start () 
	{
		
		// Falls back to "Baja" only when no location was stored, so a location chosen in an
		// earlier session is kept.
		if(string.IsNullOrEmpty(PersistentData.Instance.Location))
		{
			PersistentData.Instance.Location = _EnvironmentToLoad;
		}
		
		// Copies the stored location back so StartSession uses it unless SetLoadEnviron changes it
		// first.
		_EnvironmentToLoad = PersistentData.Instance.Location;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_Highlighted)
		{
			// Any of the controller click, left mouse button or space bar counts as a press, but
			// only while the pointer is over the button.
			if (GvrControllerInput.ClickButtonDown ||
			    Input.GetMouseButtonDown(0) ||
			    Input.GetKeyDown(KeyCode.Space))
			{
				StartSession();
			}
		}
	}
	
	/// <summary>
	/// if activated start levelload
	/// ALSO indicate game session
	/// </summary>
	void StartSession()
	{
		PersistentData.Instance.Location = _EnvironmentToLoad;
		// Skybox index order is not location order: Baja uses 0, Oaxaca 1 and MexicoCity 2. Any
		// other name keeps the current skybox but still loads.
		switch (_EnvironmentToLoad) 
		{

		case "Baja":	_SetSkybox.material = 	_Skyboxes[0]	;
						break ;

		case "MexicoCity":	 _SetSkybox.material =   _Skyboxes[2]	;
					 		break ;
		case "Oaxaca":    	  _SetSkybox.material = _Skyboxes[1]	;
						break;
		default:
						break ;
		}
		_LevelLoader.LoadEnvironment(_EnvironmentToLoad );
		 // Disabled so a second press cannot start another load and add the handler twice;
		 // StartGame turns it back on.
		 _Collider.enabled 		= false 	;
		// Subscribed after the load call; the handler removes itself so it runs once per load.
		GameInstance.Instance.HandleEnvironmentLoaded			+= HandleEnvironmentLoaded ; 
	}
	
	/// <summary>
	/// Whens the environment loaded.
	/// </summary>
	/// <param name="inEnvironmentName">In environment name.</param>
	void HandleEnvironmentLoaded(string inEnvironmentName)
	{
		
		StartCoroutine(StartGame());
		GameInstance.Instance.HandleEnvironmentLoaded	-= HandleEnvironmentLoaded ;
	}
	
	
	//Simple setter
	public void SetLoadEnviron( string set  )
	{
		// Takes effect on the next StartSession; Start replaces it with the stored location if
		// this is called before Start runs.
		_EnvironmentToLoad = set ; 
	}
	
	
	
	IEnumerator StartGame()
	{
		// Open truck
		Animation anim = _TruckShutterObject.GetComponent<Animation>();
		
		// Play audio
		_ClickSFX.Play ();

		_Collider.enabled 		= true 	;//set to enable since its a safe guard 

		_MapObj.SetActive (false )		;
		// Fire off the start event
		if (GameInstance.Instance.HandleGameSessionStarted != null)
		{
			SessionAchievementManager.Instance.NewSession();
			
			GameSession gameSession = GameObject.FindObjectOfType<GameSession>();
			GameInstance.Instance.HandleGameSessionStarted(gameSession);
		}

		yield return null ;
		
	}

	//Handles when hover over
	public void OnPointerEnter(PointerEventData inEventData)
	{
		_Highlighted = true;
		
		_ButtonBackground.color = _HighlightColor;
		_HoverSFX.Play ();
	}
	
	
	
	//Handles when hover over
	public void OnPointerExit(PointerEventData inEventData)
	{
		_Highlighted = false;
		
		_ButtonBackground.color = _NeutralColor;
	}

}
