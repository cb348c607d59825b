/*
 * Drives a hand model over the tablet tool. When the tablet is picked up, it shows the left or
 * right hand depending on the Gvr handedness setting, and it hides both when the tablet is set
 * down. Each frame it follows the x/y of a tracked object. On a controller click or the left mouse
 * button it replays a tap animation and particles. Handlers are attached in Awake and detached in
 * OnDestroy.
 */
using UnityEngine;

public class UITabletHand : MonoBehaviour {
    [SerializeField]
    private GameObject _PosUpdate;
    [SerializeField]
    private Animation _TabletAnim;
    [SerializeField]
    private Animation _HandAnim;
    [SerializeField]
    private ParticleSystem _TapParticles;
    [SerializeField]
    private GameObject _HandObject;
    [SerializeField]
    private GameObject _LeftHandObject;
    private float localZ;

    private AudioSource tapSFX;

    private void Awake()
    {
        // Attaching in Awake rather than Start hooks the tool events as soon as the object loads;
        // OnDestroy removes the same two handlers.
        GameInstance.Instance.HandleToolSetDown += HandleToolSetDown;
        GameInstance.Instance.HandleToolPickedUp += HandleToolPickedUp;
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleToolSetDown -= HandleToolSetDown;
        GameInstance.Instance.HandleToolPickedUp -= HandleToolPickedUp;
    }

    // Use this for initialization
    void Start () {
        // The starting local depth is stored so it can be restored each frame while the tablet
        // animation plays.
        localZ = transform.localPosition.z;
        tapSFX = GetComponent<AudioSource>();
    }

    private void HandleToolPickedUp(ToolManager.ToolType inToolType)
    {
        if (inToolType == ToolManager.ToolType.UITablet)
        {
            if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
            {
                _LeftHandObject.gameObject.SetActive(true);
            }
            else
            {
                _HandObject.gameObject.SetActive(true);
            }
        }
    }

    private void HandleToolSetDown(ToolManager.ToolType inToolType)
    {
        if (inToolType == ToolManager.ToolType.UITablet)
        {
            // Both hands are hidden regardless of handedness, so whichever one was shown is turned
            // off.
            _HandObject.gameObject.SetActive(false);
            _LeftHandObject.gameObject.SetActive(false);
        }
    }

    
	
	// Update is called once per frame
	void Update () {

        if (_TabletAnim.isPlaying == false)
        {
            transform.position = new Vector3(_PosUpdate.transform.position.x, _PosUpdate.transform.position.y, transform.position.z);
        }
        else
        {
            // Both branches copy the tracked world x/y. While the tablet animates, local z is also
            // reset to its starting value, so the hand keeps its depth relative to its parent.
            transform.position = new Vector3(_PosUpdate.transform.position.x, _PosUpdate.transform.position.y, transform.position.z);
            transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,localZ);
    }

        if(GvrControllerInput.ClickButtonDown || Input.GetMouseButtonDown(0))
        {
            // Rewind restarts the tap animation from the beginning even if the previous tap is
            // still playing.
            _HandAnim.Rewind();
            _HandAnim.Play();
            _TapParticles.Play();
        }
	}
}
