/*
 * Left or right arrow that slides a carousel strip one page at a time, while the tablet manager
 * keeps the page number. A press disables the icons of the page being left and moves the page
 * number. A one-second lerp then moves _LerpThis by 0.39. After a short pause, the new page's
 * icons are enabled and both arrows are refreshed. The tween flag blocks presses during a slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITabletPageButton : UITabletButton
{
    [SerializeField]
    private bool _RightButton;

    [SerializeField]
    private GameObject _LerpThis;

    [SerializeField]
    UITabletPageButton _OtherArrowButton;

    [SerializeField]
    private Text _PageNumTracker;

    /// <summary>
    /// Stays set for the whole slide, including the 0.2 second pause, so presses during that time
    /// are ignored.
    /// </summary>
    private bool tween = false;
    private float timer = 0.0f;
    private Vector3 startingPos;
    private Vector3 endPos;

    /// <summary>
    /// Slide duration in seconds.
    /// </summary>
    private float time = 1.0f;

    private Vector3 _OriginalPos = Vector3.zero;

    private bool active = true;

    /// <summary>
    /// Matches the 0.39 column step of the achievement carousel.
    /// </summary>
    private float _PageDistanceToMove = 0.39f;

    void OnEnable()
    {
        _ButtonBackground = GetComponent<Image>();
        ActivateArrow();

        // Restores the strip to the current page's offset: page 2 puts it 0.78 left of its
        // original position.
        if (GameInstance.Instance.CurrentUITabletManager._CurrentPageNum > 0)
        {
            Vector3 targetPos = _OriginalPos;
            targetPos.x -= _PageDistanceToMove * GameInstance.Instance.CurrentUITabletManager._CurrentPageNum;
            _LerpThis.transform.localPosition = targetPos;
        }
    }

    void OnDisable()
    {
        // The strip is reset when the arrow is hidden, since the carousel is rebuilt starting at
        // page 0. Hiding also stops a slide still running, so the arrow is freed for the next press.
        _LerpThis.transform.localPosition = _OriginalPos;
        timer = 0;
        tween = false;
    }

    void Start()
    {
        _OriginalPos = _LerpThis.transform.localPosition;
    }

    private IEnumerator TweenListings()
    {
        while (timer < time)
        {         
            timer += Time.deltaTime;
            _LerpThis.transform.localPosition = Vector3.Lerp(startingPos, endPos, timer / time);

     
            yield return null;
            
        }
         // Icons are enabled only after this pause, and tween stays set until then.
         yield return new WaitForSeconds(0.2f);
        GameInstance.Instance.CurrentUITabletManager.EnableShopListings();
        timer = 0;
        tween = false;
        RefreshArrows();
    }

    public override void TriggerButton()
    {
        int currentPage = GameInstance.Instance.CurrentUITabletManager._CurrentPageNum;
        int maxPage = GameInstance.Instance.CurrentUITabletManager._NumPages;

        // Right needs a page after the current one; left needs a page before it.
        if (!tween && ((_RightButton && currentPage < maxPage) || (!_RightButton && currentPage > 0)))
        {
            startingPos = _LerpThis.transform.localPosition;

            endPos = startingPos;

            if (_RightButton)
            {
                endPos.x -= _PageDistanceToMove;

                GameInstance.Instance.CurrentUITabletManager.DisableShopListings(1);
            }
            else
            {
                endPos.x += _PageDistanceToMove;

                GameInstance.Instance.CurrentUITabletManager.DisableShopListings(-1);
            }

            if (_PageNumTracker != null)
            {
                // Shows the target page one-based: right from page 0 with _NumPages 2 shows 2/3,
                // and left from page 2 also shows 2/3.
                _PageNumTracker.text = (_RightButton ? currentPage + 2 : currentPage).ToString() + "/" + (maxPage + 1).ToString();
            }
            
            tween = true;

            StartCoroutine(TweenListings());
        }
    }

    private void ActivateArrow()
    {
        int currentPage = GameInstance.Instance.CurrentUITabletManager._CurrentPageNum;
        int maxPage = GameInstance.Instance.CurrentUITabletManager._NumPages;

        // Inactive with a single page, or at the end it points past. A single page also hides the
        // arrow image and the page counter.
        if ((maxPage == 0) || (!_RightButton && currentPage == 0) || (_RightButton && currentPage == maxPage))
            active = false;
        else
            active = true;

        if (active)
            ButtonReset();
        else
        {
            GetComponent<Collider>().enabled = false;
            _ButtonBackground.color = _InactiveColor;
        }

        if (maxPage == 0)
            GetComponent<Image>().enabled = false;
        else
            GetComponent<Image>().enabled = true;

        if (_PageNumTracker != null)
        {
            if (maxPage == 0)
            {
                _PageNumTracker.gameObject.SetActive(false);
            }
            else
            {
                _PageNumTracker.gameObject.SetActive(true);
                _PageNumTracker.text = (currentPage + 1).ToString() + "/" + (maxPage + 1).ToString();
            }
        }
    }


    /// <summary>
    /// Updates both arrows, since a page move can change the state of either one.
    /// </summary>
    public void RefreshArrows()
    {
        ActivateArrow();
        _OtherArrowButton.ActivateArrow();
    }
}
