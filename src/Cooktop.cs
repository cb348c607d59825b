/*
 * Runs a stove that takes one cookable item at a time from its surface trigger, parents it at a
 * spawn point, and drives the light, heating pad, sizzle, particles and timer dial while it cooks.
 * Start subscribes to GameInstance events and to the surface trigger's enter and exit events, and
 * OnDestroy removes the GameInstance ones. _CurrentCookableItem is the shared state:
 * OnSurfaceEntered sets it, and selecting a matching staging item or ending the session clears it.
 * Update, the pan handlers and the stage handler act on the item only while it is set. Other
 * objects touching the surface are tracked in _ObjectsInPan, which keeps the sizzle going and
 * starts or stops burnt items burning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GVR.TransformControl;

public class Cooktop : MonoBehaviour
{
    /// <summary>
    /// Guide particles, shown in white only while a cookable item is held and the cooktop is free.
    /// </summary>
    [SerializeField] private ParticleSystem _ParticleSystem;
    [SerializeField] private Transform _ItemSpawnTransform;
    [SerializeField] private Pan _Pan;
    [SerializeField] private Transform _PanOnCooktopLocation;
    [SerializeField] private SignedCircleConstraint _CircleConstraint;
    [SerializeField] private BasicTrigger _FoodInPanTrigger;
    [SerializeField] private Collider _PanHandleCollider;
    [SerializeField] private GameObject _Timer;
    [SerializeField] private ObjectSurfaceTrigger _SurfaceCollider;
    [SerializeField] private GameObject _SetDownPanMessage;
    [SerializeField] private Renderer _GrillLightRenderer;
    [SerializeField] private Material _DefaultMaterial;
    [SerializeField] private Material _HighlightMaterial;
    [SerializeField] private Renderer _GrillPadRenderer;
    [SerializeField] private AudioSource _TimerBellSFX;
    /// <summary>
    /// Needs at least four clips. Update picks the ticking loop from indices 0 to 2 by progress,
    /// and index 3 is the bell rung once at a stage change.
    /// </summary>
    [SerializeField] private AudioClip[] _TimerSpeedsSFX;
    [SerializeField] private AudioSource _SizzleSFX;
    [SerializeField] private ParticleSystem _CookingParticleFX;

    /// <summary>
    /// The single item being cooked; null means the cooktop will claim the next cookable that lands
    /// on the surface.
    /// </summary>
    private CookableItem _CurrentCookableItem;
    private bool _TimerBellSFXRang;
    /// <summary>
    /// The cold end of every heating fade, and the colour restored when a session ends.
    /// </summary>
    private Color _OrigHeatpadColor;

    /// <summary>
    /// Disabled while a cookable is held over a free cooktop and enabled again when it is released.
    /// </summary>
    [SerializeField] private List<Collider> _CollidersToDisableOnCookableSelection = new List<Collider>();
    /// <summary>
    /// Non-cookable objects on the surface; the sizzle stops when this empties. The cooked item
    /// itself is never added.
    /// </summary>
    private List<GameObject> _ObjectsInPan = new List<GameObject>();

    private void Start()
    {
        GameInstance.Instance.HandleCookableItemSelected += HandleCookableItemSelected;
        GameInstance.Instance.HandleCookableItemReleased += HandleCookableItemReleased;
        GameInstance.Instance.HandleStagingItemSelected += HandleStagingItemSelected;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        GameInstance.Instance.HandleCookingComplete += HandleCookingComplete;
        GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
        _SurfaceCollider.OnSurfaceEntered += OnSurfaceEntered;
        _SurfaceCollider.OnSurfaceExit += OnSurfaceExit;

        _ParticleSystem.gameObject.SetActive(false);
        _PanHandleCollider.GetComponent<ToolSelector>().OnSelected += HandlePanSelected;
        // Read before any fade can start, so LerpHeatingPad has a cold colour to blend from.
        _OrigHeatpadColor = _GrillPadRenderer.material.GetColor("_BaseColor");
    }

    private void OnDestroy()
    {
        GameInstance.Instance.HandleCookableItemSelected -= HandleCookableItemSelected;
        GameInstance.Instance.HandleCookableItemReleased -= HandleCookableItemReleased;
        GameInstance.Instance.HandleStagingItemSelected -= HandleStagingItemSelected;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
        GameInstance.Instance.HandleCookingComplete -= HandleCookingComplete;
        GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
        _PanHandleCollider.GetComponent<ToolSelector>().OnSelected -= HandlePanSelected;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        if (_CurrentCookableItem != null)
        {
            // The item's parent is destroyed because OnSurfaceEntered moved that parent, not the
            // item alone, under the cooktop.
            Destroy(_CurrentCookableItem.transform.parent.gameObject);
            _CurrentCookableItem = null;
        }

        if (_ObjectsInPan.Count > 0)
        {
            for (int i = 0; i < _ObjectsInPan.Count; i++)
            {
                if (_ObjectsInPan[i] != null)
                {
                    Destroy(_ObjectsInPan[i].gameObject);
                }
            }
        }

        // A fresh list drops the references to the objects just destroyed.
        _ObjectsInPan = new List<GameObject>();
        _CookingParticleFX.Stop();
        _SizzleSFX.Stop();
        // The ticking, the grill light and the pad colour go back as the item is cleared; the
        // pad's fade is stopped first so it cannot heat the pad again.
        _TimerBellSFX.Stop();
        _GrillLightRenderer.material = _DefaultMaterial;
        StopAllCoroutines();
        _GrillPadRenderer.material.SetColor("_BaseColor", _OrigHeatpadColor);
    }

    private void OnSurfaceEntered(GameObject inObject)
    {
        CookableItem cookable = inObject.GetComponent<CookableItem>();
        // Only the first cookable is claimed. A second one landing while an item is held is not
        // cooked, though it still starts the sizzle below.
        if (cookable != null && _CurrentCookableItem == null)
        {
            _CurrentCookableItem = cookable;
            inObject.GetComponent<CookableItem>().SetCooktop(this);

            if (GameInstance.Instance.HandleItemSetOnCooktop != null)
            {
                GameInstance.Instance.HandleItemSetOnCooktop(_CurrentCookableItem);
            }

            foreach (CookableChunk chunk in _CurrentCookableItem.CookingPieces)
            {
                chunk.SetSurfaceTrigger(_SurfaceCollider);
            }

            // Subscribed here and removed when a staging item of the same kind is selected, so
            // stage changes reach the cooktop only while it holds the item.
            _CurrentCookableItem.OnStageChange += HandleCookableStageChange;
            // The item's parent moves under the cooktop and the item snaps to the spawn point, so
            // the item travels with the cooktop.
            cookable.transform.parent.SetParent(transform);
            cookable.transform.SetPositionAndRotation(_ItemSpawnTransform.position, _ItemSpawnTransform.rotation);
            _GrillLightRenderer.material = _HighlightMaterial;
            // The pad fades from its cold colour towards the hot one over two seconds.
            StartCoroutine(LerpHeatingPad(true));
            cookable.StartCooking();
        }
        else if (inObject.GetComponentInParent<BurntItem>() != null && inObject.GetComponentInParent<CookableItem>() == null)
        {
            // Burnt pieces that are not part of a cookable start burning on contact; OnSurfaceExit
            // and RemoveObjectFromCooktop stop them.
            inObject.GetComponentInParent<BurntItem>().SetIsBurning(true);
        }

        // Any object without its own CookableItem is tracked once, burnt items included, so exits
        // can empty the count.
        if (!_ObjectsInPan.Contains(inObject) && inObject.GetComponent<CookableItem>() == null)
        {
            _ObjectsInPan.Add(inObject);
        }

        // Any contact starts the sizzle and cooking particles; the isPlaying check keeps a second
        // contact from restarting the sound.
        if (!_SizzleSFX.isPlaying)
        {
            _SizzleSFX.Play();
            if (_CookingParticleFX != null)
            {
                _CookingParticleFX.Play();
            }
        }
    }

    /// <summary>
    /// Takes an object out of the count without an exit event. Only tracked objects are stopped
    /// from burning, and the sizzle keeps playing here even if the list empties.
    /// </summary>
    public void RemoveObjectFromCooktop(GameObject remove)
    {
        if (_ObjectsInPan.Contains(remove))
        {
            _ObjectsInPan.Remove(remove);
            if (remove.GetComponentInParent<BurntItem>() != null)
            {
                remove.GetComponentInParent<BurntItem>().SetIsBurning(false);
            }
        }
    }

    /// <summary>
    /// Sets the pad colour every frame for two seconds. timer/time runs from 0 to just past 1 and
    /// Color.Lerp clamps it, so the last frame lands exactly on the end colour; at one second the
    /// colour is halfway.
    /// </summary>
    private IEnumerator LerpHeatingPad(bool heatup)
    {
        float timer = 0f;
        float time = 2f;
        Color hotColor = new Color(1f, .39f, 0f);

        while (timer < time)
        {
            timer += Time.deltaTime;
            if (heatup)
            {
                _GrillPadRenderer.material.SetColor("_BaseColor", Color.Lerp(_OrigHeatpadColor, hotColor, timer / time));
            }
            else
            {
                _GrillPadRenderer.material.SetColor("_BaseColor", Color.Lerp(hotColor, _OrigHeatpadColor, timer / time));
            }
            yield return null;
        }
    }

    private void OnSurfaceExit(GameObject inObject)
    {
        if (inObject.GetComponent<BurntItem>() != null)
        {
            inObject.GetComponentInParent<BurntItem>().SetIsBurning(false);
        }

        // Removing an untracked object does nothing, so a cookable leaving the surface does not
        // change the count.
        _ObjectsInPan.Remove(inObject);

        if (inObject.GetComponentInParent<BurntItem>() != null)
        {
            inObject.GetComponentInParent<BurntItem>().SetIsBurning(false);
        }

        // The cooked item is not counted, so the sizzle stops once the last other object leaves,
        // even while the item stays on the surface.
        if (_ObjectsInPan.Count == 0)
        {
            _SizzleSFX.Stop();
            if (_CookingParticleFX != null)
            {
                _CookingParticleFX.Stop();
            }
        }
    }

    private void HandleStagingItemSelected(StagingItem inStagingItem)
    {
        // The cooktop lets go when a staging item with the same BaseItemInfo is picked: it stops
        // listening for stage changes and frees the slot for the next item.
        if (_CurrentCookableItem != null && inStagingItem.BaseItemInfo == _CurrentCookableItem.BaseItemInfo)
        {
            _CurrentCookableItem.OnStageChange -= HandleCookableStageChange;
            _CurrentCookableItem = null;
            _SizzleSFX.Stop();
        }
    }

    /// <summary>
    /// Holds the item at the spawn point for about 0.2 seconds after the pan is grabbed, with
    /// kinematic physics and its collider off so collisions cannot knock it away.
    /// </summary>
    private IEnumerator KeepCookableOnPan()
    {
        float timeOnPan = 0f;
        Rigidbody rigidBody = _CurrentCookableItem.GetComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        _CurrentCookableItem.GetComponent<Collider>().enabled = false;

        // The null check ends the hold early if the item is released to staging in the meantime.
        while (timeOnPan <= .2f && _CurrentCookableItem != null)
        {
            timeOnPan += Time.deltaTime;
            _CurrentCookableItem.gameObject.transform.position = _ItemSpawnTransform.position;
            yield return null;
        }

        // The handover to the item happens only after this hold is over, and only if the cooktop
        // still holds the item.
        if (_CurrentCookableItem != null)
        {
            _CurrentCookableItem.HandlePanPickedUp();
        }
    }

    private void HandlePanSelected()
    {
        // Grabbing the pan handle enables the Pan component; HandleToolSetDown disables it again.
        _Pan.enabled = true;
        if (_CurrentCookableItem != null)
        {
            StartCoroutine(KeepCookableOnPan());
        }
    }

    private void HandleToolSetDown(ToolManager.ToolType inToolType)
    {
        if (inToolType == ToolManager.ToolType.Pan)
        {
            _Pan.enabled = false;
            // The pan and any held item snap back to their resting points.
            _Pan.transform.SetPositionAndRotation(_PanOnCooktopLocation.position, _PanOnCooktopLocation.rotation);
            if (_CurrentCookableItem != null)
            {
                _CurrentCookableItem.transform.position = _ItemSpawnTransform.position;
            }
        }
    }

    private void HandleCookingComplete(CookableItem inCookable)
    {
        // Any item's completion turns the light off, but only this cooktop's item locks the pan
        // handle.
        _GrillLightRenderer.material = _DefaultMaterial;
        if (inCookable == _CurrentCookableItem)
        {
            _PanHandleCollider.enabled = false;
        }
    }

    private void HandleCookableItemSelected(CookableItem inCookable)
    {
        // Only while the cooktop is free: the guide particles appear, the surface trigger is
        // deactivated and the listed colliders are disabled, until HandleCookableItemReleased
        // undoes all three.
        if (_CurrentCookableItem == null)
        {
            _ParticleSystem.gameObject.SetActive(true);
            _SurfaceCollider.gameObject.SetActive(false);
            var mainModule = _ParticleSystem.main;
            mainModule.startColor = Color.white;

            foreach (Collider collider in _CollidersToDisableOnCookableSelection)
            {
                collider.enabled = false;
            }
        }
    }

    private void HandleCookableStageChange(CookableItem.Stage inStage)
    {
        switch (inStage)
        {
            // Restarts the sizzle and particles when the first cooking stage begins, whether or
            // not other objects are on the surface.
            case CookableItem.Stage.FirstStageCooking:
                _SizzleSFX.Play();
                if (_CookingParticleFX != null)
                {
                    _CookingParticleFX.Play();
                }
                break;
            case CookableItem.Stage.ReadyToFlip:
                // The pan handle becomes grabbable for the flip, and the bell plays once because
                // loop is turned off.
                _PanHandleCollider.enabled = true;
                _TimerBellSFX.clip = _TimerSpeedsSFX[3];
                _TimerBellSFX.loop = false;
                _TimerBellSFX.Play();
                break;
            case CookableItem.Stage.WaitingForPanRelease:
                _SetDownPanMessage.SetActive(true);
                break;
            case CookableItem.Stage.Finished:
                _TimerBellSFX.clip = _TimerSpeedsSFX[3];
                _TimerBellSFX.loop = false;
                _TimerBellSFX.Play();
                // At Finished the pad fades back to its cold colour.
                StartCoroutine(LerpHeatingPad(false));
                break;
            default:
                // Any other stage hides the set-down message and locks the pan handle again.
                _SetDownPanMessage.SetActive(false);
                _PanHandleCollider.enabled = false;
                break;
        }
    }

    private void HandleCookableItemReleased(CookableItem inCookable)
    {
        // Runs on every release, whether or not the selection handler changed these, so afterwards
        // they are visible and enabled.
        _ParticleSystem.gameObject.SetActive(false);
        _SurfaceCollider.gameObject.SetActive(true);

        foreach (Collider collider in _CollidersToDisableOnCookableSelection)
        {
            collider.enabled = true;
        }
    }

    private void Update()
    {
        if (_CurrentCookableItem != null)
        {
            // The dial and ticking follow progress only during the two cooking stages.
            if (_CurrentCookableItem.CurrentStage == CookableItem.Stage.FirstStageCooking ||
                _CurrentCookableItem.CurrentStage == CookableItem.Stage.SecondStageCooking)
            {
                float progress = _CurrentCookableItem.CookingProgress;
                // Mathf.Lerp clamps progress, so the dial turns from 0 to 360 degrees; progress
                // 0.5 gives 180.
                _Timer.transform.localRotation = Quaternion.Euler(new Vector3(0f, Mathf.Lerp(0f, 360f, progress), 0f));

                // Each branch switches the clip only when it differs, so Play is not restarted
                // every frame. Progress 0.2 picks clip 0, 0.5 clip 1 and 0.8 clip 2. Loop is set
                // to true only in the first branch and carries over to the faster clips.
                if (progress < .3f && _TimerBellSFX.clip != _TimerSpeedsSFX[0])
                {
                    _TimerBellSFX.loop = true;
                    _TimerBellSFX.clip = _TimerSpeedsSFX[0];
                    _TimerBellSFX.Play();
                }
                else if (progress > .3f && progress < .7f && _TimerBellSFX.clip != _TimerSpeedsSFX[1])
                {
                    _TimerBellSFX.clip = _TimerSpeedsSFX[1];
                    _TimerBellSFX.Play();
                }
                else if (progress > .7f && _TimerBellSFX.clip != _TimerSpeedsSFX[2])
                {
                    _TimerBellSFX.clip = _TimerSpeedsSFX[2];
                    _TimerBellSFX.Play();
                }
            }
        }
    }
}
