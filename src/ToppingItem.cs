/*
 * Holds inspector links to a topping's choosable and choppable parts.
 */
using UnityEngine;

public class ToppingItem : MonoBehaviour {

    [SerializeField]
    private ChoosableItem _SelectableObject;
    [SerializeField]
    private ChoppableItem _ChoppableItem;


    void Start () {
	
	}

    void Update () {
	
	}
}
