/// <summary>
/// The counter the player works at. Player turns a swipe into a zone by number, so each value
/// shares its number with the SwipeType toward that counter: Left chopping, Right cooking, Up the
/// raised special station. Staging has the number of Down and Player treats it as no move, so the
/// staging counter is never swiped to. Chopping is 0, the zone a player starts in.
/// </summary>
public enum GameplayZone
{
    Chopping = 0,
    Cooking = 1,
    Special = 2,
    Staging = 3
}
