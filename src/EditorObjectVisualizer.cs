/*
 * Draws an editor gizmo at this object's position plus an offset, as a solid or wireframe cube or
 * sphere. OnDrawGizmos draws the shape in the default color unless it is set to show only when the
 * object is selected. OnDrawGizmosSelected draws the shape in the selected color whenever the
 * object is selected.
 */
using UnityEngine;

public class EditorObjectVisualizer : MonoBehaviour {

    #region Public Enums
    public enum ObjectVisualizerType {
        Cube,
        WireframeCube,
        Sphere,
        WireframeSphere
    }
    #endregion

    #region Public Editor Exposed Variables
    // Inspector variables
    [SerializeField] private bool _OnlyShowOnSelected;
    /// <summary>
    /// Picks which of the four shapes both gizmo methods draw.
    /// </summary>
    [SerializeField] private ObjectVisualizerType _VisualizerType = ObjectVisualizerType.Sphere;
    [Tooltip("Sphere will use only the x component of vector")]
    [SerializeField] private Vector3 _Size = Vector3.one;
    /// <summary>
    /// The offset is added straight to the world position, so it does not rotate or scale with the
    /// object.
    /// </summary>
    [Tooltip("Offset is in world units from this objects position")]
    [SerializeField] private Vector3 _PositionOffset = Vector3.zero;

    /// <summary>
    /// White at 0.4 alpha, so solid shapes stay see-through.
    /// </summary>
    [SerializeField] private Color _DefaultColor = new Color(1.0f, 1.0f, 1.0f, .4f);
    [SerializeField] private Color _SelectedColor = Color.red;

    #endregion

    #region MonoBehavior Functions
    /// <summary>
    /// Unity calls this for every object in the Scene view. Skipping it here leaves only the
    /// selected-state drawing.
    /// </summary>
    void OnDrawGizmos() {
        if (!_OnlyShowOnSelected) {
            switch (_VisualizerType) {
            case ObjectVisualizerType.Cube:
                Gizmos.color = _DefaultColor;
                Gizmos.DrawCube(transform.position + _PositionOffset, _Size);
                break;
            case ObjectVisualizerType.WireframeCube:
                Gizmos.color = _DefaultColor;
                Gizmos.DrawWireCube(transform.position + _PositionOffset, _Size);
                break;
            case ObjectVisualizerType.Sphere:
                Gizmos.color = _DefaultColor;
                // The sphere radius is the x component of _Size, and y and z are ignored for both
                // sphere types.
                Gizmos.DrawSphere(transform.position + _PositionOffset, _Size.x);
                break;
            case ObjectVisualizerType.WireframeSphere:
                Gizmos.color = _DefaultColor;
                Gizmos.DrawWireSphere(transform.position + _PositionOffset, _Size.x);
                break;
            default:
                break;
            }
        }
    }

    /// <summary>
    /// When the object is selected and _OnlyShowOnSelected is false, both methods draw the same
    /// shape, one in each color.
    /// </summary>
    void OnDrawGizmosSelected() {
        switch (_VisualizerType) {
        case ObjectVisualizerType.Cube:
            Gizmos.color = _SelectedColor;
            Gizmos.DrawCube(transform.position + _PositionOffset, _Size);
            break;
        case ObjectVisualizerType.WireframeCube:
            Gizmos.color = _SelectedColor;
            Gizmos.DrawWireCube(transform.position + _PositionOffset, _Size);
            break;
        case ObjectVisualizerType.Sphere:
            Gizmos.color = _SelectedColor;
            Gizmos.DrawSphere(transform.position + _PositionOffset, _Size.x);
            break;
        case ObjectVisualizerType.WireframeSphere:
            Gizmos.color = _SelectedColor;
            Gizmos.DrawWireSphere(transform.position + _PositionOffset, _Size.x);
            break;
        default:
            break;
        }
    }

    #endregion
}
