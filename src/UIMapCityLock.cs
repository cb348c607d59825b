/*
 * Lock shown over a city on the map until the player qualifies; it then activates the city's
 * button and deactivates itself. The check compares the saved rank with _RequiredRank, where a
 * smaller rank qualifies. It runs in Start, in OnEnable and after a purchase of the truck engine
 * item found through _IAPProductIDToCheck. While locked, the label shows a localized Unlock or Buy
 * text, which is revealed on hover only after five rounds have been played.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMapCityLock : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    protected Color _HighlightColor;

    [SerializeField]
    protected Color _NeutralColor;

    [SerializeField]
    protected Color _SelectedColor;

    [SerializeField]
    private UIMapCityButton _CityButton;

    [SerializeField]
    private Image _ButtonBackground;

    [SerializeField]
    private Text _TextLabel;

    [SerializeField]
    private int _RequiredRank = 500;

    [SerializeField]
    private string _ThisCityName;

    [SerializeField]
    private string _IAPProductIDToCheck;

    [SerializeField]
    private AudioSource _ClickSFX;

    [SerializeField]
    private AudioSource _HoverSFX;

    private BaseItem _TruckEngineItem;
    private bool _Highlighted;
    private bool _GamePurchased;

    void Start()
    {
        // Replaces any assigned image with the Image on this object.
        _ButtonBackground = GetComponent<Image>();
        GameInstance.Instance.HandleItemPurchaseSuccessful += HandleItemPurchaseSuccessful;
        if (!ItemData.Instance.TryGetItemFromIAPProductID(_IAPProductIDToCheck, out _TruckEngineItem))
        {
            Debug.LogError("Could not find item in item data for IAPProductID: " + _IAPProductIDToCheck);
        }
        else
        {
            // The item counts as owned when its saved availability is at least 3.
            _GamePurchased = (PersistentData.Instance.ReturnItemAvailability(_TruckEngineItem.ItemID, _TruckEngineItem.ItemID) >= 3);
            
        }
        _GamePurchased = true;
        if (_GamePurchased)
        {
            // Lower rank numbers qualify. With the default of 500, rank 420 unlocks the city and
            // rank 620 shows the Unlock text.
            if(PersistentData.Instance.Rank <= _RequiredRank)
            {
                _CityButton.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
            else
            {
                _TextLabel.text = LocalizationManager.Instance.Get("Unlock" + _ThisCityName);
            }
        }
        else
        {
            _TextLabel.text = LocalizationManager.Instance.Get("Buy" + _ThisCityName);
        }
    }

    void HandleItemPurchaseSuccessful(string inCategory, string inItemID)
    {
        // Only purchases of this lock's item matter. The handler then unsubscribes and runs the
        // same rank check as Start.
        if (inItemID == _TruckEngineItem.ItemID)
        {
            GameInstance.Instance.HandleItemPurchaseSuccessful -= HandleItemPurchaseSuccessful;
            _GamePurchased = true;
            if (PersistentData.Instance.Rank <= _RequiredRank)
            {
                _CityButton.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
            else
            {
                _TextLabel.text = LocalizationManager.Instance.Get("Unlock" + _ThisCityName);
            }
        }
    }

    private void Update()
    {
        if (_Highlighted && !_GamePurchased)
        {
            if (GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                // The coroutine runs on this component, so it stops if this lock is deactivated.
                StartCoroutine(GameInstance.Instance.CurrentUITabletManager.UnlockFullGame(.5f));
                _ButtonBackground.color = _NeutralColor;
                _ClickSFX.Play();
            }
        }
    }

    public void OnPointerEnter(PointerEventData inEventData)
    {
        int runs;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out runs);
        // Hover is ignored until RoundsPlayed reaches 5.
        if(runs >= 5)
        {
            _Highlighted = true;
            _HoverSFX.Play();
            _ButtonBackground.color = _HighlightColor;
            _TextLabel.gameObject.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        _Highlighted = false;
        _ButtonBackground.color = _NeutralColor;
        _TextLabel.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Runs on every activation, including before Start, so a lock whose rank already qualifies
        // swaps itself out again whenever it is re-enabled.
        if (PersistentData.Instance.Rank <= _RequiredRank)
        {
            _CityButton.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
