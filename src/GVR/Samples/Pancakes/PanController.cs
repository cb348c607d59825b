using UnityEngine;
using UnityEngine.Events;

namespace GVR.Samples.Pancakes
{
    /// <summary>
    /// Controls the pancake frying pan for the pancake level
    /// </summary>
    public class PanController : MonoBehaviour
    {
        [Tooltip("Reference to the pan's rigidbody")]
        public Rigidbody ActiveRigidbody;

        [Tooltip("Callback for the Pancake Dispenser's dispense function")]
        public UnityEvent DispensePancakeEvent;

        /// <summary>
        /// Sets the pan object's rotation to match the controller's, and force the rotation
        /// to be normalized.
        ///
        /// This function uses FixedUpdate so that the pan's rotation will be smooth
        /// </summary>
        private void FixedUpdate()
        {
            // MoveRotation on the rigidbody lets physics interpolate and push contacting pancakes,
            // which setting transform.rotation would not.
            ActiveRigidbody.MoveRotation(Normalize(GvrController.Orientation));
        }

        /// <summary>
        /// Handles the dispatching of the pancake spawning.
        ///
        /// Polling happens in Update for accurate tracking
        /// </summary>
        private void Update()
        {
            // ClickButtonDown is true for only one frame, so it is read in Update where no press
            // is missed between fixed steps.
            if (GvrController.ClickButtonDown)
            {
                DispensePancakeEvent.Invoke();
            }
        }

        /// <summary>
        /// Workaround for a Unity bug that sometimes returns a quaternion with empty
        /// w values.
        /// </summary>
        private Quaternion Normalize(Quaternion q)
        {
            // Only a w of exactly zero is replaced, and then by identity, so the pan snaps level
            // for that step; other components are not normalized.
            if (q.w == 0) q = Quaternion.identity;
            return q;
        }
    }
}
