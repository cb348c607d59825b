using UnityEngine;

/// <summary>
/// Exposes the two shoe objects for other scripts to reach.
/// </summary>
public class Shoes : MonoBehaviour
{
    [SerializeField]
    private GameObject _LeftShoe;
    [SerializeField]
    private GameObject _RightShoe;

    public GameObject LeftShoe { get { return _LeftShoe; } }
    public GameObject RightShoe { get { return _RightShoe; } }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
