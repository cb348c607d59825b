/*
 * Shows a chopping block's drop area: while an item with a choppable part is held, a particle
 * effect appears white if the block has room or red if not, and turns green when such an item
 * enters the trigger with room available. Releasing an item while the zone is marked valid hides
 * the held item, activates its choppable part and hands that part to the chopping block.
 */
using UnityEngine;

public class ChoosableItemDropZone : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _ParticleSystem;

    [SerializeField]
    private ChoppingBlock _ChoppingBlock;

    [SerializeField]
    private Collider _ChoosableTrigger;

    public bool IsValidObjectInDropZone { get; private set; }

	// Use this for initialization
	void Start ()
    {
        GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableSelected;
        GameInstance.Instance.HandleChoosableItemReleased += HandleChoosableReleased;
        _ParticleSystem.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleChoosableItemSelected -= HandleChoosableSelected;
        GameInstance.Instance.HandleChoosableItemReleased -= HandleChoosableReleased;
    }

    void HandleChoosableSelected(ChoosableItem inItem)
    {
        // Only items carrying a choppable part light the zone; for others the particle stays
        // hidden.
        if(inItem.GetChoppableItem() != null)
        {
            _ParticleSystem.gameObject.SetActive(true);
            var mainModule = _ParticleSystem.main;

            if (_ChoppingBlock.HasSpaceForNewChoppable)
            {
                mainModule.startColor = Color.white;
            }
            else
            {
                mainModule.startColor = Color.red;
            }
        }
    }

    void HandleChoosableReleased(ChoosableItem inItem)
    {
        ChoppableItem choppable = inItem.GetChoppableItem();

        _ParticleSystem.gameObject.SetActive(false);
        // The release is accepted only if the last trigger event marked the zone valid; otherwise
        // releasing just hides the particle.
        if (IsValidObjectInDropZone && choppable != null)
        {
            inItem.gameObject.SetActive(false);

            choppable.gameObject.SetActive(true);
            _ChoppingBlock.SetChoppableItem(choppable);
            // The placed item is switched off inside the zone, which sends no exit.
            IsValidObjectInDropZone = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        ChoosableItem item = other.GetComponent<ChoosableItem>();

        // Each enter overwrites the flag, e.g. a valid item entering sets it true and a later
        // collider without a choppable part entering sets it false.
        bool hasChoppable = item != null && item.GetChoppableItem() != null ? true : false;
        if (_ChoppingBlock.HasSpaceForNewChoppable && hasChoppable)
        {
            var mainModule = _ParticleSystem.main;
            mainModule.startColor = Color.green;

            IsValidObjectInDropZone = true;
        }
        else
        {
            IsValidObjectInDropZone = false;
        }
    }

    /// <summary>
    /// Any collider leaving resets the colour from the room check and clears validity.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        var mainModule = _ParticleSystem.main;

        if (_ChoppingBlock.HasSpaceForNewChoppable)
        {
            mainModule.startColor = Color.white;
        }
        else
        {
            mainModule.startColor = Color.red;
        }

        IsValidObjectInDropZone = false;
    }
}
