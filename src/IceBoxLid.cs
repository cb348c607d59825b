/*
 * Makes the ice box lid grabbable only during a session and only where its station is owned: the
 * Baja environment needs the deep fryer and the Oaxaca environment the mole station. While the lid
 * is held, the hand for the current handedness is shown each frame; releasing it hides both hands
 * and plays the door sound. Pointing at the lid swaps in the highlight material unless something
 * is already held.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;
using UnityEngine.EventSystems;

public class IceBoxLid : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    BaseInteractiveObject _InteractiveObject;

    [SerializeField]
    GameObject _SlothHand;

    [SerializeField]
    GameObject _LeftSlothHand;

    [SerializeField]
    Material _HighlightMaterial;

    Renderer _Renderer;
    Material _DefaultMaterial;

    [SerializeField]
    AudioSource _DoorSFX;

    void Start()
    {
        _InteractiveObject.OnReleased += OnReleased;

        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

        // Both this component and the interactive object start disabled, which stops Update until
        // a qualifying session start turns them back on.
        enabled = false;
        _InteractiveObject.enabled = false;

        _Renderer = GetComponent<Renderer>();
        // Renderer.material gives this renderer's own material instance, kept so pointer exit can
        // restore it after a highlight.
        _DefaultMaterial = _Renderer.material;
    }

    void HandleGameSessionStarted(GameSession inGameSession)
    {
        // Any other environment leaves the lid disabled for the whole session.
        if (GameInstance.Instance.CurrentEnvironment == "Baja")
        {
            if(PersistentData.Instance.ReturnItemAvailability("DeepFryer", "DeepFryer00") == (int)ItemIndicator.OWNED)
            {
                _InteractiveObject.enabled = true;
                enabled = true;
            }
        }
        else if(GameInstance.Instance.CurrentEnvironment == "Oaxaca")
        {
            if (PersistentData.Instance.ReturnItemAvailability("MoleStation", "MoleStation00") == (int)ItemIndicator.OWNED)
            {
                _InteractiveObject.enabled = true;
                enabled = true;
            }
        }
    }

    void HandleGameSessionEnded(GameSession inGameSession)
    {
        _InteractiveObject.enabled = false;
        enabled = false;
    }

    void OnReleased()
    {
        _SlothHand.SetActive(false);
        _LeftSlothHand.SetActive(false);
        _DoorSFX.Play();
    }

    void Update()
    {
        if(_InteractiveObject.State == BaseInteractiveObject.ObjectState.Selected)
        {
            if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
            {
                _LeftSlothHand.SetActive(true);
            }
            else
            {
                _SlothHand.SetActive(true);
            }
        }
        else if(transform.localRotation.x > 0)
        {
        }
    }

    public void OnPointerEnter(PointerEventData inEventData)
    {
        if(GameInstance.Instance.HasObjectSelected == false)
        {
            _Renderer.material = _HighlightMaterial;
        }
    }

    public void OnPointerExit(PointerEventData inEventData)
    {
        _Renderer.material = _DefaultMaterial;
    }
}
