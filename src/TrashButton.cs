/*
 * Turns a 3D button into a way to discard the current order. It is enabled only during a session,
 * and only once at least two rounds have been played. A press plays the press animation and sound
 * and shows the hand that matches the controller's handedness. When the animation finishes, Update
 * raises the order-trashed event and adds one to the trash achievement.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TrashButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler{

    [SerializeField]
    private Animation _PressedAnimation;
    [SerializeField]
    private GameObject _SlothHand;
    [SerializeField]
    private GameObject _LeftSlothHand;
    [SerializeField]
    private Material _HighlightMaterial;
    [SerializeField]
    private AudioSource _BtnSFX;

    private Material _DefaultMaterial;
    private Renderer _Renderer;
    private bool _IsSelected;
    private bool _IsHighlighted;

	void Start () {
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        // Starts disabled so Update doesn't run until a session begins.
        enabled = false;
        _Renderer = GetComponent<Renderer>();
        _DefaultMaterial = _Renderer.material;
	}

    private void HandleGameSessionStarted(GameSession inGameSession) {
        int numRounds = 0;
        PersistentData.Instance.TryGetAchievementValue("Stats", "RoundsPlayed", out numRounds);
        // OR-assigns the flag: with RoundsPlayed at 1 the button stays disabled, and at 2 or more
        // it is enabled.
        enabled|= numRounds >= 2;
    }

    private void HandleGameSessionEnded(GameSession inGameSession) {
        enabled = false;
    }

    public void OnPointerDown(PointerEventData eventData) {
        _PressedAnimation.Play();
        _BtnSFX.Play();
        _IsSelected = true;
        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left) {
            _LeftSlothHand.SetActive(true);
        } else {
            _SlothHand.SetActive(true);
        }
    }

	void Update () {
        // Runs once per press, because _IsSelected is cleared at the end.
        if (_IsSelected && !_PressedAnimation.isPlaying) {
            // Keeps the hand and the highlight if the pointer is still over the button.
            if(!_IsHighlighted) {
                _Renderer.material = _DefaultMaterial;
                _SlothHand.SetActive(false);
                _LeftSlothHand.SetActive(false);
            }
            GameInstance.Instance.HandleOrderTrashed();
            PersistentData.Instance.UpdateAchievementValue("Special", "Trash", 1, true);
            _IsSelected = false;
        }
	}

    public void OnPointerEnter(PointerEventData eventData) {
        if (!GameInstance.Instance.HasObjectSelected) {
            _IsHighlighted = true;
            _Renderer.material = _HighlightMaterial;
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        // During a press the highlight stays on until Update restores the material after the
        // animation.
        if (!_IsSelected) {
            _Renderer.material = _DefaultMaterial;
        }
        _IsHighlighted = false;
        _SlothHand.SetActive(false);
        _LeftSlothHand.SetActive(false);
    }
}
