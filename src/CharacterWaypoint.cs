/*
 * Trigger volume that reports each Character entering or leaving it through GameInstance's
 * waypoint callbacks and remembers the last character that entered.
 */
using UnityEngine;

public class CharacterWaypoint : MonoBehaviour
{
    [SerializeField]
    private string _WaypointName = string.Empty;

    private Character _CurrentCharacter = null;

    public string WaypointName
    {
        get
        {
            return _WaypointName;
        }
    }

    public Character CharacterOnWaypoint
    {
        get
        {
            return _CurrentCharacter;
        }
    }

    void OnTriggerEnter(Collider inCollider)
    {
        Character character = inCollider.GetComponent<Character>();

        // The character is recorded only when an enter listener is bound, so with no subscriber
        // CharacterOnWaypoint stays null.
        if (character != null && GameInstance.Instance.HandleCharacterEnteredWaypoint != null)
        {
            GameInstance.Instance.HandleCharacterEnteredWaypoint(character, this);

            // Keep track of which character is currently on the waypoint
            _CurrentCharacter = character;
        }
    }

    void OnTriggerExit(Collider inCollider)
    {
        Character character = inCollider.GetComponent<Character>();

        if (character != null && GameInstance.Instance.HandleCharacterExitWaypoint != null)
        {
            GameInstance.Instance.HandleCharacterExitWaypoint(character, this);

            // Remove the current character
            if (_CurrentCharacter == character)
            {
                // If two characters overlap, e.g. A enters, B enters, then A leaves, the record
                // stays on B because only the stored character clears it.
                _CurrentCharacter = null;
            }
        }
    }
}
