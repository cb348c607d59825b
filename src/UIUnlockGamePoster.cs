/*
 * A poster that opens the full-game unlock when the player hovers over it and clicks. Start hides
 * it until the saved round count reaches five, and destroys it if the item for
 * _IAPProductIDToCheck already has availability 3 or more. It listens for session end so it can
 * reappear once five rounds are played, and for a purchase of that item so it can remove itself.
 * OnDestroy drops both subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIUnlockGamePoster : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {


	[SerializeField] UITabletManager _UITabletManager;
	[SerializeField] UnityEngine.AudioSource _ClickSFX;
	[SerializeField] UnityEngine.AudioSource _HoverSFX;

	[SerializeField] protected Color _HighlightColor;
	[SerializeField] protected Color _NeutralColor;

	[SerializeField] string _IAPProductIDToCheck;

	bool _Highlighted;

	UnityEngine.UI.Image _Image;

	BaseItem _TruckEngineItem;

	void Start()
	{
		// Subscribing before the round check lets a hidden poster still hear session ends and show
		// itself.
		GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

		int roundsPlayed;
		PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
		if(roundsPlayed < 5)
		{ 
			// Deactivating does not end Start. The lines below still run, so _Image and the
			// purchase handler are set even while hidden.
			gameObject.SetActive(false);
		} 


		_Image = GetComponent<UnityEngine.UI.Image>();

		
		GameInstance.Instance.HandleItemPurchaseSuccessful += HandleItemPurchaseSuccessful;

		if(!ItemData.Instance.TryGetItemFromIAPProductID(_IAPProductIDToCheck, out _TruckEngineItem))
		{
			Debug.LogError("Could not find item in item data for IAPProductID: " + _IAPProductIDToCheck);
		}
		else
		{
			// The item ID is passed as both arguments, and 3 or more counts as unlocked.
			bool isAlreadyUnlocked = PersistentData.Instance.ReturnItemAvailability(_TruckEngineItem.ItemID,
				_TruckEngineItem.ItemID) >= 3;

			if (isAlreadyUnlocked)
			{
				Destroy(gameObject);
			}
		}
	}


	private void HandleGameSessionEnded(GameSession inSession)
	{
		int roundsPlayed;
		PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
		if(roundsPlayed >= 5)
		{ 
			gameObject.SetActive(true);
		} 
	}

	void HandleItemPurchaseSuccessful (string inCategory, string inItemID)
	{
		// _TruckEngineItem is set only when Start found the item for the product ID.
		if(inItemID == _TruckEngineItem.ItemID)
		{
			GameInstance.Instance.HandleItemPurchaseSuccessful -= HandleItemPurchaseSuccessful;
			gameObject.SetActive(false);

			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		GameInstance.Instance.HandleItemPurchaseSuccessful -= HandleItemPurchaseSuccessful;
		GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
	}



	// Update is called once per frame
	void Update () {	

		if(_Highlighted)
		{
			// Needs the hover plus one of three inputs: the controller click, the left mouse
			// button or Space. Each such frame starts a new UnlockFullGame coroutine with 0.5.
			if(GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
			{
				StartCoroutine(_UITabletManager.UnlockFullGame(0.5f));
				_Image.color = _NeutralColor;
				_ClickSFX.Play();
			}
		}
	}


	#region Mouse Handling
	public void OnPointerEnter(PointerEventData inEventData)
	{
		_Highlighted = true;
		_Image.color = _HighlightColor;
		_HoverSFX.Play();
	}

	public void OnPointerExit(PointerEventData inEventData)
	{
		_Highlighted = false;
		_Image.color = _NeutralColor;
	}
	#endregion
}
