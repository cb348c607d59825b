/*
 * Drives one customer from arrival to departure. It walks a queue of waypoints, fidgets while
 * idle, orders and takes a tray, eats and reacts, then walks off to be destroyed. On Start it
 * randomly equips owned accessories, whose modifiers feed the public properties and the tip and
 * line-wait timers. It also picks a skin material, builds its emote bubble and subscribes to
 * GameInstance waypoint events. Most GameInstance events go to every subscribed character, so
 * handlers compare the passed Character or Animator with their own before acting, and several
 * unsubscribe once done. Update moves the character toward _MoveToLocation, counts idle time
 * toward a fidget and counts queue time toward giving up on the line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour {

    #region Enums

    /// <summary>
    /// Chosen in PerformOrderActions: Tip when the tray arrives less than _TipTime seconds after
    /// ordering, otherwise Neutral. It is passed on to GameInstance.HandleOrderReaction and picks
    /// the emote in ReactToOrder.
    /// </summary>
    public enum OrderTimingSatisfaction {
        Tip,
        Neutral
    }


    /// <summary>
    /// Update only acts on Walking, LeavingPlay and Idle; the other states hold the character still
    /// while coroutines or animation events finish. StartWalking and TryMoveToLocation accept only
    /// Idle, AlternateAnimatingIdle or Walking.
    /// </summary>
    public enum State {
        Idle,
        Walking,
        AnimatingIdle,
        AlternateAnimatingIdle,
        Ordering,
        Eating,
        Reacting,
        LeavingPlay
    }

    #endregion

    #region Enum-Properties

    public State CurrentState {
        get {
            return _CurrentState;
        }
    }

    public string UniqueName {
        get {
            return _UniqueName;
        }
    }

    public OrderTimingSatisfaction TimingSatisfaction {
        get {
            return _TimingSatisfaction;
        }
    }

    public float ConModifier {
        get {
            return _ConModifier;
        }
    }

    public float SinModifier {
        get {
            return _SinModifier;
        }
    }

    public float MultipleTacoModifier {
        get {
            return _MultipleTacoModifier;
        }
    }

    public float DrinkChanceModifier {
        get {
            return _DrinkChanceModifier;
        }
    }

    public float LeaveTimeModifier {
        get {
            return _LeaveTimeModifier;
        }
    }

    /// <summary>
    /// Both timestamps stay 0 until set, which is how the three cases are told apart. Example:
    /// ordered at 12.0 and served at 40.5 gives 28.5; still waiting at 30.0 gives 18.0.
    /// </summary>
    public float TimeWaitingForOrderCompletion {
        get {
            if (_TimeOfOrder <= 0) {
                return 0; // never ordered!
            } else if (_TimeOfOrderComplete <= 0) {
                return (Time.timeSinceLevelLoad - _TimeOfOrder); // haven't gotten it yet!
            } else {
                return _TimeOfOrderComplete - _TimeOfOrder; // have gotten it!
            }
        }
    }

    #endregion

    #region Animator Movement

    /// <summary>
    /// Receives the IsWalking, HasTray and HasDrink bools and all triggers. It is also the identity
    /// that animation-event handlers compare against, since those events carry whichever Animator
    /// raised them.
    /// </summary>
    [SerializeField]
    private Animator _Animator;

    /// <summary>
    /// Units per second, used by MoveTowards in Update for both Walking and LeavingPlay.
    /// </summary>
    [SerializeField]
    private float _WalkSpeed = 3f;

    /// <summary>
    /// Filled by EnqueueWaypoint and consumed one entry at a time by StartWalking and
    /// HandleCharacterEnteredWaypoint. It is cleared when the character reaches the first queue
    /// point.
    /// </summary>
    private Queue<CharacterWaypoint> _WaypointQueue = new Queue<CharacterWaypoint>();


    // Queue walk actions
    public void EnqueueWaypoint(CharacterWaypoint inWaypoint) {
        // Only stores the waypoint; nothing moves until StartWalking or a waypoint-entered event
        // dequeues it.
        _WaypointQueue.Enqueue(inWaypoint);
    }


    // Walk the character to its waypoints
    public void StartWalking() {
        // Requests in other states are ignored silently. Queue.Dequeue throws on an empty queue,
        // so at least one waypoint must be enqueued before this is called. The emote bubble is
        // hidden for the walk.
        if (_CurrentState == State.Idle || _CurrentState == State.AlternateAnimatingIdle || _CurrentState == State.Walking) {
            _MoveToWaypoint = _WaypointQueue.Dequeue();
            _MoveToLocation = _MoveToWaypoint.transform.position;
            _FinalRotateTo = _MoveToWaypoint.transform.rotation;
            _CurrentState = State.Walking;
            _Animator.SetBool("IsWalking", true);
            if (_CharacterEmoteManager != null) {
                _CharacterEmoteManager.gameObject.SetActive(false);
            }
        }
    }


    // right now, don't really care if they won't move because of an action. 
    public bool TryMoveToLocation(CharacterWaypoint inWaypoint) {
        // Bypasses the queue and leaves it untouched, so later waypoint-entered events can still
        // retarget to queued entries. Returns false, changing nothing, in Ordering, Eating,
        // Reacting, LeavingPlay or AnimatingIdle.
        if (_CurrentState == State.Idle || _CurrentState == State.AlternateAnimatingIdle || _CurrentState == State.Walking) {
            _MoveToWaypoint = inWaypoint;
            _MoveToLocation = inWaypoint.transform.position;
            _FinalRotateTo = inWaypoint.transform.rotation;
            _CurrentState = State.Walking;
            _Animator.SetBool("IsWalking", true);
            if (_CharacterEmoteManager != null) {
                _CharacterEmoteManager.gameObject.SetActive(false);
            }
            return true;
        } else {
            return false;
        }
    }
    #endregion

    #region Misc Members
    /// <summary>
    /// Used to build the Resources path Accessories/&lt;name&gt;/&lt;item id&gt;, the special-skin
    /// item id "Special"+name, achievement keys and the order value lookup.
    /// </summary>
    [SerializeField]
    private string _UniqueName = string.Empty;

    /// <summary>
    /// Parents for instantiated accessories. The plate bone holds the serving tray and the drink
    /// bone receives the drink after eating.
    /// </summary>
    [Header("Prop Bone Slots")]
    [SerializeField]
    private Transform _HatBone = null;

    [SerializeField]
    private Transform _GlassesBone = null;

    [SerializeField]
    private Transform _NecktieBone = null;

    [SerializeField]
    private Transform _LeftFootBone = null;

    [SerializeField]
    private Transform _RightFootBone = null;

    [SerializeField]
    private Transform _BeltBone = null;

    [SerializeField]
    private Transform _WatchBone = null;

    [SerializeField]
    private Transform _DrinkBone = null;

    [SerializeField]
    private Transform _PlateBone = null;

    /// <summary>
    /// Passed to HandleReachedLocation on arrival. The reaction-point and vanish-point moves set
    /// only _MoveToLocation, so this still holds the last queued or requested waypoint.
    /// </summary>
    private CharacterWaypoint _MoveToWaypoint;
    private State _CurrentState;
    private CustomerNavigationData _NavigationData;
    /// <summary>
    /// Holds the ordering or eating timing coroutine; each one sets this back to null when it
    /// finishes.
    /// </summary>
    private Coroutine _CurrentlyLoopingCoroutine;
    /// <summary>
    /// Set in HandleOrderComplete. It chooses the sound, animation trigger, emote and happy or
    /// unhappy counters.
    /// </summary>
    private bool _LastOrderSuccessful;
    private Order _LastOrder;

    /// <summary>
    /// These flags gate fidget animations and CustomerWear category counts. Shoes set no flag.
    /// </summary>
    private bool _HasHat;
    private bool _HasBowtie;
    private bool _HasGlasses;
    private bool _HasBelt;
    private bool _HasWatch;

    private Vector3 _MoveToLocation = Vector3.zero;
    private Quaternion _FinalRotateTo = Quaternion.identity;


    #endregion

    #region Idle Animation

    /// <summary>
    /// Seconds spent Idle, compared in Update against _TimeUntilNextAnimation, which is a fresh 3
    /// to 13 second roll after each fidget.
    /// </summary>
    private float _TimeSinceIdleAnimation = 0;
    private float _TimeUntilNextAnimation = 0;

    #endregion

    #region Serving Tray

    [Header("SERVING TRAY PREFAB")]
    [SerializeField]
    private ServingTray _ServingTrayPrefab;

    /// <summary>
    /// Created in PerformOrderActions. HandleReachedReactionLocation, StopEatingLoop and
    /// ReleaseTrayAfterDelay all dereference it, so they must run after the tray exists.
    /// </summary>
    private ServingTray _ServingTray;

    #endregion

    #region Character Emoticons

    [Header("Character Emoticons")]
    [SerializeField]
    private Transform _EmotePos;
    [SerializeField]
    private GameObject _EmoteBubblePrefab = null;

    /// <summary>
    /// Created in Start, hidden whenever a walk begins and shown again through SetEmotion in
    /// ReactToOrder.
    /// </summary>
    private UIEmoteBubble _CharacterEmoteManager;
    private OrderTimingSatisfaction _TimingSatisfaction;

    /// <summary>
    /// Zero means "not yet". _TimeOfOrder is stamped in StartOrdering and _TimeOfOrderComplete in
    /// PerformOrderActions, both in Time.timeSinceLevelLoad seconds.
    /// </summary>
    private float _TimeOfOrder;
    private float _TimeOfOrderComplete;
    private bool _HasShownSleepyEmote;
    #endregion


    #region Rendering

    [Header("Rendering")]
    [SerializeField]
    private SkinnedMeshRenderer _SkinnedMeshRenderer;

    /// <summary>
    /// Slot in the renderer's materials array that Start replaces with the chosen skin.
    /// </summary>
    [SerializeField]
    private int _BodyMaterialIndex;

    /// <summary>
    /// Index 0 is the special skin. Ordinary customers draw from index 1 onward.
    /// </summary>
    [SerializeField]
    private List<Material> _SkinMaterials = new List<Material>();

    #endregion

    #region Audio

    [Header("Audio")]
    [SerializeField]
    private AudioSource _AudioSource;

    [SerializeField]
    private AudioClip _HappyClip;

    [SerializeField]
    private AudioClip _FailClip;

    #endregion

    private List<string> _AccessoriesWorn = new List<string>();
    /// <summary>
    /// Raised from Update every time a Walking character comes within 0.05 units of its target,
    /// with _MoveToWaypoint as the waypoint.
    /// </summary>
    public System.Action<Character, CharacterWaypoint> HandleReachedLocation;

    /// <summary>
    /// _WaitTimeToLeaveLine of 0 means the character never gives up; it stays 0 unless Start rolls
    /// a value.
    /// </summary>
    private bool _IsWaitingInLineToOrder;
    private float _WaitTimeToLeaveLine;
    private float _TimeWaitingInLine;
    /// <summary>
    /// Default tip window in seconds, multiplied by a watch's modifier. The other modifiers default
    /// to 1 and are replaced outright by the matching accessory's Modifier.
    /// </summary>
    private float _TipTime = 60;
    private float _ConModifier = 1;
    private float _SinModifier = 1;
    private float _MultipleTacoModifier = 1;
    private float _DrinkChanceModifier = 1;
    private float _LeaveTimeModifier = 1;

    /// <summary>
    /// Seconds range for the give-up roll in Start, before LeaveTimeModifier scales it.
    /// </summary>
    private float _MinWaitTimeToLeaveLine = 60f;
    private float _MaxWaitTimeToLeaveLine = 240f;
    private bool _SpecialCharacter;


    /// <summary>
    /// Must be called before any waypoint event or reaction. HandleCharacterEnteredWaypoint,
    /// TryToWalkToReactionPoint and HandleOrderReactionAnimationComplete all dereference it.
    /// </summary>
    public void SetNavigationData(CustomerNavigationData inNavigationData) {
        _NavigationData = inNavigationData;
    }

    /// <summary>
    /// Starts a fixed 3.8 second eating loop that ends in StopEatingLoop. It needs _ServingTray
    /// from PerformOrderActions.
    /// </summary>
    public void HandleReachedReactionLocation() {
        _CurrentState = State.Eating;
        _Animator.SetTrigger("StartEating");
        _ServingTray.HandleEatingStarted();
        _CurrentlyLoopingCoroutine = StartCoroutine(StopEatingLoop(3.8f));
    }


    /// <summary>
    /// Keeps only accessories whose availability is OWNED, then picks one uniformly; Random.Range
    /// with ints excludes the upper bound, so indexes run 0 to Count-1. Returns an empty string
    /// when none are owned, which callers test with IsNullOrEmpty.
    /// </summary>
    private string GetRandomUnlockedAccessoryOfType(AccessoryType inType) {
        string accessory = string.Empty;
        List<Accessories> accessories = ItemData.Instance.GetAccessoriesOfType(inType);
        List<string> possibleAccessories = new List<string>();
        foreach (Accessories acc in accessories) {
            if (PersistentData.Instance.ReturnItemAvailability(acc.ItemID, acc.ItemID) == (int)ItemIndicator.OWNED) {
                possibleAccessories.Add(acc.ItemID);
            }
        }

        if (possibleAccessories.Count > 0) {
            accessory = possibleAccessories[Random.Range(0, possibleAccessories.Count)];
        }

        return accessory;
    }

    #region Start Methods

    // Start is called before the first frame update
    void Start () {
        #region Accessory

        // Each of the six slots rolls independently with a 33% chance, so a customer ends up bare
        // about 0.67^6, or roughly 9%, of the time. Prefabs load per character from
        // Accessories/<UniqueName>/<item id>.
        float randHat = Random.Range(0, 1f);

        if (randHat < 0.33f) {
            string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Hat);

            if (!string.IsNullOrEmpty(accessory)) {
                _HasHat = true;
                Object HatObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
                _AccessoriesWorn.Add(accessory);
                Instantiate(HatObject, _HatBone);


                // Scans the whole accessory list, so if several entries share the id, the last
                // one's Modifier wins. Hat sets LeaveTimeModifier, which the line-wait roll below
                // uses; that roll therefore has to stay after this block.
                foreach (Accessories acc in ItemData.Instance.Accessories) {
                    if (acc.ItemID == accessory) {
                        _LeaveTimeModifier = acc.Modifier;
                    }
                }
            }
        }

        float randGlasses = Random.Range(0, 1f);

        if (randGlasses < 0.33f) {
            string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Glasses);

            if (!string.IsNullOrEmpty(accessory)) {
                _HasGlasses = true;
                Object GlassesObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
                _AccessoriesWorn.Add(accessory);
                Instantiate(GlassesObject, _GlassesBone);

            }
            // The glasses' Modifier becomes DrinkChanceModifier.
            foreach (Accessories acc in ItemData.Instance.Accessories) {
                if (acc.ItemID == accessory) {
                    _DrinkChanceModifier = acc.Modifier;
                }
            }
        }

       float randNecktie = Random.Range(0, 1f);

       if (randNecktie < 0.33f) {
           string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Tie);

           if (!string.IsNullOrEmpty(accessory)) {
               _HasBowtie = true;
               Object NecktieObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
               _AccessoriesWorn.Add(accessory);
               Instantiate(NecktieObject, _NecktieBone);


           }

            // The tie's Modifier becomes SinModifier.
            foreach (Accessories acc in ItemData.Instance.Accessories) {
                if (acc.ItemID == accessory) {
                    _SinModifier = acc.Modifier;
                }
            }
        }

        float randShoes = Random.Range(0, 1f);

        if (randShoes < 0.33f) {
            string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Shoes);

            if (!string.IsNullOrEmpty(accessory)) {
                Object ShoeObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
                _AccessoriesWorn.Add(accessory);
                // The shoe prefab spawns under the character. Its Shoes component's left and right
                // pieces are reparented to the foot bones and snapped to their pose. The prefab
                // root itself stays under this transform.
                Shoes ShoeParent = ((GameObject)Instantiate(ShoeObject, transform)).GetComponent<Shoes>();
                ShoeParent.LeftShoe.transform.parent = _LeftFootBone;
                ShoeParent.LeftShoe.transform.SetPositionAndRotation(_LeftFootBone.position, _LeftFootBone.rotation);
                ShoeParent.RightShoe.transform.parent = _RightFootBone;
                ShoeParent.RightShoe.transform.SetPositionAndRotation(_RightFootBone.position, _RightFootBone.rotation);

                // Shoes set MultipleTacoModifier. They set no _Has flag, so they add no fidget and
                // no CustomerWear category count, though their id is still counted through
                // _AccessoriesWorn.
                foreach (Accessories acc in ItemData.Instance.Accessories) {
                    if (acc.ItemID == accessory) {
                        _MultipleTacoModifier = acc.Modifier;
                    }
                }
            }
        }

        float randBelt = Random.Range(0, 1f);

        if (randBelt < 0.33f) {
            string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Belt);

            if (!string.IsNullOrEmpty(accessory)) {
                _HasBelt = true;
                Object BeltObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
                _AccessoriesWorn.Add(accessory);
                Instantiate(BeltObject, _BeltBone);

                foreach (Accessories acc in ItemData.Instance.Accessories) {
                    if (acc.ItemID == accessory) {
                        // The belt's Modifier becomes ConModifier.
                        _ConModifier = acc.Modifier;
                    }
                }
            }
        }

        float randWatch = Random.Range(0, 1f);

        if (randWatch < 0.33f) {
            string accessory = GetRandomUnlockedAccessoryOfType(AccessoryType.Watch);

            if (!string.IsNullOrEmpty(accessory)) {
                _HasWatch = true;
                Object WatchObject = Resources.Load("Accessories/" + UniqueName + "/" + accessory);
                _AccessoriesWorn.Add(accessory);
                Instantiate(WatchObject, _WatchBone);

                foreach (Accessories acc in ItemData.Instance.Accessories) {
                    if (acc.ItemID == accessory) {
                        // Multiplies instead of replacing. For example, a modifier of 1.5 turns
                        // the 60 second tip window into 90.
                        _TipTime = _TipTime * acc.Modifier;
                    }
                }
            }
        }
        #endregion

        #region Color
        // Ordinary skins come from indexes 1 to Count-1; with 4 materials that is 1, 2 or 3. If
        // the special skin is owned, a roll above 0.1 (90%) switches to index 0 and marks the
        // character special for the special achievement counters.
        int skinToPick = Random.Range(1, _SkinMaterials.Count);
        if (PersistentData.Instance.ReturnItemAvailability("Special"+UniqueName, "Special" + UniqueName) == (int)ItemIndicator.OWNED) {
            if (Random.Range(0, 1f) > 0.1f) {
                skinToPick = 0;
                _SpecialCharacter = true;
            }            
        }
        // Renderer.materials returns a copy of the array, so the slot is changed on the copy and
        // the whole array is assigned back.
        Material[] materials = _SkinnedMeshRenderer.materials;
        materials[_BodyMaterialIndex] = _SkinMaterials[skinToPick];
        _SkinnedMeshRenderer.materials = materials;

        #endregion

        #region Character Emotions

        // Parented with worldPositionStays false and zeroed locally, so the bubble sits exactly on
        // _EmotePos. It stays hidden until a reaction.
        _CharacterEmoteManager = Instantiate(_EmoteBubblePrefab).GetComponent<UIEmoteBubble>();
        _CharacterEmoteManager.transform.SetParent(_EmotePos, false);
        _CharacterEmoteManager.transform.localPosition = Vector3.zero;
        _CharacterEmoteManager.transform.localRotation = Quaternion.identity;
        _CharacterEmoteManager.gameObject.SetActive(false);

        #endregion

        #region Idle Animations

        // First fidget comes after 3 to 13 seconds of Idle time.
        _TimeUntilNextAnimation = Random.Range(3f, 13f);

        #endregion

        #region Waiting in line
        int roundsPlayed = 0;
        // Only players with more than 6 recorded rounds get impatient customers. Example: a 120
        // second roll with a 1.5 hat modifier gives 180 seconds in line before leaving.
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out roundsPlayed);
        if (roundsPlayed > 6) {
            _WaitTimeToLeaveLine = Random.Range(_MinWaitTimeToLeaveLine, _MaxWaitTimeToLeaveLine) * _LeaveTimeModifier;
        }
        #endregion

        // Removed again in OnDestroy; both handlers ignore events for other characters.
        GameInstance.Instance.HandleCharacterEnteredWaypoint += HandleCharacterEnteredWaypoint;
        GameInstance.Instance.HandleCharacterExitWaypoint += HandleCharacterExitWaypoint;
    }

    #endregion

    #region Order Methods
    /// <summary>
    /// Clears the line-wait flag so Update stops counting. It plays the ordering animation for a
    /// random 1.6 to 3.2 seconds and stamps the order time.
    /// </summary>
    public void StartOrdering() {
        _IsWaitingInLineToOrder = false;
        _CurrentState = State.Ordering;
        _Animator.SetTrigger("StartOrdering");
        _CurrentlyLoopingCoroutine = StartCoroutine(StopOrderAnimationLoop(Random.Range(1.6f, 3.2f)));
        // HandleOrderComplete does not check which character the order belongs to, so it stays
        // subscribed only from here until TryToWalkToReactionPoint removes it.
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
        _TimeOfOrder = Time.timeSinceLevelLoad;
    }

     /// <summary>
     /// State stays Ordering after FinishOrdering fires. It becomes Idle only when the animator
     /// reports entering idle through HandleIdleAnimationEntered.
     /// </summary>
     IEnumerator StopOrderAnimationLoop (float inTimeToRunOrderLoop) {
        yield return new WaitForSeconds(inTimeToRunOrderLoop);
        _Animator.SetTrigger("FinishOrdering");
        _CurrentlyLoopingCoroutine = null;
        GameInstance.Instance.HandleIdleAnimationEntered += HandleIdleAnimationEntered;
    }

    /// <summary>
    /// Polls every frame until Idle, so the tray is never handed over during the ordering animation
    /// or a fidget.
    /// </summary>
    private IEnumerator PerformOrderActions(Order inOrder) {
        while (_CurrentState != State.Idle) {
            yield return null;
        }
        _IsWaitingInLineToOrder = false;
        _Animator.SetBool("HasTray", true);

        // wait for — determined via a frame by frame anim examination. 
        yield return new WaitForSeconds(0.47f);

        _ServingTray = Instantiate(_ServingTrayPrefab, _PlateBone).GetComponent<ServingTray>();

        // Both null and empty strings count as "no drink".
        if (inOrder.Drink != null && inOrder.Drink != string.Empty) {
            _ServingTray.DrinkObject.SetActive(true);
            _Animator.SetBool("HasDrink", true);
        } 

        // Generate a timing state
        _TimeOfOrderComplete = Time.timeSinceLevelLoad;
        // The wait includes the time spent reaching Idle and the 0.47 second delay. Example:
        // ordered at 10 and tray at 55 gives 45, under 60, so Tip; a tray at 75 gives 65, so
        // Neutral.
        float waitTime = _TimeOfOrderComplete - _TimeOfOrder;

        // Idle is still our in between state
        if(waitTime < _TipTime) {
            _TimingSatisfaction = OrderTimingSatisfaction.Tip;
        } else {
            _TimingSatisfaction = OrderTimingSatisfaction.Neutral;
        }

        ReactToOrder();
    }


    private void HandleOrderComplete(Order inOrder) {
        _LastOrder = inOrder;
        // Compares against the order shown by the first OrderDisplay found in the scene. The order
        // is kept for its value in ReactToOrder.
        _LastOrderSuccessful = UnityEngine.Object.FindObjectOfType<OrderDisplay>().CurrentOrder.IsEqual(inOrder);
        StartCoroutine(PerformOrderActions(inOrder));
    }
    #endregion

    #region Eating Methods
    /// <summary>
    /// Waits 1.8 seconds, polls animator layer 0 each frame until the tray_idle clip plays, then
    /// waits until the reaction point is free. Only then does it start walking there.
    /// </summary>
    IEnumerator TryToWalkToReactionPoint() {
        yield return new WaitForSeconds(1.8f);

        AnimatorClipInfo[] animClipInfo = _Animator.GetCurrentAnimatorClipInfo(0);

        while (animClipInfo[0].clip.name != "tray_idle") {
            animClipInfo = _Animator.GetCurrentAnimatorClipInfo(0);
            yield return null;
        }

        while (_NavigationData.ReactionPoint.CharacterOnWaypoint != null) {
            yield return null;
        }

        _Animator.SetBool("IsWalking", true);
        _CurrentState = State.Walking;
        _CharacterEmoteManager.gameObject.SetActive(false);

       
        GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;
        // Only the target position changes. Update's arrival check later sets Idle and raises
        // HandleReachedLocation with the earlier _MoveToWaypoint.
        _MoveToLocation = _NavigationData.ReactionPoint.transform.position;
    }

    
    #endregion


    #region Reaction Methods
    /// <summary>
    /// The drink is moved to the drink bone with a zero local position only if it is still shown.
    /// The happy or unhappy trigger and clip follow _LastOrderSuccessful.
    /// </summary>
    IEnumerator StopEatingLoop (float inTimeOfEatingLoop) {
        yield return new WaitForSeconds(inTimeOfEatingLoop);
        _Animator.SetTrigger("FinishEating");
        _ServingTray.HandleEatingFinished();
        if (_ServingTray.DrinkObject != null && _ServingTray.DrinkObject.activeSelf) {
            _ServingTray.DrinkObject.transform.parent = _DrinkBone;
            _ServingTray.DrinkObject.transform.localPosition = Vector3.zero;
        }
        _CurrentlyLoopingCoroutine = null;

        if(_LastOrderSuccessful)
        {
            _Animator.SetTrigger("HappyReaction");
            _AudioSource.clip = _HappyClip;
            _AudioSource.Play();
        } else
        {
            _Animator.SetTrigger("UnhappyReaction");
            _AudioSource.clip = _FailClip;
            _AudioSource.Play();

        }

    }

    /// <summary>
    /// Setting Reacting first stops Update's idle and fidget handling. Emotes: correct and fast
    /// gives Love, correct and slow gives Happy, wrong and fast gives Angry or Cry at 50/50, and
    /// wrong and slow gives Spicy. Each is shown for 3 seconds.
    /// </summary>
    private void ReactToOrder() {
        _CurrentState = State.Reacting;
        SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "NumCustomers", 1);
        SessionAchievementManager.Instance.UpdateAchievementValue(_UniqueName, "NumServed", 1);
        if (_LastOrderSuccessful) {
            if (TimingSatisfaction == OrderTimingSatisfaction.Tip) {
                SessionAchievementManager.Instance.UpdateAchievementValue(_UniqueName, "Happy", 1);
                SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "Happy", 1);
                SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "TipsEarned", 1);
                // Per-location counters are keyed by PersistentData.Location.
                SessionAchievementManager.Instance.UpdateAchievementValue(PersistentData.Instance.Location, "Happy", 1);
                if (_SpecialCharacter && UniqueName == "Eagle") {
                    SessionAchievementManager.Instance.UpdateAchievementValue(_UniqueName, "SpecialHappy", 1);
                }
                _CharacterEmoteManager.SetEmotion(UIEmoteBubble.Emotion.Love, 3f);
            } else {
                _CharacterEmoteManager.SetEmotion(UIEmoteBubble.Emotion.Happy, 3f);
            }
        } else {
            
            if (TimingSatisfaction == OrderTimingSatisfaction.Tip) {
                if(UnityEngine.Random.value < 0.5f) {
                    _CharacterEmoteManager.SetEmotion(UIEmoteBubble.Emotion.Angry, 3f);
                } else {
                    _CharacterEmoteManager.SetEmotion(UIEmoteBubble.Emotion.Cry, 3f);
                }
            } else {
                _CharacterEmoteManager.SetEmotion(UIEmoteBubble.Emotion.Spicy, 3f);
            }
            
            
            SessionAchievementManager.Instance.UpdateAchievementValue(_UniqueName, "Unhappy", 1);
            SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "Unhappy", 1);
            SessionAchievementManager.Instance.UpdateAchievementValue(PersistentData.Instance.Location, "Unhappy", 1);
            if (_SpecialCharacter && UniqueName == "Eagle") {
                SessionAchievementManager.Instance.UpdateAchievementValue(_UniqueName, "SpecialUnhappy", 1);
            }
        }

        // Build up character achievements
        if (_HasHat) SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", "Hat", 1);
        if (_HasGlasses) SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", "Glasses", 1);
        if (_HasBelt) SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", "Belt", 1);
        if (_HasBowtie) SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", "Tie", 1);
        if (_HasWatch) SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", "Watch", 1);
        foreach (string s in _AccessoriesWorn) {
            SessionAchievementManager.Instance.UpdateAchievementValue("CustomerWear", s, 1);
        }


        // Reports the result before subscribing to the reaction animation events and starting the
        // walk to the reaction point. The order value is computed for this character's name.
        GameInstance.Instance.HandleOrderReaction(_LastOrderSuccessful, _LastOrder.GetOrderValue(_UniqueName), TimingSatisfaction);
        GameInstance.Instance.HandleOrderReactionAnimationComplete += HandleOrderReactionAnimationComplete;
        GameInstance.Instance.HandleOrderReactionAnimationEntered += HandleOrderReactionAnimationEntered;
        StartCoroutine(TryToWalkToReactionPoint());
    }

    private void HandleOrderReactionAnimationEntered(Animator inAnimator) {
        // This event is shared by all characters, so only this character's reaction lets go of its
        // tray, 0.2 seconds after that animation starts.
        if (inAnimator == _Animator) {
            StartCoroutine(ReleaseTrayAfterDelay(0.2f));
        }
    }

    private IEnumerator ReleaseTrayAfterDelay(float inDelay) {
        yield return new WaitForSeconds(inDelay);
        // Clears HasTray before detaching the tray, so the animator drops the carrying pose as the
        // tray leaves.
        _Animator.SetBool("HasTray", false);
        _ServingTray.ReleaseFromCharacter();
    }

    /// <summary>
    /// Also called directly from Update when a customer gives up on the line. Either way it sets
    /// LeavingPlay and heads for the vanish point, where HandleCharacterEnteredWaypoint destroys
    /// the object.
    /// </summary>
    private void HandleOrderReactionAnimationComplete(Animator inAnimator) {
        if (inAnimator == _Animator) {
            _CurrentState = State.LeavingPlay;
            _Animator.SetBool("IsWalking", true);
            _MoveToLocation = _NavigationData.VanishPoint.transform.position;
            GameInstance.Instance.HandleOrderReactionAnimationComplete -= HandleOrderReactionAnimationComplete;
        }
    }
    #endregion


    #region Waypoints
    /// <summary>
    /// Resetting here restarts the give-up clock at every queue spot. With a 60 second limit, a
    /// customer who moves up every 50 seconds never leaves.
    /// </summary>
    private void HandleCharacterExitWaypoint(Character inCharacter, CharacterWaypoint inWaypoint) {
        if (inCharacter == this) {
            _IsWaitingInLineToOrder = false;
            _TimeWaitingInLine = 0;
        }
    }

    /// <summary>
    /// The vanish point destroys the object, and OnDestroy unsubscribes it. The first queue point
    /// clears pending waypoints without setting the waiting flag. Any other queue point starts the
    /// line timer, and if waypoints remain, the character is retargeted to the next one without
    /// changing state.
    /// </summary>
    private void HandleCharacterEnteredWaypoint(Character inCharacter, CharacterWaypoint inWaypoint) {
        if (inCharacter == this) {
            if (inWaypoint == _NavigationData.VanishPoint) {
                Destroy(gameObject);
            } else if (inWaypoint == _NavigationData.QueuePoints[0]) {
                _WaypointQueue.Clear();
            } else {
                if (_NavigationData.QueuePoints.Contains(inWaypoint)) {
                    _IsWaitingInLineToOrder = true;
                }
                if (_WaypointQueue.Count > 0) {
                    _MoveToWaypoint = _WaypointQueue.Dequeue();
                    _MoveToLocation = _MoveToWaypoint.transform.position;
                    _FinalRotateTo = _MoveToWaypoint.transform.rotation;
                }
            }
        }
    }
    #endregion

    #region Unregister
    /// <summary>
    /// Removes all five handlers whether or not they are still attached; removing an absent
    /// delegate has no effect.
    /// </summary>
    private void OnDestroy() {
        GameInstance.Instance.HandleCharacterEnteredWaypoint -= HandleCharacterEnteredWaypoint;
        GameInstance.Instance.HandleCharacterExitWaypoint -= HandleCharacterExitWaypoint;
        GameInstance.Instance.HandleIdleAnimationEntered -= HandleIdleAnimationEntered;
        GameInstance.Instance.HandleOrderReactionAnimationComplete -= HandleOrderReactionAnimationComplete;
        GameInstance.Instance.HandleOrderReactionAnimationEntered -= HandleOrderReactionAnimationEntered;
    }
    #endregion

    #region Idle Methods
    /// <summary>
    /// AlternateAnimatingIdle still allows StartWalking and TryMoveToLocation, so a fidget can be
    /// interrupted by a move.
    /// </summary>
    private void PlayAlternateIdleAnimation() {
        _CurrentState = State.AlternateAnimatingIdle;

        List<string> possibleAlternateAnims = new List<string>();

        if (_HasHat) {
            possibleAlternateAnims.Add("HatFidget");
        }

        if (_HasBowtie) {
            possibleAlternateAnims.Add("BowtieFidget");
        }

        if (_HasGlasses) {
            possibleAlternateAnims.Add("GlassesFidget");
        }

        // Always present, so the list is never empty. For example, a customer with a hat and
        // glasses picks uniformly among 3 triggers.
        possibleAlternateAnims.Add("AlternativeIdle");


        _Animator.SetTrigger(possibleAlternateAnims[Random.Range(0, possibleAlternateAnims.Count)]);
        // Attach a one time event to the game instance. Worst case, we need to pass the animator and check if who's animator reported to actually set the correct friend as idle
        GameInstance.Instance.HandleIdleAnimationEntered += HandleIdleAnimationEntered;
    }

    private void HandleIdleAnimationEntered(Animator inAnimator) {
        // The event is shared by all characters; only this animator's idle entry restores Idle,
        // and the handler then unsubscribes itself.
        if (inAnimator == _Animator) {
            _CurrentState = State.Idle;
            GameInstance.Instance.HandleIdleAnimationEntered -= HandleIdleAnimationEntered;
        }
    }
    #endregion

    #region Update Methods


    private void Update() {
        if (_IsWaitingInLineToOrder) {
            // Counts only while standing on a non-front queue point with a rolled limit. When the
            // limit is reached, it sends the character off, records the stats and raises
            // HandleCharacterLeftLine if anything listens.
            if (_WaitTimeToLeaveLine > 0) {
                _TimeWaitingInLine += Time.deltaTime;
                if (_TimeWaitingInLine >= _WaitTimeToLeaveLine) {
                    _IsWaitingInLineToOrder = false;
                    HandleOrderReactionAnimationComplete(_Animator);                
                    SessionAchievementManager.Instance.UpdateAchievementValue("Stats", "CustomersLeftLine", 1);
                    SessionAchievementManager.Instance.UpdateAchievementValue(UniqueName, "CustomersLeftLine", 1);
                    if(GameInstance.Instance.HandleCharacterLeftLine != null) {
                        GameInstance.Instance.HandleCharacterLeftLine(this);
                    }
                }
            }
        }

        switch (CurrentState) {
            case State.Walking:
                // The body turns at most 360 degrees per second toward the direction of travel.
                transform.position = Vector3.MoveTowards(transform.position, _MoveToLocation, _WalkSpeed * Time.deltaTime);

                Vector3 dir = _MoveToLocation - transform.position;
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), 360 * Time.deltaTime);

                // A squared distance of 0.0025 means within 0.05 units. On arrival the yaw is set
                // to 180 degrees instead of _FinalRotateTo.
                if ((transform.position - _MoveToLocation).sqrMagnitude < 0.0025f) {
                    _CurrentState = State.Idle;
                    _Animator.SetBool("IsWalking", false);
                    transform.rotation = Quaternion.Euler(0, 180, 0);
                    if(HandleReachedLocation != null) {
                        HandleReachedLocation.Invoke(this, _MoveToWaypoint);
                    }
                }
                break;
            case State.LeavingPlay:
                // There is no arrival check here; movement continues until the vanish waypoint's
                // entered event destroys the object.
                transform.position = Vector3.MoveTowards(transform.position, _MoveToLocation, _WalkSpeed * Time.deltaTime);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(_MoveToLocation - transform.position), 360 * Time.deltaTime);
                break;
            case State.Idle:
                // Counts only in Idle; the fidget call changes the state, and the timer restarts
                // with a new 3 to 13 second threshold.
                _TimeSinceIdleAnimation += Time.deltaTime;

                if (_TimeSinceIdleAnimation > _TimeUntilNextAnimation) {
                    PlayAlternateIdleAnimation();
                    _TimeUntilNextAnimation = Random.Range(3f, 13f);
                    _TimeSinceIdleAnimation = 0;
                }

                break;
            default:
                break;
        }
        #endregion
    }
}
