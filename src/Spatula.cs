using UnityEngine;

/// <summary>
/// Empty component, likely used only as a marker.
/// </summary>
public class Spatula : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

}
