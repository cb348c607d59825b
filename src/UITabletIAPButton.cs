/*
 * A shop button that buys a real-money product through an IAPPurchaser. Start shows the store's
 * localized price and looks up the item linked to the product ID. Pressing the button disables its
 * collider, subscribes to the purchaser's complete and fail events, and starts the purchase. Each
 * result handler unsubscribes both events. Success grants the item, raises the purchase event,
 * counts an achievement and shows a popup, and may switch to the achievements page. Failure
 * re-enables the collider. Disabling or destroying the button also unsubscribes.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UITabletIAPButton : UITabletButton
{

    [SerializeField]
    private UITabletPopupNotification _PopupNotification;
    [SerializeField]
    private UITabletUnlockedAchievements _AchievementsPage;
    [SerializeField]
    private Collider _ButtonCollider;
    [SerializeField]
    private Text _PriceLabel;
    [SerializeField]
    private IAPPurchaser _IAPPurchaser;
    [SerializeField]
    private string _ProductID = string.Empty;
    [SerializeField]
    private GameObject _SuccessFX;
    private BaseItem _ItemInfo;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        ProductMetadata tmpdata = _IAPPurchaser.GetProductMetaData(_ProductID);
        _PriceLabel.text = tmpdata.localizedPriceString;
        // If no item matches the product ID, _ItemInfo stays null and only an error is logged.
        if (!ItemData.Instance.TryGetItemFromIAPProductID(_ProductID, out _ItemInfo))
        {
            Debug.LogError("Missing Item data for IAPProductID: " + _ProductID);
        }
    }

    public override void TriggerButton()
    {
        // The collider is disabled to block repeat presses until a result arrives; only the
        // failure handler turns it back on.
        _ButtonCollider.enabled = false;
        // Subscribing only on press means this button reacts only after it has started a purchase.
        _IAPPurchaser.OnPurchaseComplete += OnPurchaseComplete;
        _IAPPurchaser.OnPurchaseFail += OnPurchaseFail;
        _IAPPurchaser.BuyProductID(_ProductID);
        print("Clicked on IAP BUY button.");
    }

    public void OnDestroy()
    {
        _IAPPurchaser.OnPurchaseComplete -= OnPurchaseComplete;
        _IAPPurchaser.OnPurchaseFail -= OnPurchaseFail;
    }

    public void OnDisable()
    {
        _IAPPurchaser.OnPurchaseComplete -= OnPurchaseComplete;
        _IAPPurchaser.OnPurchaseFail -= OnPurchaseFail;
    }

    void OnPurchaseComplete(Product inProduct)
    {
        _IAPPurchaser.OnPurchaseComplete -= OnPurchaseComplete;
        _IAPPurchaser.OnPurchaseFail -= OnPurchaseFail;
        // The item ID is passed as both the parent and the item ID, with availability value 3.
        PersistentData.Instance.SetItemAvailability(_ItemInfo.ItemID, _ItemInfo.ItemID, 3);
        // The shared purchase delegate is invoked directly with the item ID in both arguments, so
        // subscribers such as the cash display update.
        GameInstance.Instance.HandleItemPurchaseSuccessful(_ItemInfo.ItemID, _ItemInfo.ItemID);
        PersistentData.Instance.UpdateAchievementValue("Shop", _ItemInfo.ItemID, 1, true);
        _PopupNotification.gameObject.SetActive(true);
        _PopupNotification.SetNotification("PurchaseSuccessTitle", _ItemInfo.ItemID);
        var tmpAchievementsList = AchievementManager.Instance.ReturnNewAchievements();
        // The page switches to the achievements page only when new achievements were returned;
        // that page is told to return to Home afterwards.
        if (tmpAchievementsList.Count > 0)
        {
            print("This achievement: " + tmpAchievementsList[0]);
            StartCoroutine(GameInstance.Instance.CurrentUITabletManager.SwitchPage(UITabletManager.State.UnlockedAchievements, this));

            _AchievementsPage.SetNewAchievements(tmpAchievementsList, UITabletManager.State.Home);
        }
        if (_SuccessFX != null)
        {
            _SuccessFX.SetActive(true);
        }
    }

    void OnPurchaseFail(Product inProduct, PurchaseFailureReason inReason)
    {
        _IAPPurchaser.OnPurchaseComplete -= OnPurchaseComplete;
        _IAPPurchaser.OnPurchaseFail -= OnPurchaseFail;
        // A user cancellation is silent, while every other reason shows the failure popup; the
        // collider is re-enabled in both cases.
        switch (inReason)
        {
            case PurchaseFailureReason.UserCancelled:
                break;
            default:
                _PopupNotification.gameObject.SetActive(true);
                _PopupNotification.SetNotification("PurchaseFailureTitle", "PurchaseFailureMessage");
                break;
        }
        _ButtonCollider.enabled = true;
    }
}
