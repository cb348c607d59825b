/*
 * Shows the player's cash on a text label. When a purchase succeeds while the object is active, it
 * counts the label up from the last shown amount to the new balance over a fixed time. currentCash
 * holds that last amount, so each count-up starts where the previous one left off. Enabling the
 * object writes the balance straight to the label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITabletDisplayCash : MonoBehaviour
{
    [SerializeField]
    private Text _Label;

    private int currentCash;
    private float _ScrollTime = 2.0f;

    private void Start()
    {
        GameInstance.Instance.HandleItemPurchaseSuccessful += HandlePurchaseSuccessful;
    }

    private void OnDestroy()
    {
        GameInstance.Instance.HandleItemPurchaseSuccessful -= HandlePurchaseSuccessful;
    }

    private void OnEnable()
    {       
        RefreshLabel();
    }

    public void RefreshLabel()
    {
        _Label.text = "$" + PersistentData.Instance.Cash.ToString();
        currentCash = PersistentData.Instance.Cash;
        print("PERSISTENT DATA: " + PersistentData.Instance.Cash);
        print("THE LABEL TEXT: " + _Label.text);
    }

    public void HandlePurchaseSuccessful(string parent, string id)
    {
        // While hidden nothing counts up; OnEnable shows the new amount.
        if (isActiveAndEnabled)
            StartCoroutine(UpdateAmount(currentCash,PersistentData.Instance.Cash));
        // This runs even when hidden, so a later count-up starts from the current balance rather
        // than from a stale one.
        currentCash = PersistentData.Instance.Cash;
    }

    private IEnumerator UpdateAmount(int inOldAmount, int inNewAmount)
    {
        float elapsedTime =0;
        while (elapsedTime < _ScrollTime)
        {
            // The value is interpolated by elapsed fraction. For example, going from 100 to 300,
            // after 1 s of 2 s the label shows $200, and "F0" rounds to whole dollars.
            _Label.text = "$" + Mathf.Lerp(inOldAmount, inNewAmount, elapsedTime / _ScrollTime).ToString("F0");
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop exits before the fraction reaches 1, so the exact final amount is written here.
        _Label.text = "$" + inNewAmount.ToString();
    }
}
