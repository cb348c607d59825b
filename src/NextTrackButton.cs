/*
 * A pointer-hover button that moves the radio to the next or previous owned track. A controller
 * click counts only while the button is highlighted. Hovering swaps in the highlight material and
 * sets a flag. Update polls for a click each frame and acts only while that flag is set. On a
 * click it also plays a click sound and the object's Animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Renderer))]
public class NextTrackButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Radio _Radio;
    [SerializeField]
    private GameObject _SlothHand;
    [SerializeField]
    private bool _RightButton;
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
        // Kept so OnPointerExit can put the original material back after a highlight.
        _DefaultMat = _Renderer.material;
    }

    // Update is called once per frame
    void Update()
    {
        if (_IsHighlighted && GvrControllerInput.ClickButtonDown)
        {
            if(_RightButton)
            {
                _Radio.LoadNext(true);
            }
            else
            {
                _Radio.LoadNext(false);
            }
            _ButtonSFX.Play();
            // This needs an Animation component on the same object; the attribute only requires a
            // Renderer.
            GetComponent<Animation>().Play();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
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
