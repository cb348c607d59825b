using UnityEngine;

/// <summary>
/// Walks a new player through picking up the tablet, opening the shop, choosing the soda machine
/// and putting the tablet down, then waits for a session to start.
/// </summary>
public class BuySodaMachineTutorial : MonoBehaviour {
    
    [Header("Tablet Tutorial")]
    [SerializeField] private GameObject _PickUpTabletInstruct;
    [SerializeField] private GameObject _ClickShopInstruct;
    [SerializeField] private GameObject _ClickSodaMachineInstruct;
	[SerializeField] private GameObject _SodaMachineListingInstruct;
	private bool _TabletSeqComplete;

    [Header("Start Game")]
    [SerializeField] private GameObject _GetReadyToPlayInstruction;
    [SerializeField] GameObject _StartGameVFX;

    void Start()
    {
        int val;

		// if already bought and returning, just go straight to start game
        if (PersistentData.Instance.TryGetAchievementValue("Tutorial", "BuySodaMachineTutorial", out val) && val > 0)
        {
            _GetReadyToPlayInstruction.SetActive(true);
            GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
            GameInstance.Instance.UICanvas.SetActive(true);
            _StartGameVFX.SetActive(true);

            // overwrite length of the round
            GameSession session = GameObject.FindObjectOfType<GameSession>();
            // Shortens this tutorial round to 7 customers; needs a GameSession already present in
            // the scene.
            session._MaxCustomersServed = 7;
        }
        else
        {
			// disable tablet UI
			GameInstance.Instance.UICanvas.SetActive(false);

            _PickUpTabletInstruct.SetActive(true);                      // supply pickup tablet instruction

            GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
            GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
        }

        // TutorialScriptLoader is looked up by name, so the scene object must keep that exact
        // name.
        GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>()._ToolTipFull.SetActive(true);
        GameObject.Find("TutorialScriptLoader").GetComponent<TutorialScriptLoader>()._ToolTipNoTablet.SetActive(false);

    }

    void HandleToolPickedUp(ToolManager.ToolType inToolType)
    {
        if (inToolType == ToolManager.ToolType.UITablet)
        {
			// disable tablet pull back in this tutorial portion
			GameInstance.Instance.CurrentToolManager.TabletEnabled = false;

			// ok so this is called after the user goes to the shopping screen
            GameInstance.Instance.CurrentUITabletManager.OnPageSwitch += OnPageSwitch;

            _PickUpTabletInstruct.SetActive(false);                     // disable pickup tablet instruction
            _ClickShopInstruct.SetActive(true);                         // enable click shopping icon instruction
        }
    }

    void HandleToolSetDown(ToolManager.ToolType inToolType)
    {
		// Setting the tablet down before reaching the listing resets the steps back to picking the
		// tablet up.
		if (inToolType == ToolManager.ToolType.UITablet && _TabletSeqComplete == true)
        {
			_SodaMachineListingInstruct.SetActive(false);               // disable attach to tablet instruction
            _GetReadyToPlayInstruction.SetActive(true);                 // enable get ready to play instruction
            GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
            GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
            GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
            GameInstance.Instance.UICanvas.SetActive(true);
            _StartGameVFX.SetActive(true);

            // overwrite length of the round
            GameSession session = GameObject.FindObjectOfType<GameSession>();
            session._MaxCustomersServed = 7;
        }
		else if (inToolType == ToolManager.ToolType.UITablet) // fly back to pulling out tablet non-script
		{
			_ClickShopInstruct.SetActive(false);                        // disable click shopping instruction
			_ClickSodaMachineInstruct.SetActive(false);                 // disable click sodamachine instruction
			_SodaMachineListingInstruct.SetActive(false);				// disable attach to tablet instruction
			_PickUpTabletInstruct.SetActive(true);                      // enable pickup tablet instruction
		}
    }

    /// <summary>
    /// This handler is added on every tablet pickup, so repeated pickups can subscribe it more than
    /// once.
    /// </summary>
    void OnPageSwitch(UITabletManager.State inState)
    {
        if(inState == UITabletManager.State.ShopEquipment)
        {
            _ClickShopInstruct.SetActive(false);                        // disable click shopping instruction
            _ClickSodaMachineInstruct.SetActive(true);                  // enable click sodamachine instruction
        }
        else if(inState == UITabletManager.State.Listing)
        {
            _ClickSodaMachineInstruct.SetActive(false);                 // disable click sodamachine instruction
            _SodaMachineListingInstruct.SetActive(true);				// enable attach to tablet instruction

			// stop following page switches while the tablet is being attached, as contents can change before the script is followed through
            GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;

			GameInstance.Instance.CurrentToolManager.TabletEnabled = true;

			_TabletSeqComplete = true;
        }
    }

    void HandleGameSessionStarted(GameSession inSession)
    {
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "BuySodaMachineTutorial", 1);

		Destroy(gameObject);
    }

	void OnDestroy()
	{
		// Runs on any destroy so the start, tool and page handlers cannot fire on a destroyed object.
		GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
		GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
		GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
		GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
	}

}
