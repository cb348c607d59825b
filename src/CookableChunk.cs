/*
 * Keeps a chunk's Rigidbody within a box around an assigned surface trigger and counts how often
 * the chunk lands on that surface. SetSurfaceTrigger must run before the first Update, since
 * Update reads the trigger's position. Each exit from the surface arms a flag, and the next entry
 * increments SurfaceCollisions and disarms it. A separate trigger enter/exit pair tracks
 * IsInsideTrigger.
 */
using System;
using UnityEngine;

public class CookableChunk : MonoBehaviour
{
    public Action<CookableChunk> OnFellOutOfPan;

    public Rigidbody _RigidBody = null;

    [Header("Visuals")]
    public GameObject _ObjectToEnableOnDestruction = null;

    private float _CurrentTimeOutsideCollider = 0.0f;
    private float _TimeOutsideColliderToDestroy = 2.0f;
    private bool _IsWaitingToHitPan = false;
    private ObjectSurfaceTrigger _SurfaceTrigger = null;

    public Rigidbody RigidBody
    {
        get 
        {
            return _RigidBody;
        }
    }

    public int SurfaceCollisions
    {
        get;
        private set;
    }

    public bool IsInsideTrigger
    {
        get;
        private set;
    }

    public void SetSurfaceTrigger(ObjectSurfaceTrigger inTrigger)
    {
        _SurfaceTrigger = inTrigger;
        _SurfaceTrigger.OnSurfaceEntered += OnSurfaceEntered;
        _SurfaceTrigger.OnSurfaceExit += OnSurfaceExit;
    }

    private void OnDestroy()
    {
        if(_SurfaceTrigger != null)
        {
            _SurfaceTrigger.OnSurfaceEntered -= OnSurfaceEntered;
            _SurfaceTrigger.OnSurfaceExit -= OnSurfaceExit;
        }
    }

    private void OnSurfaceEntered(GameObject inObject)
    {
        // The surface reports every object that touches it, so the check keeps only this chunk's
        // own landings. The flag ensures that an entry not preceded by an exit is not counted.
        if (inObject == gameObject && _IsWaitingToHitPan)
        {
            SurfaceCollisions++;
            _IsWaitingToHitPan = false;
        }
    }

    private void OnSurfaceExit(GameObject inObject)
    {
        if (inObject == gameObject)
        {
            _IsWaitingToHitPan = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        IsInsideTrigger = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        IsInsideTrigger = true;
        // Each trigger entry resets the time counted outside the collider to zero.
        _CurrentTimeOutsideCollider = 0.0f;
    }

    void Update () 
    {
        Vector3 foundCookingPosition = _SurfaceTrigger.transform.position;
        float surfaceXSizeBuffer = 0.116f;
        float surfaceZSizeBuffer = 0.105f;
        // x is clamped to within 0.116 of the trigger and z to within 0.105, and y is kept no
        // lower than the trigger. For example, with the trigger at x 0, a body at x 0.2 is moved
        // to 0.116.
        _RigidBody.position = new Vector3((Mathf.Max((Mathf.Min(foundCookingPosition.x + surfaceXSizeBuffer, _RigidBody.position.x)), foundCookingPosition.x - surfaceXSizeBuffer)), Mathf.Max(_SurfaceTrigger.transform.position.y, _RigidBody.position.y), Mathf.Max(Mathf.Min(foundCookingPosition.z + surfaceZSizeBuffer, _RigidBody.position.z), foundCookingPosition.z - surfaceZSizeBuffer));
    }
}
