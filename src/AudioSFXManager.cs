/*
 * Plays a pick-up sound when GameInstance reports that a physics object was selected, and a drop
 * sound when one is released. Start subscribes both handlers and OnDestroy removes them, so
 * neither sound plays after this component is destroyed.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class AudioSFXManager : MonoBehaviour {

    [SerializeField] private AudioSource _PickUpSFX;
    [SerializeField] private AudioSource _DropSFX;

    // Use this for initialization
    void Start () {
        GameInstance.Instance.HandlePhysicsObjectSelected += PhysicsObjectSelected;
        GameInstance.Instance.HandlePhysicsObjectReleased += PhysicsObjectReleased;
	}
	
    void OnDestroy () {
        GameInstance.Instance.HandlePhysicsObjectSelected -= PhysicsObjectSelected;
        GameInstance.Instance.HandlePhysicsObjectReleased -= PhysicsObjectReleased;
    }

    public void PhysicsObjectSelected(MoveablePhysicsObject inObject) {
        _PickUpSFX.Play();
    }

    public void PhysicsObjectReleased(MoveablePhysicsObject inObject) {
        _DropSFX.Play();
    }
}
