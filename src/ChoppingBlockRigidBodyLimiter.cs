/*
 * Keeps the Rigidbody on this object, or failing that on a parent, from sinking below the chopping
 * surface height, which is read once in Start. A body found more than 0.02 below is lifted to 0.02
 * above. Otherwise the body is held at least 0.001 above. With a floor at 1.0, a height of 0.97
 * becomes 1.02 and 0.99 becomes 1.001.
 */
using UnityEngine;

public class ChoppingBlockRigidBodyLimiter : MonoBehaviour 
{
    private float _ChoppingFloor = 0.0f;
    private Rigidbody _RigidBody;

    private void Start()
    {
        if(GetComponent<Rigidbody>() != null)
        {
            _RigidBody = GetComponent<Rigidbody>();
        }
        else if(GetComponentInParent<Rigidbody>() != null)
        {
            _RigidBody = GetComponentInParent<Rigidbody>();
        }
        else
        {
            // With no body found, the component disables itself so Update stops running. Start
            // still goes on to read the floor height.
            enabled = false;
        }

        _ChoppingFloor = FindObjectOfType<ChoppingBlock>().SurfaceCollider.transform.position.y;
    }

    void Update () 
    {
		if(_RigidBody != null && _RigidBody.position.y < (_ChoppingFloor - 0.02f))
        {
            _RigidBody.position = new Vector3(_RigidBody.position.x, (_ChoppingFloor + 0.02f), _RigidBody.position.z);
        }
        else if(_RigidBody != null)
        {
            _RigidBody.position = new Vector3(_RigidBody.position.x, Mathf.Max(_ChoppingFloor + 0.001f, _RigidBody.position.y), _RigidBody.position.z);
        }
    }
}
