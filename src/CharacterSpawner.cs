using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns customers on a timer during a game session and keeps a list pairing each customer with
/// its queue slot. Slot 0 is the front of the line, and entries are kept in slot order so that list
/// index and slot match after any removal.
/// </summary>
public class CharacterSpawner : MonoBehaviour
{
    [SerializeField]
    private List<Character> _CharacterPrefabs = new List<Character>();
    [SerializeField]
    private float _TimeBetweenSpawns = 7.0f;

    CustomerNavigationData _NavigationData = null;
    float _TimeSinceLastSpawn = 0f;
    bool _GameStarted = false;
    List<CharacterQueueSpot> _CharacterQueueList = new List<CharacterQueueSpot>();
    int _CharactersSpawned = 0;
    GameSession _CurrentSession = null;

    void Start()
    {
        // Bind data messages
        GameInstance.Instance.HandleCustomerNavigationData += HandleCustomerNavigationData;

        // Bind game start / end logic
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        // Bind character callbacks
        GameInstance.Instance.HandleCharacterExitWaypoint += HandleCharacterExitWaypoint;
        GameInstance.Instance.HandleCharacterLeftLine += HandleCharacterLeftLine;
    }

    /// <summary>
    /// No spawning or queue movement happens until this arrives, because Update returns early while
    /// the navigation data is null.
    /// </summary>
    void HandleCustomerNavigationData(CustomerNavigationData inNavData)
    {
        _NavigationData = inNavData;
    }

    void HandleGameSessionStarted(GameSession inSession)
    {
        // The first customer spawns at once. Later ones wait _TimeBetweenSpawns, since
        // SpawnCharacter resets the timer.
        _GameStarted = true;
        _CurrentSession = inSession;

        // Start spawning right away
        SpawnCharacter();
    }

    void HandleGameSessionEnded(GameSession inSession)
    {
        // Clearing the list and the spawn count lets the next session start from an empty queue
        // and a fresh customer limit.
        _GameStarted = false;

        // Destroy all existing customers
        foreach(CharacterQueueSpot queueSpot in _CharacterQueueList)
        {
            Destroy(queueSpot.Character.gameObject);
        }

        _CharacterQueueList.Clear();
        _CharactersSpawned = 0;
        _CurrentSession = null;
    }

    // Logic should be such that a character is added to the queue first BEFORE this event is called // player should
    // interact with a character as soon as they arrive
    void HandleCharacterLeftLine(Character inCharacter)
    {
        // The index is kept outside the loop so the second loop only moves up the customers who
        // stood behind the one who left. If the character is not found, index ends at Count and
        // nothing moves.
        int index = 0;
        for(; index < _CharacterQueueList.Count; ++index)
        {
            if (inCharacter == _CharacterQueueList[index].Character)
            {
                // Found it, remove it!
                _CharacterQueueList.RemoveAt(index);
                break;
            }
        }

        for(; index < _CharacterQueueList.Count; ++index)
        {
            // Update their queue spot
            _CharacterQueueList[index].QueueSpot = index;
            _CharacterQueueList[index].Character.EnqueueWaypoint(_NavigationData.QueuePoints[index]);
            _CharacterQueueList[index].Character.StartWalking();
        }
    }

    /// <summary>
    /// Leaving the first queue point means the front customer has stepped up to be served. This
    /// assumes that customer is at list index 0.
    /// </summary>
    void HandleCharacterExitWaypoint(Character inCharacter, CharacterWaypoint inWaypoint)
    {
        // Is this the character queue point?
        if (inWaypoint.transform == _NavigationData.QueuePoints[0].transform)
        {
            // Character should be the index 0 character - pop it from the queue
            // Let the character handle 'status ticking' (i.e. checking to see if they've been waiting too long)
            _CharacterQueueList.RemoveAt(0);

            // Move up the rest of the queue
            for (int index = 0; index < _CharacterQueueList.Count; ++index)
            {
                // Update their queue spot
                _CharacterQueueList[index].QueueSpot = index;
                _CharacterQueueList[index].Character.EnqueueWaypoint(_NavigationData.QueuePoints[index]);
                _CharacterQueueList[index].Character.StartWalking();
            }


        }
    }

    void SpawnCharacter()
    {
        // Before anything - let's find an index that we can feasibly spawn at!
        int freeIndex = 0;
        foreach(CharacterQueueSpot queueSpot in _CharacterQueueList)
        {
            if (freeIndex <= queueSpot.QueueSpot)
            {
                freeIndex = queueSpot.QueueSpot + 1;
            }
        }

        // This only logs. The QueuePoints lookup below will still fail when the queue is full, so
        // callers must check for space first.
        if (freeIndex >= _NavigationData.QueuePoints.Count)
        {
            Debug.LogError("Character trying to be spawned with a full queue spot INDEX: " + freeIndex);
        }

        int prefabIndex = Random.Range(0, _CharacterPrefabs.Count);

        Character spawnedCharacter = Instantiate(_CharacterPrefabs[prefabIndex]);
        spawnedCharacter.transform.SetPositionAndRotation(_NavigationData.SpawnPoint.position, _NavigationData.SpawnPoint.rotation);

        // The customer walks every walk point in order and then its queue point, so the queue
        // point is enqueued last.
        foreach(CharacterWaypoint waypoint in _NavigationData.WalkPoints)
        {
            spawnedCharacter.EnqueueWaypoint(waypoint);
        }

        spawnedCharacter.EnqueueWaypoint(_NavigationData.QueuePoints[freeIndex]);
        spawnedCharacter.StartWalking();

        // The customer is added to the list right after being spawned, so it is already in the
        // queue before any left-line event can mention it.
        _CharacterQueueList.Add(new CharacterQueueSpot(spawnedCharacter, freeIndex));

        // Pass the navigation data off to the spawned character
        spawnedCharacter.SetNavigationData(_NavigationData);
        _TimeSinceLastSpawn = 0.0f;
        ++_CharactersSpawned;
    }

    void Update()
    {
        // Hasn't been initialized yet
        if (_NavigationData == null)
        {
            return;
        }

        // Hasn't started or no session data yet
        if (!_GameStarted || _CurrentSession == null)
        {
            return;
        }

        // The timer keeps counting even while the queue is full. A spawn then happens as soon as a
        // slot frees up.
        _TimeSinceLastSpawn += Time.deltaTime;

        // Stops spawning once the session's total customer count is reached. Customers who have
        // left still count toward it.
        if(_CharactersSpawned >= _CurrentSession.MaxCustomersInSession)
        {
            // No more spawning
            return;
        }

        // Time to spawn a new character if we have enough space in the queue!
        if (_TimeSinceLastSpawn >= _TimeBetweenSpawns && _CharacterQueueList.Count < _NavigationData.QueuePoints.Count)
        {
            SpawnCharacter();
        }
    }

    /// <summary>
    /// Mutable pairing of a customer with its current queue slot. The slot is rewritten whenever
    /// the line moves up.
    /// </summary>
    class CharacterQueueSpot
    {
        public CharacterQueueSpot(Character character, int queueSpot)
        {
            QueueSpot = queueSpot;
            Character = character;
        }

        public int QueueSpot;
        public Character Character;
    }
}
