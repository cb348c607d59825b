// Base class
using UnityEngine;

/// <summary>
/// Base Inventory Item, can a time-based purchase (equipment), multi-time purchase item (filling, accessories or 
/// will result in a inventory single use item (salsa, toppigns, drink)
/// </summary>
[System.Serializable]
public class BaseItem
{
    public string ItemID { get; set; }
    public string Description { get; set; }
    public string AchievementID { get; set; }
    public int InitialAvailability { get; set; }

    public int Price { get; set; }
    public int SellPrice { get; set; }

    public string IAPProductID { get; set; }

    /// <summary>
    /// Upgrade is a type of buying a time-based item with out buying a new item
    /// EX: Regular->Warmmer. 
    /// </summary>
    public BaseItem[] Upgrades { get; set; }
}

[System.Serializable]
public class Decoration : BaseItem
{

}

[System.Serializable]
public class Postcard : BaseItem
{

}

[System.Serializable]
public class Equipment : BaseItem
{
}

[System.Serializable]
public class Music : BaseItem
{

}

[System.Serializable]
public class Accessories : BaseItem
{
    /// <summary>
    /// Write-only from outside; callers read the parsed Type instead.
    /// </summary>
    public string AccessoryType { private get; set; }

    public AccessoryType Type
    {
        get
        {
            // Parsed on every read, so a string that names no AccessoryType member throws each
            // time Type is accessed, and a null string throws as well.
            return (AccessoryType)System.Enum.Parse(typeof(AccessoryType), AccessoryType);
        }
    }

    public float Modifier { get; set; }
}

[System.Serializable]
public class Filling : BaseItem
{
    /// <summary>
    /// Fixed per subclass and not serialized, so the category always follows the class rather than
    /// the data.
    /// </summary>
    public ItemType Type { get { return ItemType.Filling; } }
}

[System.Serializable]
public class Topping : BaseItem
{
    public ItemType Type { get { return ItemType.Topping; } }
}

[System.Serializable]
public class Salsa : BaseItem
{
    public ItemType Type { get { return ItemType.Salsa; } }
}

[System.Serializable]
public class Drink : BaseItem
{
    public string Color { get; set; }
    public ItemType Type { get { return ItemType.Drink; } }

    /// <summary>
    /// Builds a new Color on every read, parsing "#RRGGBB"-style strings such as "#FF0000" to red.
    /// </summary>
    public Color UnityColor
    {
        get
        {
            Color result = new Color();
            // The TryParseHtmlString result is ignored; an unparsable or null Color leaves the
            // default Color, all components zero (transparent black).
            ColorUtility.TryParseHtmlString(Color, out result);
            return result;
        }
    }
}
