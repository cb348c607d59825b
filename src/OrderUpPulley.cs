/*
 * A pull cord that is active only between a new order and that order's completion. The
 * game-instance events enable it when a new order arrives. They disable it when the order
 * completes, which also plays the order door animation, or when the session ends. A press plays
 * the pull animation and a random bell clip and marks the cord as selected. Update then waits for
 * the animation to stop, hides the hand and raises OnSelected. Hovering highlights all listed
 * renderers unless something else is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class OrderUpPulley : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [SerializeField]
    private Material _OnHighlightMaterial;
    [SerializeField]
    private GameObject _OnHighlightSlothHand;
    [SerializeField]
    private Animation _Animation;
    [SerializeField]
    private Animation _OrderDoorAnim;
    [SerializeField]
    private AudioClip[] _BellSFX;
    [SerializeField]
    private AudioSource _BellSource;

    [SerializeField]
    private List<Renderer> _Renderers = new List<Renderer>();

    private Material _DefaultMaterial;

    private bool _IsSelected;
    private bool _IsHighlighted;

    public System.Action OnSelected;

    private void Start()
    {
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        GameInstance.Instance.HandleNewOrder += HandleNewOrder;
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;


        // Disabled until HandleNewOrder, so Update does not run before an order exists.
        enabled = false;

        // This object's own renderer material becomes the default that is restored on every listed
        // renderer.
        _DefaultMaterial = GetComponent<Renderer>().material;
    }

    private void HandleGameSessionStarted(GameSession inGameSession)
    {
       
    }

    private void HandleGameSessionEnded(GameSession inGameSession)
    {
        enabled = false;
    }

    private void HandleOrderComplete(Order inOrder)
    {
        _OrderDoorAnim.Play();
        enabled = false;
    }

    private void HandleNewOrder(Order inOrder)
    {
        enabled = true;
    }

    void Update()
    {

        if (_IsSelected == true)
        {
            // OnSelected fires only after the pull animation finishes, not on the press itself.
            if (!_Animation.isPlaying)
            {
               
                _OnHighlightSlothHand.SetActive(false);
                OnSelected();
                _IsSelected = false;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _Animation.Play();
        // Random.Range with ints excludes its upper bound, so any of the clips can be picked.
        _BellSource.clip = _BellSFX[Random.Range(0, _BellSFX.Length)];
        _BellSource.Play();
        _IsSelected = true;
        _OnHighlightSlothHand.SetActive(true);

        foreach(Renderer renderer in _Renderers)
        {
            renderer.material = _DefaultMaterial;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GameInstance.Instance.HasObjectSelected == false)
        {
            _IsHighlighted = true;
            foreach (Renderer renderer in _Renderers)
            {
                renderer.material = _OnHighlightMaterial;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _OnHighlightSlothHand.SetActive(false);
        _IsHighlighted = false;

        foreach (Renderer renderer in _Renderers)
        {
            renderer.material = _DefaultMaterial;
        }
    }

}
