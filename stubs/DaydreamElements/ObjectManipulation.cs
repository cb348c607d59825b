// Stand-in for the Daydream Elements object-manipulation library: the interactive objects that the
// controller's ray highlights, selects (picks up) and releases (puts down).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DaydreamElements.ObjectManipulation
{
    /// <summary>What the player's ray drives on the object it points at.</summary>
    public interface ISelectable
    {
        void OnHighlighted();
        void WhileHighlighted();
        void OnUnHighlighted();
        void OnSelected();
        void WhileSelected();
        void OnUnSelected();
    }

    public class BaseInteractiveObject : MonoBehaviour, ISelectable
    {
        public enum ObjectState { None, Selected, Released }

        public ObjectState State { get; private set; } = ObjectState.None;
        public Action OnSelected;
        public Action OnReleased;

        // The ray on the object is the pointer on it: its own pointer handlers (an item's highlight) hear it.
        void ISelectable.OnHighlighted() { ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler); }
        void ISelectable.WhileHighlighted() { }
        void ISelectable.OnUnHighlighted() { ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler); }
        void ISelectable.OnSelected() { Select(); }
        void ISelectable.WhileSelected() { WhileSelected(); }
        void ISelectable.OnUnSelected() { Deselect(); }

        protected virtual void Select()
        {
            if (!enabled || State == ObjectState.Selected) return;
            State = ObjectState.Selected;
            OnSelected?.Invoke();
        }

        protected virtual void Deselect()
        {
            if (State != ObjectState.Selected) return;
            State = ObjectState.Released;
            OnReleased?.Invoke();
        }

        protected virtual void WhileSelected() { }
    }

    /// <summary>A held object: it follows the controller's ray, and tells the game when it is picked up and put down.</summary>
    public class MoveablePhysicsObject : BaseInteractiveObject
    {
        public float targetControlZDistance = 1f;
        Quaternion _OrientationAtSelect = Quaternion.identity;

        /// <summary>The controller's turn since the object was picked up.</summary>
        public Quaternion GetDeltaRotation() => Quaternion.Inverse(_OrientationAtSelect) * GvrControllerInput.Orientation;

        public void ForceDeselect() => Deselect();

        /// <summary>Held, the object stays on the player's ray at targetControlZDistance from its start.</summary>
        protected override void WhileSelected()
        {
            if (State == ObjectState.Selected)
                transform.position = GameInstance.Instance.CurrentPlayer.RayGiver.GetRay().GetPoint(targetControlZDistance);
        }

        protected override void Select()
        {
            if (!enabled || State == ObjectState.Selected) return;
            _OrientationAtSelect = GvrControllerInput.Orientation;
            base.Select();
            GameInstance.Instance.HandlePhysicsObjectSelected?.Invoke(this);
        }

        protected override void Deselect()
        {
            if (State != ObjectState.Selected) return;
            base.Deselect();
            GameInstance.Instance.HandlePhysicsObjectReleased?.Invoke(this);
        }
    }
}
