/*
 * Keeps one choosable spice piece waiting in the bowl while a session is running. The piece is
 * spawned hidden under the spawn transform, and its highlight events tint the bowl. When the piece
 * is selected, the bowl reveals it, detaches from it and starts a timed respawn. Session end and
 * the bowl's destruction both stop any pending respawn and destroy a piece still in the bowl;
 * session start spawns a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class MoleSpiceBowl : MonoBehaviour
{
    public MoleSpice.SpiceType Spice
    {
        get
        {
            return _SpiceType;
        }
    }

    [Header("Spice")]
    [SerializeField]
    private MoleSpice.SpiceType _SpiceType;
    [SerializeField]
    private MoleSpice _SpiceChoosablePrefab;
    [SerializeField]
    private Transform _SpiceChoosableSpawnTransform;

    [Header("Visuals")]
    [SerializeField]
    private Material _DefaultMaterial;
    [SerializeField]
    private Material _HighlightMaterial;

    /// <summary>
    /// The piece currently sitting in the bowl, or null between its selection and the delayed
    /// respawn.
    /// </summary>
    private MoleSpice _InBowlMoleSpice;

    private Renderer _Renderer;

    [SerializeField]
    private float _TimeBetweenMoleSpawns = 2;

    private void Start()
    {
        _Renderer = GetComponent<Renderer>();
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        // Covers a bowl created mid-session, which missed the session-start event.
        if (GameInstance.Instance.GameSessionInPlay == true)
        {
            InstantiateMoleSpiceChoosable();
        }
    }

    private void OnDestroy()
    {
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        StopAllCoroutines();
        if(_InBowlMoleSpice != null)
        {
            Destroy(_InBowlMoleSpice.gameObject);
        }
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        // A pending respawn is dropped; the next session start spawns a fresh piece.
        StopAllCoroutines();
        if (_InBowlMoleSpice != null)
        {
            Destroy(_InBowlMoleSpice.gameObject);
        }
    }

    private void InstantiateMoleSpiceChoosable()
    {
        _InBowlMoleSpice = Instantiate(_SpiceChoosablePrefab, _SpiceChoosableSpawnTransform);
        // The piece stays hidden while in the bowl; OnInBowlMoleSelected turns its renderer back
        // on.
        _InBowlMoleSpice.GetComponent<Renderer>().enabled = false;
        _InBowlMoleSpice.GetComponent<MoveablePhysicsObject>().OnSelected += OnInBowlMoleSelected;
        _InBowlMoleSpice.GetComponent<ChoosableItem>().OnHighlighted += OnInBowlMoleHighlighted;
        _InBowlMoleSpice.GetComponent<ChoosableItem>().OnUnHighlighted += OnInBowlMoleUnHighlighted;
        // Activating it explicitly makes the copy active even if the prefab asset is saved
        // inactive.
        _InBowlMoleSpice.gameObject.SetActive(true);
    }

    private void OnInBowlMoleHighlighted()
    {
        _Renderer.material = _HighlightMaterial;
    }

    private void OnInBowlMoleUnHighlighted()
    {
        _Renderer.material = _DefaultMaterial;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        InstantiateMoleSpiceChoosable();
    }

    private void OnInBowlMoleSelected()
    {
        _InBowlMoleSpice.GetComponent<Renderer>().enabled = true;
        // Unsubscribing before dropping the reference means a piece that has been picked up no
        // longer tints the bowl or triggers another respawn.
        _InBowlMoleSpice.GetComponent<MoveablePhysicsObject>().OnSelected -= OnInBowlMoleSelected;
        _InBowlMoleSpice.GetComponent<ChoosableItem>().OnHighlighted -= OnInBowlMoleHighlighted;
        _InBowlMoleSpice.GetComponent<ChoosableItem>().OnUnHighlighted -= OnInBowlMoleUnHighlighted;
        // Cleared so that session end and OnDestroy leave the taken piece alone.
        _InBowlMoleSpice = null;

        StartCoroutine(DelayedMoleSpawn());
    }

    /// <summary>
    /// StopAllCoroutines in OnDestroy and at session end cancels a pending respawn.
    /// </summary>
    private IEnumerator DelayedMoleSpawn()
    {
        // With the default of 2, a new piece appears two seconds after the last one was taken.
        yield return new WaitForSeconds(_TimeBetweenMoleSpawns);
        InstantiateMoleSpiceChoosable();
    }

    private void Update()
    {

    }
}
