/*
 * Holds the tacos for the current order and reacts to the game's staging and order events.
 * SpawnTacosForOrder places one staging taco under each anchor and turns on the depth zone that
 * matches the order size. Selecting a staging item lights hint particles over the tacos, and
 * releasing it turns all of them off. When an order completes, gravity is enabled so the plate can
 * fall. The subscriptions made in Start are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class Plate : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _RigidBody;
    [SerializeField]
    private List<Transform> _TacoTransforms = new List<Transform>();
    [SerializeField]
    private List<GameObject> _ParticleSystems = new List<GameObject>();
    [SerializeField]
    private List<GameObject> _DepthZones = new List<GameObject>();

    private List<StagingTaco> _CurrentTacos = new List<StagingTaco>();

    public List<Transform> TacoTransforms { get { return _TacoTransforms; } }
    public List<StagingTaco> CurrentTacos { get { return _CurrentTacos; } }

    // Use this for initialization
    void Start()
    {
        GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
        GameInstance.Instance.HandleStagingItemReleased += HandleStagingItemReleased;
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
    }

    public void SpawnTacosForOrder(StagingTaco inTacoPrefab, Order inOrder)
    {
        // Clear only forgets the earlier tacos; it does not destroy their objects.
        _CurrentTacos.Clear();
        for (int i = 0; i < inOrder.Tacos.Count; ++i)
        {
            // Taco i is parented to anchor i, so TacoTransforms needs at least as many entries as
            // the order has tacos.
            _CurrentTacos.Add(Instantiate(inTacoPrefab, TacoTransforms[i]));
        }

        for(int i = 0; i < _DepthZones.Count; ++i)
        {
            // Only the zone at index count − 1 is active. A 3-taco order enables zone 2 and
            // disables the rest, and an order with no tacos enables none.
            if(inOrder.Tacos.Count - 1 == i)
            {
                _DepthZones[i].SetActive(true);
            }
            else
            {
                _DepthZones[i].SetActive(false);
            }
        }
    }

    void HandleOrderComplete(Order inOrder)
    {
        // The handler unsubscribes itself first, so only the first completed order releases the
        // plate.
        GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;
        _RigidBody.useGravity = true;
    }

    void HandleStagingItemReleased(StagingItem inStagingItem)
    {
        foreach(GameObject go in _ParticleSystems)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Particle i pairs with taco i, so _ParticleSystems needs at least as many entries as
    /// _CurrentTacos. Salsa hints only tacos with no salsa yet, drinks show nothing, any other
    /// item type hints every taco.
    /// </summary>
    void HandleStagingItemSelected(StagingItem inStagingItem)
    {
        for(int i = 0; i < _CurrentTacos.Count; ++i)
        {
            switch (inStagingItem.BaseItemType)
            {
                case ItemType.Salsa:
                    if(string.IsNullOrEmpty(_CurrentTacos[i].CurrentTaco.Salsa))
                    {
                        _ParticleSystems[i].SetActive(true);
                    }
                    break;
                case ItemType.Drink:
                    break;
                default:
                    _ParticleSystems[i].SetActive(true);
                    break;
            }       
        }
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
        GameInstance.Instance.HandleStagingItemReleased -= HandleStagingItemReleased;
        GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;
    }
}
