/// <summary>
/// An item's availability as PersistentData stores it for each shop item and upgrade.
/// </summary>
public enum ItemIndicator
{
    /// <summary>Not yet unlocked; not for sale.</summary>
    LOCKED = 0,
    /// <summary>Unlocked and not yet looked at in the shop.</summary>
    NEW = 1,
    /// <summary>Unlocked and looked at, not bought.</summary>
    SEEN = 2,
    /// <summary>Bought (or given), and so in use.</summary>
    OWNED = 3
}
