using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class UIStartGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler 
{

	// Open/close animation
	[SerializeField] GameObject _TruckShutterObject;
	[SerializeField] GameObject _HighlightObject;
	// Trigger box hit
	[SerializeField] Collider _Collider;
	// The UI Object
	[SerializeField] GameObject _UIObject;
	// Text object
	[SerializeField] TextMesh _StartGameText;
	//Level loader onbject
	[SerializeField] AdditiveAsyncLevelLoader _LevelLoader ;
	
	bool _Highlighted = false;
	
	// Use this for initialization
	void Start () 
	{
		GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
	}
	
	/// <summary>
	/// Handles when a tool is set down
	/// </summary>
	/// <param name="inToolType">In tool type.</param>
	void HandleToolSetDown (ToolManager.ToolType inToolType)
	{
		// Only the tablet counts; putting down any other tool leaves this button as it is.
		if (inToolType == ToolManager.ToolType.UITablet)
		{
			gameObject.SetActive(true);
			_Collider.enabled = true ;
			_StartGameText.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Handle when a tool is picked up
	/// </summary>
	/// <param name="inToolType">In tool type.</param>
	void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
		if (inToolType == ToolManager.ToolType.UITablet)
		{
			// Deactivating stops Update, so the button cannot be pressed while the tablet is held.
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_Highlighted)
		{
			if (GvrControllerInput.ClickButtonDown ||
			    Input.GetMouseButtonDown(0) ||
			    Input.GetKeyDown(KeyCode.Space))
			{
				// if activated start levelload
				
				_LevelLoader.LoadEnvironment("Baja_Artist");//name if the level to load.
				
				// Disabled and unhighlighted right away so a held or repeated press cannot queue a
				// second load.
				_Collider.enabled = false ;
				_HighlightObject.SetActive(false);
				_Highlighted = false;
				// The handler unsubscribes itself, so each press gives exactly one StartGame.
				GameInstance.Instance.HandleEnvironmentLoaded			+= HandleEnvironmentLoaded ;
			}
		}
	}

	/// <summary>
	/// executes when the environment is loaded
	/// </summary>
	/// <param name="inEnvironmentName">In environment name.</param>
	void HandleEnvironmentLoaded(string inEnvironmentName)
	{
		StartCoroutine(StartGame());
		GameInstance.Instance.HandleEnvironmentLoaded	-= HandleEnvironmentLoaded ;
	}

	//starts the game 
	IEnumerator StartGame()
	{
		// Open truck
		Animation anim = _TruckShutterObject.GetComponent<Animation>();

		
		_Collider.enabled = false ;
		_HighlightObject.SetActive(false);
		_Highlighted = false;
		
		// Fire off the start event
		if (GameInstance.Instance.HandleGameSessionStarted != null)
		{
			SessionAchievementManager.Instance.NewSession();
			
			GameSession gameSession = GameObject.FindObjectOfType<GameSession>();
			GameInstance.Instance.HandleGameSessionStarted(gameSession);
		}
		
		// Waits one full length of the shutter clip before hiding the text and UI; this needs the
		// Animation to have a clip.
		yield return new WaitForSeconds(anim.clip.length);
		
		_StartGameText.gameObject.SetActive(false);
		_UIObject.SetActive(false);
	}

	//Handles when hover over
	public void OnPointerEnter(PointerEventData inEventData)
	{
		_Highlighted = true;
		_StartGameText.color = Color.green;
		_HighlightObject.SetActive(true);
	}

	//Handles when hover over
	public void OnPointerExit(PointerEventData inEventData)
	{
		_Highlighted = false;
		_StartGameText.color = Color.white;
		_HighlightObject.SetActive(false);
	}
}
