/*
 * Holds a fish's whole and fried models for the fryer and switches between them. HandleFishFryed
 * hides the whole fish, shows the fried piece and watches for its first selection; at that point
 * it unsubscribes and disables the piece's animator. HandleBasketUp fires the animator's
 * BasketLifted trigger, and HandleFishBurned passes burning on to the BurntItem.
 */
using UnityEngine;

public class FryableFish : MonoBehaviour
{
    [SerializeField]
    private GameObject _CompleteFish = null;
	[SerializeField]
	private BurntItem _BurntItem = null;

	[Header("Fried Fish")]
    [SerializeField]
    private GameObject _FriedFish = null;
    [SerializeField]
    private Animator _FriedFishAnimator = null;

    public GameObject FriedFish
    {
        get { return _FriedFish; }
    }

	public BurntItem BurntItem
	{
		get { return _BurntItem; }
	}

    public GameObject HandleFishFryed()
    {
        _CompleteFish.SetActive(false);
        _FriedFish.SetActive(true);
        _FriedFish.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected += OnFriedSelected;
        return _FriedFish;
    }

	public void HandleBasketUp()
	{
        _FriedFishAnimator.SetTrigger("BasketLifted");
    }

    void OnFriedSelected()
    {
        _FriedFish.GetComponent<DaydreamElements.ObjectManipulation.MoveablePhysicsObject>().OnSelected -= OnFriedSelected;
        _FriedFishAnimator.enabled = false;

    }

	public void HandleFishBurned()
	{
		_BurntItem.SetIsBurning(true);
	}
}
