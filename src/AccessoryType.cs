/// <summary>
/// Where a customer wears an accessory. Items.json names it by member name, parsed by
/// Accessories.Type.
/// </summary>
public enum AccessoryType
{
    Hat,
    Glasses,
    Tie,
    Shoes,
    Belt,
    Watch
}
