/*
 * Uses the same hover-and-click pattern as the next-track button, but toggles the radio's playback
 * instead. A click while highlighted pauses the radio if its state is Play. In any other state it
 * calls Radio.Play, which steps Paused to PlayRepeat and PlayRepeat to Play. So from repeat mode,
 * one click goes to plain play rather than to pause.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Renderer))]
public class PlayPauseButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Radio _Radio;
    [SerializeField]
    private GameObject _SlothHand;
    [SerializeField]
    private Material _HighlightMat;
    [SerializeField]
    private AudioSource _ButtonSFX;
    private Material _DefaultMat;
    private Renderer _Renderer;
    private bool _IsHighlighted;

    // Use this for initialization
    void Start()
    {
        _Renderer = GetComponent<Renderer>();
        _DefaultMat = _Renderer.material;
    }

    // Update is called once per frame
    void Update()
    {
        if (_IsHighlighted && GvrControllerInput.ClickButtonDown)
        {
            if(_Radio.ReturnState() == Radio.RadioState.Play)
            {
                _Radio.Pause();
            }
            else
            {
                _Radio.Play();
            }
            GetComponent<Animation>().Play();
            _ButtonSFX.Play();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // There is no highlight, and so no click handling, while the player is holding another
        // object.
        if (!GameInstance.Instance.HasObjectSelected)
        {
            _Renderer.material = _HighlightMat;
            _IsHighlighted = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _Renderer.material = _DefaultMat;
        _IsHighlighted = false;
    }
}
