using UnityEngine;

/// <summary>
/// Fifth run tutorial will teach play on how to change the recipes with the recipe window.
/// </summary>
public class FifthRun : MonoBehaviour
{
    /// <summary>
    /// Declared but never assigned in this class.
    /// </summary>
    private GameObject _MapCanvas;

    [Header("UI tablet")]
    [SerializeField] GameObject _ExplainTablet;
    [SerializeField] GameObject _PickupTabletExplanation;
    [SerializeField] GameObject _PickupTableVFX;

    [Header("Recipe Explanation")]
    [SerializeField] GameObject _ChooseRecipeIconInstruction;
    [SerializeField] GameObject _ChooseRecipeInstruction;
    [SerializeField] GameObject _RecipieExplanation;

    [SerializeField] GameObject _SetDownTabletInstruction;

    [SerializeField] GameObject _RecipieAccessInstruction;

    [Header("Start Game")]
    [SerializeField] GameObject _StartGameVFX;

    void Start()
    {
        // Runs on every load, including return visits, so these writes must be safe to repeat.
        PersistentData.Instance.UpdateAchievementValue("Special", "FinishedAchievement", 1);

        // unlock recipe 20 for the player
        PersistentData.Instance.UpdateRecipeAvailability("Recipe20", 1);
	
		// Check if we have already gone through tutorial to get to its current state.
        int val;
        // A finished tutorial jumps straight to the set-down state by calling the handler
        // directly, without subscribing tablet events.
        if (PersistentData.Instance.TryGetAchievementValue("Tutorial", "FifthRun", out val) && val > 0)
        {
            // Already went through it...lets skip and start the game
            HandleToolSetDown(ToolManager.ToolType.UITablet);
        }
        else
        {
            // Turn off the canvas and watch for the tablet to be picked up.
            GameInstance.Instance.UICanvas.SetActive(false);
            GameInstance.Instance.CurrentUITabletManager.OnPageSwitch += OnPageSwitch;

            GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
            GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;

            // If the tablet is already in hand, the pickup prompt is skipped and the player
            // continues from the page switch steps.
            if (GameInstance.Instance.CurrentToolManager.CurrentTool != ToolManager.ToolType.UITablet)
            {
                _ExplainTablet.SetActive(true);
                _PickupTabletExplanation.SetActive(true);
                _PickupTableVFX.SetActive(true);
                GameInstance.Instance.UICanvas.SetActive(false);
				_SetDownTabletInstruction.SetActive(false);
            }

        }
    }

	void HandleToolPickedUp(ToolManager.ToolType inToolType)
	{
		if(inToolType == ToolManager.ToolType.UITablet)
		{
			// The tablet stays locked until RecipeListing re-enables it, so it cannot be put down
			// mid-explanation.
			GameInstance.Instance.CurrentToolManager.TabletEnabled = false;
			_ChooseRecipeIconInstruction.SetActive(true);
			_ExplainTablet.SetActive(false);
			_PickupTabletExplanation.SetActive(false);
			_PickupTableVFX.SetActive(false);
		}
	}

	void HandleToolSetDown(ToolManager.ToolType inToolType)
	{
		// Any tablet set down, even before the recipe steps, moves on to the start-game state, so
		// this branch may run more than once; the start handler is removed first so it is added once.
		if(inToolType == ToolManager.ToolType.UITablet)
		{
			_PickupTabletExplanation.SetActive(false);
            _SetDownTabletInstruction.SetActive(false);
            _RecipieExplanation.SetActive(false);
            _RecipieAccessInstruction.SetActive(true);
            GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
            GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
            GameInstance.Instance.UICanvas.SetActive(true);
            _StartGameVFX.SetActive(true);

            // overwrite length of the round
            GameSession session = GameObject.FindObjectOfType<GameSession>();
            // This round ends after 5 customers.
            session._MaxCustomersServed = 5;
		}
	}

    void OnPageSwitch(UITabletManager.State inState)
    {
        if (inState == UITabletManager.State.ShopEquipment)
        {
            // Opening the shop sends the player back to the recipe icon prompt and locks the
            // tablet again.
            GameInstance.Instance.CurrentToolManager.TabletEnabled = false;
            _ExplainTablet.SetActive(true);
            _ChooseRecipeIconInstruction.SetActive(true);
            GameInstance.Instance.UICanvas.SetActive(false);
			_SetDownTabletInstruction.SetActive(false);
			_ChooseRecipeInstruction.SetActive(false);
        }
        else if (inState == UITabletManager.State.Recipes)
        {
            _ExplainTablet.SetActive(false);
            _ChooseRecipeIconInstruction.SetActive(false);
            _ChooseRecipeInstruction.SetActive(true);
            _RecipieExplanation.SetActive(false);
        }
        else if (inState == UITabletManager.State.RecipeListing)
        {
            _ChooseRecipeInstruction.SetActive(false);
            _SetDownTabletInstruction.SetActive(true);
            _RecipieExplanation.SetActive(true);

            // Page tracking stops once the recipe listing is reached; later page changes do not
            // change the prompts.
            GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
            GameInstance.Instance.CurrentToolManager.TabletEnabled = true;
        }

    }

    void HandleGameSessionStarted(GameSession inSession)
    {
        _StartGameVFX.SetActive(false);
		// Unlocks the tablet in case the session starts while a step still has it locked.
		GameInstance.Instance.CurrentToolManager.TabletEnabled = true;
		
        PersistentData.Instance.UpdateAchievementValue("Tutorial", "FifthRun", 1);
        // Both flags are set only when a session starts, so quitting earlier replays the tutorial.
        PersistentData.Instance.UpdateAchievementValue("Special", "TutorialComplete", 1);

        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // OnPageSwitch is removed here too, in case the object is destroyed before RecipeListing.
        GameInstance.Instance.CurrentUITabletManager.OnPageSwitch -= OnPageSwitch;
        GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
        GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
    }


}
