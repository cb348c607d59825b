using UnityEngine;

/// <summary>
/// Has no behaviour; all its methods are empty.
/// </summary>
public class Knife : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
	
    }


    // Update is called once per frame
    void Update()
    {
	
    }


    private void OnCollisionEnter(Collision collision)
    {
    
    }
}
