/// <summary>
/// Direction of a touchpad swipe (or of the I/J/K/L keys). Player casts it to a GameplayZone, so
/// the numbers here match the zone on that side; Down matches Staging, which Player ignores.
/// </summary>
public enum SwipeType
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3
}
