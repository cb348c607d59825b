/*
 * Runs the mole pot as a three-state cycle. It waits for a chicken and every spice type, cooks
 * once the lid is closed on a full pot, then holds the finished chicken, which burns if not picked
 * up in time. At start it takes over the scene's ice box spawn point, replacing its item with a
 * chicken and refilling it two seconds after each pickup. Items dropped onto the surface trigger
 * raise the sauce and start its colouring, and picking up the cooked chicken resets the pot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class MoleCookPot : MonoBehaviour
{
    [SerializeField]
    ObjectSurfaceTrigger _SurfaceCollider;

    /// <summary>
    /// Not serialized; Start looks it up by object name.
    /// </summary>
    [Header("Chicken Spawn")]
    ItemSpawnPoint _ChickenSpawnPoint;

    [SerializeField]
    Color _SauceColor;

    [SerializeField]
    GameObject _ChickenPrefab;

    [Header("Prepping")]
    [SerializeField]
    GameObject _AddSpicesTutorialText;

    [SerializeField]
    GameObject _CanDropChickenParticle;

    [SerializeField]
    GameObject _ChickenSplashParticle;

    [SerializeField]
    AudioClip _ChickenDropClip;

    [SerializeField]
    Transform _ChickenInPotTransform;

    [Header("Lid")]
    [SerializeField]
    MolePotLid _MolePotLid;

    [SerializeField]
    Collider _LidSelector;

    [Header("Spoon")]
    [SerializeField]
    ToolSelector _MoleSpoon;

    [Header("Cooking")]
    [SerializeField]
    float _TimeToCook = 10.0f;
    [SerializeField]
    float _TimeToBurn = 4.0f;
    [SerializeField]
    GameObject _SauceSurface;
    [SerializeField]
    Transform[] _SaucePositions;
    [SerializeField]
    SpinTimer _Timer;
    [SerializeField]
    GameObject _CookingParticleSystem;
    [SerializeField]
    ParticleSystem _BrothSpittingParticles;
    [SerializeField]
    GameObject _FinishedCookingParticleSystem;
    [SerializeField]
    AudioSource _CookingAudioSource;
    [SerializeField]
    AudioClip _CookingAudioClip;
    [SerializeField]
    Transform _ChickenPickupTransform;

    /// <summary>
    /// Counts cooking time while Cooking, then restarts from zero at the finish and counts toward
    /// the burn time, so with the default 10 and 4 seconds the chicken burns 4 seconds after
    /// cooking ends, 14 seconds after cooking starts.
    /// </summary>
    float _TimeCooked;

    bool _HasBurnedChicken;

    enum State
    {
        WaitingForChickenAndSpices,
        Cooking,
        FinishedCooking
    }

    Color _DefaultColor;
    Renderer _SauceRenderer;

    /// <summary>
    /// Number of dropped items that starts the sauce colouring and cooking sound; any item counts,
    /// chicken or spice.
    /// </summary>
    readonly int _SpicesNeededForCooking = 1;
    int _SpicesAdded;

    /// <summary>
    /// Spice types in the pot, duplicates allowed; only the presence of each type matters for
    /// cooking.
    /// </summary>
    List<MoleSpice.SpiceType> _SpicesInPot = new List<MoleSpice.SpiceType>();

    MoleChicken _MoleChicken;

    State _CurrentState = State.WaitingForChickenAndSpices;

    void Start()
    {
        _SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
        _SurfaceCollider.OnSurfaceExit += OnSurfaceExit;

        _MolePotLid.OnLidOpen += OnLidOpen;
        _MolePotLid.OnLidClosed += OnLidClosed;

        _SauceRenderer = _SauceSurface.GetComponent<Renderer>();
        _DefaultColor = _SauceRenderer.material.color;

        // The spawn point is found by name, so the scene needs an IceBoxSpawnPoint object with an
        // ItemSpawnPoint. Its own item is destroyed only if that item has already been created.
        _ChickenSpawnPoint = GameObject.Find("IceBoxSpawnPoint").GetComponent<ItemSpawnPoint>();

        if (_ChickenSpawnPoint.InstaniatedItem != null)
        {
            Destroy(_ChickenSpawnPoint.InstaniatedItem.gameObject);
        }

        // The subscription comes before HandleSpawned; that call reports an occupied spot, which
        // OnSpawnPointStatusChanged ignores, so no extra chicken is queued.
        _ChickenSpawnPoint.OnOccupiedStatusChanged += OnSpawnPointStatusChanged;

        GameObject chicken = Instantiate(_ChickenPrefab, _ChickenSpawnPoint.transform);

        ChoosableItem choosable = chicken.GetComponentInChildren<ChoosableItem>();
        if (choosable == null)
        {
            Debug.LogError("Created a topping that is missing a choosable item! (" + chicken.name + ")");
        }

        // Registers the new chicken's ItemInfo so that picking it up empties the spot.
        _ChickenSpawnPoint.HandleSpawned(choosable.BaseItemInfo);


        _SauceSurface.transform.position = _SaucePositions[0].position;

        GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableItemSelected;
        GameInstance.Instance.HandleChoosableItemReleased += HandleChoosableItemReleased;

        // The lid cannot be grabbed until the pot holds all ingredients.
        _LidSelector.enabled = false;
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleChoosableItemSelected -= HandleChoosableItemSelected;
        GameInstance.Instance.HandleChoosableItemReleased -= HandleChoosableItemReleased;
    }

    void HandleChoosableItemSelected(ChoosableItem inChoosableItem)
    {
        // The drop hint shows only while a chicken is held; releasing any item hides it.
        var chicken = inChoosableItem.GetComponent<MoleChicken>();
        if(chicken != null)
        {
            _CanDropChickenParticle.SetActive(true);
        }
    }


    void HandleChoosableItemReleased(ChoosableItem inChoosableItem)
    {
        _CanDropChickenParticle.SetActive(false);
    }

    void OnSpawnPointStatusChanged(ItemSpawnPoint inSpawnPoint)
    {
        // Only the change to empty schedules a chicken; HandleSpawned's occupied notice does not.
        if (!inSpawnPoint.IsOccupied)
        {
            StartCoroutine(DelaySpawnItem(inSpawnPoint));
        }
    }

    IEnumerator DelaySpawnItem(ItemSpawnPoint inSpawnPoint)
    {
        // Each refill waits two seconds, is parented to the spawn point and re-registers there, so
        // the next pickup empties it again.
        yield return new WaitForSeconds(2.0f);
        GameObject newItem = Instantiate(_ChickenPrefab, inSpawnPoint.transform);

        ChoosableItem choosable = newItem.GetComponentInChildren<ChoosableItem>();

        inSpawnPoint.HandleSpawned(choosable.BaseItemInfo);
    }

    void OnLidOpen()
    {
        // Opening the lid before the burn time has passed leaves the chicken unburnt; this
        // assumes a chicken is in the pot.
        if(!_HasBurnedChicken && _TimeCooked >= _TimeToBurn)
        {
            _MoleChicken.GetComponentInParent<BurntItem>().SetIsBurning(true);
        }
        
        // Opening the lid locks it again; a full pot or a finished cook re-enables it.
        _LidSelector.enabled = false;
    }

    void OnLidClosed()
    {
        // Closing hides the spoon and locks the lid; cooking starts only if the chicken and every
        // spice type are already in.
        _MoleSpoon.gameObject.SetActive(false);
        _LidSelector.enabled = false;

        if (HasAllIngredientForCooking)
            StartCooking();
    }

    void OnSurfaceEntered(GameObject inObject)
    {
        // Items dropped outside the waiting state are ignored and left in place.
        if(_CurrentState == State.WaitingForChickenAndSpices)
        {
            MoleChicken mole = inObject.GetComponent<MoleChicken>();
            if (mole != null)
            {
                // Only the first chicken is taken; it is moved by its parent's parent under the
                // in-pot transform, and its physics, grabbing and collider are switched off so it
                // stays put.
                if (_MoleChicken == null)
                {
                    _MoleChicken = mole;
                    _MoleChicken.transform.parent.parent = _ChickenInPotTransform.transform; //Move to Transform thing for pickup later
                    _MoleChicken.transform.parent.localPosition = Vector3.zero;
                    _MoleChicken.transform.localPosition = Vector3.zero;
                    _MoleChicken.transform.rotation = _ChickenInPotTransform.transform.rotation; //set it's rotation

                    //Freeze the chicken in place
                    _MoleChicken.GetComponent<Rigidbody>().isKinematic = true;
                    _MoleChicken.GetComponent<MoveablePhysicsObject>().enabled = false;
                    _MoleChicken.GetComponent<ChoosableItem>().enabled = false;
                    _MoleChicken.GetComponent<Collider>().enabled = false;

                    _MoleChicken.GetComponent<ShowSpanishSub>().TurnOff();

                    _ChickenSplashParticle.SetActive(true);
                    _ChickenSplashParticle.GetComponent<ParticleSystem>().Play();

                    _CookingAudioSource.clip = _ChickenDropClip;
                    _CookingAudioSource.loop = false;
                    _CookingAudioSource.Play();
                }
            }
            else
            {
                MoleSpice spice = inObject.GetComponent<MoleSpice>();
                if (spice != null)
                {
                    _SpicesInPot.Add(spice.Spice);

                    //Play the particle system just once
                    _ChickenSplashParticle.SetActive(true);
                    _ChickenSplashParticle.GetComponent<ParticleSystem>().Play();
                }

                // Anything that is not a chicken is destroyed after its spice type, if any, is
                // recorded.
                Destroy(inObject);
            }

            // Every accepted drop counts here, a chicken included; the first one since the last
            // cook starts the colour change and the looping cooking sound.
            _SpicesAdded++;
            if (_SpicesAdded == _SpicesNeededForCooking)
            {
                _CookingParticleSystem.SetActive(true);
                StartCoroutine(LerpSauceColor(true));

                _CookingAudioSource.clip = _CookingAudioClip;
                _CookingAudioSource.loop = true;
                _CookingAudioSource.Play();
            }

            // Raises the sauce level for each item added, up to the last sauce position.
            _SauceSurface.transform.position = _SaucePositions[Mathf.Min(_SpicesAdded, _SaucePositions.Length - 1)].position;

            // Once the chicken and every spice type are in, the splash is hidden and the lid
            // becomes grabbable; closing it starts cooking.
            if (HasAllIngredientForCooking)
            {
                _ChickenSplashParticle.SetActive(false);
                _LidSelector.enabled = true;
            }
        }
    }

    void StartCooking()
    {
        _CurrentState = State.Cooking;
        // Clearing the drop count lets the first item of the next batch restart the sauce
        // colouring.
        _SpicesAdded = 0;

        _CookingAudioSource.clip = _CookingAudioClip;
        _CookingAudioSource.loop = true;
        _CookingAudioSource.Play();

        // The timer is the visible countdown; Update's own count of _TimeCooked is what calls
        // HandleCookingFinished.
        _Timer.StartTimer(_TimeToCook);
    }

    public bool HasAllIngredientForCooking
    {
        get
        {
            // With no chicken the pot is never ready; otherwise each value of the spice enum must
            // appear at least once, so a new spice type added to the enum becomes required.
            if (_MoleChicken == null) return false;

            foreach(MoleSpice.SpiceType s in System.Enum.GetValues(typeof(MoleSpice.SpiceType)))
            {
                if (!_SpicesInPot.Contains(s))
                {
                    return false;
                }
            }

            return true;
        }
    }

    void OnSurfaceExit(GameObject inObject)
    {
        return;
    }

    void HandleCookingFinished()
    {
        _CurrentState = State.FinishedCooking;
        _Timer.ResetTimer();
        // Index 3 is the level used for a finished pot, so _SaucePositions needs at least four
        // entries; LerpDownSauce starts from the same index.
        _SauceSurface.transform.position = _SaucePositions[3].position;
        _MoleChicken.HandleChickenFinished();
        // Pickup of the cooked chicken is detected through its interactive object's OnSelected,
        // which HandleCookedMolePickedUp removes again.
        _MoleChicken.FinishedChicken.GetComponent<BaseInteractiveObject>().OnSelected += HandleCookedMolePickedUp;

        _MoleChicken.transform.parent.parent = _ChickenPickupTransform; //Move to Transform thing for pickup later
        _MoleChicken.transform.parent.localPosition = Vector3.zero;
        _MoleChicken.transform.localPosition = Vector3.zero;

        _CookingAudioSource.Stop();
        _MolePotLid.PlayLidRattleAnim();
        _LidSelector.enabled = true;

        // Restarting the count here makes Update measure the burn time from the moment cooking
        // ended.
        _TimeCooked = 0;
    }

    void HandleCookedMolePickedUp()
    {
        _CurrentState = State.WaitingForChickenAndSpices;
        _MoleChicken.FinishedChicken.GetComponent<BaseInteractiveObject>().OnSelected -= HandleCookedMolePickedUp;
        // Clearing the chicken and spices returns the pot to its waiting state; _SpicesAdded was
        // already zeroed when cooking started.
        _MoleChicken = null;
        _SpicesInPot.Clear();
        _TimeCooked = 0;
        _HasBurnedChicken = false;
        StartCoroutine(LerpSauceColor(false));
        StartCoroutine(LerpDownSauce());

        _CookingParticleSystem.SetActive(false);
    }

    IEnumerator LerpSauceColor(bool cooking)
    {
        float lerpDuration = 10.0f;
        float timeElapsed = 0;
        var main = _BrothSpittingParticles.main;
        
        // Over 10 seconds the sauce and broth particles blend between the base and sauce colours;
        // at 5 seconds the blend is halfway, and Color.Lerp clamps the last step's fraction above
        // 1.
        while(timeElapsed < lerpDuration)
        {
            timeElapsed += Time.deltaTime;
            if(cooking)
            {
                _SauceRenderer.material.SetColor("_Color", Color.Lerp(_DefaultColor, _SauceColor, timeElapsed / lerpDuration));
                // The main module is a handle to the particle system, so setting startColor on
                // this local copy changes the live system.
                main.startColor = Color.Lerp(_DefaultColor, _SauceColor, timeElapsed / lerpDuration);
            }
            else
            {
                _SauceRenderer.material.SetColor("_Color", Color.Lerp(_SauceColor, _DefaultColor, timeElapsed / lerpDuration));
                main.startColor = Color.Lerp(_SauceColor, _DefaultColor, timeElapsed / lerpDuration);
            }
            
            yield return null;
        }

    }

    IEnumerator LerpDownSauce()
    {
        float timeElapsed = 0;
        while (timeElapsed < 2.0f)
        {
            timeElapsed += Time.deltaTime;
            // Drops the sauce from the finished level to the empty one over 2 seconds, then sets
            // the final position explicitly after the loop.
            _SauceSurface.transform.position = Vector3.Lerp(_SaucePositions[3].position, _SaucePositions[0].position, timeElapsed / 2.0f);
            yield return null;
        }
        _SauceSurface.transform.position = _SaucePositions[0].position;
    }

    void Update()
    {
        if(_CurrentState == State.Cooking)
        {
            _TimeCooked += Time.deltaTime;
            {
                if (_TimeCooked >= _TimeToCook)
                {
                    HandleCookingFinished();
                }
            }
        }
        else if(_CurrentState == State.FinishedCooking && !_HasBurnedChicken)
        {
            _TimeCooked += Time.deltaTime;
            {
                // Burning happens once: the flag stops this branch and is cleared only when the
                // cooked chicken is picked up.
                if(_TimeCooked >= _TimeToBurn)
                {
                    _MoleChicken.GetComponentInParent<BurntItem>().SetIsBurning(true);
                    _HasBurnedChicken = true;
                }
            }
        }

    }
}
