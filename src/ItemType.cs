/// <summary>
/// The kind of ingredient an item is, as ItemInfo, the staging areas and ItemData sort them.
/// </summary>
public enum ItemType
{
    Filling,
    Topping,
    Salsa,
    Drink
}
