/*
 * Shows a tutorial hint and retires it along one of two paths. Picking up a physics object ends it
 * at once. Staging an item first swaps in a trash hint, which ends when the order is trashed or
 * the bell chain pull cord is selected. Each ending records the same tutorial achievement and
 * destroys only this component, not its GameObject.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class BurntItemInstruction : MonoBehaviour {

    [SerializeField] private GameObject _Instruction;
    [SerializeField] private GameObject _TrashInstruct;

    /// <summary>
    /// Set only on the staged path, so it stays null when the tutorial ends by object selection.
    /// </summary>
    private OrderUpPulley _PullCord;

    void Start()
    {
        GameInstance.Instance.HandleItemStaged += HandleItemStaged;
        GameInstance.Instance.HandlePhysicsObjectSelected += HandlePhysicsObjectSelected;
    }

    void HandleItemStaged(ItemInfo inItemInfo)
    {
        _Instruction.SetActive(false);
        _TrashInstruct.SetActive(true);

        GameInstance.Instance.HandlePhysicsObjectSelected -= HandlePhysicsObjectSelected;
        GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
        // Order trashing and cord selection share one handler, so whichever fires first ends this
        // step.
        GameInstance.Instance.HandleOrderTrashed += HandlePullCordSelected;

        _PullCord = GameObject.Find("Bell_Chain").GetComponent<OrderUpPulley>();
        _PullCord.OnSelected += HandlePullCordSelected;
    }

    void HandlePhysicsObjectSelected(MoveablePhysicsObject inObject)
    {
        _Instruction.SetActive(false);
        GameInstance.Instance.HandlePhysicsObjectSelected -= HandlePhysicsObjectSelected;
        GameInstance.Instance.HandleItemStaged -= HandleItemStaged;

        SessionAchievementManager.Instance.UpdateAchievementValue("Tutorial", "BurntItem", 1);

        Destroy(this);
    }

    void HandlePullCordSelected()
    {
        _TrashInstruct.SetActive(false);
        GameInstance.Instance.HandleOrderTrashed -= HandlePullCordSelected;
        _PullCord.OnSelected -= HandlePullCordSelected;

        SessionAchievementManager.Instance.UpdateAchievementValue("Tutorial", "BurntItem", 1);

        Destroy(this);
    }

    /// <summary>
    /// Removing a handler that was never added does nothing for C# events, so every handler is
    /// removed whichever path ran.
    /// </summary>
    void OnDestroy()
    {
        GameInstance.Instance.HandleItemStaged -= HandleItemStaged;
        GameInstance.Instance.HandlePhysicsObjectSelected -= HandlePhysicsObjectSelected;
        GameInstance.Instance.HandleOrderTrashed -= HandlePullCordSelected;
        if (_PullCord != null)
        {
            _PullCord.OnSelected -= HandlePullCordSelected;
        }
    }

}
