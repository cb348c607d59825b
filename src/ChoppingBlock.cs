/*
 * Holds up to a configured number of choppable items on a block surface. When an object enters the
 * surface trigger, has a choppable counterpart and there is room, the entering object is hidden,
 * the choppable is shown, moved onto the block and added to the tracked list. While such an item
 * is held, selecting it turns the surface trigger off and shows a white particle effect, and
 * releasing it turns the trigger back on. Staging or cookable selections drop tracked items that
 * share their BaseItemInfo, and a session end destroys every tracked item. The GameInstance
 * subscriptions made in Start are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChoppingBlock : MonoBehaviour 
{
    [SerializeField] private ParticleSystem _ParticleSystem = null;
    [SerializeField] private ObjectSurfaceTrigger _SurfaceCollider = null;
    [SerializeField] private List<Transform> _ItemSpawnTransforms = new List<Transform>();
    [SerializeField] private int _NumberOfItemsAllowed = 1;

    private List<ChoppableItem> _CurrentChoppableItems = new List<ChoppableItem>();

    public Action<ChoppableItem> OnChoppableSet;

    public ObjectSurfaceTrigger SurfaceCollider
    {
        get
        {
            return _SurfaceCollider;
        }
    }

    public List<ChoppableItem> CurrentChoppableItems
    {
        get
        {
            return _CurrentChoppableItems;
        }
    }

    public bool HasSpaceForNewChoppable
    {
        get
        {
            // With one item allowed, this is true while the list is empty and false once one item
            // has been placed.
            return (_CurrentChoppableItems.Count < _NumberOfItemsAllowed);
        }
    }

    private void Start()
    {
        GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
        GameInstance.Instance.HandleCookableItemSelected += HandleCookableItemSelected;
        GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableSelected;
        GameInstance.Instance.HandleChoosableItemReleased += HandleChoosableReleased;
        GameInstance.Instance.HandleChoppingComplete += HandleChoppingComplete;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        _SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
        _SurfaceCollider.OnSurfaceExit += OnSurfaceExit;
    }

    private void OnDestroy()
    {
        GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
        GameInstance.Instance.HandleCookableItemSelected -= HandleCookableItemSelected;
        GameInstance.Instance.HandleChoosableItemSelected -= HandleChoosableSelected;
        GameInstance.Instance.HandleChoosableItemReleased -= HandleChoosableReleased;
        GameInstance.Instance.HandleChoppingComplete -= HandleChoppingComplete;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        foreach(ChoppableItem foreachChoppableItem in _CurrentChoppableItems)
        {
            // SetChoppableItem reparents the item's parent object under the block, so the parent
            // is destroyed and takes the item with it.
            GameObject.Destroy(foreachChoppableItem.transform.parent.gameObject);
        }
        // The list is cleared after the loop, because changing a list while a foreach runs over it
        // throws.
        _CurrentChoppableItems.Clear();
    }

    void OnSurfaceEntered(GameObject inObject)
    {
        ChoosableItem foundChoosableItem = inObject.GetComponent<ChoosableItem>();
        if(foundChoosableItem != null)
        {
            ChoppableItem foundChoppableItem = foundChoosableItem.GetChoppableItem();
            // Both checks must pass, so an object with no choppable form, or one that arrives when
            // the block is full, stays as it is.
            if(foundChoppableItem != null && HasSpaceForNewChoppable)
            {
                foundChoosableItem.gameObject.SetActive(false);
                foundChoppableItem.gameObject.SetActive(true);
                SetChoppableItem(foundChoppableItem);
            }
        }
    }

    void OnSurfaceExit(GameObject inObject)
    {

    }
    
    private void HandleChoppingComplete(ChoppableItem inItem)
    {
    }

    private void HandleStagingItemSelected(StagingItem inItem)
    {
        // The loop walks backwards so that RemoveAt does not shift entries still to be visited.
        // For example, if entries 0 and 1 both match, 1 is removed first and then 0. Items are
        // only dropped from the list here, not destroyed.
        for(int foreachIndex = _CurrentChoppableItems.Count -1; foreachIndex >= 0; foreachIndex--)
        {
            ChoppableItem foreachItem = _CurrentChoppableItems[foreachIndex];
            if(foreachItem.BaseItemInfo == inItem.BaseItemInfo)
            {
                _CurrentChoppableItems.RemoveAt(foreachIndex);
            }
        }
    }

    private void HandleCookableItemSelected(CookableItem inItem)
    {
        for (int foreachIndex = _CurrentChoppableItems.Count -1; foreachIndex >= 0; foreachIndex--)
        {
            ChoppableItem foreachItem = _CurrentChoppableItems[foreachIndex];
            if (foreachItem.BaseItemInfo == inItem.BaseItemInfo)
            {
                _CurrentChoppableItems.RemoveAt(foreachIndex);
            }
        }
    }

    private void HandleChoosableSelected(ChoosableItem inItem)
    {
        if(inItem.GetChoppableItem() != null && HasSpaceForNewChoppable)
        {
            // The surface is switched off only when the held item could actually be placed.
            // Release switches it back on either way.
            _SurfaceCollider.gameObject.SetActive(false);
            _ParticleSystem.gameObject.SetActive(true);

            ParticleSystem.MainModule foundMain = _ParticleSystem.main;
            foundMain.startColor = Color.white;
        }
    }

    private void HandleChoosableReleased(ChoosableItem inItem)
    {
        _ParticleSystem.gameObject.SetActive(false);
        _SurfaceCollider.gameObject.SetActive(true);
    }

    public void SetChoppableItem(ChoppableItem inChoppableItem)
    {
        if (inChoppableItem != null)
        {
            // The item's parent moves under the block, while the item itself is placed at a spawn
            // point. The spawn point is indexed by the count before the item is added, so the
            // first item goes to index 0 and the second to index 1. The list therefore needs a
            // transform for each item allowed.
            inChoppableItem.transform.parent.SetParent(transform);
            inChoppableItem.transform.SetPositionAndRotation(_ItemSpawnTransforms[_CurrentChoppableItems.Count].position, _ItemSpawnTransforms[_CurrentChoppableItems.Count].rotation);
        }
        // Listeners run before the item is added, so CurrentChoppableItems does not yet contain it
        // during the callback.
        if (OnChoppableSet != null)
        {
            OnChoppableSet(inChoppableItem);
        }
        _CurrentChoppableItems.Add(inChoppableItem);
    }

    void Update () 
    {
		
	}
}
