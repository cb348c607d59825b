/*
 * Tracks which tool the player's hand holds and shows the matching arm model and tool objects. A
 * ToolSelector click reaches HandleToolSelected, which dispatches to a SwitchTo method and raises
 * the tool-picked-up event. A trigger click or the end of a session puts the tool down through
 * SetDownCurrentTool, which raises the set-down event and returns to the selector pointer. From
 * the selector state, the app button toggles the UI tablet. While anything is held, each frame
 * samples the head direction so that a controller recenter can turn this object to match.
 */
using UnityEngine;
using UnityEngine.VR;
using System.Collections.Generic;
using DaydreamElements.ObjectManipulation;

public class ToolManager : MonoBehaviour {

    public enum ToolType{ Selector, Knife, Spoon, Pan, FryBasket, AlPastorKnife, Shaker, OilDispenser, UITablet}

    [SerializeField]
    private GameObject       _NonSelectorParent;

    [SerializeField]
    private GameObject       _PanArmModel;
    [SerializeField]
    private GameObject       _KnifeArmModel;
    [SerializeField]
    private Transform        _PanAttachPoint;
    [SerializeField]
    private Transform        _FryerAttachPoint;
    [SerializeField]
    private List<GameObject> _Knives = new List<GameObject>();
    [SerializeField]
    private GameObject       _Spoon;
    [SerializeField]
    private GameObject       _AlPastorKnifeArmModel;
    [SerializeField]
    private GameObject       _MoleArmModel;
    [SerializeField]
    private Shaker           _Shaker;
    [SerializeField]
    private GameObject       _ShakerArmModel;
    [SerializeField]
    private OilDispenser     _OilDispenser;
    [SerializeField]
    private GameObject       _OilDispenserArmModel;
    
    [SerializeField]
    private GameObject      _UITablet;
    [SerializeField]
    private GameObject      _UITabletArm;
    [SerializeField]
    private GameObject      _UITabletHand;
    [SerializeField]
    private GameObject      _Selector;
    /// <summary>
    /// Taken from _UITablet in Start. Playing UITablet_PickUp forward raises the tablet and playing
    /// it backward lowers it.
    /// </summary>
    private Animation       _UITabletAnimation;
    [SerializeField]
    private GameObject      _PointerVisual;


    /// <summary>
    /// Starts as Selector in Start. Each SwitchTo method sets it last, after the objects are
    /// toggled.
    /// </summary>
    public ToolType CurrentTool{ get; private set;}

    public Transform PanAttachPoint {
        get {
            return _PanAttachPoint;
        }
    }

    public Transform FryerAttachPoint {
        get {
            return _FryerAttachPoint;
        }
    }

    /// <summary>
    /// Set true in Awake. When false, Update ignores the app button, so the tablet can't be raised
    /// or lowered.
    /// </summary>
    public bool TabletEnabled {
        get;
        set;
    }

    void Awake() {
        TabletEnabled = true;
    }

    void Start () {
        // Registers this instance on the shared GameInstance. Update also goes through that
        // reference to select the tablet.
        GameInstance.Instance.CurrentToolManager = this;
        CurrentTool = ToolType.Selector;

        _UITabletAnimation = _UITablet.GetComponent<Animation>();

        // The pointer visual hides while a physics object is held and comes back on release.
        GameInstance.Instance.HandlePhysicsObjectSelected += HandlePhysicsObjectSelected;
        GameInstance.Instance.HandlePhysicsObjectReleased += HandlePhysicsObjectReleased;
        GameInstance.Instance.HandleGameSessionEnded      += HandleGameSessionEnded;
	}

    private void HandlePhysicsObjectSelected(MoveablePhysicsObject inObject) {
        _PointerVisual.SetActive(false);
    }

    private void HandlePhysicsObjectReleased(MoveablePhysicsObject inObject) {
        _PointerVisual.SetActive(true);
    }

    /// <summary>
    /// Leaves a held tablet as it is, because SetDownCurrentTool only handles hand tools.
    /// </summary>
    private void HandleGameSessionEnded(GameSession inGameSession) {
        SetDownCurrentTool();
    }

    /// <summary>
    /// The Selector value matches no case, so it only raises the picked-up event. The SwitchTo
    /// methods only turn objects on, so they rely on the selector state that SwitchToSelector
    /// leaves.
    /// </summary>
    public void HandleToolSelected(ToolType inToolType) {
        switch(inToolType) {
            case ToolType.Knife:
                SwitchToKnife();
                break;
            case ToolType.AlPastorKnife:
                SwitchToAlPastorKnife();
                break;
            case ToolType.Spoon:
                SwitchToSpoon();
                break;
            case ToolType.UITablet:
                SwitchToUITablet();
                break;
            case ToolType.Pan:
                SwitchToPan();
                break;
            case ToolType.FryBasket:
                SwitchToFryBasket();
                break;
            case ToolType.Shaker:
                SwitchToShaker();
                break;
            case ToolType.OilDispenser:
                SwitchToOilDispenser();
                break;
        }

        // Raised after the switch, so listeners see CurrentTool already updated. It is skipped
        // when nothing subscribes.
        if (GameInstance.Instance.HandleToolPickedUp != null) {
            GameInstance.Instance.HandleToolPickedUp(inToolType);
        }
    }

    public void SwitchToShaker() {
        _ShakerArmModel.SetActive(true);
        _Selector.SetActive(false);
        _Shaker.gameObject.SetActive(true);
        CurrentTool = ToolType.Shaker;
    }

    public void SwitchToOilDispenser() {
        _OilDispenserArmModel.SetActive(true);
        _Selector.SetActive(false);
        _OilDispenser.gameObject.SetActive(true);
        CurrentTool = ToolType.OilDispenser;
    }

    /// <summary>
    /// Uses the same arm model as SwitchToPan, so only CurrentTool tells the two apart.
    /// </summary>
    public void SwitchToFryBasket() {
        _PanArmModel.SetActive(true);
        _Selector.SetActive(false);
        _NonSelectorParent.SetActive(false);
        CurrentTool = ToolType.FryBasket;
    }

    public void SwitchToAlPastorKnife() {
        _NonSelectorParent.SetActive(true);
        _AlPastorKnifeArmModel.SetActive(true);
        _Selector.SetActive(false);
        // Always shows the first knife model, so _Knives must not be empty.
        _Knives[0].SetActive(true);
        CurrentTool = ToolType.AlPastorKnife;

    }

    public void SwitchToSpoon() {
        _NonSelectorParent.SetActive(true);
        _MoleArmModel.SetActive(true);
        _Spoon.SetActive(true);
        _Selector.SetActive(false);
        CurrentTool = ToolType.Spoon;
    }

    public void SwitchToPan() {
        _PanArmModel.SetActive(true);
        _NonSelectorParent.SetActive(false);
        _Selector.SetActive(false);
        CurrentTool = ToolType.Pan;
    }

    /// <summary>
    /// Picks the knife model from the index of the last Knife upgrade marked OWNED; with none
    /// owned it falls back to index 0. _Knives must hold an entry for every upgrade index.
    /// </summary>
    public void SwitchToKnife() {
        _NonSelectorParent.SetActive(true);
        _KnifeArmModel.SetActive(true);
        _Selector.SetActive(false);
        // Example: with upgrades 00, 01 and 02 where the first two are owned, the loop ends with
        // knifeIndex 1 and shows _Knives[1].
        int knifeIndex = 0;
        foreach (Equipment equip in ItemData.Instance.Equipment) {
            if (equip.ItemID == "Knife") {
                for (int i = 0; i < equip.Upgrades.Length; i++) {
                    if (PersistentData.Instance.ReturnItemAvailability(equip.ItemID, equip.Upgrades[i].ItemID) == (int)ItemIndicator.OWNED) {
                        knifeIndex = i;
                    }
                }
            }
        }
        _Knives[knifeIndex].SetActive(true);
        CurrentTool = ToolType.Knife;
    }

    /// <summary>
    /// Hides every tool object. Optional references are null-checked; the pan, knife, mole and al
    /// pastor arm models and _Selector must be assigned.
    /// </summary>
    public void SwitchToSelector() {
        _PanArmModel.SetActive(false);
        _NonSelectorParent.SetActive(false);
        _MoleArmModel.SetActive(false);
        _KnifeArmModel.SetActive(false);
        _AlPastorKnifeArmModel.SetActive(false);
        if (_ShakerArmModel != null) {
            _ShakerArmModel.SetActive(false);
        }
        if (_OilDispenserArmModel != null) {
            _OilDispenserArmModel.SetActive(false);
        }
        if (_UITabletArm != null) {
            _UITabletArm.SetActive(false);
        }
        if (_UITabletHand != null) {
            _UITabletHand.SetActive(false);
        }
        if (_Spoon != null) {
            _Spoon.SetActive(false);
        }
        // Hides every knife, since SwitchToKnife may have shown any index.
        for (int i = 0; i < _Knives.Count; i++) {
            _Knives[i].SetActive(false);
        }
        if (_Shaker != null) {
            _Shaker.gameObject.SetActive(false);
        }
        if (_OilDispenser != null) {
            _OilDispenser.gameObject.SetActive(false);
        }
        _Selector.SetActive(true);
        CurrentTool = ToolType.Selector;

    }

    /// <summary>
    /// In both cases it rewinds the pickup clip and plays it forward. During a session it also
    /// calls ChangeRecipeListingSubs(true) on the tablet manager.
    /// </summary>
    public void SwitchToUITablet() {
        _UITabletArm.SetActive(true);
        _UITabletHand.SetActive(true);
        if (!GameInstance.Instance.GameSessionInPlay) {
            _UITabletAnimation["UITablet_PickUp"].speed = 1.0f;
            _UITabletAnimation["UITablet_PickUp"].time = 0.0f;
            _UITabletAnimation.Play("UITablet_PickUp");
        } else {
            _UITabletAnimation["UITablet_PickUp"].speed = 1.0f;
            _UITabletAnimation["UITablet_PickUp"].time = 0.0f;
            _UITabletAnimation.Play("UITablet_PickUp");
            GameInstance.Instance.CurrentUITabletManager.ChangeRecipeListingSubs(true);
            print("Putting tablet down.");
        }
        _Selector.SetActive(false);
        _NonSelectorParent.SetActive(false);
        // Hides the knife models along with the selector and the tool parent.
        for(int i = 0; i < _Knives.Count; i++) {
            _Knives[i].SetActive(false);
        }
        CurrentTool = ToolType.UITablet;
    }

    /// <summary>
    /// Plays the pickup clip backward at speed -1. Outside a session it starts from the length of
    /// UITablet_PickUp and resets the tablet. During a session it starts from the length of
    /// UITablet_SessionPickUp and calls ChangeRecipeListingSubs(false).
    /// </summary>
    private void SetDownUITablet() {
        if (!GameInstance.Instance.GameSessionInPlay) {
            _UITabletAnimation["UITablet_PickUp"].speed = -1.0f;
            _UITabletAnimation["UITablet_PickUp"].time = _UITabletAnimation["UITablet_PickUp"].length;
            _UITabletAnimation.Play("UITablet_PickUp");
            GameInstance.Instance.CurrentUITabletManager.ResetTablet();
        } else {
            _UITabletAnimation["UITablet_PickUp"].speed = -1.0f;
            _UITabletAnimation["UITablet_PickUp"].time = _UITabletAnimation["UITablet_SessionPickUp"].length;
            _UITabletAnimation.Play("UITablet_PickUp");
            GameInstance.Instance.CurrentUITabletManager.ChangeRecipeListingSubs(false);
        }
    }

    /// <summary>
    /// Raises the set-down event with the held tool, then returns to the selector. Selector and
    /// UITablet match no branch, so nothing happens for them; Update puts the tablet down
    /// separately.
    /// </summary>
    private void SetDownCurrentTool() {
        if (CurrentTool == ToolType.Knife) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.Knife);
            SwitchToSelector();

        } else if (CurrentTool == ToolType.AlPastorKnife) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.AlPastorKnife);
            SwitchToSelector();

        } else if (CurrentTool == ToolType.Spoon) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.Spoon);
            SwitchToSelector();
        } else if (CurrentTool == ToolType.Pan) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.Pan);
            SwitchToSelector();
        } else if (CurrentTool == ToolType.FryBasket) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.FryBasket);
            SwitchToSelector();
        } else if (CurrentTool == ToolType.Shaker) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.Shaker);
            SwitchToSelector();
        } else if (CurrentTool == ToolType.OilDispenser) {
            GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.OilDispenser);
            SwitchToSelector();
        }
    }

    /// <summary>
    /// Order matters here: the tablet toggle runs first, and once it sets CurrentTool to UITablet
    /// the trigger check below skips that frame's click. The toggle waits while the tablet is
    /// switching pages.
    /// </summary>
    void Update () {
        if (TabletEnabled && !GameInstance.Instance.CurrentUITabletManager.IsSwitchingPage) {
            // From the selector, the app button raises the tablet only if the tablet is active in
            // the hierarchy. SetDownCurrentTool does nothing at this point because the selector is
            // current.
            if (CurrentTool == ToolType.Selector && GvrControllerInput.AppButtonDown && _UITablet.activeInHierarchy) {
                SetDownCurrentTool();
                GameInstance.Instance.CurrentToolManager.HandleToolSelected(ToolType.UITablet);
            } else if (CurrentTool == ToolType.UITablet && GvrControllerInput.AppButtonDown) {
                // The set-down event goes out before the tablet is animated down and the selector
                // comes back.
                GameInstance.Instance.HandleToolSetDown.Invoke(ToolType.UITablet);
                SetDownUITablet();
                SwitchToSelector();
            }
		}

        // A trigger click puts down any hand tool. The tablet ignores the trigger, and the
        // selector keeps it for picking.
        if (CurrentTool != ToolType.Selector && CurrentTool != ToolType.UITablet && GvrControllerInput.ClickButtonDown) {
            SetDownCurrentTool();
        }

        // Head samples are only recorded while a tool or the tablet is held.
        if (CurrentTool != ToolType.Selector) {
            UpdateForRecenter();
        }
	}

    /// <summary>
    /// A ring buffer of the head's right direction over the last five recorded updates. bufferIx
    /// points at the next slot to write, which holds the oldest sample.
    /// </summary>
    Vector3[] rightBuffer = new Vector3[5];
    int bufferIx;

    void UpdateForRecenter() {
        // On a recenter, it takes the sample from five recorded updates earlier, flattens it to
        // the horizontal plane and turns this transform by the rotation from world right to that
        // direction. Example: an oldest sample pointing along +Z turns the transform by 90 degrees
        // about the vertical axis.
        if (GvrControllerInput.Recentered) {
            Vector3 oldestHeadRight = rightBuffer[bufferIx];
            oldestHeadRight.y = 0;
            oldestHeadRight.Normalize();
            transform.rotation *= Quaternion.FromToRotation(Vector3.right, oldestHeadRight);
        }

        // Recorded after the recenter check, so the current frame's sample is never the one
        // applied.
        rightBuffer[bufferIx] = InputTracking.GetLocalRotation(VRNode.Head) * Vector3.right;
        // Wraps from 4 back to 0, which gives five slots.
        bufferIx = (bufferIx + 1) % rightBuffer.Length;
    }

    /// <summary>
    /// Adjusts the selector's arm model. ResetSelectorArm restores an elbow height of 0 and a tilt
    /// of 15 degrees.
    /// </summary>
    public void SetSelectorArm(float elbowHeight, float tiltAngle) {
        _Selector.GetComponent<GvrArmModel> ().addedElbowHeight = elbowHeight;
        _Selector.GetComponent<GvrArmModel> ().pointerTiltAngle = tiltAngle;
    }
    public void ResetSelectorArm() {
        _Selector.GetComponent<GvrArmModel> ().addedElbowHeight = 0.0f;
        _Selector.GetComponent<GvrArmModel> ().pointerTiltAngle = 15.0f;
    }
}
