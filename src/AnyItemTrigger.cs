/*
 * Turns Unity trigger enter and exit events into item callbacks. A collider that belongs to an
 * ItemInfo, found on its own object or an ancestor, invokes the matching subscribed action with
 * that item.
 */
using System;
using UnityEngine;

public class AnyItemTrigger : MonoBehaviour
    {
    public Action<ItemInfo> OnItemEnterTrigger;
    public Action<ItemInfo> OnItemExitTrigger;

    // Start is called before the first frame update
    void Start()
    {

        }

    // Update is called once per frame
    void Update()
    {
        
        }

    void OnTriggerEnter(Collider inCollider)
        {
        // Searching parents lets a child collider report its item's component, and colliders with
        // no ItemInfo above them are ignored.
        ItemInfo item = inCollider.GetComponentInParent<ItemInfo>();
        if(item != null)
            {
            if(OnItemEnterTrigger != null)
                {
                OnItemEnterTrigger(item);
                }
            }
        }

    void OnTriggerExit(Collider inCollider)
        {
        ItemInfo item = inCollider.GetComponentInParent<ItemInfo>();
        if (item != null)
            {
            if (OnItemExitTrigger != null)
                {
                OnItemExitTrigger(item);
                }
            }
        }
    }
