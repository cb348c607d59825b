/*
 * A button that, when clicked on the controller while pointed at, plays its press animation and
 * reports filling to DrinkMachine for a fixed pour time. It then plays the animation backwards and
 * becomes clickable again. Pointer enter and exit swap the highlight material, and session start
 * and end enable and disable the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrinkMachineButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private GameObject _SlothHand;
    [SerializeField] private Material _DefaultMaterial;
    [SerializeField] private Material _HighlightMaterial;
    [SerializeField] private Animation _ButtonAnim;

    private Renderer _Renderer;

    private bool _IsHighlighted;

    // Use this for initialization
    void Start()
    {
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        // Disabled until a session starts, so Update ignores clicks before then.
        this.enabled = false;
        _Renderer = GetComponent<Renderer>();
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
        this.enabled = true;
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        this.enabled = false;
    }

    private void OnReleased()
    {
        _SlothHand.SetActive(false);
    }

    private bool _CurrentlyFilling;
    private float time;
    private float timer;

    private void Update()
    {
        // A click counts only while the pointer rests on the button and no fill is running. The
        // collider is disabled so the pointer cannot highlight the button again mid-pour.
        if (_IsHighlighted && GvrControllerInput.ClickButtonDown && !_CurrentlyFilling)
        {
            _ButtonAnim[_ButtonAnim.clip.name].time = 0;
            _ButtonAnim[_ButtonAnim.clip.name].speed = 1;
            _ButtonAnim.Play();
            _CurrentlyFilling = true;
            GetComponent<Collider>().enabled = false;
        }

        // time comes from DrinkMachineSpeed; while it is 0 this branch never runs and the fill
        // never ends.
        if (_CurrentlyFilling && timer < time)
        {
            timer += Time.deltaTime;

            if(timer > time)
            {
                timer = 0;
                // Starting at the clip's end with speed -1 plays the press animation in reverse.
                _ButtonAnim[_ButtonAnim.clip.name].time = _ButtonAnim.clip.length;
                _ButtonAnim[_ButtonAnim.clip.name].speed = -1;
                _ButtonAnim.Play();
                _CurrentlyFilling = false;
                GetComponent<Collider>().enabled = true;
                _Renderer.material = _DefaultMaterial;
            }
        }
    }

    public void OnPointerEnter(PointerEventData inEventData)
    {
        // No highlight while a fill runs or while GameInstance reports an object selected.
        if (!_CurrentlyFilling && !GameInstance.Instance.HasObjectSelected)
        {
            _Renderer.material = _HighlightMaterial;
            _IsHighlighted = true;
        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        _IsHighlighted = false;

        // During a fill the highlight stays; Update restores the default material when the fill
        // ends.
        if (!_CurrentlyFilling)
        {
            _Renderer.material = _DefaultMaterial;
        }
    }

    public bool ReturnCurrentlyFilling()
    {
        return _CurrentlyFilling;
    }

    public void DrinkMachineSpeed(float fillSpeed)
    {
        // The pour fills one cup to the middle of its full range (1 to 1.4), so frame timing cannot
        // leave it just short; for example 0.25 per second gives 4.8 seconds. A speed of 0 gives
        // infinity.
        time = 1.2f/fillSpeed;
    }
}
