using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement in the tablet's achievements carousel: its name, and whether it is earned and
/// still new. The carousel shows 8 per page and turns each page's fill on and off as it pages.
/// </summary>
public class UITabletAchievementListing : MonoBehaviour
{
    [SerializeField]
    private Text _NameLabel;
    /// <summary>
    /// Everything the listing shows; toggled by paging.
    /// </summary>
    [SerializeField]
    private GameObject _Fill;
    [SerializeField]
    private GameObject _EarnedIcon;
    [SerializeField]
    private GameObject _NewLabel;

    private bool _ActivateOnStart = true;

    void Start()
    {
        ActivateFill(_ActivateOnStart);
    }

    /// <summary>
    /// Shows the achievement by its ID: status 0 not earned, 1 earned and new, 2 earned and seen.
    /// </summary>
    public void SetStatus(string inAchievementID)
    {
        int status = PersistentData.Instance.ReturnAchievementStatus()[inAchievementID];

        _NameLabel.text = LocalizationManager.Instance.Get(inAchievementID);
        _EarnedIcon.SetActive(status > 0);
        _NewLabel.SetActive(status == 1);
    }

    /// <summary>
    /// Called right after the listing is made, before its Start; only the first page starts shown.
    /// </summary>
    public void SetActivateOnStart(bool inActivate)
    {
        _ActivateOnStart = inActivate;
    }

    public void ActivateFill(bool inActivate)
    {
        _Fill.SetActive(inActivate);
    }
}
