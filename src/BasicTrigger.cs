/*
 * Forwards Unity's trigger enter, exit and stay callbacks to public Action fields, so other code
 * can react to this collider's triggers by assigning handlers; a field left unassigned is skipped.
 */
using System;
using UnityEngine;

public class BasicTrigger : MonoBehaviour {

    public Action<Collider> TriggerEnter;
    public Action<Collider> TriggerExit;
    public Action<Collider> TriggerStay;

    private void OnTriggerEnter(Collider other) {
        if (TriggerEnter != null) {
            TriggerEnter(other);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (TriggerExit != null) {
            TriggerExit(other);
        }
    }

    private void OnTriggerStay(Collider other) {
        if (TriggerStay != null) {
            TriggerStay(other);
        }
    }
}
