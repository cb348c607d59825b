/*
 * Holds an item's type and unique name as inspector-set fields that code can also change through
 * the two properties.
 */
using UnityEngine;
public class ItemInfo : MonoBehaviour
{
    [SerializeField]
    ItemType _ItemType;

    [SerializeField]
    string _UniqueName = string.Empty;

    public string UniqueName
    {
        get { return _UniqueName; }
        set
        {
            _UniqueName = value;
        }
    }

    public ItemType TypeOfItem
    {
        get { return _ItemType; }
        set
        {
            _ItemType = value;
        }
    }
}
