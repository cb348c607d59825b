/*
 * Positions the knife selector for the user's handedness and slides the filling container, the
 * toppings container and the chopping board between start and end transforms when the gameplay
 * zone switches into or out of Chopping. Entering activates the props and then slides them to
 * their end points. Leaving slides them back and then deactivates them. Both slides are coroutines
 * that share _MoveTime and _MoveRoutine, so a new switch stops the running slide first. The class
 * also exposes the cooktop and serving plate transforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoppingCounter : MonoBehaviour, ITruckCounter 
{
    [SerializeField] private ChoppingBlock _ChoppingBlock = null;
    [SerializeField] private Transform _CooktopTransform = null;
    [SerializeField] private Transform _ServingPlateTransform = null;
    [SerializeField] private List<Transform> _FillingSpawnPoints = new List<Transform>();
    [SerializeField] private List<Transform> _ToppingSpawnPoints = new List<Transform>();
    [SerializeField] private Transform _LeftHandedKnifePosition = null;
    [SerializeField] private Transform _RightHandedKnifePosition = null;
    [SerializeField] private GameObject _KnifeSelector = null;

    [Header("Prop Movement")]
    [SerializeField] private GameObject _FillingContainer = null;
    [SerializeField] private Transform _FillingContainerStart = null;
    [SerializeField] private Transform _FillingContainerEnd = null;
    [SerializeField] private GameObject _ToppingsContainer = null;
    [SerializeField] private Transform _ToppingsContainerStart = null;
    [SerializeField] private Transform _ToppingsContainerEnd = null;
    [SerializeField] private GameObject _ChoppingBoardParent = null;
    [SerializeField] private Transform _ChoppingBoardStart = null;
    [SerializeField] private Transform _ChoppingBoardEnd = null;
    [SerializeField] private float _TimeOfSpecialMove = 1.5f;
    /// <summary>
    /// Both slide coroutines share this timer; a switch started mid-slide stops the running slide
    /// and resets it to zero, so only one slide runs at a time.
    /// </summary>
    private float _MoveTime = 0.0f;
    private Coroutine _MoveRoutine = null;

    /// <summary>
    /// Maps an item name to the transform a freshly loaded prefab of that name is parented under.
    /// </summary>
    private Dictionary<string, Transform> _ItemSpawnLocationLookup = new Dictionary<string, Transform>();


    public bool Occupied
    {
        get;
        private set;
    }

    private void Start()
    {
        // The handler runs once directly, so the knife is placed for the current handedness
        // without waiting for the first input update.
        GvrControllerInput.OnControllerInputUpdated += OnControllerInputUpdated;
        OnControllerInputUpdated();

        GameInstance.Instance.HandleGameplayZoneChanged += HandleGameplayZoneChanged;
    }

    private void OnDestroy()
    {
        GvrControllerInput.OnControllerInputUpdated -= OnControllerInputUpdated;
        GameInstance.Instance.HandleGameplayZoneChanged -= HandleGameplayZoneChanged;
    }

    private void HandleGameplayZoneChanged(GameplayZone inPreviousZone, GameplayZone inNewZone)
    {
        // A running slide is stopped only when Chopping is one of the two zones, since those are
        // the only switches that start a new slide.
        if(_MoveRoutine != null && (inPreviousZone == GameplayZone.Chopping || inNewZone == GameplayZone.Chopping))
        {
            StopCoroutine(_MoveRoutine);
            _MoveTime = 0.0f;
        }

        // Leaving takes precedence, so a switch from Chopping to Chopping runs the slide-out.
        if(inPreviousZone == GameplayZone.Chopping)
        {
            _MoveRoutine = StartCoroutine(HandleSwitchFromChopping());
        }
        else if(inNewZone == GameplayZone.Chopping)
        {
            _MoveRoutine = StartCoroutine(HandleSwitchToChopping());
        }
    }

    private IEnumerator HandleSwitchToChopping()
    {
        // The props are activated before the loop so they are visible while they slide in.
        _FillingContainer.SetActive(true);
        _ToppingsContainer.SetActive(true);
        _ChoppingBoardParent.SetActive(true);

        while (_MoveTime < _TimeOfSpecialMove)
        {
            // With a 1.5 s move at 0.75 s, t is 0.5, putting each prop halfway between its start
            // and end. The time is advanced first, so the last frame puts them at the end.
            _MoveTime += Time.deltaTime;
            float foundLerp = Mathf.Min(1.0f, _MoveTime / _TimeOfSpecialMove);
            _FillingContainer.transform.position = Vector3.Lerp(_FillingContainerStart.position, _FillingContainerEnd.position, foundLerp);
            _ToppingsContainer.transform.position = Vector3.Lerp(_ToppingsContainerStart.position, _ToppingsContainerEnd.position, foundLerp);
            _ChoppingBoardParent.transform.position = Vector3.Lerp(_ChoppingBoardStart.position, _ChoppingBoardEnd.position, foundLerp);
            yield return null;
        }
        // The timer is reset so that the next slide starts from zero.
        _MoveTime = 0.0f;
    }

    private IEnumerator HandleSwitchFromChopping()
    {
        while (_MoveTime < _TimeOfSpecialMove)
        {
            _MoveTime += Time.deltaTime;
            float foundLerp = Mathf.Min(1.0f, _MoveTime / _TimeOfSpecialMove);
            // The slide-out lerps from the end transforms back to the start transforms, the mirror
            // of the slide-in.
            _FillingContainer.transform.position = Vector3.Lerp(_FillingContainerEnd.position, _FillingContainerStart.position, foundLerp);
            _ToppingsContainer.transform.position = Vector3.Lerp(_ToppingsContainerEnd.position, _ToppingsContainerStart.position, foundLerp);
            _ChoppingBoardParent.transform.position = Vector3.Lerp(_ChoppingBoardEnd.position, _ChoppingBoardStart.position, foundLerp);
            yield return null;
        }

        // The props are deactivated only after the slide has finished, so they stay visible until
        // they are back at their start points.
        _FillingContainer.SetActive(false);
        _ToppingsContainer.SetActive(false);
        _ChoppingBoardParent.SetActive(false);
        _MoveTime = 0.0f;
    }

    protected virtual void OnControllerInputUpdated()
    {
        // Any handedness other than Left uses the right-handed knife position.
        GvrSettings.UserPrefsHandedness foundHandedness = GvrSettings.Handedness;
        if (foundHandedness == GvrSettings.UserPrefsHandedness.Left)
        {
            _KnifeSelector.transform.SetPositionAndRotation(_LeftHandedKnifePosition.position, _LeftHandedKnifePosition.rotation);
        }
        else
        {
            _KnifeSelector.transform.SetPositionAndRotation(_RightHandedKnifePosition.position, _RightHandedKnifePosition.rotation);
        }
    }

    private void HandleIngredientSelected(ChoosableItem inItem)
    {

    }

    private IEnumerator SpawnSelectableDelayed(string inItemName, float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        // Resources.Load searches by path under a Resources folder, so the item name doubles as
        // that path.
        UnityEngine.Object selectPrefab = Resources.Load(inItemName);
        // The indexer throws KeyNotFoundException if the name has no entry in the lookup. The new
        // instance is created as a child of the looked-up transform.
        Instantiate(selectPrefab, _ItemSpawnLocationLookup[inItemName]);
    }

    private IEnumerator DissolveItem(ChoosableItem inItem, float inDissolveTime)
    {
        yield return new WaitForSeconds(inDissolveTime);
        // The whole GameObject is destroyed once the delay has passed.
        GameObject.Destroy(inItem.gameObject);
    }

    void Update () 
    {

	}

    public Transform GetCooktopTransform()
    {
        return _CooktopTransform;
    }

    public Transform GetServingPlateTransform()
    {
        return _ServingPlateTransform;
    }
}
