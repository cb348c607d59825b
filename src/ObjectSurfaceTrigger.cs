// Trigger that is used for surface collisions, filters if object is above surface
using UnityEngine;

/// <summary>
/// Object trigger that messages a surface item when an object has entered its space
/// This can be filtered by checking if the item is above the surface or allowing all items to enter.
/// </summary>
public class ObjectSurfaceTrigger : MonoBehaviour
{
    public System.Action<GameObject> OnSurfaceEntered;
    public System.Action<GameObject> OnSurfaceExit;
    
    [SerializeField]
    private bool _DotCheckForSurfaceSide = true;

    // Objects enters and if DotCheck is true, means it must be above the surface to effect, otherwise
    // it doesnt care if its above or below the surface
    private void OnTriggerEnter(Collider inCollider)
    {
        if (_DotCheckForSurfaceSide)
        {
            // Positive when the entering object's pivot lies on the side transform.up points to;
            // an object exactly at the surface origin normalizes to zero and gets 0, so it is
            // rejected.
            float surfaceSideDot = Vector3.Dot(transform.up, (inCollider.gameObject.transform.position - transform.position).normalized);

            if (surfaceSideDot > 0.0f)
            {
                // Invoked without a null check, so a trigger with no subscriber throws here.
                OnSurfaceEntered(inCollider.gameObject);
            }
        }
        else
        {
            OnSurfaceEntered(inCollider.gameObject);
        }
    }

    // Objects exits and if DotCheck is true, means it must be above the surface to effect, otherwise
    // it doesnt care if its above or below the surface
    private void OnTriggerExit(Collider inCollider)
    {
        if (_DotCheckForSurfaceSide)
        {
            float surfaceSideDot = Vector3.Dot(transform.up, (inCollider.gameObject.transform.position - transform.position).normalized);

            // The exit uses the position at exit time, so an object that leaves from below never
            // reports exit even if it entered from above.
            if (_DotCheckForSurfaceSide && surfaceSideDot > 0.0f)
            {
                OnSurfaceExit(inCollider.gameObject);
            }
        }
        else
        {
            OnSurfaceExit(inCollider.gameObject);
        }
    }
}
