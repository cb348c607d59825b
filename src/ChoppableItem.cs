/*
 * Tracks chopping progress of an item made of several ChoppablePiece parts, moving from Unchopped
 * through Chopping to Completed as pieces report being chopped. Each chop blocks further chops
 * briefly; once every piece is chopped it records achievements during a session, raises
 * GameInstance's chopping-complete event, and reveals a final piece after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChoppableItem : MonoBehaviour
{
    public enum State
    {
        Unchopped,
        Chopping,
        Completed,
    }

    [Header("Interactivity")]
    [SerializeField]
    private List<ChoppablePiece> _ChoppingPieces = new List<ChoppablePiece>();

    [SerializeField]
    private ParticleSystem _ParticleSystem;

    [SerializeField]
    private GameObject _FinalPiece;

    [SerializeField]
    private GameObject _FinalPieceRevealParticle;

    [SerializeField]
    private List<GameObject> _ObjectsToHideOnCompletion = new List<GameObject>();

    [SerializeField]
    private AudioClip[] _ChopSFX;

    State _State;
    public State CurrentState {  get { return _State; } }

    /// <summary>
    /// False from each chop until ReenableChop's 0.2 second delay ends, and stays false for good
    /// once all pieces are chopped.
    /// </summary>
    public bool CanChop { get; private set; }

    public void HandlePieceChopped()
    {
        CanChop = false;

        if (_State == State.Unchopped)
        {
            _State = State.Chopping;
        }

        // Every piece is rechecked on each call, so chopping order does not matter; an empty piece
        // list counts as all chopped on the first call.
        bool allChopped = true;
        foreach (ChoppablePiece piece in _ChoppingPieces)
        {
            if (piece.HasBeenChopped == false)
            {
                allChopped = false;
                break;
            }
        }

        if (allChopped)
        {
            _State = State.Completed;

            // Achievements count only during a session: one for the general toppings entry and one
            // keyed by this item's unique name.
            if (GameInstance.Instance.GameSessionInPlay)
            {
                SessionAchievementManager.Instance.UpdateAchievementValue("Toppings", "Chop", 1);
                SessionAchievementManager.Instance.UpdateAchievementValue(BaseItemName, "Chop", 1);
            }

            // Notify everything!
            if (GameInstance.Instance.HandleChoppingComplete != null)
            {
                GameInstance.Instance.HandleChoppingComplete(this);
            }

            // Reveal the piece
            StartCoroutine(RevealFinalPiece());
        }
        else
        {
            StartCoroutine(ReenableChop());
        }
    }

    IEnumerator ReenableChop()
    {
        yield return new WaitForSeconds(0.2f);

        CanChop = true;
    }

    IEnumerator RevealFinalPiece()
    {
        // After completion the reveal particle appears at 0.25 seconds and the final piece at 0.35
        // seconds, placed at this item's position once the listed objects are hidden.
        yield return new WaitForSeconds(0.25f);

        if (_FinalPieceRevealParticle != null)
        {
            _FinalPieceRevealParticle.SetActive(true);
        }

        // Make final piece pop out
        yield return new WaitForSeconds(0.1f);

        foreach(GameObject obj in _ObjectsToHideOnCompletion)
        {
            obj.SetActive(false);
        }

        _FinalPiece.transform.position = this.transform.position;
        _FinalPiece.SetActive(true);
    }

    AudioSource _AudioSource;

    // Use this for initialization
    void Start ()
    {
        CanChop = true;
        _AudioSource = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update ()
    {
    }
    /// <summary>
    /// Integer Random.Range excludes the upper bound, so with a non-empty array every index picked
    /// is valid.
    /// </summary>
    public void PlayChopSFX()
    {
        _AudioSource.clip = _ChopSFX[UnityEngine.Random.Range(0, _ChopSFX.Length)];
        _AudioSource.Play();
    }
    /// <summary>
    /// Unlike ChoosableItem, these search the parents for ItemInfo on every access instead of
    /// caching it.
    /// </summary>
    public ItemInfo BaseItemInfo
    { 
        get
        {
            return GetComponentInParent<ItemInfo>();
        }
    }
    public string BaseItemName
    {
        get
        {
            return GetComponentInParent<ItemInfo>().UniqueName;
        }
    }
}
