/*
 * Holds the raw and finished chicken models: finishing hides the raw one, shows the cooked one and
 * returns it, and burning hands off to the BurntItem component.
 */
using UnityEngine;

public class MoleChicken : MonoBehaviour
{
    [SerializeField]
    GameObject _RawChicken;
    [SerializeField]
    GameObject _FinishedChicken;

    [SerializeField]
    BurntItem _BurntItem;


    public GameObject FinishedChicken
    {
        get { return _FinishedChicken; }
    }


    public GameObject HandleChickenFinished()
    {
        _RawChicken.SetActive(false);
        _FinishedChicken.SetActive(true);
        return _FinishedChicken;
    }

    public void HandleChickenBurned()
    {
        _BurntItem.SetIsBurning(true);
    }
}
