/*
 * Shows a hand on the bell while the pointer hovers over it or holds it pressed. Releasing the
 * press hides the hand, and so does leaving the bell when it is not pressed. The selected flag
 * keeps the hand visible if the pointer leaves mid-press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OrderBell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private GameObject _OnHighlightSlothHand;
    [SerializeField]
    private GameObject _Rope;

    private bool _IsSelected;
    private bool _IsHighlighted;

    public void OnPointerDown(PointerEventData eventData)
    {
        _IsSelected = true;
        _OnHighlightSlothHand.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _IsSelected = false;
        _OnHighlightSlothHand.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _OnHighlightSlothHand.SetActive(true);
        _IsHighlighted = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_IsSelected == false)
        {
            _OnHighlightSlothHand.SetActive(false);
        }
        _IsHighlighted = false;
    }
    void Start () {
		
	}

    void Update()
    {
    }
}
