/*
 * A tray that moves the finished plate and the current drink onto itself when it is created, shows
 * an eating particle, and later drops away. Awake takes the staging area's current drink and the
 * scene's plate and parents each to its anchor with a zeroed local pose. It makes their bodies
 * kinematic without gravity and moves them to the Character layer.
 */
using UnityEngine;

public class ServingTray : MonoBehaviour
{
    [SerializeField]
    private Transform _PlateTransform;
    [SerializeField]
    private Transform _DrinkTransform;
    [SerializeField]
    private GameObject _EatingParticle;

    private StagingDrinkArea _StagingDrinkArea;
    private GameObject _DrinkObject;
    private Rigidbody _RigidBody;
    private Plate _Plate;

    public GameObject DrinkObject {  get { return _DrinkObject; } }

    private void Awake()
    {
        _RigidBody = GetComponent<Rigidbody>();
        _StagingDrinkArea = FindObjectOfType<StagingDrinkArea>();
        _DrinkObject = _StagingDrinkArea.CurrentDrinkItem;
        if (DrinkObject)
        {
            _DrinkObject.transform.parent = _DrinkTransform;
            _DrinkObject.transform.localPosition = Vector3.zero;
            _DrinkObject.transform.localRotation = Quaternion.identity;
            _DrinkObject.layer = LayerMask.NameToLayer("Character");
            _DrinkObject.GetComponent<Rigidbody>().useGravity = false;
            _DrinkObject.GetComponent<Rigidbody>().isKinematic = true;
            _DrinkObject.GetComponent<Collider>().enabled = true;
        }        
        _Plate = FindObjectOfType<Plate>();
        // The plate leaves its equipment spawn point before it is re-parented, so an
        // EquipmentSpawnPoint must exist somewhere above the plate.
        _Plate.GetComponentInParent<EquipmentSpawnPoint>().ClearSpawnedEquipment();
        _Plate.GetComponent<Rigidbody>().useGravity = false;
        _Plate.GetComponent<Rigidbody>().isKinematic = true;
        _Plate.transform.parent = _PlateTransform;
        _Plate.transform.localPosition = Vector3.zero;
        _Plate.transform.localRotation = Quaternion.identity;
        _Plate.gameObject.layer = LayerMask.NameToLayer("Character");
    }

    public void HandleEatingStarted()
    {
        _EatingParticle.SetActive(true);
    }

    public void HandleEatingFinished()
    {
        // The plate's taco anchors hold the spawned tacos as children, so destroying the anchors
        // removes the tacos too.
        foreach (Transform t in _Plate.TacoTransforms)
        {
            Destroy(t.gameObject);
        }
        _EatingParticle.SetActive(false);
    }

    public void ReleaseFromCharacter()
    {
        transform.parent = null;
        if (DrinkObject)
        {
            // The drink is parented to the tray so it falls with the tray. It is destroyed with
            // the tray 2.5 s later, and so is the plate.
            _DrinkObject.transform.parent = transform;
        }
        _RigidBody.useGravity = true;
        Destroy(gameObject,2.5f);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }
}
