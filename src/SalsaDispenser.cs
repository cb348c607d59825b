/*
 * A grabbable salsa bottle. While selected, it turns with the controller and hides its own mesh in
 * favour of a squeezed model for the player's handedness. When it is tilted into pouring range, it
 * shows the pour particle and enables the matching staging collider. After release it counts down
 * and destroys itself with a detached particle, and the countdown restarts if it is grabbed again.
 * Game session events decide whether it can be used, and OnDestroyed lets owners learn when it is
 * gone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DaydreamElements.ObjectManipulation;

public class SalsaDispenser : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private MoveablePhysicsObject _PhysicsObject;
    [SerializeField]
    private Collider _StagingCollider;
    [SerializeField]
    private Collider _StagingColliderLeft;
    [SerializeField]
    private Collider _RigidBodyCollider;
    [SerializeField]
    private bool _CanBeSelectedOutsideGameSession;

    [Header("Visuals")]
    [SerializeField]
    private Material _DefaultMaterial;
    [SerializeField]
    private Material _HighlightMaterial;
    [SerializeField]
    private ParticleSystem _SalsaParticle;
    [SerializeField]
    private GameObject _SqueezedSalsa;
    [SerializeField]
    private ParticleSystem _SalsaParticleLeft;
    [SerializeField]
    private GameObject _SqueezedSalsaLeft;
    [SerializeField]
    private ParticleSystem _DestructionParticle;

    [Header("Destruction")]
    [SerializeField]
    private float _TimeToDestroy = 5.0f;

    /// <summary>
    /// Invoked from OnDestroy, whatever caused the object to be destroyed.
    /// </summary>
    public System.Action OnDestroyed;

    private float _DestructionTimer = 0.0f;
    private bool _HasBeenSelected = false;
    private Renderer _Renderer;
    private float _StartDeltaX;
    private Rigidbody _RigidBody;

    // Use this for initialization
    void Start()
    {
        _PhysicsObject.OnSelected += OnSelected;
        _PhysicsObject.OnReleased += OnReleased;
        _Renderer = GetComponent<Renderer>();
        _RigidBody = GetComponent<Rigidbody>();
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        // Unless the bottle may be used outside sessions, this component and the physics object
        // start enabled only while a session is running.
        if(!_CanBeSelectedOutsideGameSession)
        {
            enabled = GameInstance.Instance.GameSessionInPlay;
            _PhysicsObject.enabled = GameInstance.Instance.GameSessionInPlay;
        }        
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleGameSessionStarted -= HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;

        if(OnDestroyed != null)
        {
            OnDestroyed();
        }
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        _PhysicsObject.enabled = true;
        enabled = true;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        // Disabling this component stops Update, which halts pouring and the self-destruct
        // countdown. The physics object itself is left enabled.
        _PhysicsObject.enabled = true;
        enabled = false;
    }

    void OnSelected()
    {
        _DestructionTimer = 0.0f;
        _HasBeenSelected = true;
        // Detaches the bottle from the spawn point that parented it, so it no longer follows that
        // parent.
        transform.parent = null;
        _StartDeltaX = _PhysicsObject.GetDeltaRotation().eulerAngles.x;
        Debug.Log(_StartDeltaX);
        _RigidBodyCollider.enabled = false;
        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
        {
            _SqueezedSalsaLeft.SetActive(true);
        }
        else
        {
            _SqueezedSalsa.SetActive(true);
        }
        // The bottle's own mesh stays hidden while the squeezed model stands in, and OnReleased
        // shows it again.
        GetComponent<Renderer>().enabled = false;
    }

    void OnReleased()
    {
        _RigidBodyCollider.enabled = true;
        _SqueezedSalsa.SetActive(false);
        _SqueezedSalsaLeft.SetActive(false);
        GetComponent<Renderer>().enabled = true;
        _SalsaParticle.gameObject.SetActive(false);
        _SalsaParticleLeft.gameObject.SetActive(false);
        // Both the left and right variants are turned off here, regardless of handedness.
        _StagingCollider.enabled = false;
        _StagingColliderLeft.enabled = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!GameInstance.Instance.HasObjectSelected)
        {
            _Renderer.material = _HighlightMaterial;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _Renderer.material = _DefaultMaterial;
    }

    private Quaternion Normalize(Quaternion q)
    {
        // Any orientation whose w is exactly 0 is replaced by identity before it is passed to
        // MoveRotation.
        if (q.w == 0f)
            q = Quaternion.identity;

        return q;
    }

    // Update is called once per frame
    void Update()
    {
        if(_PhysicsObject.State == BaseInteractiveObject.ObjectState.Selected)
        {
            _RigidBody.MoveRotation(Normalize(GvrControllerInput.Orientation));
            // The dot product of the bottle's up with world down is −cos of its tilt from upright:
            // upright gives −1, lying flat gives 0, upside down gives 1. The range (−0.5, 0.6)
            // pours between about 60° and 127° of tilt.
            if(Vector3.Dot(transform.up, Vector3.down) > -0.5f && Vector3.Dot(transform.up, Vector3.down) < 0.6f)
            {
                if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
                {
                    _SalsaParticleLeft.gameObject.SetActive(true);
                    _StagingColliderLeft.enabled = true;
                }
                else
                {
                    _SalsaParticle.gameObject.SetActive(true);
                    _StagingCollider.enabled = true;
                }
            }
            else
            {
                _SalsaParticle.gameObject.SetActive(false);
                _SalsaParticleLeft.gameObject.SetActive(false);
                _StagingCollider.enabled = false;
                _StagingColliderLeft.enabled = false;
            }
        }
        else if(_HasBeenSelected)
        {
            // The countdown runs only after the first grab, and OnSelected resets it. With the
            // default 5 s, a bottle left alone for 5 s is destroyed.
            _DestructionTimer += Time.deltaTime;
            if(_DestructionTimer >= _TimeToDestroy)
            {
                DestroyItem();
            }
        }
    }

    void DestroyItem()
    {
        _DestructionParticle.gameObject.SetActive(true);
        _DestructionParticle.Play();
        // The particle is unparented so it survives Destroy(gameObject); it is removed 0.1 s after
        // its duration instead.
        _DestructionParticle.gameObject.transform.parent = null;
        Destroy(_DestructionParticle.gameObject, _DestructionParticle.main.duration + 0.1f);
        Destroy(gameObject);
    }
}
